/*
 * Keeps a single persistent Unity component that finds a left and a right force plate among the
 * machine's serial ports, keeps both reading, and exposes their data and state through static
 * accessors. Each frame, Update checks both KPlatePlatform objects, launches a background search
 * thread at most every half second while active and not found, starts both readers once both ports
 * are ready, and deactivates after 15 seconds without both ports. The search thread opens every
 * port, sends stop-dataflow and get-name codes, then reads names byte by byte, trying saved ports
 * first. The thread and the main loop share LeftPlatform, RightPlatform, userSettings and
 * portsState.
 */
using System.Collections.Generic;
using System.IO;
using System.IO.Ports;
using UnityEngine;
using System.Threading;
using System;
using System.Linq;
using LorreNix.PlatformPackage.MotionVR;
using System.Diagnostics;
using Debug = UnityEngine.Debug;

namespace LorreNix.PlatformPackage.StaticVR
{
    public class StaticVR_Manager : MonoBehaviour
    {
        /// <summary>
        /// Singleton set by the first Awake; every static accessor below falls back to a default
        /// value when it is null.
        /// </summary>
        public static StaticVR_Manager instance = null;

        public bool Verbose = false;

        public Model CurrentPlatformModel;

        public bool ApplyMotionVRFactor = false;
        /// <summary>
        /// Per-axis ratio of the selected model's size to the StaticVR size, set by the Select
        /// methods; (1, 1) for the StaticVR model.
        /// </summary>
        public static Vector2 MotionVRFactor { get; private set; }
        /// <summary>
        /// GetState returns the first matching value, checking reading states before found states
        /// and found states before plain Active.
        /// </summary>
        public enum PlatformState
        {
            Inactive,
            Active,
            LeftPlatformFound,
            RightPlatformFound,
            AllPlatformsFound,
            LeftPlatformReading,
            RightPlatformReading,
            AllPlatformsReading
        }

        public bool isActive = false;
        public bool PopUpsActive = false;

        public StaticVR_UserSettings userSettings;

        private Thread _searchingThread = null;
        /// <summary>
        /// Seconds left before Update gives up and deactivates; reset to 15 by Activate and on
        /// every frame in which both ports are ready.
        /// </summary>
        private float _searchingTimeRemaining = 0f;
        private float _elapsedTimeSinceSearch = 0f;
        /// <summary>
        /// Minimum seconds between two search threads launched from Update.
        /// </summary>
        private float _timeBetweenSearch = 0.5f;

        private bool _platformsFound;
        private bool _platformsReading;

        /// <summary>
        /// CompareName matches these as substrings of the text read from a port after GET_NAME.
        /// </summary>
        private const string LeftPlatform_ID = "KFORCEPlateL";
        private const string RightPlatform_ID = "KFORCEPlateR";
        
        private static StaticVR_Inputs input;
        /// <summary>
        /// Created lazily on first access and shared by all callers.
        /// </summary>
        public static StaticVR_Inputs Input
        {
            get
            {
                if(input == null)
                    input = new StaticVR_Inputs();

                return input;
            }
        }

        private KPlatePlatform _leftPlatform = null;
        /// <summary>
        /// Lazily created, so the getter never returns null; the search thread and Update both work
        /// through this same object.
        /// </summary>
        internal KPlatePlatform LeftPlatform
        {
            get
            {
                if (_leftPlatform == null)
                    _leftPlatform = new KPlatePlatform();

                return _leftPlatform;
            }
        }
        private KPlatePlatform _rightPlatform = null;
        internal KPlatePlatform RightPlatform
        {
            get
            {
                if (_rightPlatform == null)
                    _rightPlatform = new KPlatePlatform();

                return _rightPlatform;
            }
        }
        
        /// <summary>
        /// The first instance becomes the singleton; any later one destroys its own GameObject.
        /// </summary>
        private void Awake()
        {
            if (instance == null || instance == this)
            {
                instance = this;
            }
            else
            {
                Destroy(gameObject);
            }

            DontDestroyOnLoad(gameObject);

            LoadStaticVRModel();
        }

        private void Start()
        {
            // The search thread reads the saved port names from these settings and writes them
            // back once both plates are found.
            userSettings = StaticVR_UserSettings.LoadUserSettings();
        }

        private void Update()
        {
            // Found means both ports are ready; one plate alone counts as not found.
            _platformsFound = LeftPlatform != null && LeftPlatform.IsPortReady() && RightPlatform != null && RightPlatform.IsPortReady();
            _platformsReading = _platformsFound && LeftPlatform.IsReading() && RightPlatform.IsReading();

            // Example: plates unplugged while active stop refreshing the 15 s budget, which then
            // drains by deltaTime until it reaches 0 below.
            if (_platformsFound)
            {
                _searchingTimeRemaining = 15f;
            }
            else
            {
                if (_searchingTimeRemaining > 0)
                {
                    _searchingTimeRemaining -= Time.deltaTime;
                }
            }

            // After the budget runs out, any running search is aborted and the manager goes
            // inactive until the next Activate.
            if (!_platformsFound && _searchingTimeRemaining <= 0)
            {
                StopSearchingThread();
                isActive = false;
            }

            // The timer runs every frame, but a new search starts only when none is running and no
            // plate pair is found.
            _elapsedTimeSinceSearch += Time.deltaTime;
            if (isActive && !_platformsFound && _searchingThread == null && _elapsedTimeSinceSearch > _timeBetweenSearch)
            {
                _elapsedTimeSinceSearch = 0f;
                SearchForPlatforms();
            }

            // Readers start only after both ports are ready; checked every frame so a stopped
            // reader is restarted.
            if (isActive && _platformsFound && !LeftPlatform.IsReading())
            {
                if (Verbose) Debug.Log("<color=#0BA8E8><b>[StaticVR]</b></color> Start left reader");
                LeftPlatform.StartReading();
            }

            if (isActive && _platformsFound && !RightPlatform.IsReading())
            {
                if (Verbose) Debug.Log("<color=#0BA8E8><b>[StaticVR]</b></color> Start right reader");
                RightPlatform.StartReading();
            }

            // Smoothing is computed on the main thread each frame, only for a plate that is
            // reading.
            if (isActive && _platformsFound && _leftPlatform.IsReading())
            {
                _leftPlatform.CalculateSmoothData();
            }

            if (isActive && _platformsFound && _rightPlatform.IsReading())
            {
                _rightPlatform.CalculateSmoothData();
            }

            // Feeds the analysis every frame, even while inactive.
            staticVR_Analysis.AddNewPosition(Input.GetAxis(true));
        }

        /// <summary>
        /// Starts a search at once instead of waiting for Update's timer; does nothing without an
        /// instance or when already active.
        /// </summary>
        public static void Activate()
        {
            if (instance != null && !instance.isActive)
            {
                instance.SearchForPlatforms();
                instance.isActive = true;
                instance._searchingTimeRemaining = 15f;
            }
        }
        
        public static bool IsActive()
        {
            if (instance != null)
            {
                return instance.isActive;
            }

            return false;
        }

        public static bool IsPlatformsFound()
        {
            if (instance != null && instance.isActive)
            {
                return instance._platformsFound;
            }

            return false;
        }

        /// <summary>
        /// True only while active with both ports ready and both readers running.
        /// </summary>
        public static bool IsPlatformsReading()
        {
            if (instance != null && instance.isActive)
            {
                return instance._platformsFound && instance._platformsReading;
            }

            return false;
        }
        #region StaticVR Model Manager

        /// <summary>
        /// Picks the platform model from the settings file in the data folder. The text is
        /// lowercased and "motion" is tested before "staticvr_v3", so "MotionVR" gives MotionVR,
        /// "StaticVR_v3" gives StaticVR 3, and anything else, including an empty file, gives
        /// StaticVR. A missing file is created and filled from a COM8 test; without the folder the
        /// same test runs without saving.
        /// </summary>
        public void LoadStaticVRModel()
        {
            var path = ProgramFinder.GetSolviraDataFolder();
            if (File.Exists(path + "/StaticVRModel.settings"))
            {
                try
                {
                    if (File.ReadAllText(path + "/StaticVRModel.settings").ToLower().Contains("motion"))
                    {
                        SelectMotionVRPlatformsModel();
                    }
                    else if (File.ReadAllText(path + "/StaticVRModel.settings").ToLower().Contains("staticvr_v3"))
                    {
                        SelectStaticVR_3_PlatformsModel();
                    }
                    else
                    {
                        SelectStaticVRPlatformsModel();
                    }
                }
                catch (Exception e)
                {
                    SelectStaticVRPlatformsModel();
                }
                Debug.Log("<color=#0BA8E8><b>[StaticVR]</b></color> Platform model loaded from " + path + "/StaticVRModel.settings");
                return;
            }
            else if (Directory.Exists(path))
            {
                // File.Create returns an open stream; closing it lets the WriteAllText below open
                // the file.
                var stream = File.Create(path + "/StaticVRModel.settings");
                if (stream != null)
                {
                    stream.Close();
                }
                if (File.Exists(path + "/StaticVRModel.settings"))
                {
                    Debug.Log("<color=#0BA8E8><b>[StaticVR]</b></color> Platform model settings created at " + path + "/StaticVRModel.settings");
                    // Whether a port named COM8 exists decides the model, and that choice is
                    // written to the file so later runs read it instead of testing again.
                    if (SerialPort.GetPortNames().Contains("COM8"))
                    {
                        File.WriteAllText(path + "/StaticVRModel.settings", "motionvr");
                        SelectMotionVRPlatformsModel();
                    }
                    else
                    {
                        File.WriteAllText(path + "/StaticVRModel.settings", "staticvr");
                        SelectStaticVRPlatformsModel();
                    }
                    return;
                }
                else
                {
                    Debug.Log("<color=#0BA8E8><b>[StaticVR]</b></color> Can't create file at " + path + "/StaticVRModel.settings");
                }
            }
            else
            {
                Debug.Log("<color=#0BA8E8><b>[StaticVR]</b></color> Can't find directory at " + path);
            }

            // Reached only when the folder is missing or the file could not be created; the choice
            // is made but not saved.
            if (SerialPort.GetPortNames().Contains("COM8"))
            {
                SelectMotionVRPlatformsModel();
            }
            else
            {
                SelectStaticVRPlatformsModel();
            }
        }

        public void SelectStaticVRPlatformsModel()
        {
            StaticVR_ModelInfo.SetStaticVRInfo();
            CurrentPlatformModel = Model.StaticVR;
            MotionVRFactor = Vector2.one;
        }

        public void SelectStaticVR_3_PlatformsModel()
        {
            StaticVR_ModelInfo.SetStaticVR_3_Info();
            CurrentPlatformModel = Model.StaticVR_3;
            // Example: a v3 size of (0.6, 0.5) against a StaticVR size of (0.5, 0.5) gives a
            // factor of (1.2, 1).
            MotionVRFactor = new Vector2(
                StaticVR_ModelInfo.staticVR_3_Size.x / StaticVR_ModelInfo.staticVRSize.x,
                StaticVR_ModelInfo.staticVR_3_Size.y / StaticVR_ModelInfo.staticVRSize.y
                );

        }

        public void SelectMotionVRPlatformsModel()
        {
            StaticVR_ModelInfo.SetMotionVRInfo();
            CurrentPlatformModel = Model.MotionVR;
            MotionVRFactor = new Vector2(
                StaticVR_ModelInfo.motionVRSize.x / StaticVR_ModelInfo.staticVRSize.x,
                StaticVR_ModelInfo.motionVRSize.y / StaticVR_ModelInfo.staticVRSize.y
                );
        }

        /// <summary>
        /// Returns the size of whichever model the last Select call set.
        /// </summary>
        public static Vector2 GetPlatformsSize()
        {
            return StaticVR_ModelInfo.Size;
        }

        public static Vector2 GetPlatformsGap()
        {
            return StaticVR_ModelInfo.GapBetweenCenters;
        }
        #endregion

        /// <summary>
        /// Without an instance a fresh default object is returned each call and nothing is stored.
        /// </summary>
        public static StaticVR_UserSettings GetUserSettings()
        {
            if (instance == null)
                return new StaticVR_UserSettings();
            else
                return instance.userSettings;
        }

        public bool activated = true;
        public float smoothingTime = 0.5f;
        public float sensitivity = 1f;
        /// <summary>
        /// Has no effect when no instance exists.
        /// </summary>
        public static void SetSmoothness(float value)
        {
            if(instance != null)
                instance.smoothingTime = value;
        }
        public static void SetSensitivity(float value)
        {
            if (instance != null)
                instance.sensitivity = value;
        }
        /// <summary>
        /// A null from the platform, or no instance, becomes a new TickInformation, so callers
        /// never receive null.
        /// </summary>
        private static TickInformation GetLeftPlatformTickInformation_Raw()
        {
            if (instance == null)
                return new TickInformation();
            else
                return instance.LeftPlatform.GetRawData() ?? new TickInformation();
        }
        private static TickInformation GetRightPlatformTickInformation_Raw()
        {
            if (instance == null)
                return new TickInformation();
            else
                return instance.RightPlatform.GetRawData() ?? new TickInformation();
        }
        private static TickInformation GetLeftPlatformTickInformation_Smoothed()
        {
            if (instance == null)
                return new TickInformation();
            else
                return instance.LeftPlatform.GetSmoothedData() ?? new TickInformation();
        }
        private static TickInformation GetRightPlatformTickInformation_Smoothed()
        {
            if (instance == null)
                return new TickInformation();
            else
                return instance.RightPlatform.GetSmoothedData() ?? new TickInformation();
        }
        /// <summary>
        /// The flag selects smoothed data, computed each frame in Update, or raw data.
        /// </summary>
        internal static TickInformation GetLeftPlatformTickInformation(bool smooth)
        {
            return smooth ? GetLeftPlatformTickInformation_Smoothed() : GetLeftPlatformTickInformation_Raw();
        }
        internal static TickInformation GetRightPlatformTickInformation(bool smooth)
        {
            return smooth ? GetRightPlatformTickInformation_Smoothed() : GetRightPlatformTickInformation_Raw();
        }

        /// <summary>
        /// Example: left reading and right port ready but not reading returns LeftPlatformReading,
        /// not AllPlatformsFound. Active means active with no port ready; Inactive covers both no
        /// instance and not active.
        /// </summary>
        public static PlatformState GetState()
        {
            if (instance != null && instance.isActive)
            {
                bool leftPortReady = instance.LeftPlatform.IsPortReady();
                bool rightPortReady = instance.RightPlatform.IsPortReady();

                bool leftPlatformReading = leftPortReady && instance.LeftPlatform.IsReading();
                bool rightPlatformReading = rightPortReady && instance.RightPlatform.IsReading();

                if (leftPlatformReading && rightPlatformReading)
                    return PlatformState.AllPlatformsReading;
                if (leftPlatformReading)
                    return PlatformState.LeftPlatformReading;
                if (rightPlatformReading)
                    return PlatformState.RightPlatformReading;

                if (leftPortReady && rightPortReady)
                    return PlatformState.AllPlatformsFound;
                if (leftPortReady)
                    return PlatformState.LeftPlatformFound;
                if (rightPortReady)
                    return PlatformState.RightPlatformFound;

                return PlatformState.Active;
            }
            return PlatformState.Inactive;
        }

        #region Search For Platforms
        /// <summary>
        /// Each call creates a new thread; Update only calls this while _searchingThread is null.
        /// </summary>
        void SearchForPlatforms()
        {
            if (Verbose) Debug.Log("<color=#0BA8E8><b>[StaticVR]</b></color> Start searching thread");
            _searchingThread = new Thread(Thread_SearchForPlatforms);
            _searchingThread.Start();
        }
        /// <summary>
        /// Thread.Abort raises ThreadAbortException inside the search thread, whose handler closes
        /// every port it opened.
        /// </summary>
        private void StopSearchingThread()
        {
            if (_searchingThread != null && _searchingThread.IsAlive)
            {
                _searchingThread.Abort();
            }
            _searchingThread = null;
        }
        /// <summary>
        /// Runs on a background thread in phases: open all ports, request names on every open port,
        /// read names from saved ports first, then from the rest, and finally save the found port
        /// names.
        /// </summary>
        void Thread_SearchForPlatforms()
        {
            string[] ports = null;
            SerialPort[] serialPorts = null;
            
            if(Verbose) Debug.Log("<color=#0BA8E8><b>[StaticVR]</b></color> Close and clear ports!");
            // Releases the plates' current ports so they can be reopened and identified again in
            // this scan.
            LeftPlatform.CloseAndClearPort();
            RightPlatform.CloseAndClearPort();

            try
            {
                ports = SerialPort.GetPortNames();
                serialPorts = new SerialPort[ports.Length];

                for (int i = 0; i < ports.Length; i++)
                {
                    try
                    {
                        // Ports used by MotionVR are left unopened; their null slot makes every
                        // later phase skip them.
                        if (MotionVR_Manager.instance != null && MotionVR_Manager.GetUserSettings() != null && MotionVR_Manager.GetUserSettings().platformType != PlatformType.StaticVR && "\\\\.\\COM" + MotionVR_Manager.GetUserSettings().COMIndex == ports[i])
                        {
                            serialPorts[i] = null;
                            if (Verbose) Debug.Log("[StaticVR/Thread] Can't open port " + ports[i] + " : MotionVR depends of it.");
                            AddStateMessage(ports[i], "Used by MotionVR!");
                            continue;
                        }

                        AddStateMessage(ports[i], "Initialisation...");
                        if (Verbose) Debug.Log("<color=#0BA8E8><b>[StaticVR/Thread]</b></color> Initialization of port " + ports[i] + "(" + (i + 1) + "/" + ports.Length + ")");
                        // 9600 baud, 8 data bits, no parity, one stop bit; the 2 s read timeout
                        // also bounds each byte read while waiting for a name.
                        serialPorts[i] = new SerialPort(ports[i]);
                        serialPorts[i].BaudRate = 9600;
                        serialPorts[i].Parity = Parity.None;
                        serialPorts[i].DataBits = 8;
                        serialPorts[i].StopBits = StopBits.One;
                        serialPorts[i].WriteTimeout = 2000; // Timeout en ms
                        serialPorts[i].ReadTimeout = 2000; // Timeout en ms
                        serialPorts[i].DtrEnable = true;

                        if (Verbose) Debug.Log("<color=#0BA8E8><b>[StaticVR/Thread]</b></color> Opening port " + ports[i] + "(" + (i + 1) + "/" + ports.Length + ")");
                        serialPorts[i].Open();
                        AddStateMessage(ports[i], "Opened");

                        // A port that reports closed after Open is dropped.
                        if (serialPorts[i] != null && !serialPorts[i].IsOpen)
                        {
                            serialPorts[i] = null;
                            if (Verbose) Debug.LogWarning("<color=#0BA8E8><b>[StaticVR/Thread]</b></color> Can't open port " + ports[i] + "!");
                            AddStateMessage(ports[i], "Opening fail!");
                        }
                    }
                    catch (Exception e)
                    {
                        if (serialPorts[i] != null && serialPorts[i].IsOpen)
                        {
                            serialPorts[i].DiscardInBuffer();
                            serialPorts[i].DiscardOutBuffer();
                            serialPorts[i].Close();
                        }
                            
                        serialPorts[i] = null;
                        if (Verbose) Debug.LogWarning("<color=#0BA8E8><b>[StaticVR/ThreadException]</b></color> Can't open port " + ports[i] + " : " + e.Message);
                        AddStateMessage(ports[i], "Opening fail!");
                    }
                }

                // Every open port is asked for its name before any reply is read, so all devices
                // answer in parallel instead of one after another.
                for (int i = 0; i < ports.Length; i++)
                {
                    try
                    {
                        if (serialPorts[i] != null && serialPorts[i].IsOpen)
                        {
                            SendMessageToPort(serialPorts[i], StaticVRByteCode.STOP_DATAFLOW);
                            SendMessageToPort(serialPorts[i], StaticVRByteCode.GET_NAME);
                            if(Verbose) Debug.Log("<color=#0BA8E8><b>[StaticVR/Thread]</b></color> Data wrote on port " + ports[i] + " " + ((byte)StaticVRByteCode.GET_NAME));
                            AddStateMessage(ports[i], "Waiting for name...");
                        }
                        else
                        {
                            if (Verbose) Debug.LogWarning("<color=#0BA8E8><b>[StaticVR/Thread]</b></color> Can't write on port " + ports[i]);
                            if (serialPorts[i] != null && serialPorts[i].IsOpen)
                            {
                                serialPorts[i].DiscardInBuffer();
                                serialPorts[i].DiscardOutBuffer();
                                serialPorts[i].Close();
                            }
                            serialPorts[i] = null;
                            AddStateMessage(ports[i], "Can't write on port!");
                        }
                    }
                    catch (Exception e)
                    {
                        if (serialPorts[i] != null && serialPorts[i].IsOpen)
                        {
                            serialPorts[i].DiscardInBuffer();
                            serialPorts[i].DiscardOutBuffer();
                            serialPorts[i].Close();
                        }
                        serialPorts[i] = null;
                        if (Verbose) Debug.LogWarning("<color=#0BA8E8><b>[StaticVR/ThreadException]</b></color> Can't write on port " + ports[i] + " : " + e.Message);
                        AddStateMessage(ports[i], "Can't write on port!");
                    }
                }

                // Boucle dédiée au choix de port
                if (userSettings.leftCOMPortName != string.Empty && userSettings.rightCOMPortName != string.Empty && ports.Contains(userSettings.leftCOMPortName) && ports.Contains(userSettings.rightCOMPortName))
                {
                    // Runs only when both saved names are set and both ports still exist;
                    // FindIndex returns -1 for a port whose slot was emptied, which the range
                    // checks skip.
                    var leftIndex = serialPorts.ToList().FindIndex(x => x != null && x.PortName == userSettings.leftCOMPortName);
                    var rightIndex = serialPorts.ToList().FindIndex(x => x != null && x.PortName == userSettings.rightCOMPortName);

                    if (leftIndex >= 0 && leftIndex < serialPorts.Length)
                    {
                        SearchForPlateformName(ref serialPorts[leftIndex], userSettings.leftCOMPortName);
                    }
                    if (rightIndex >= 0 && rightIndex < serialPorts.Length)
                    {
                        SearchForPlateformName(ref serialPorts[rightIndex], userSettings.rightCOMPortName);
                    }
                }

                // Searches the other ports, or closes them once both platforms are found.
                for (int i = ports.Length - 1; i >= 0; i--)
                {
                    // Skips ports already taken by a plate, such as saved ports identified above;
                    // the scan runs from the highest index down.
                    if ((LeftPlatform.IsPortReady() && LeftPlatform.GetPortName() == ports[i]) ||
                        (RightPlatform.IsPortReady() && RightPlatform.GetPortName() == ports[i]))
                        continue;
                    SearchForPlateformName(ref serialPorts[i], ports[i]);
                }

                // The port names are saved only when both plates are found.
                if (LeftPlatform.IsPortReady() && RightPlatform.IsPortReady())
                {
                    Stopwatch stopWatch = new Stopwatch();
                    stopWatch.Start();
                    string leftName = string.Empty;
                    string rightName = string.Empty;
                    // Sends byte 9 to both plates and gathers text until each string has 16
                    // characters; the stopwatch ends the loop after 5 seconds.
                    LeftPlatform.Send(9);
                    RightPlatform.Send(9);
                    while (leftName.Length < 16 || rightName.Length < 16)
                    {
                        leftName += LeftPlatform.ReadString();
                        rightName += RightPlatform.ReadString();
                        if(stopWatch.Elapsed.TotalSeconds > 5)
                        {
                            break;
                        }
                    }

                    // Persisted by SaveUserSettings on quit, so the next search tries these ports
                    // first.
                    userSettings.leftCOMPortName = LeftPlatform.GetPortName();
                    userSettings.rightCOMPortName = RightPlatform.GetPortName();

                    if (Verbose) Debug.Log("<color=#0BA8E8><b>[StaticVR/Thread]</b></color> Platforms found!");
                }
                else
                {
                    if (Verbose) Debug.LogWarning("<color=#0BA8E8><b>[StaticVR/Thread]</b></color> Can't find platforms!");
                }
            }
            catch (ThreadAbortException threadAbortException)
            {
                // Closes every port still open in the array and marks each one "Abort!".
                Debug.LogWarning("<color=#0BA8E8><b>[StaticVR/ThreadException]</b></color> Abord exception catched : " + threadAbortException.Message);

                for (int i = ports.Length - 1; i >= 0; i--)
                {
                    if (serialPorts[i] != null && serialPorts[i].IsOpen)
                    {
                        serialPorts[i].DiscardInBuffer();
                        serialPorts[i].DiscardOutBuffer();
                        serialPorts[i].Close();
                    }
                    serialPorts[i] = null;
                    AddStateMessage(ports[i], "Abort!");
                }
            }
            // Clearing the field lets Update launch the next search after the half-second wait.
            _searchingThread = null;

            if (Verbose) Debug.Log("<color=#0BA8E8><b>[StaticVR/Thread]</b></color> End of searching thread.");
        }
        /// <summary>
        /// Takes the port by ref so emptying it also clears its array slot. Once both plates are
        /// found, remaining ports are closed and marked "Cancelled!".
        /// </summary>
        void SearchForPlateformName(ref SerialPort serialPort, string portName)
        {
            if (LeftPlatform.IsPortReady() && RightPlatform.IsPortReady())
            {
                if (serialPort != null && serialPort.IsOpen)
                {
                    serialPort.DiscardInBuffer();
                    serialPort.DiscardOutBuffer();
                    serialPort.Close();
                }
                serialPort = null;
                AddStateMessage(portName, "Cancelled!");
                return;
            }

            if (serialPort != null && serialPort.IsOpen)
            {
                string message = string.Empty;
                int result = -1;
                try
                {
                    do
                    {
                        // Reads one byte at a time until CompareName decides; a read timeout
                        // throws and lands in the catch below.
                        char currentCharacter = Convert.ToChar(serialPort.ReadByte());
                        message += currentCharacter;
                        AddStateMessage(portName, "Waiting for name... " + message);
                        result = CompareName(message);
                    } while (result == 0);
                }
                catch (Exception readException)
                {
                    // A read failure before any match closes the port and empties its slot.
                    if (result <= 0)
                    {
                        if (serialPort != null && serialPort.IsOpen)
                        {
                            serialPort.DiscardInBuffer();
                            serialPort.DiscardOutBuffer();
                            serialPort.Close();
                        }

                        serialPort = null;
                        Debug.LogWarning("<color=#0BA8E8><b>[StaticVR/ThreadException]</b></color> Can't read on port " + portName + " : " + readException.Message);
                        AddStateMessage(portName, "Can't read on port!");

                        return;
                    }
                }
                // On 1 or 2 the open port passes to that plate, which then reads it; on -1 the
                // port is closed.
                switch (result)
                {
                    case 1:
                        if (Verbose) Debug.Log("<color=#0BA8E8><b>[StaticVR/Thread]</b></color> Left platform found on port " + portName);
                        LeftPlatform.SetPlatformPort(serialPort);
                        AddStateMessage(portName, "Left platform found!");
                        break;

                    case 2:
                        if (Verbose) Debug.Log("<color=#0BA8E8><b>[StaticVR/Thread]</b></color> Right platform found on port " + portName);
                        RightPlatform.SetPlatformPort(serialPort);
                        AddStateMessage(portName, "Right platform found!");
                        break;

                    case -1:
                        if (Verbose) Debug.Log("<color=#0BA8E8><b>[StaticVR/Thread]</b></color> Names doesn't match on port " + portName + " : " + message);
                        if (serialPort != null && serialPort.IsOpen)
                        {
                            serialPort.DiscardInBuffer();
                            serialPort.DiscardOutBuffer();
                            serialPort.Close();
                        }
                        serialPort = null;
                        AddStateMessage(portName, "Names doesn't match : " + message);
                        break;
                }
            }
        }

        /// <summary>
        /// Returns 1 for the left ID, 2 for the right, 0 while the text could still be part of
        /// either ID, and -1 otherwise. Example: "KFO" gives 0 and keeps reading, "KFORCEPlateL"
        /// gives 1, and "xK" gives -1 at once. Left is tested first.
        /// </summary>
        int CompareName(string name)
        {
            if (name.Contains(LeftPlatform_ID))
                return 1;
            else if (name.Contains(RightPlatform_ID))
                return 2;
            else if (LeftPlatform_ID.Contains(name) || RightPlatform_ID.Contains(name))
                return 0;
            else
                return -1;
        }
        #endregion

        #region Serial comm
        /// <summary>
        /// Keeps the latest status text per port name; called from the search thread.
        /// </summary>
        void AddStateMessage(string name, string message)
        {
            if (portsState.ContainsKey(name))
                portsState[name] = message;
            else
                portsState.Add(name, message);
        }
        public Dictionary<string, string> portsState = new Dictionary<string, string>();

        internal static void SendMessageToPort(SerialPort serialPort, StaticVRByteCode message)
        {
            SendMessageToPort(serialPort, (byte)message);
        }
        /// <summary>
        /// Writes a single byte and does nothing for a null or closed port; it reads
        /// instance.Verbose, so the singleton must exist.
        /// </summary>
        internal static void SendMessageToPort(SerialPort serialPort, byte message)
        {
            byte[] bytes = new byte[] { message };

            if (serialPort != null && serialPort.IsOpen)
            {
                if(instance.Verbose) Debug.Log("Write data to port " + serialPort.PortName + " : 0x" + message.ToString("X2"));
                serialPort.Write(bytes, 0, 1);
            }
        }
        #endregion

        public StaticVR_Analysis staticVR_Analysis;

        /// <summary>
        /// Stops the search first so no port is reopened, then stops both readers before closing
        /// their ports, and finally saves settings, including the port names found.
        /// </summary>
        private void OnApplicationQuit()
        {
            StopSearchingThread();

            LeftPlatform.StopReadingThread();
            RightPlatform.StopReadingThread();

            LeftPlatform.CloseAndClearPort();
            RightPlatform.CloseAndClearPort();

            StaticVR_UserSettings.SaveUserSettings();
        }
    }
}
