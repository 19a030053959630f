// Stands in for the hardware a person plugs in: starts the two force plates and, with --com N, the P5MP platform.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;

namespace Devices
{
    /// <summary>
    /// Devices.exe [--left PATH] [--right PATH] [--com N] [--dir DIR] [--loads FILE]
    /// Loads are given as lines, typed or in FILE (re-read when it changes):
    ///   left RL RR FR FL | right RL RR FR FL | both RL RR FR FL   (kg: rear-left, rear-right, front-right, front-left)
    ///   show | quit
    /// </summary>
    public static class Program
    {
        [DllImport("libc")] private static extern int tcgetattr(int fd, byte[] termios);
        [DllImport("libc")] private static extern int tcsetattr(int fd, int optionalActions, byte[] termios);

        private static readonly ManualResetEvent Quit = new ManualResetEvent(false);
        private static ForcePlate _left;
        private static ForcePlate _right;

        public static int Main(string[] args)
        {
            string leftPath = "/dev/ttyUSB0";
            string rightPath = "/dev/ttyUSB1";
            string directory = Directory.GetCurrentDirectory();
            string loadsFile = null;
            int com = 0;

            for (int i = 0; i < args.Length; i++)
            {
                string value = i + 1 < args.Length ? args[i + 1] : null;
                switch (args[i])
                {
                    case "--left": leftPath = value; i++; break;
                    case "--right": rightPath = value; i++; break;
                    case "--com": com = int.Parse(value); i++; break;
                    case "--dir": directory = value; i++; break;
                    case "--loads": loadsFile = value; i++; break;
                    default:
                        Console.Error.WriteLine("usage: Devices.exe [--left PATH] [--right PATH] [--com N] [--dir DIR] [--loads FILE]");
                        return 2;
                }
            }

            Action<string> log = line => Console.WriteLine(line);
            List<IDisposable> devices = new List<IDisposable>();
            try
            {
                _left = new ForcePlate(leftPath, true) { Log = log };
                _right = new ForcePlate(rightPath, false) { Log = log };
                _left.SetLoads(10, 10, 10, 10);
                _right.SetLoads(10, 10, 10, 10);
                _left.Start();
                devices.Add(_left);
                Console.WriteLine("left plate " + _left.Name + " at " + leftPath + " -> " + _left.SlaveName);
                _right.Start();
                devices.Add(_right);
                Console.WriteLine("right plate " + _right.Name + " at " + rightPath + " -> " + _right.SlaveName);

                if (com > 0)
                {
                    P5MPPlatform platform = new P5MPPlatform(com, directory) { Log = log };
                    platform.Start();
                    devices.Add(platform);
                    Console.WriteLine("P5MP platform at " + platform.LinkPath + " -> " + platform.SlaveName);
                }

                ShowLoads();
                if (loadsFile != null)
                    new Thread(() => WatchLoadsFile(loadsFile)) { IsBackground = true }.Start();
                // Mono's terminal driver, set up for Ctrl-C, turns off the echo of typed lines: put it back.
                byte[] terminal = new byte[256];
                bool onTerminal = tcgetattr(0, terminal) == 0;
                Console.CancelKeyPress += (sender, e) =>
                {
                    e.Cancel = true;
                    Quit.Set();
                };
                if (onTerminal)
                    tcsetattr(0, 0, terminal);
                new Thread(ReadTypedLines) { IsBackground = true }.Start();
                Console.WriteLine("type: left|right|both RL RR FR FL (kg), show, quit");

                Quit.WaitOne();
            }
            catch (Exception e)
            {
                Console.Error.WriteLine(e.Message);
                return 1;
            }
            finally
            {
                foreach (IDisposable device in devices)
                    device.Dispose();
                Console.WriteLine("links removed");
            }
            return 0;
        }

        private static void ReadTypedLines()
        {
            // Not Console.ReadLine: Mono's terminal driver fails in it while other threads print.
            // At the end of standard input (e.g. started with none) the devices keep running until Ctrl-C.
            using (StreamReader input = new StreamReader(Console.OpenStandardInput()))
            {
                string line;
                while ((line = input.ReadLine()) != null)
                    Apply(line);
            }
        }

        private static void WatchLoadsFile(string path)
        {
            DateTime seen = DateTime.MinValue;
            while (true)
            {
                DateTime written = File.Exists(path) ? File.GetLastWriteTimeUtc(path) : DateTime.MinValue;
                if (written != seen)
                {
                    seen = written;
                    Console.WriteLine("reading " + path);
                    try
                    {
                        foreach (string line in File.ReadAllLines(path))
                            Apply(line);
                    }
                    catch (IOException e)
                    {
                        Console.WriteLine(e.Message);
                    }
                }
                Thread.Sleep(250);
            }
        }

        private static void Apply(string line)
        {
            string[] words = line.Trim().Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0 || words[0].StartsWith("#"))
                return;

            switch (words[0])
            {
                case "quit":
                    Quit.Set();
                    return;
                case "show":
                    ShowLoads();
                    return;
                case "left":
                case "right":
                case "both":
                    double[] kg = new double[4];
                    if (words.Length != 5 || !TryParse(words, kg))
                        break;
                    if (words[0] != "right")
                        _left.SetLoads(kg[0], kg[1], kg[2], kg[3]);
                    if (words[0] != "left")
                        _right.SetLoads(kg[0], kg[1], kg[2], kg[3]);
                    ShowLoads();
                    return;
            }
            Console.WriteLine("not understood: " + line + " (left|right|both RL RR FR FL in kg, show, quit)");
        }

        private static bool TryParse(string[] words, double[] kg)
        {
            for (int i = 0; i < 4; i++)
            {
                if (!double.TryParse(words[i + 1], NumberStyles.Float, CultureInfo.InvariantCulture, out kg[i]))
                    return false;
            }
            return true;
        }

        private static void ShowLoads()
        {
            Console.WriteLine("loads kg (RL RR FR FL): left " + Format(_left.GetLoads()) + " | right " + Format(_right.GetLoads()));
        }

        private static string Format(double[] kg)
        {
            return string.Join(" ", Array.ConvertAll(kg, v => v.ToString("0.##", CultureInfo.InvariantCulture)));
        }
    }
}
