// Stands in for the Standalone File Browser asset: SFB.StandaloneFileBrowser.OpenFolderPanel (no dialog can open here: the folder is typed in the terminal).
using System;
using System.IO;

namespace SFB
{
    public class StandaloneFileBrowser
    {
        /// <summary>
        /// Prints the title and takes the next line typed in the terminal as the folder. A folder
        /// that does not exist (or no line) is a cancel: an empty array.
        /// </summary>
        public static string[] OpenFolderPanel(string title, string directory, bool multiselect)
        {
            Console.WriteLine(title);
            string line = Console.In.ReadLine();
            if (line == null)
                return new string[0];
            line = line.Trim();
            if (line.Length == 0 || !Directory.Exists(line))
                return new string[0];
            return new[] { line };
        }
    }
}
