// Stands in for the Windows Script Host COM interop (IWshRuntimeLibrary): Windows shortcuts cannot be read here, so a shortcut's target is a symbolic link's target.
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;

namespace IWshRuntimeLibrary
{
    public interface WshShell
    {
        object CreateShortcut(string PathLink);
    }

    public class WshShellClass : WshShell
    {
        public virtual object CreateShortcut(string PathLink)
        {
            return new SymbolicLinkShortcut(PathLink);
        }
    }

    public interface IWshShortcut
    {
        string TargetPath { get; }
    }

    internal class SymbolicLinkShortcut : IWshShortcut
    {
        [DllImport("libc", SetLastError = true)]
        private static extern IntPtr readlink(string path, byte[] buf, IntPtr bufsiz);

        private readonly string _path;

        public SymbolicLinkShortcut(string path)
        {
            _path = path;
        }

        /// <summary>
        /// The full path the symbolic link points to (a relative target is taken from the link's
        /// folder), or an empty string when the path is not a symbolic link.
        /// </summary>
        public string TargetPath
        {
            get
            {
                byte[] buffer = new byte[4096];
                long length = (long)readlink(_path, buffer, (IntPtr)buffer.Length);
                if (length <= 0)
                    return string.Empty;
                string target = Encoding.UTF8.GetString(buffer, 0, (int)length);
                return Path.GetFullPath(Path.Combine(Path.GetDirectoryName(Path.GetFullPath(_path)), target));
            }
        }
    }
}
