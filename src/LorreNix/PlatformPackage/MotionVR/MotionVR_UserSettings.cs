/*
 * Holds the chosen platform type and serial port number and keeps them as JSON in a
 * MotionVR.settings file inside the folder ProgramFinder returns. LoadUserSettings fills the
 * static userSettings from that file. With no file, it adopts the manager's userSettings and
 * writes it out. SaveUserSettings writes userSettings back. GetPlatformType reads the static copy,
 * so it depends on an earlier load.
 */
using System;
using System.IO;
using System.IO.Ports;
using System.Linq;
using UnityEngine;
using static LorreNix.PlatformPackage.MotionVR.MotionVR_Manager;

namespace LorreNix.PlatformPackage.MotionVR
{
	[Serializable]
	public class MotionVR_UserSettings
	{
		public static MotionVR_UserSettings userSettings;
		public PlatformType platformType;
		/// <summary>
		/// -1 means no port. The P5MP system refuses any index of 0 or below.
		/// </summary>
		public int COMIndex = -1;


		/// <summary>
		/// The leading slash is needed because the name is appended straight to the folder path.
		/// </summary>
		private static string motionVRSettingsFile = "/MotionVR.settings";

		public static PlatformType GetPlatformType()
		{
			if (userSettings == null)
			{
				Debug.LogError("<color=#FF7A00><b>[MotionVR]</b></color> GetPlatformType: Invalid MotionVR_UserSettings instance");
				return PlatformType.None;
			}
			return userSettings.platformType;
		}

		public static MotionVR_UserSettings LoadUserSettings()
		{
			string dataFolderPath = ProgramFinder.GetSolviraDataFolder();
			if (File.Exists(dataFolderPath + motionVRSettingsFile))
			{
				try
				{
					// A parse exception and a null result both fall back to a new object with
					// default values.
					userSettings = JsonUtility.FromJson<MotionVR_UserSettings>(File.ReadAllText(dataFolderPath + motionVRSettingsFile));
				}
				catch (Exception)
				{
					userSettings = null;
				}
				if (userSettings == null)
				{
					userSettings = new MotionVR_UserSettings();
				}
				Debug.Log("<color=#FF7A00><b>[MotionVR]</b></color> Settings loaded from " + dataFolderPath + motionVRSettingsFile);
			}
			else
			{
				// This is the manager's own object, not a copy, so later edits through either
				// reference are seen by both.
				userSettings = MotionVR_Manager.instance.userSettings;
				if (Directory.Exists(dataFolderPath))
				{
					FileStream file = File.Create(dataFolderPath + motionVRSettingsFile);
					// The handle from File.Create is closed before WriteAllText reopens the path.
					file?.Close();
					if (File.Exists(dataFolderPath + motionVRSettingsFile))
					{
						Debug.Log("<color=#FF7A00><b>[MotionVR]</b></color> Settings created at " + dataFolderPath + motionVRSettingsFile);
						File.WriteAllText(dataFolderPath + motionVRSettingsFile, JsonUtility.ToJson(userSettings));
					}
					else
					{
						Debug.Log("<color=#FF7A00><b>[MotionVR]</b></color> Can't create file at " + dataFolderPath + motionVRSettingsFile);
					}
				}
				else
				{
					Debug.Log("<color=#FF7A00><b>[MotionVR]</b></color> Can't find directory at " + dataFolderPath);
				}
			}

			return userSettings;
		}

		/// <summary>
		/// Uses the same create-then-write steps as the no-file branch of LoadUserSettings. Without
		/// the data folder, nothing is written; the problem is only logged.
		/// </summary>
		public static void SaveUserSettings()
		{
			string dataFolderPath = ProgramFinder.GetSolviraDataFolder();
			if (File.Exists(dataFolderPath + motionVRSettingsFile))
			{
				File.WriteAllText(dataFolderPath + motionVRSettingsFile, JsonUtility.ToJson(userSettings));
				Debug.Log("<color=#FF7A00><b>[MotionVR]</b></color> Settings saved to " + dataFolderPath + motionVRSettingsFile);
			}
			else if (Directory.Exists(dataFolderPath))
			{
				FileStream file = File.Create(dataFolderPath + motionVRSettingsFile);
				file?.Close();
				if (File.Exists(dataFolderPath + motionVRSettingsFile))
				{
					Debug.Log("<color=#FF7A00><b>[MotionVR]</b></color> Settings created at " + dataFolderPath + motionVRSettingsFile);
					File.WriteAllText(dataFolderPath + motionVRSettingsFile, JsonUtility.ToJson(userSettings));
				}
				else
				{
					Debug.Log("<color=#FF7A00><b>[MotionVR]</b></color> Can't create file at " + dataFolderPath + motionVRSettingsFile);
				}
			}
			else
			{
				Debug.Log("<color=#FF7A00><b>[MotionVR]</b></color> Can't find directory at " + dataFolderPath);
			}

		}
	}
}
