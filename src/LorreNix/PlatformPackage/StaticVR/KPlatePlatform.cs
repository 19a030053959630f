/*
 * Drives one serial-connected platform. A background thread sends the start-up commands, then
 * reads the port one byte at a time as two-digit hex strings. It cuts that stream into frames
 * marked by the FF FF FE sequence and parses each frame into a TickInformation, which becomes the
 * latest raw reading. The caller side runs CalculateSmoothData to push that reading into a
 * time-limited history and recompute a weighted average, which GetSmoothedData returns. The
 * expected order is SetPlatformPort, then StartReading; CloseAndClearPort stops the device's data
 * flow and closes the port, which also ends the reading loop.
 */
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Threading;
using UnityEngine;

namespace LorreNix.PlatformPackage.StaticVR
{
    [Serializable]
    public class KPlatePlatform
    {
        /// <summary>
        /// Set by SetPlatformPort and cleared by CloseAndClearPort; the reading loop runs only
        /// while this is non-null and open.
        /// </summary>
        private SerialPort _platformPort = null;
        private Thread _readingThread = null;

        /// <summary>
        /// Written by the reading thread on each complete frame and read by CalculateSmoothData and
        /// GetRawData; it becomes null when a frame fails the header check.
        /// </summary>
        private TickInformation currentTickInformation = new TickInformation();
        /// <summary>
        /// History kept oldest first, since CalculateSmoothData only appends; RemoveOldestData
        /// relies on that order.
        /// </summary>
        private List<TickInformation> _informationsReceived = new List<TickInformation>();
        private TickInformation _smoothedTickInformation = null;

        /// <summary>
        /// True once START_DATAFLOW has been sent, so StopDataFlow only sends STOP_DATAFLOW when a
        /// flow was started.
        /// </summary>
        private bool _isSendingData = false;

        public KPlatePlatform() { }

        public void SetPlatformPort(SerialPort serialPort)
        {
            _platformPort = serialPort;
        }

        internal void Send(byte message)
        {
            _platformPort.Write(new byte[] { message }, 0, 1);
        }

        /// <summary>
        /// Reads a single byte as uppercase two-digit hex, or returns null when nothing is waiting,
        /// so it never blocks on an empty buffer.
        /// </summary>
        internal string ReadString()
        {
            if (_platformPort.BytesToRead > 0)
            {
                return _platformPort.ReadByte().ToString("X2");
            }
            return null;
        }

        #region Public Functions
        public bool IsPortReady()
        {
            return _platformPort != null && _platformPort.IsOpen;
        }

        public string GetPortName()
        {
            if (_platformPort != null)
            {
                return _platformPort.PortName;
            }
            return string.Empty;
        }

        /// <summary>
        /// Stops the flow before draining and discarding the buffers, so bytes still arriving are
        /// less likely to be left behind when the port closes.
        /// </summary>
        public void CloseAndClearPort()
        {
            if (_platformPort != null)
            {
                if (_platformPort.IsOpen)
                {
                    StopDataFlow();
                    ClearPortBuffer();
                    _platformPort.DiscardInBuffer();
                    _platformPort.DiscardOutBuffer();
                    _platformPort.Close();

                    if (StaticVR_Manager.instance.Verbose)
                        Debug.Log("<color=#0BA8E8><b>[StaticVR]</b></color> Close port!");
                }
                // Cleared even when the port was already closed; this also makes the reading
                // loop's condition false.
                _platformPort = null;
            }
        }

        public void StartReading()
        {
            if (StaticVR_Manager.instance.Verbose)
                Debug.Log("<color=#0BA8E8><b>[StaticVR]</b></color> Start reading thread");
            _readingThread = new Thread(Thread_ReadDataFromPlatform);
            _readingThread.Start();
        }

        public bool IsReading()
        {
            return _readingThread != null && _readingThread.IsAlive;
        }

        /// <summary>
        /// Abort followed by Join waits until the thread has run its abort handler, which closes
        /// the port.
        /// </summary>
        public void StopReadingThread()
        {
            if (_readingThread != null && _readingThread.IsAlive)
            {
                _readingThread.Abort();
                _readingThread.Join();
            }
            _readingThread = null;
        }

        /// <summary>
        /// Drops entries from the front up to the first one no older than olderThan seconds.
        /// Example with ages 2.0, 1.5, 0.8, 0.3 and olderThan 1: index is 2, so the first two are
        /// removed. If no entry is young enough, index is -1 and nothing is removed.
        /// </summary>
        public void RemoveOldestData(float olderThan = 1f)
        {
            if (_informationsReceived == null || _informationsReceived.Count == 0)
                return;

            int index = _informationsReceived.FindIndex(x => x != null && x.GetInformationAge() <= olderThan);

            // When only the newest entry is young enough, the index steps back one so at least two
            // entries stay. For ages 2.0, 1.5, 0.3, index 2 becomes 1 and only the first entry is
            // removed.
            if (index >= _informationsReceived.Count - 1 && index > 0)
                index--;

            if (index >= 0 && index < _informationsReceived.Count)
                _informationsReceived.RemoveRange(0, index);
        }

        /// <summary>
        /// Before the first CalculateSmoothData call, and whenever the stored value is null, a new
        /// default TickInformation is returned instead of null.
        /// </summary>
        public TickInformation GetSmoothedData()
        {
            return _smoothedTickInformation ?? new TickInformation();
        }
        public TickInformation GetRawData()
        {
            return currentTickInformation ?? new TickInformation();
        }
        #endregion

        /// <summary>
        /// Thread for reading all new datas from the platform
        /// </summary>
        private void Thread_ReadDataFromPlatform()
        {
            if (StaticVR_Manager.instance.Verbose)
                Debug.Log("<color=#0BA8E8><b>[StaticVR/Thread]</b></color> Thread started!");

            DateTime _timeOfLastCommand = DateTime.Now;

            // Received octets as hex strings; ExtractContent trims it after each frame, so it
            // holds at most one partial frame plus the marker.
            List<string> stockOctet = new List<string>();

            try
            {
                PlatformInitialization();
                if (StaticVR_Manager.instance.Verbose)
                    Debug.Log("<color=#0BA8E8><b>[StaticVR/Thread]</b></color> Initialized! " + GetPortName());
                StartDataFlow();
                if (StaticVR_Manager.instance.Verbose)
                    Debug.Log("<color=#0BA8E8><b>[StaticVR/Thread]</b></color> Started! " + GetPortName());

                System.Diagnostics.Stopwatch timerOfPlatformCommunication = System.Diagnostics.Stopwatch.StartNew();

                if (StaticVR_Manager.instance.Verbose)
                    Debug.Log("<color=#0BA8E8><b>[StaticVR/Thread]</b></color> Start reading loop!");
                // Polls the port continuously without sleeping; the loop ends once another call
                // closes the port or clears its reference.
                while (_platformPort != null && _platformPort.IsOpen)
                {
                    if (_platformPort.BytesToRead > 0)
                    {
                        stockOctet.Add(_platformPort.ReadByte().ToString("X2"));
                        // A complete marker at the end closes the frame that started at the
                        // previous marker.
                        if (ListContentMatch(stockOctet))
                        {
                            currentTickInformation = ExtractContent(stockOctet);
                        }
                    }

                    // Every 30 seconds of reading, START_DATAFLOW is sent again.
                    if (timerOfPlatformCommunication.Elapsed.TotalSeconds > 30)
                    {
                        timerOfPlatformCommunication.Restart();
                        StartDataFlow();
                    }
                }
                if (StaticVR_Manager.instance.Verbose)
                    Debug.Log("<color=#0BA8E8><b>[StaticVR/Thread]</b></color> End of reading loop! (Is port null : " + (_platformPort == null) + "; Is port opened : " + (_platformPort != null && _platformPort.IsOpen) + ")");
            }
            catch (ThreadAbortException)
            {
                Debug.LogWarning("<color=#0BA8E8><b>[StaticVR/Thread]</b></color> Abort exception catched");
                // On abort or any other error, the port is shut and released so IsPortReady
                // reports false.
                CloseAndClearPort();
            }
            catch (Exception ex)
            {
                Debug.LogWarning("<color=#0BA8E8><b>[StaticVR/Thread]</b></color> Unknown exception catched : " + ex.Message);
                Debug.LogException(ex);
                CloseAndClearPort();
            }
            // Lets IsReading report false and a later StartReading create a fresh thread.
            _readingThread = null;

            if (StaticVR_Manager.instance.Verbose)
                Debug.Log("<color=#0BA8E8><b>[StaticVR/Thread]</b></color> Thread end!");
        }

        /// <summary>
        /// Appending before pruning guarantees the history is never empty when it is averaged.
        /// </summary>
        public void CalculateSmoothData()
        {
            _informationsReceived.Add(currentTickInformation);
            RemoveOldestData(StaticVR_Manager.instance.smoothingTime);
            _smoothedTickInformation = GetAverage(_informationsReceived);
        }

        /// <summary>
        /// Weights each entry by its position plus one, so newer entries count more. For entries a,
        /// b, c (oldest first): (1·a + 2·b + 3·c) / 6.
        /// </summary>
        TickInformation GetAverage(List<TickInformation> informationsReceived)
        {
            TickInformation ti = new TickInformation();
            float addWeight = 0;
            for (int i = informationsReceived.Count - 1; i >= 0; i--)
            {
                ti += (i + 1f) * informationsReceived[i];
                addWeight += (i + 1);
            }
            return ti / addWeight;
        }

        /// <summary>
        /// The 100 ms pauses space out the two set-up commands and the data-flow start that
        /// follows.
        /// </summary>
        void PlatformInitialization()
        {
            System.Threading.Thread.Sleep(100);
            StaticVR_Manager.SendMessageToPort(_platformPort, StaticVRByteCode.SET_FREQUENCY_75HZ);
            System.Threading.Thread.Sleep(100);
            StaticVR_Manager.SendMessageToPort(_platformPort, StaticVRByteCode.START_SOLVIRA_PROTOCOL);
            System.Threading.Thread.Sleep(100);
        }

        /// <summary>
        /// Needs more than four octets, so the marker at the very start of a fresh list is not
        /// taken as a frame end.
        /// </summary>
        bool ListContentMatch(List<string> list)
        {
            return list.Count > 4 &&
                   list[list.Count - 3] == "FF" &&
                   list[list.Count - 2] == "FF" && list[list.Count - 1] == "FE";
        }

        /// <summary>
        /// Splits off everything before the trailing marker as one frame. Returns null when the
        /// frame does not begin with FF FF FE, a TickInformation built from the frame's octets
        /// otherwise, and a default TickInformation if an exception is thrown.
        /// </summary>
        TickInformation ExtractContent(List<string> list)
        {
            if (list == null)
                return null;
            try
            {
                // Get octet values from the port
                List<string> stringOctetsFromStart = list.GetRange(0, list.Count - 3);
                // Keeps only the trailing FF FF FE, which becomes the header of the next frame.
                list.RemoveRange(0, list.Count - 3);

                // Check if start matches the header
                // return null if it's not
                if (stringOctetsFromStart == null ||
                    stringOctetsFromStart.Count < 3 ||
                    stringOctetsFromStart[0] != "FF" ||
                    stringOctetsFromStart[1] != "FF" ||
                    stringOctetsFromStart[2] != "FE")
                {
                    return null;
                }
                return new TickInformation(stringOctetsFromStart);
            }
            catch (Exception ex)
            {
                Debug.LogError(ex);
            }

            return new TickInformation();
        }

        void StartDataFlow()
        {
            StaticVR_Manager.SendMessageToPort(_platformPort, StaticVRByteCode.START_DATAFLOW);
            _isSendingData = true;
        }

        /// <summary>
        /// The flag is cleared even when sending fails, so a later close does not try again.
        /// </summary>
        void StopDataFlow()
        {
            try
            {
                if (_isSendingData)
                {
                    StaticVR_Manager.SendMessageToPort(_platformPort, StaticVRByteCode.STOP_DATAFLOW);
                }
            }
            catch (Exception ex)
            {
                Debug.LogError("<color=#0BA8E8><b>[StaticVR/Thread]</b></color> Can't send stop data flow on port : " + ex.Message);
            }
            _isSendingData = false;
        }

        /// <summary>
        /// Reads and drops whatever is already buffered; errors are only logged so closing can
        /// continue.
        /// </summary>
        private void ClearPortBuffer()
        {
            try
            {
                _platformPort.ReadExisting();
            }
            catch (Exception ex)
            {
                Debug.LogError("<color=#0BA8E8><b>[StaticVR/Thread]</b></color> Can't send stop data flow on port : " + ex.Message);
            }
        }
    }
}
