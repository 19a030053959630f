/*
 * Holds the StaticVR user settings and saves them as JSON in StaticVR.settings under the Solvira
 * data folder. It also defines the four-value force sample type that the settings use.
 * LoadUserSettings reads or creates that file, stores the result in the static userSettings field,
 * and then passes it to Tare.Load. Tare.Load overwrites both baselines from a separate tare file,
 * so the tare file wins when both files exist. A MonoBehaviour keeps the first instance registered
 * and activates the manager at the end of its first frame.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.IO;
using Solvira.Correctif;

namespace LorreNix.PlatformPackage.StaticVR
{
    [System.Serializable]
    public class StaticVR_UserSettings
    {
        /// <summary>
        /// Set by LoadUserSettings; SaveUserSettings writes whatever this holds when it is called.
        /// </summary>
        public static StaticVR_UserSettings userSettings = null;

        public string leftCOMPortName = string.Empty;
        public string rightCOMPortName = string.Empty;

        public float minimalWeight = 5.0f;
        /// <summary>
        /// Public so JsonUtility serializes them; the properties below are not serialized and only
        /// guard reads against null.
        /// </summary>
        public TickInformation leftBaseline;
        public TickInformation rightBaseline;

        /// <summary>
        /// On first read of a null field, creates and stores a zeroed baseline, so callers of the
        /// property never get null; the raw field gives no such guarantee.
        /// </summary>
        public TickInformation LeftBaseline
        {
            get
            {
                if (leftBaseline == null) leftBaseline = new TickInformation();
                return leftBaseline;
            }
            set => leftBaseline = value;
        }

        public TickInformation RightBaseline
        {
            get
            {
                if (rightBaseline == null) rightBaseline  = new TickInformation();
                return rightBaseline;
            }
            set => rightBaseline = value;
        }

        /// <summary>
        /// If the file exists but cannot be parsed, a default instance is used and the file is left
        /// untouched. If the file is missing, the manager's current settings are adopted and
        /// written out as a new file.
        /// </summary>
        public static StaticVR_UserSettings LoadUserSettings()
        {
            string folder = ProgramFinder.GetSolviraDataFolder();

            if (File.Exists(folder + "/StaticVR.settings"))
            {
                try
                {
                    userSettings = JsonUtility.FromJson<StaticVR_UserSettings>(File.ReadAllText(folder + "/StaticVR.settings"));
                }
                catch (System.Exception) { userSettings = null; }

                // FromJson can throw on malformed text; either that or a null result falls back to
                // a fresh default object, so Tare.Load never receives null from this path.
                if (userSettings == null) userSettings = new StaticVR_UserSettings();

                Debug.Log("<color=#0BA8E8><b>[StaticVR]</b></color> Settings loaded from " + folder + "/StaticVR.settings");
            }
            else
            {
                userSettings = StaticVR_Manager.instance.userSettings;

                if (Directory.Exists(folder))
                {
                    // File.Create leaves the file open, and closing it lets WriteAllText below
                    // open the same path.
                    FileStream fileStream = File.Create(folder + "/StaticVR.settings");
                    if (fileStream != null) fileStream.Close();

                    if (File.Exists(folder + "/StaticVR.settings"))
                    {
                        Debug.Log("<color=#0BA8E8><b>[StaticVR]</b></color> Settings created at " + folder + "/StaticVR.settings");

                        File.WriteAllText(folder + "/StaticVR.settings", JsonUtility.ToJson(userSettings));
                    }
                    else Debug.Log("<color=#0BA8E8><b>[StaticVR]</b></color> Can't create file at " + folder + "/StaticVR.settings");
                }
                else Debug.Log("<color=#0BA8E8><b>[StaticVR]</b></color> Can't find directory at " + folder);
            }

            // Runs on every path, so tare-file baselines replace any read from StaticVR.settings
            // or taken from the manager; Tare.Load logs its errors instead of throwing.
            Tare.Load(userSettings);

            return userSettings;
        }

        /// <summary>
        /// Writes only StaticVR.settings, since the tare file is written separately by Tare.Save.
        /// An existing file is overwritten, and write errors are not caught here.
        /// </summary>
        public static void SaveUserSettings()
        {
            string folder = ProgramFinder.GetSolviraDataFolder();

            if (File.Exists(folder + "/StaticVR.settings"))
            {
                File.WriteAllText(folder + "/StaticVR.settings", JsonUtility.ToJson(userSettings));

                if (StaticVR_Manager.instance.Verbose) Debug.Log("<color=#0BA8E8><b>[StaticVR]</b></color> Settings saved to " + folder + "/StaticVR.settings");
            }
            else
            {
                if (Directory.Exists(folder))
                {
                    FileStream fileStream = File.Create(folder + "/StaticVR.settings");
                    if (fileStream != null) fileStream.Close();

                    if (File.Exists(folder + "/StaticVR.settings"))
                    {
                        if (StaticVR_Manager.instance.Verbose) Debug.Log("<color=#0BA8E8><b>[StaticVR]</b></color> Settings created at " + folder + "/StaticVR.settings");

                        File.WriteAllText(folder + "/StaticVR.settings", JsonUtility.ToJson(userSettings));
                    }
                    else Debug.Log("<color=#0BA8E8><b>[StaticVR]</b></color> Can't create file at " + folder + "/StaticVR.settings");
                }
                else Debug.Log("<color=#0BA8E8><b>[StaticVR]</b></color> Can't find directory at " + folder);
            }
        }
    }

    /// <summary>
    /// One sample of four values (front and rear, left and right) with the time it was built.
    /// </summary>
    [System.Serializable]
    public class TickInformation
    {
        /// <summary>
        /// Read by GetInformationAge against DateTime.Now. The copy and explicit-time constructors
        /// carry a given time; the others stamp the current time, except for the hex constructor's
        /// early return.
        /// </summary>
        public System.DateTime receptionTime;

        public float value_FrontLeft;
        public float value_FrontRight;
        public float value_RearLeft;
        public float value_RearRight;

        public TickInformation()
        {
            receptionTime = System.DateTime.Now;

            value_FrontLeft = 0.0f;
            value_FrontRight = 0.0f;
            value_RearLeft = 0.0f;
            value_RearRight = 0.0f;
        }

        public TickInformation(float value_FrontLeft, float value_FrontRigth, float value_RearLeft, float value_RearRigth)
        {
            this.receptionTime = System.DateTime.Now;

            this.value_FrontLeft = value_FrontLeft;
            this.value_FrontRight = value_FrontRigth;
            this.value_RearLeft = value_RearLeft;
            this.value_RearRight = value_RearRigth;
        }

        public TickInformation(System.DateTime receptionTime, float value_FrontLeft, float value_FrontRigth, float value_RearLeft, float value_RearRigth)
        {
            this.receptionTime = receptionTime;

            this.value_FrontLeft = value_FrontLeft;
            this.value_FrontRight = value_FrontRigth;
            this.value_RearLeft = value_RearLeft;
            this.value_RearRight = value_RearRigth;
        }

        public TickInformation(TickInformation tickInformation)
        {
            this.receptionTime = tickInformation.receptionTime;

            this.value_FrontLeft = tickInformation.value_FrontLeft;
            this.value_FrontRight = tickInformation.value_FrontRight;
            this.value_RearLeft = tickInformation.value_RearLeft;
            this.value_RearRight = tickInformation.value_RearRight;
        }

        /// <summary>
        /// Needs at least 17 entries because the highest range read is entries 14 to 16. With
        /// fewer, it returns early, leaving all values at 0 and receptionTime at DateTime.MinValue,
        /// so GetInformationAge reports a huge age. Each corner joins three consecutive entries
        /// into one hex number and divides it by 10000. For example, "01","86","A0" gives 0x0186A0
        /// = 100000, which is stored as 10.0. Front-left uses entries 14-16, front-right 11-13,
        /// rear-left 5-7 and rear-right 8-10.
        /// </summary>
        public TickInformation(List<string> hexList)
        {
            if (hexList.Count < 17) return;

            receptionTime = System.DateTime.Now;

            this.value_FrontLeft = GetValueFromInformation(hexList, 14, 3) / 10000.0f;
            this.value_FrontRight = GetValueFromInformation(hexList, 11, 3) / 10000.0f;
            this.value_RearLeft = GetValueFromInformation(hexList, 5, 3) / 10000.0f;
            this.value_RearRight = GetValueFromInformation(hexList, 8, 3) / 10000.0f;
        }

        /// <summary>
        /// Concatenates count entries from startIndex and parses them as hexadecimal. A non-hex
        /// entry throws FormatException and a value beyond int range throws OverflowException, and
        /// either propagates out of the constructor.
        /// </summary>
        int GetValueFromInformation(List<string> information, int startIndex, int count)
        {
            return int.Parse(string.Join(string.Empty, information.GetRange(startIndex, count)), System.Globalization.NumberStyles.HexNumber);
        }

        public float GetInformationAge()
        {
            return (float)(System.DateTime.Now - receptionTime).TotalSeconds;
        }

        /// <summary>
        /// Adds corner by corner. A null operand yields a zeroed sample instead of null, and every
        /// result is stamped with the current time rather than either operand's time.
        /// </summary>
        public static TickInformation operator +(TickInformation t, TickInformation u)
        {
            if (t == null || u == null) return new TickInformation();
            return new TickInformation(t.value_FrontLeft + u.value_FrontLeft, t.value_FrontRight + u.value_FrontRight, t.value_RearLeft + u.value_RearLeft, t.value_RearRight + u.value_RearRight);
        }

        public static TickInformation operator -(TickInformation t, TickInformation u)
        {
            if (t == null || u == null) return new TickInformation();
            return new TickInformation(t.value_FrontLeft - u.value_FrontLeft, t.value_FrontRight - u.value_FrontRight, t.value_RearLeft - u.value_RearLeft, t.value_RearRight - u.value_RearRight);
        }

        public static TickInformation operator *(TickInformation t, float n)
        {
            if (t == null) return new TickInformation();
            return new TickInformation(t.value_FrontLeft * n, t.value_FrontRight * n, t.value_RearLeft * n, t.value_RearRight * n);
        }

        /// <summary>
        /// Multiplies by the reciprocal, so dividing by 0 makes nonzero values ±infinity and zero
        /// values NaN.
        /// </summary>
        public static TickInformation operator /(TickInformation t, float n)
        {
            if (t == null) return new TickInformation();
            return t * (1.0f / n);
        }

        public static TickInformation operator *(float n, TickInformation t)
        {
            if (t == null) return new TickInformation();
            return new TickInformation(t.value_FrontLeft * n, t.value_FrontRight * n, t.value_RearLeft * n, t.value_RearRight * n);
        }

        public override string ToString()
        {
            // Doubled braces are literal, giving for example TickInformation{1,2,3,4}.
            return $"TickInformation{{{value_FrontLeft},{value_FrontRight},{value_RearLeft},{value_RearRight}}}";
        }
    }

    public class StaticVR_Controller : MonoBehaviour
    {
        public static StaticVR_Controller instance = null;

        public bool activeOnStart = true;

        public static StaticVR_Inputs Input => StaticVR_Manager.Input;

        /// <summary>
        /// Only the first instance registers; a later duplicate keeps running but does not replace
        /// it.
        /// </summary>
        private void Awake()
        {
            if (instance == null || instance == this)
            {
                instance = this;
            }
        }

        private void Start()
        {
            if (activeOnStart)
            {
                StartCoroutine(DelayedStart());
            }
        }

        /// <summary>
        /// Defers StaticVR_Manager.Activate to the end of the frame instead of running it inside
        /// Start.
        /// </summary>
        IEnumerator DelayedStart()
        {
            yield return new WaitForEndOfFrame();
            StaticVR_Manager.Activate();
        }
    }
}
