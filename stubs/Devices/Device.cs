// Stands in for the hardware: what the force plates and the P5MP platform share, a pseudo-terminal
// linked at a port name and a thread that answers on it.
using System;
using System.Threading;

namespace Devices
{
    public abstract class Device : IDisposable
    {
        protected PseudoTerminal _terminal;
        protected volatile bool _running;
        private Thread _thread;

        protected Device(string linkPath)
        {
            LinkPath = linkPath;
        }

        public string LinkPath { get; private set; }

        /// <summary>The pseudo-terminal's slave device, or null before Start.</summary>
        public string SlaveName { get { return _terminal != null ? _terminal.SlaveName : null; } }

        protected abstract string ThreadName { get; }
        protected abstract void Run();

        /// <summary>Creates the pseudo-terminal and the link, and starts answering.</summary>
        public void Start()
        {
            _terminal = new PseudoTerminal(LinkPath);
            _running = true;
            _thread = new Thread(Run) { IsBackground = true, Name = ThreadName };
            _thread.Start();
        }

        /// <summary>Stops, removes the link and closes the pseudo-terminal.</summary>
        public void Dispose()
        {
            _running = false;
            if (_thread != null)
                _thread.Join();
            _thread = null;
            if (_terminal != null)
                _terminal.Dispose();
            _terminal = null;
        }
    }
}
