// Stand-in for Visual Studio: the debugger (Debugger/Debugger2), its one transport "Default" with its
// engines, and the processes of this machine. Attach2 only marks the process as being debugged and the
// debugger as running; Stop detaches. Nothing is really debugged.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace VisualStudio
{
    [Automation(typeof(EnvDTE.Debugger), typeof(EnvDTE80.Debugger2))]
    public class VsDebugger
    {
        internal readonly HashSet<int> Attached = new HashSet<int>();

        public VsDebugger()
        {
            Transports = new VsTransports { new VsTransport { Name = "Default", Engines = new VsEngines { new VsEngine { Name = "Managed" }, new VsEngine { Name = "Native" }, new VsEngine { Name = "Script" } } } };
        }

        public VsTransports Transports { get; private set; }

        /// <summary>
        /// Only design and run mode occur in this stub; break mode, which Visual Studio enters when
        /// a debugged process stops, is never reported.
        /// </summary>
        public EnvDTE.dbgDebugMode CurrentMode { get { return Attached.Count == 0 ? EnvDTE.dbgDebugMode.dbgDesignMode : EnvDTE.dbgDebugMode.dbgRunMode; } }

        public void Stop(bool WaitForDesignMode) { Attached.Clear(); }

        /// <summary>The processes running on this machine; none on another machine, which the stand-in cannot reach.</summary>
        public VsProcesses GetProcesses(VsTransport Transport, string TransportQualifier)
        {
            VsProcesses processes = new VsProcesses();
            string machine = (TransportQualifier ?? "").ToLowerInvariant();
            if (machine == "" || machine == "localhost" || machine == "." || machine == Environment.MachineName.ToLowerInvariant())
                foreach (System.Diagnostics.Process process in System.Diagnostics.Process.GetProcesses())
                    using (process) processes.Add(new VsProcess2 { Debugger = this, ProcessID = process.Id });
            return processes;
        }
    }

    [Automation(typeof(EnvDTE80.Transports))]
    public class VsTransports : List<VsTransport>
    {
        public VsTransport Item(object index)
        {
            VsTransport transport = index is int ? this.ElementAtOrDefault((int)index - 1) : this.FirstOrDefault(t => t.Name == (string)index);
            if (transport == null) throw new ArgumentException("The parameter is incorrect: no transport '" + index + "'.");
            return transport;
        }
    }

    [Automation(typeof(EnvDTE80.Transport))]
    public class VsTransport
    {
        public string Name { get; set; }
        public VsEngines Engines { get; set; }
    }

    [Automation(typeof(EnvDTE80.Engines))]
    public class VsEngines : List<VsEngine>
    {
        public VsEngine Item(object index)
        {
            VsEngine engine = index is int ? this.ElementAtOrDefault((int)index - 1) : this.FirstOrDefault(e => e.Name == (string)index);
            if (engine == null) throw new ArgumentException("The parameter is incorrect: no engine '" + index + "'.");
            return engine;
        }
    }

    [Automation(typeof(EnvDTE80.Engine))]
    public class VsEngine
    {
        public string Name { get; set; }
    }

    [Automation(typeof(EnvDTE.Processes))]
    public class VsProcesses : List<VsProcess2>
    {
        public new IEnumerator GetEnumerator() { return Dispatch.Each(this).GetEnumerator(); }
    }

    [Automation(typeof(EnvDTE80.Process2), typeof(EnvDTE.Process))]
    public class VsProcess2
    {
        internal VsDebugger Debugger;
        public int ProcessID { get; set; }
        public bool IsBeingDebugged { get { return Debugger.Attached.Contains(ProcessID); } }

        /// <summary>
        /// Engines is ignored in this stub, while Visual Studio attaches with the given engines.
        /// </summary>
        public void Attach2(object Engines) { Debugger.Attached.Add(ProcessID); }
    }
}
