/*
 * Writes StaticVR and MotionVR signals to a semicolon-separated text file and appends summary rows
 * when the recording ends. StartRecording opens the file and writes a banner, the selected options
 * and a header row from GetHeaderLine, which also clears the running statistics. While the writer
 * is open, Update writes one row per frame through GetLine. GetLine also folds the same sample
 * into a running average, a per-channel minimum and maximum, and a path length. FixedUpdate
 * separately stores one sample per physics step in allData. StopRecording writes the summary rows
 * and closes the file, and IsRecording tests whether a file is open.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using LorreNix.PlatformPackage.StaticVR;
using LorreNix.PlatformPackage.MotionVR;

// Used to record data of Solvira software when needed

namespace LorreNix.PlatformPackage.Recorder
{
    public class DataRecorder : MonoBehaviour
    {
        // Class to hold data for later calculation
        private class StoredData
        {
            /// <summary>
            /// One float per recorded channel; channels that are not selected stay at 0 in the
            /// records built by FixedUpdate and GetLine.
            /// </summary>
            public float StaticVRRawX;
            public float StaticVRRawY;
            public float StaticVRSmoothedX;
            public float StaticVRSmoothedY;
            public float MotionVRRoll;
            public float MotionVRPitch;
            public float MotionVRHeave;

            /// <summary>
            /// Unpacks the two axis vectors and the Roll, Pitch and Heave of the modifiers into the
            /// flat fields; called with zero values to start an empty record.
            /// </summary>
            public StoredData(Vector2 StaticVRRaw, Vector2 StaticVRSmoothed, LogicalModifiers MotionVRModifiers)
            {
                StaticVRRawX = StaticVRRaw.x;
                StaticVRRawY = StaticVRRaw.y;
                StaticVRSmoothedX = StaticVRSmoothed.x;
                StaticVRSmoothedY = StaticVRSmoothed.y;
                MotionVRRoll = MotionVRModifiers.Roll;
                MotionVRPitch = MotionVRModifiers.Pitch;
                MotionVRHeave = MotionVRModifiers.Heave;
            }

            public StoredData(float staticVRRawX, float staticVRRawY, float staticVRSmoothedX, float staticVRSmoothedY, float motionVRRoll, float motionVRPitch, float motionVRHeave)
            {
                StaticVRRawX = staticVRRawX;
                StaticVRRawY = staticVRRawY;
                StaticVRSmoothedX = staticVRSmoothedX;
                StaticVRSmoothedY = staticVRSmoothedY;
                MotionVRRoll = motionVRRoll;
                MotionVRPitch = motionVRPitch;
                MotionVRHeave = motionVRHeave;
            }

            /// <summary>
            /// Field-by-field copy, used wherever a record is kept so that the stored one is a
            /// separate object from the working sample.
            /// </summary>
            public StoredData(StoredData newData)
            {
                StaticVRRawX = newData.StaticVRRawX;
                StaticVRRawY = newData.StaticVRRawY;
                StaticVRSmoothedX = newData.StaticVRSmoothedX;
                StaticVRSmoothedY = newData.StaticVRSmoothedY;
                MotionVRRoll = newData.MotionVRRoll;
                MotionVRPitch = newData.MotionVRPitch;
                MotionVRHeave = newData.MotionVRHeave;
            }

            /// <summary>
            /// Channel-wise minimum of two records; Max below works the same way, and max minus min
            /// gives the Amplitude row.
            /// </summary>
            public static StoredData Min(StoredData a, StoredData b)
            {
                return new StoredData(Mathf.Min(a.StaticVRRawX, b.StaticVRRawX),
                    Mathf.Min(a.StaticVRRawY, b.StaticVRRawY),
                    Mathf.Min(a.StaticVRSmoothedX, b.StaticVRSmoothedX),
                    Mathf.Min(a.StaticVRSmoothedY, b.StaticVRSmoothedY),
                    Mathf.Min(a.MotionVRRoll, b.MotionVRRoll),
                    Mathf.Min(a.MotionVRPitch, b.MotionVRPitch),
                    Mathf.Min(a.MotionVRHeave, b.MotionVRHeave));
            }

            public static StoredData Max(StoredData a, StoredData b)
            {
                return new StoredData(Mathf.Max(a.StaticVRRawX, b.StaticVRRawX),
                    Mathf.Max(a.StaticVRRawY, b.StaticVRRawY),
                    Mathf.Max(a.StaticVRSmoothedX, b.StaticVRSmoothedX),
                    Mathf.Max(a.StaticVRSmoothedY, b.StaticVRSmoothedY),
                    Mathf.Max(a.MotionVRRoll, b.MotionVRRoll),
                    Mathf.Max(a.MotionVRPitch, b.MotionVRPitch),
                    Mathf.Max(a.MotionVRHeave, b.MotionVRHeave));
            }

            /// <summary>
            /// Channel-wise absolute value, used on the difference between consecutive samples when
            /// summing the path length.
            /// </summary>
            public static StoredData Abs(StoredData a)
            {
                return new StoredData(Mathf.Abs(a.StaticVRRawX),
                    Mathf.Abs(a.StaticVRRawY),
                    Mathf.Abs(a.StaticVRSmoothedX),
                    Mathf.Abs(a.StaticVRSmoothedY),
                    Mathf.Abs(a.MotionVRRoll),
                    Mathf.Abs(a.MotionVRPitch),
                    Mathf.Abs(a.MotionVRHeave));
            }

            public static StoredData operator +(StoredData a, StoredData b)
            {
                return new StoredData(a.StaticVRRawX + b.StaticVRRawX,
                    a.StaticVRRawY + b.StaticVRRawY,
                    a.StaticVRSmoothedX + b.StaticVRSmoothedX,
                    a.StaticVRSmoothedY + b.StaticVRSmoothedY,
                    a.MotionVRRoll + b.MotionVRRoll,
                    a.MotionVRPitch + b.MotionVRPitch,
                    a.MotionVRHeave + b.MotionVRHeave);
            }
            /// <summary>
            /// Subtraction is addition of b scaled by -1, so each channel becomes a - b.
            /// </summary>
            public static StoredData operator -(StoredData a, StoredData b)
            {
                return a + (b * -1f);
            }
            public static StoredData operator *(StoredData a, float b)
            {
                return new StoredData(a.StaticVRRawX * b,
                    a.StaticVRRawY * b,
                    a.StaticVRSmoothedX * b,
                    a.StaticVRSmoothedY * b,
                    a.MotionVRRoll * b,
                    a.MotionVRPitch * b,
                    a.MotionVRHeave * b);
            }
            /// <summary>
            /// Divides through multiplication by the reciprocal; the only caller divides by the
            /// sample count plus one, which is at least 2, so b is never 0 there.
            /// </summary>
            public static StoredData operator /(StoredData a, float b)
            {
                return a * (1f / b);
            }
        }

        // Singleton part
        private static DataRecorder _instance = null;
        /// <summary>
        /// Whichever recorder wakes last becomes the instance GetSingleton returns.
        /// </summary>
        private void Awake()
        {
            _instance = this;
        }

        // Recording Variables
        private StreamWriter _streamWriter; // The StreamWriter to be used for recording
        private string _filePath = string.Empty; // The path of the recording file to be used for recording
        /// <summary>
        /// Set when the file is opened; each row's time column is the time since this moment.
        /// </summary>
        private DateTime _startRecordingTime; // Record the start time on each line, and one at the end of recording

        // Variables set by the user on startup
        private bool _recordStaticVRRawData; // Record StaticVR raw data : true or false
        private bool _recordStaticVRSmoothData; // Record StaticVR smoothed data : true or false
        private bool _recordMotionVRData; // Record MotionVR data : true or false

        // Data Interpretation
        private int _dataCount; // Store the amount of data written into the recording file

        // Average data interpreter
        private StoredData average;
        /// <summary>
        /// Number of samples folded into average so far, used as the weight of the old average in
        /// the next update.
        /// </summary>
        private int dataUsedToAverage;

        // Max-min amplitude data interpreters
        private StoredData min;
        private StoredData max;

        // Length of the signal
        private StoredData length;
        /// <summary>
        /// Previous sample, subtracted from the next one to grow length.
        /// </summary>
        private StoredData last;

        // Data save
        private List<StoredData> allData = new List<StoredData>();

        private void Update()
        {
            // Rows are written only while a file is open; _dataCount counts the rows since
            // StartRecording reset it.
            if (_streamWriter != null)
            {
                _streamWriter.WriteLine(GetLine()); // Adding a new line every update
                _dataCount++;
            }
        }

        private void FixedUpdate()
        {
            if (_streamWriter != null)
            {
                // Starts from zeros so unselected channels stay 0, then fills only the selected
                // groups; a copy is appended to allData at the physics rate, independent of the
                // per-frame rows written by Update.
                StoredData newData = new StoredData(Vector2.zero, Vector2.zero, LogicalModifiers.Zero);
                if (_recordStaticVRRawData)
                {
                    Vector2 staticVRRaw = StaticVR_Manager.Input.GetAxis(false);
                    newData.StaticVRRawX = staticVRRaw.x;
                    newData.StaticVRRawY = staticVRRaw.y;
                }
                if (_recordStaticVRSmoothData)
                {
                    Vector2 staticVRSmoothed = StaticVR_Manager.Input.GetAxis(true);
                    newData.StaticVRSmoothedX = staticVRSmoothed.x;
                    newData.StaticVRSmoothedY = staticVRSmoothed.y;
                }
                if (_recordMotionVRData)
                {
                    LogicalModifiers motionVRModifiers = MotionVR_Manager.GetModifiers();
                    newData.MotionVRRoll = motionVRModifiers.Roll;
                    newData.MotionVRPitch = motionVRModifiers.Pitch;
                    newData.MotionVRHeave = motionVRModifiers.Heave;
                }
                allData.Add(new StoredData(newData));
            }
        }

        private string GetHeaderLine()
        {
            // Builds the column titles in the same order GetLine writes values: elapsed time, raw
            // X and Y, smoothed X and Y, then pitch, roll and heave, each group only when
            // selected; every title ends with a semicolon, so the row has a trailing separator.
            string headerLine = "Time elapsed;";
            if (_recordStaticVRRawData)
            {
                headerLine += "[StaticVR] Raw mediolateral axis;" +
                    "[StaticVR] Raw anterioposterior axis;";
            }
            if (_recordStaticVRSmoothData)
            {
                headerLine += "[StaticVR] Smoothed mediolateral axis;" +
                    "[StaticVR] Smoothed anterioposterior axis;";
            }
            if (_recordMotionVRData)
            {
                headerLine += "[MotionVR] Pitch;" +
                    "[MotionVR] Roll;" +
                    "[MotionVR] Heave;";
            }

            // Building the header also clears allData and every running statistic, so each new
            // recording starts its average, amplitude and length from the first row it writes.
            allData = new List<StoredData>();
            dataUsedToAverage = 0;
            average = null;
            min = null;
            max = null;
            length = null;
            last = null;
            return headerLine;
        }
        private string GetLine()
        {
            // Elapsed time is written as hours:minutes:seconds:milliseconds with only the
            // milliseconds padded, e.g. 1 min 5 s 42 ms gives 0:1:5:042; whole days are not
            // counted in the hours value.
            TimeSpan timeElapsedSinceStartRecording = DateTime.Now - _startRecordingTime;

            string line = timeElapsedSinceStartRecording.Hours + ":" +
                timeElapsedSinceStartRecording.Minutes + ":" +
                timeElapsedSinceStartRecording.Seconds + ":" +
                timeElapsedSinceStartRecording.Milliseconds.ToString("000") + ";";

            // The values written to the row are also copied into newData for the statistics;
            // unselected channels stay 0.
            StoredData newData = new StoredData(Vector2.zero, Vector2.zero, LogicalModifiers.Zero);
            if (_recordStaticVRRawData)
            {
                line += StaticVR_Manager.Input.GetAxis(false).x + ";";
                line += StaticVR_Manager.Input.GetAxis(false).y + ";";

                newData.StaticVRRawX = StaticVR_Manager.Input.GetAxis(false).x;
                newData.StaticVRRawY = StaticVR_Manager.Input.GetAxis(false).y;
            }
            if (_recordStaticVRSmoothData)
            {
                line += StaticVR_Manager.Input.GetAxis(true).x + ";";
                line += StaticVR_Manager.Input.GetAxis(true).y + ";";

                newData.StaticVRSmoothedX = StaticVR_Manager.Input.GetAxis(true).x;
                newData.StaticVRSmoothedY = StaticVR_Manager.Input.GetAxis(true).y;
            }
            if (_recordMotionVRData)
            {
                // MotionVR columns in the row are the modifiers scaled by half the configured
                // maximum amplitude, e.g. a pitch modifier of 0.5 with MAX_PITCH_AMPLITUDE 20
                // writes 5, while newData below keeps the unscaled modifiers, so the summary rows
                // for these columns are in modifier units.
                line += (MotionVR_Manager.GetModifiers().Pitch * MotionVR_Manager.GetCurrentSettings().MAX_PITCH_AMPLITUDE / 2f) + ";";
                line += (MotionVR_Manager.GetModifiers().Roll * MotionVR_Manager.GetCurrentSettings().MAX_ROLL_AMPLITUDE / 2f) + ";";
                line += (MotionVR_Manager.GetModifiers().heave * MotionVR_Manager.GetCurrentSettings().MAX_HEAVE_AMPLITUDE / 2f) + ";";

                newData.MotionVRRoll = MotionVR_Manager.GetModifiers().Roll;
                newData.MotionVRPitch = MotionVR_Manager.GetModifiers().Pitch;
                newData.MotionVRHeave = MotionVR_Manager.GetModifiers().Heave;
            }


            // Incremental mean: the old average is weighted by its sample count, the new sample is
            // added and the total is divided by the new count. With an average of 2 over 1 sample
            // and a new value of 4, (2*1 + 4) / 2 = 3; a further 6 gives (3*2 + 6) / 3 = 4.
            if (average == null)
            {
                average = new StoredData(newData);
                dataUsedToAverage = 1;
            }
            else
            {
                average = (average * dataUsedToAverage + new StoredData(newData)) / (dataUsedToAverage + 1);
                dataUsedToAverage++;
            }

            // Min and max start as copies of the first sample and then keep the smallest and
            // largest value seen per channel.
            if (min == null)
                min = new StoredData(newData);
            else
                min = StoredData.Min(min, newData);

            if (max == null)
                max = new StoredData(newData);
            else
                max = StoredData.Max(max, newData);

            // Length is the summed absolute change between consecutive rows and starts at 0 on the
            // first row, when last is still unset. Raw X values 0.1, 0.4, 0.2 give 0 + 0.3 + 0.2 =
            // 0.5.
            if (length == null)
                length = new StoredData(Vector2.zero, Vector2.zero, LogicalModifiers.Zero);
            else
                length = length + StoredData.Abs(newData - last);

            // Stored as a copy so that the next row's difference is taken against this row.
            last = new StoredData(newData);

            return line;
        }
        /// <summary>
        /// Builds the Average, Amplitude and Length rows with one value per selected column, in
        /// header order; for MotionVR the order is pitch, roll, heave to match the header rather
        /// than the field order of StoredData.
        /// </summary>
        private string[] GetFormulasLines(int dataCount)
        {
            string[] formulasLines = {
                "Average;",
                "Amplitude;",
                "Length;"
            };
            // With no rows written, each summary row holds only its title.
            if (average == null) // stopped before the first line was written
                return formulasLines;
            if (_recordStaticVRRawData)
            {
                formulasLines[0] += "" + average.StaticVRRawX + ";" +
                    "" + average.StaticVRRawY + ";";
                // Amplitude is max minus min per channel, e.g. a range of -0.2 to 0.5 gives 0.7.
                formulasLines[1] += (max - min).StaticVRRawX + ";" +
                    (max - min).StaticVRRawY + ";";
                formulasLines[2] += "" + length.StaticVRRawX + ";" +
                    "" + length.StaticVRRawY + ";";
            }
            if (_recordStaticVRSmoothData)
            {
                formulasLines[0] += "" + average.StaticVRSmoothedX + ";" +
                   "" + average.StaticVRSmoothedY + ";";
                formulasLines[1] += (max - min).StaticVRSmoothedX + ";" +
                    (max - min).StaticVRSmoothedY + ";";
                formulasLines[2] += "" + length.StaticVRSmoothedX + ";" +
                    "" + length.StaticVRSmoothedY + ";";
            }
            if (_recordMotionVRData)
            {
                formulasLines[0] += "" + average.MotionVRPitch + ";" +
                    "" + average.MotionVRRoll + ";" +
                    "" + average.MotionVRHeave + ";";
                formulasLines[1] += (max - min).MotionVRPitch + ";" +
                    (max - min).MotionVRRoll + ";" +
                    (max - min).MotionVRHeave + ";";
                formulasLines[2] += "" + length.MotionVRPitch + ";" +
                    "" + length.MotionVRRoll + ";" +
                    "" + length.MotionVRHeave + ";";
            }
            return formulasLines;
        }

        // Recording functions for external access

        // This function needs parameters set by the caller because :
        // - Session start point (when the next session starts on next scene, the recording need to stop on scene leave, before starting)
        // - Record duration configuration (the next session can have different options to record
        // - File path, serie, etc...
        // Different session configurations
        public void StartRecording(string path, bool StaticVRRawData, bool StaticVRSmoothData, bool MotionVRData)
        {
            // Any exception while opening the file or writing the preamble is logged and leaves
            // the writer null, so IsRecording reports false and Update writes nothing.
            try
            {
                dataUsedToAverage = 0;
                _recordStaticVRRawData = StaticVRRawData;
                _recordStaticVRSmoothData = StaticVRSmoothData;
                _recordMotionVRData = MotionVRData;

                // An empty path stores the options but opens no file, so no recording starts.
                if (path == string.Empty)
                    return;

                _filePath = path;

                // If recording file doesn't exist, create it
                if (!File.Exists(_filePath))
                {
                    // File.Create returns an open stream, which is closed at once so the
                    // StreamWriter below can open the file.
                    FileStream newFileStream = File.Create(_filePath);
                    newFileStream.Close();
                }

                if (File.Exists(_filePath))
                {
                    // The StreamWriter constructor that takes a path replaces any existing content
                    // of the file rather than appending to it.
                    _streamWriter = new StreamWriter(_filePath);
                }

                _startRecordingTime = DateTime.Now;
                _streamWriter.WriteLine("======================================================================================");
                // The start time uses a 12-hour clock with an AM/PM marker.
                _streamWriter.WriteLine("Recording started at " + _startRecordingTime.ToString("yyyy.MM.dd - hh:mm:ss tt"));
                _streamWriter.WriteLine("Extract from Solvira software : " + Application.productName);
                _streamWriter.WriteLine("On the computer : " + SystemInfo.deviceName + "(" + SystemInfo.deviceUniqueIdentifier + ")");
                _streamWriter.WriteLine("======================================================================================");

                _streamWriter.WriteLine("Recording options :");
                _streamWriter.WriteLine("Record StaticVR raw data = " + (StaticVRRawData == true ? "Enabled" : "Disabled"));
                _streamWriter.WriteLine("Record StaticVR smoothed data = " + (StaticVRSmoothData == true ? "Enabled" : "Disabled"));
                _streamWriter.WriteLine("Record MotionVR data = " + (MotionVRData == true ? "Enabled" : "Disabled"));
                _streamWriter.WriteLine("======================================================================================");

                // Writing header
                _streamWriter.WriteLine(GetHeaderLine());

                Debug.Log("<color=#cc0000><b>[DataRecorder]</b></color> Start recording data on file " + _filePath);
                // The row counter restarts only after the header is written, so it counts data
                // rows alone.
                _dataCount = 0;
            }
            catch (Exception ex)
            {
                Debug.LogException(ex);
                _streamWriter = null;
            }
        }
        public void StopRecording()
        {
            // Does nothing when no file is open, so a second call, such as the one from
            // OnApplicationQuit after a manual stop, writes nothing.
            if (_streamWriter != null)
            {
                _streamWriter.WriteLine("======================================================================================");
                foreach (string s in GetFormulasLines(_dataCount - 1)) // Count - 1 because the last iteration is never done (stop the recording)
                    _streamWriter.WriteLine(s);
                // The Frequency row is filled from a fresh zero record, so each selected column
                // reads 0.
                StoredData nullData = new StoredData(Vector2.zero, Vector2.zero, LogicalModifiers.Zero);
                string frequency = "Frequency;";
                if (_recordStaticVRRawData)
                    frequency += "" + nullData.StaticVRRawX + ";" + nullData.StaticVRRawY + ";";
                if (_recordStaticVRSmoothData)
                    frequency += "" + nullData.StaticVRSmoothedX + ";" + nullData.StaticVRSmoothedY + ";";
                if (_recordMotionVRData)
                    frequency += "" + nullData.MotionVRPitch + ";" + nullData.MotionVRRoll + ";" + nullData.MotionVRHeave + ";";
                _streamWriter.WriteLine(frequency);
                _streamWriter.WriteLine("======================================================================================");
                _streamWriter.WriteLine("End of recording.");
                _streamWriter.WriteLine("Copyright Solvira | All rights reserved | https://platform-vendor.example/en/legal-mentions/");
                _streamWriter.WriteLine("======================================================================================");
                // Closing flushes the file; clearing the writer then stops Update from writing
                // rows and makes IsRecording return false.
                _streamWriter.Close();
                _streamWriter = null;
                Debug.Log("<color=#cc0000><b>[DataRecorder]</b></color> Stop recording");
            }
        }

        // Access to main interface
        public static DataRecorder GetSingleton()
        {
            // Uses Unity's null comparison, so a destroyed recorder counts as missing; a scene
            // search comes first, then a new GameObject. AddComponent runs Awake at once, which
            // also sets _instance.
            if (_instance == null)
            {
                _instance = FindObjectOfType<DataRecorder>();

                if (_instance == null)
                {
                    GameObject gameObject = new GameObject();
                    gameObject.name = "[Generated] DataRecorder";
                    _instance = gameObject.AddComponent<DataRecorder>();
                }
            }

            return _instance;
        }

        // Check if currently recording
        // Useful to check if recording already started before starting another one
        public bool IsRecording()
        {
            return _streamWriter != null;
        }
        /// <summary>
        /// Finishes an open recording with its summary and footer when the application quits.
        /// </summary>
        private void OnApplicationQuit()
        {
            StopRecording();
        }
    }
}
