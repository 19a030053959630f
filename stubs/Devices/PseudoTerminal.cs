// Stands in for the serial cable of a device: the master side of a pseudo-terminal, its slave linked at the device's port name.
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;

namespace Devices
{
    /// <summary>
    /// The device's end of a pseudo-terminal. The program opens the slave through a symbolic link
    /// (e.g. /dev/ttyUSB0); the device reads and writes the master. While no program has the slave
    /// open, the master reads fail with EIO (or poll reports POLLHUP), and what the device writes
    /// stays queued for the next program that opens the slave.
    /// </summary>
    public sealed class PseudoTerminal : IDisposable
    {
        private const int O_RDWR = 2;
        private const int O_NOCTTY = 0x100;
        private const int O_NONBLOCK = 0x800;
        private const int F_GETFL = 3;
        private const int F_SETFL = 4;
        private const int TCSANOW = 0;
        private const int TCIFLUSH = 0;
        private const int EINTR = 4;
        private const int EIO = 5;
        private const int EAGAIN = 11;
        private const short POLLIN = 0x1;

        [StructLayout(LayoutKind.Sequential)]
        private struct PollFd
        {
            public int fd;
            public short events;
            public short revents;
        }

        [DllImport("libc", SetLastError = true)] private static extern int posix_openpt(int flags);
        [DllImport("libc", SetLastError = true)] private static extern int grantpt(int fd);
        [DllImport("libc", SetLastError = true)] private static extern int unlockpt(int fd);
        [DllImport("libc", SetLastError = true)] private static extern int ptsname_r(int fd, byte[] buf, IntPtr buflen);
        [DllImport("libc", SetLastError = true)] private static extern int tcgetattr(int fd, byte[] termios);
        [DllImport("libc")] private static extern void cfmakeraw(byte[] termios);
        [DllImport("libc", SetLastError = true)] private static extern int tcsetattr(int fd, int optionalActions, byte[] termios);
        [DllImport("libc", SetLastError = true)] private static extern int tcflush(int fd, int queueSelector);
        [DllImport("libc", SetLastError = true)] private static extern int fcntl(int fd, int cmd, int arg);
        [DllImport("libc", SetLastError = true)] private static extern int open(string path, int flags);
        [DllImport("libc", SetLastError = true)] private static extern IntPtr read(int fd, byte[] buf, IntPtr count);
        [DllImport("libc", SetLastError = true)] private static extern IntPtr write(int fd, byte[] buf, IntPtr count);
        [DllImport("libc", SetLastError = true)] private static extern int close(int fd);
        [DllImport("libc", SetLastError = true)] private static extern int poll([In, Out] PollFd[] fds, UIntPtr nfds, int timeout);
        [DllImport("libc", SetLastError = true)] private static extern int symlink(string target, string linkPath);
        [DllImport("libc", SetLastError = true)] private static extern int unlink(string path);
        [DllImport("libc", SetLastError = true)] private static extern IntPtr readlink(string path, byte[] buf, IntPtr bufsiz);

        private int _master = -1;
        private bool _closed;
        private readonly object _writeLock = new object();

        /// <summary>Path of the slave, e.g. /dev/pts/3.</summary>
        public string SlaveName { get; private set; }

        /// <summary>Path of the symbolic link to the slave, e.g. /dev/ttyUSB0; removed by Dispose.</summary>
        public string LinkPath { get; private set; }

        /// <summary>Opens a master in raw mode and links linkPath to its slave (a stale link there is replaced).</summary>
        public PseudoTerminal(string linkPath)
        {
            _master = posix_openpt(O_RDWR | O_NOCTTY);
            if (_master < 0)
                throw Error("posix_openpt");
            if (grantpt(_master) != 0)
                throw Error("grantpt");
            if (unlockpt(_master) != 0)
                throw Error("unlockpt");

            byte[] name = new byte[256];
            int result = ptsname_r(_master, name, (IntPtr)name.Length);
            if (result != 0)
                throw new IOException("ptsname_r failed: error " + result);
            SlaveName = Encoding.ASCII.GetString(name, 0, Array.IndexOf(name, (byte)0));

            // Raw mode (settings of a pseudo-terminal are the slave's, set here through the master):
            // no echo of what the device writes back to the device, no line editing, no translation.
            byte[] termios = new byte[256];
            if (tcgetattr(_master, termios) != 0)
                throw Error("tcgetattr");
            cfmakeraw(termios);
            if (tcsetattr(_master, TCSANOW, termios) != 0)
                throw Error("tcsetattr");

            // Non-blocking writes: what a program leaves unread past the kernel's buffer is lost, as on a cable.
            fcntl(_master, F_SETFL, fcntl(_master, F_GETFL, 0) | O_NONBLOCK);

            LinkPath = linkPath;
            if (LinkTarget(linkPath) != null)
                unlink(linkPath);
            else if (File.Exists(linkPath) || Directory.Exists(linkPath))
                throw new IOException(linkPath + " exists and is not a symbolic link: not replaced");
            if (symlink(SlaveName, linkPath) != 0)
                throw Error("symlink " + linkPath);
        }

        /// <summary>
        /// Waits up to timeoutMs for bytes from the program and reads them. Returns 0 when nothing came,
        /// and -1 (after sleeping timeoutMs) while no program has the slave open: the master then fails
        /// with EIO. When the program closes the slave, what it left unread is dropped, as a serial port
        /// does; otherwise the next program to open it would first read those stale bytes.
        /// </summary>
        public int Read(byte[] buffer, int timeoutMs)
        {
            PollFd[] fds = { new PollFd { fd = _master, events = POLLIN } };
            int ready = poll(fds, (UIntPtr)1, timeoutMs);
            if (ready <= 0)
            {
                _closed = false; // no hang-up: the slave is open (or was never opened)
                return 0;
            }
            long count = -1;
            int errno = EIO;
            if ((fds[0].revents & POLLIN) != 0)
            {
                count = read(_master, buffer, (IntPtr)buffer.Length).ToInt64();
                errno = Marshal.GetLastWin32Error();
            }
            if (count >= 0)
            {
                _closed = false;
                return (int)count;
            }
            if (errno == EAGAIN || errno == EINTR)
                return 0;
            if (errno != EIO)
                throw new IOException("read on " + SlaveName + " failed: errno " + errno);
            if (!_closed)
            {
                _closed = true;
                DiscardUnread();
            }
            Thread.Sleep(timeoutMs);
            return -1;
        }

        /// <summary>Writes bytes for the program. Returns false when they did not fit (nobody reads them).</summary>
        public bool Write(byte[] data)
        {
            lock (_writeLock)
            {
                return write(_master, data, (IntPtr)data.Length).ToInt64() == data.Length;
            }
        }

        /// <summary>
        /// Drops what the device wrote and the program did not read. tcflush on the master does not
        /// reach the slave's input queue, so the slave is opened for a moment and flushed from there.
        /// </summary>
        private void DiscardUnread()
        {
            lock (_writeLock)
            {
                int slave = open(SlaveName, O_RDWR | O_NOCTTY | O_NONBLOCK);
                if (slave >= 0)
                {
                    tcflush(slave, TCIFLUSH);
                    close(slave);
                }
            }
        }

        /// <summary>Removes the link and closes the master.</summary>
        public void Dispose()
        {
            if (LinkPath != null && LinkTarget(LinkPath) == SlaveName)
                unlink(LinkPath);
            LinkPath = null;
            if (_master >= 0)
                close(_master);
            _master = -1;
        }

        private static string LinkTarget(string path)
        {
            byte[] target = new byte[256];
            long length = readlink(path, target, (IntPtr)target.Length).ToInt64();
            return length < 0 ? null : Encoding.ASCII.GetString(target, 0, (int)length);
        }

        private static IOException Error(string what)
        {
            return new IOException(what + " failed: errno " + Marshal.GetLastWin32Error());
        }
    }
}
