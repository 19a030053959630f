/*
 * Locates an installed program through the shortcuts in the common Start Menu, then uses its
 * install folder to find a data folder path. FindByDisplayName resolves each matching shortcut
 * with the Windows Script Host COM library and returns the first target that exists.
 * GetSolviraDataFolder reads a one-line path file next to that target. It falls back to a fixed
 * folder under LocalLow.
 */
using System.IO;

using UnityEngine;

public class ProgramFinder : MonoBehaviour
{
    public static string FindByDisplayName(string name)
    {
        // An empty string means "not found", both here and when no shortcut matches; callers
        // compare against string.Empty.
        if (!Directory.Exists(System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonStartMenu))) return string.Empty;
        DirectoryInfo dInfo = new DirectoryInfo(System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonStartMenu));
        // Matches every file whose name contains the given text, searching all subfolders.
        FileInfo[] files = dInfo.GetFiles("*" + name + "*", SearchOption.AllDirectories);
        foreach (FileInfo shortcutFile in files)
        {
            if (File.Exists(shortcutFile.FullName))
            {
                IWshRuntimeLibrary.WshShell wshShell = new IWshRuntimeLibrary.WshShellClass();
                IWshRuntimeLibrary.IWshShortcut shortcut = (IWshRuntimeLibrary.IWshShortcut)wshShell.CreateShortcut(shortcutFile.FullName);
                // Shortcuts whose target no longer exists are skipped, so the next match gets a
                // chance.
                if (File.Exists(shortcut.TargetPath))
                {
                    return shortcut.TargetPath;
                }
            }
        }
        return string.Empty;
    }

    public static string GetSolviraDataFolder()
    {
        string[] programNames =
        {
            "GestionPatient"
        };

        foreach (string programName in programNames)
        {
            string path = FindByDisplayName(programName);

            // The first listed program that is found decides the result, because every branch
            // inside returns.
            if (path != string.Empty)
            {
                FileInfo fileInfo = new FileInfo(path);
                DirectoryInfo directoryInfo = fileInfo.Directory;

                // GPData setup file
                if (File.Exists(directoryInfo.FullName + "/GPData.path"))
                {
                    // When both path files exist, this one wins, since its branch returns before
                    // the second file is checked.
                    using (StreamReader sr = new StreamReader(directoryInfo.FullName + "/GPData.path"))
                    {
                        string line = sr.ReadToEnd().Trim();
                        // An empty file, or a path to a folder that does not exist, gives the
                        // default folder instead.
                        if (line != null && line != string.Empty && Directory.Exists(line))
                        {
                            return line;
                        }
                        else
                        {
                            // ApplicationData is the roaming folder on Windows, so going up one
                            // level reaches its LocalLow sibling.
                            return System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData) + "/../LocalLow/Solvira/GPData";
                        }
                    }
                }

                // SolviraData setup file
                if (File.Exists(directoryInfo.FullName + "/SolviraData.path"))
                {
                    using (StreamReader sr = new StreamReader(directoryInfo.FullName + "/SolviraData.path"))
                    {
                        string line = sr.ReadToEnd().Trim();
                        if (line != null && line != string.Empty && Directory.Exists(line))
                        {
                            return line;
                        }
                        else
                        {
                            return System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData) + "/../LocalLow/Solvira/SolviraData";
                        }
                    }
                }

                // The program was found but has neither path file next to it, so the default
                // folder is returned.
                return System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData) + "/../LocalLow/Solvira/GPData";
            }
        }

        return System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData) + "/../LocalLow/Solvira/GPData";
    }
}
