// Stands in for a K-Force plate (left or right) on its serial port: answers its name and streams the four loads.
using System;
using System.Diagnostics;
using System.Threading;
using LorreNix.PlatformPackage.StaticVR;

namespace Devices
{
    /// <summary>
    /// A force plate on a pseudo-terminal linked at a port name. It reads one-byte commands
    /// (StaticVRByteCode): GET_NAME answers the ASCII name ("KFORCEPlateL0001" / "KFORCEPlateR0001"),
    /// START_DATAFLOW streams frames at 75 per second until STOP_DATAFLOW; the raw 9 sent once both plates are found gets the name too; other bytes are ignored.
    /// A frame is FF FF FE, two counter bytes that are never FF, then rear-left, rear-right, front-right,
    /// front-left, each 3 bytes big-endian of kg * 10000 (17 bytes). Closing the port stops the data flow.
    /// </summary>
    public class ForcePlate : Device
    {
        public const int FramesPerSecond = 75;
        public const int FrameLength = 17;

        /// <summary>Loads are kept within 0..1000 kg: the top byte of a value stays below FE, so FF FF FE never shows inside a frame.</summary>
        public const double MaxLoad = 1000.0;

        private readonly object _loadsLock = new object();
        private double _rearLeft, _rearRight, _frontRight, _frontLeft;
        private volatile bool _streaming;
        private long _framesSent;

        public ForcePlate(string linkPath, bool left, string serial = "0001") : base(linkPath)
        {
            Left = left;
            Name = (left ? "KFORCEPlateL" : "KFORCEPlateR") + serial;
        }

        public bool Left { get; private set; }

        /// <summary>The name answered to GET_NAME.</summary>
        public string Name { get; private set; }

        /// <summary>True between START_DATAFLOW and STOP_DATAFLOW.</summary>
        public bool Streaming { get { return _streaming; } }

        /// <summary>Frames written to the port (the frame counter).</summary>
        public long FramesSent { get { return Interlocked.Read(ref _framesSent); } }

        /// <summary>Called with a line for each command received (null: silent).</summary>
        public Action<string> Log { get; set; }

        /// <summary>Sets the four loads in kg; may be called from any thread while running.</summary>
        public void SetLoads(double rearLeft, double rearRight, double frontRight, double frontLeft)
        {
            lock (_loadsLock)
            {
                _rearLeft = Clamp(rearLeft);
                _rearRight = Clamp(rearRight);
                _frontRight = Clamp(frontRight);
                _frontLeft = Clamp(frontLeft);
            }
        }

        /// <summary>The four loads in kg: rear-left, rear-right, front-right, front-left.</summary>
        public double[] GetLoads()
        {
            lock (_loadsLock)
            {
                return new[] { _rearLeft, _rearRight, _frontRight, _frontLeft };
            }
        }

        /// <summary>Builds the frame for the given counter and the current loads.</summary>
        public byte[] BuildFrame(long counter)
        {
            double[] loads = GetLoads();
            byte[] frame = new byte[FrameLength];
            frame[0] = 0xFF;
            frame[1] = 0xFF;
            frame[2] = 0xFE;
            frame[3] = (byte)(counter / 255 % 255);
            frame[4] = (byte)(counter % 255);
            for (int i = 0; i < 4; i++)
            {
                int value = (int)Math.Round(loads[i] * 10000.0);
                frame[5 + 3 * i] = (byte)(value >> 16);
                frame[6 + 3 * i] = (byte)(value >> 8);
                frame[7 + 3 * i] = (byte)value;
            }
            return frame;
        }

        protected override string ThreadName { get { return Name; } }

        protected override void Run()
        {
            byte[] buffer = new byte[256];
            double period = 1000.0 / FramesPerSecond;
            Stopwatch clock = Stopwatch.StartNew();
            double nextFrame = 0;

            while (_running)
            {
                int timeout = 50;
                if (_streaming)
                    timeout = Math.Max(0, Math.Min(timeout, (int)(nextFrame - clock.Elapsed.TotalMilliseconds)));

                int count = _terminal.Read(buffer, timeout);
                if (count < 0 && _streaming)
                {
                    // The program closed the port: the lines drop and the plate stops its data flow.
                    _streaming = false;
                    Say("port closed: data flow stopped after " + FramesSent + " frames");
                }
                for (int i = 0; i < count; i++)
                {
                    if (HandleCommand(buffer[i]))
                        nextFrame = clock.Elapsed.TotalMilliseconds;
                }

                if (_streaming && clock.Elapsed.TotalMilliseconds >= nextFrame)
                {
                    if (_terminal.Write(BuildFrame(_framesSent)))
                        Interlocked.Increment(ref _framesSent);
                    nextFrame += period;
                    if (clock.Elapsed.TotalMilliseconds - nextFrame > 10 * period)
                        nextFrame = clock.Elapsed.TotalMilliseconds;
                }
            }
        }

        /// <summary>Handles one byte from the program; returns true when the data flow starts.</summary>
        private bool HandleCommand(byte command)
        {
            switch (command)
            {
                case (byte)StaticVRByteCode.GET_NAME:
                    _terminal.Write(System.Text.Encoding.ASCII.GetBytes(Name));
                    Say("GET_NAME -> " + Name);
                    return false;
                case (byte)StaticVRByteCode.START_DATAFLOW:
                    Say("START_DATAFLOW" + (_streaming ? " (already streaming)" : ""));
                    bool starting = !_streaming;
                    _streaming = true;
                    return starting;
                case (byte)StaticVRByteCode.STOP_DATAFLOW:
                    if (_streaming)
                        Say("STOP_DATAFLOW after " + FramesSent + " frames");
                    _streaming = false;
                    return false;
                case (byte)StaticVRByteCode.SET_FREQUENCY_75HZ:
                    Say("SET_FREQUENCY_75HZ");
                    return false;
                case (byte)StaticVRByteCode.START_SOLVIRA_PROTOCOL:
                    Say("START_SOLVIRA_PROTOCOL");
                    return false;
                case 9: // sent raw once both plates are found; the search then reads 8 bytes from each
                    _terminal.Write(System.Text.Encoding.ASCII.GetBytes(Name));
                    Say("9 -> " + Name);
                    return false;
                default:
                    Say("byte 0x" + command.ToString("X2") + " ignored");
                    return false;
            }
        }

        private void Say(string message)
        {
            Action<string> log = Log;
            if (log != null)
                log((Left ? "left plate: " : "right plate: ") + message);
        }

        private static double Clamp(double kg)
        {
            return Math.Max(0.0, Math.Min(MaxLoad, kg));
        }
    }
}
