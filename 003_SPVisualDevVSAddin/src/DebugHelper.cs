/*
 * Attaches the IDE debugger either to the service process whose PID the service proxy reports, or
 * to the worker process that serves a web URL. For a URL, the target comes from a stored user
 * setting or a dialog, and the transport comes from the registry or a selector dialog. A
 * single-shot 500 ms timer then polls the service for the worker PID until it is found or 120
 * attempts pass, with a watcher form that stops polling when closed. All of this shares instance
 * fields holding the pending target, proxy, project, counters and process ids, so only one URL
 * attach is tracked at a time. A browser may be launched or brought to the front so that the
 * worker process gets started.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using EnvDTE80;
using System.Diagnostics;
using System.Runtime.InteropServices;
using EnvDTE;
using SPVisualDev.VSAddin.Services;
using SPVisualDev.VSAddin.Dialogs;

namespace SPVisualDev.VSAddin
{
    /// <summary>
    /// Wraps one DTE2 instance; each URL attach call replaces the previous timer, watcher and
    /// target fields.
    /// </summary>
    internal class DebugHelper
    {
        /// <summary>
        /// Used only to bring a previously launched browser window to the front when the same URL
        /// is debugged again.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("user32.dll")]
        private static extern bool SetForegroundWindow(IntPtr hwnd);

        /// <summary>
        /// Non-repeating timer that is recreated on each URL attach call; the Elapsed handler
        /// restarts it while the worker PID is still unknown.
        /// </summary>
        System.Timers.Timer _debug_launch_delay_timer = null;
        /// <summary>
        /// The previous target URL, compared case-insensitively on the next call to decide whether
        /// to reuse the browser that is already open.
        /// </summary>
        string _debug_launch_target_url = null;
        SPVisualDev.Services.IMainService _debug_launch_service_proxy = null;
        /// <summary>
        /// Counts Elapsed runs, including the first synchronous one; polling gives up once it
        /// passes 120.
        /// </summary>
        int _debug_launch_attempt = 0;
        /// <summary>
        /// PID returned by Common.LaunchBrowser, kept across calls; 0 means no browser has been
        /// launched yet.
        /// </summary>
        int _debug_browser_process_id = 0;
        /// <summary>
        /// -1 means the service has not reported a worker process yet; the catch block sets it to 0
        /// after a failure.
        /// </summary>
        int _debug_wp_process_id = 0;
        /// <summary>
        /// Transport name read from the registry; "Default" picks the managed engine by name, and
        /// any other transport uses its first engine.
        /// </summary>
        string _debug_transport = null;
        SpecialProject _debug_project = null;
        /// <summary>
        /// Form shown while polling; closing it stops the timer.
        /// </summary>
        DialogDebugWatcher _dlg_watcher = null;
        EnvDTE80.DTE2 m_dte;

        public DebugHelper(EnvDTE80.DTE2 dte)
        {
            m_dte = dte;
        }

        /// <summary>
        /// Pre-fills the page URL with the stored value and lists farm web applications as {Title,
        /// Url, "True"} rows. Returns null on cancel; otherwise it saves the chosen URL under
        /// DebugTargetURL and returns it.
        /// </summary>
        public string OpenDebugTargetDialog(SpecialProject specialProject, bool bShowOpenInNewBrowserCheckbox)
        {
            String sDebugTargetURL = specialProject.GetUserSettingsValue("DebugTargetURL");
           
            using (DialogDebug dlg = new DialogDebug(specialProject))
            {
                List<String[]> WebApplicationsList = new List<String[]>();

                List<SPVisualDev.Services.IExplorerObjectContainer> children = specialProject.ServiceProxy.GetChildren(
                                                                        new SPVisualDev.Services.ExFarm(), "Web applications");
                foreach (SPVisualDev.Services.ExWebApplication curChild in children)
                {
                    WebApplicationsList.Add(new String[] { curChild.Title, curChild.Url, "True" });
                }
               
                dlg.txtByPage.Text = sDebugTargetURL;

                dlg.WebApplicationsList = WebApplicationsList;
                // Single selection without checkboxes, so SelectedItems[0] below is the one
                // application chosen.
                dlg.WebApplicationsListView.CheckBoxes = false;
                dlg.WebApplicationsListView.MultiSelect = false;

                if (!bShowOpenInNewBrowserCheckbox) dlg.chkOpenNewBrowser.Visible = false;
                DialogResult dr = dlg.ShowDialog();
                if (dr != DialogResult.OK) return null;
                sDebugTargetURL = null;
                if (dlg.rdoByPageUrl.Checked) { sDebugTargetURL = dlg.txtByPage.Text; }
                else if (dlg.rdoByWebApplications.Checked)
                {
                    if (dlg.WebApplicationsListView.SelectedItems.Count == 0)
                        throw new Exception("No web application selected.");
                    // SubItems[1] is the Url column, matching the second element of each row added
                    // above.
                    sDebugTargetURL = dlg.WebApplicationsListView.SelectedItems[0].SubItems[1].Text;
                }
                else
                { throw new Exception("No target selected."); }

                specialProject.SetUserSettingsValue("DebugTargetURL", sDebugTargetURL, true);
                return sDebugTargetURL;
            }
        }

        public void StopDebugger()
        {
            // Passing true makes the call wait until the debugger is back in design mode.
            m_dte.Debugger.Stop(true);
        }

        /// <summary>
        /// Attaches the managed engine on the Default transport to the service's process. The PID
        /// comes from the project's proxy when it uses the service; otherwise a local service on
        /// port 5667 is asked only for its PID and then disposed. If no process matches the PID, it
        /// returns without doing anything.
        /// </summary>
        public void AttachDebuggerToSPVisualDevService(SpecialProject specialProject)
        {
            EnvDTE80.Debugger2 d2 = m_dte.Debugger as EnvDTE80.Debugger2;
            EnvDTE80.Transport transport =   d2.Transports.Item("Default");
            EnvDTE80.Engine engCLR = transport.Engines.Item("Managed");
            
            
            int iServicePID = 0;
            String sMachineName = "localhost";
            if (specialProject != null && specialProject.UseService)
            {
                // An empty remote address keeps "localhost" as the machine to enumerate.
                if (!String.IsNullOrEmpty(specialProject.RemoteConnection.Address)) sMachineName = specialProject.RemoteConnection.Address;
                iServicePID = specialProject.ServiceProxy.GetServicePID();
            }
            else
            {
                using (MainServiceWrapper Service = new MainServiceWrapper(new ConnectionDetailsStruct() { Address = "localhost", Port = 5667 }))
                {
                    iServicePID = Service.ServiceProxy.GetServicePID();
                }
            }
         
            Processes dbgProcesses = d2.GetProcesses(transport, sMachineName);
            // An empty process list is taken as failing to enumerate the server at all, not as a
            // missing process.
            if (dbgProcesses.Count == 0)
            {
                throw new Exception("No processes could be found on server " + sMachineName + ". This could be due to a logon failure.");
            }

            foreach (EnvDTE80.Process2 curProcess in dbgProcesses)
            {
                if (curProcess.ProcessID == iServicePID)
                {
                    if (curProcess.IsBeingDebugged)
                    {
                        throw new Exception("The process is already being debugged.");
                    }
                    else
                    {
                        try
                        {
                            curProcess.Attach2(engCLR);
                        }
                        catch (Exception ex)
                        {
                            // A failed attach is reported in an error dialog instead of being
                            // thrown to the caller.
                            DialogError.ShowError(ex,
                                "Failed to attach debugger. For remote debugging please read the msdn article http://msdn.microsoft.com/en-us/library/y7f5zaaa.aspx.", false);
                        }
                    }
                    // Stops at the first PID match, whether the attach succeeded or failed.
                    break;
                }
            }
        }

        /// <summary>
        /// Uses the stored target URL, or the dialog when none is stored or bForceShowUI is set. It
        /// then hands off with bIgnoreOpenInNewBrowserFlag false, so the registry flag decides
        /// whether a browser is opened.
        /// </summary>
        public void AttachDebugger(SpecialProject specialProject, bool bForceShowUI)
        {
            if (m_dte.Debugger.CurrentMode != dbgDebugMode.dbgDesignMode)
                throw new Exception("The IDE is already in debug mode.");

            String sWebURL = specialProject.GetUserSettingsValue("DebugTargetURL");

            if (String.IsNullOrEmpty(sWebURL) || bForceShowUI)
            {
                sWebURL = OpenDebugTargetDialog(specialProject, true);
                if (sWebURL == null) return; //dialog cancelled
            }

            // Only http and https URLs are accepted here; anything else is rejected as if nothing
            // were selected.
            if (String.IsNullOrEmpty(sWebURL) ||
                !(sWebURL.StartsWith("http://", StringComparison.OrdinalIgnoreCase) || sWebURL.StartsWith("https://", StringComparison.OrdinalIgnoreCase)))
            {
                throw new Exception("No target selected.");
            }
            AttachDebugger(specialProject.ServiceProxy, specialProject, sWebURL, false);
        }

        public void AttachDebugger(SpecialProject specialProject, ProjectItem pageItem, string BaseURL)
        {            
            if (m_dte.Debugger.CurrentMode != dbgDebugMode.dbgDesignMode)
                throw new Exception("The IDE is already in debug mode.");
            
            string spPagePath = null;
            if (pageItem != null)
            {
                string sFullName = Common.GetProjectItemPath(pageItem, true);

                // Cut path to '<spdroot>12\Templates\Layouts' (we assume that we are in an app page in 12\Templates\Layouts).
                if (sFullName.IndexOf(@"12\TEMPLATE\LAYOUTS", StringComparison.OrdinalIgnoreCase) != -1)
                {
                    // The 19 characters removed are exactly the length of "12\TEMPLATE\LAYOUTS",
                    // so the item path is expected to begin with that folder.
                    spPagePath = BaseURL + "/_layouts" + sFullName.Substring(19).Replace("\\", "/");
                    // Clear .cs or .vb; the compiled class could be a partial class of CS file or could be
                    // the exactly name of the page file
                    if (spPagePath.EndsWith(".cs", StringComparison.OrdinalIgnoreCase) ||
                        spPagePath.EndsWith(".vb", StringComparison.OrdinalIgnoreCase))
                    {
                        spPagePath = spPagePath.Substring(0, spPagePath.Length - 3);
                    }
                }
            }

            if (pageItem == null || spPagePath == null)
            {
                throw new Exception("No valid page is active in the editor." +
                                    " Only application pages under '/_layouts' catalog are supported for debugging.");
            }

            // Passing true skips the registry browser flag, so a browser is opened unless the same
            // URL's earlier browser is still running.
            AttachDebugger(specialProject.ServiceProxy, specialProject, spPagePath, true);
        }

        /// <summary>
        /// Returns true only when the dialog was confirmed with OK.
        /// </summary>
        private bool ShowDebugTransportSelectorDialog()
        {
            using (DialogDebugTransportSelector dlg = new DialogDebugTransportSelector(m_dte))
            {
                DialogResult dr = dlg.ShowDialog();
                return (dr == DialogResult.OK);
            }
        }

        /// <summary>
        /// Reads or asks for the transport, resets the polling state and runs the first PID check
        /// synchronously. If the PID is still unknown, it shows the watcher and starts the timer.
        /// Finally it reuses or launches a browser so that requests start the worker process.
        /// </summary>
        public void AttachDebugger(SPVisualDev.Services.IMainService serviceProxy, SpecialProject specialProject, string Url, bool bIgnoreOpenInNewBrowserFlag)
        {
            if (m_dte.Debugger.CurrentMode != dbgDebugMode.dbgDesignMode)
                throw new Exception("The IDE is already in debug mode.");

            _debug_transport = Common.GetUserRegistryParam("DefaultDebugTransport", false);
            if (String.IsNullOrEmpty(_debug_transport))
            {
                bool bOK = ShowDebugTransportSelectorDialog();
                if (!bOK) return; //Dialog cancelled
                // The dialog stores the chosen transport, which polling then uses.
                _debug_transport = Common.GetUserRegistryParam("DefaultDebugTransport", false);
            }
            
            // When the same URL is debugged again, an existing browser is brought forward instead
            // of opening a new one.
            bool bForceFirstCheck = false;
            if (_debug_launch_target_url != null && 
                _debug_launch_target_url.Equals(Url,StringComparison.OrdinalIgnoreCase) )
            {
                bForceFirstCheck = true;
            }

            _debug_launch_target_url = Url;

            // Disposing the old timer keeps earlier polls from continuing alongside the new one.
            if (_debug_launch_delay_timer != null) _debug_launch_delay_timer.Dispose();
            
            _debug_wp_process_id = 0;
            _debug_launch_attempt = 0;
            // -1 marks the PID as unknown; the synchronous call below replaces it with the found
            // PID, keeps -1, or sets 0 on error.
            _debug_wp_process_id = -1;

            _debug_launch_service_proxy = serviceProxy;
            _debug_project = specialProject;

            _debug_launch_delay_timer = new System.Timers.Timer();
            _debug_launch_delay_timer.AutoReset = false;
            _debug_launch_delay_timer.Interval = 500;
            _debug_launch_delay_timer.Elapsed += new System.Timers.ElapsedEventHandler(_debug_launch_delay_timer_Elapsed);
            // The first check runs on the calling thread with null event args and counts as
            // attempt 1; if the worker is already running, the attach happens here and no watcher
            // is shown.
            _debug_launch_delay_timer_Elapsed(_debug_launch_delay_timer, null);

            if (_debug_wp_process_id == -1)
            {
                if (_dlg_watcher != null) _dlg_watcher.Dispose();
                _dlg_watcher = new DialogDebugWatcher();
                _dlg_watcher.InfoMessage = "Waiting for the worker process for web application '" + _debug_launch_target_url + "' to start. Refresh your browser session to start the worker process.";
                _dlg_watcher.FormClosed += new FormClosedEventHandler(_dlg_watcher_FormClosed);
                _dlg_watcher.Show();
                _debug_launch_delay_timer.Start();
            }

            System.Diagnostics.Process dbgBrowser = null;

            try
            {
                if (_debug_browser_process_id != 0)
                {
                    // GetProcessById throws when the earlier browser has exited; the catch leaves
                    // dbgBrowser null, so a new browser is launched.
                    try { dbgBrowser = System.Diagnostics.Process.GetProcessById(_debug_browser_process_id); }
                    catch { }
                    if (dbgBrowser != null && bForceFirstCheck)
                    {
                        try { SetForegroundWindow(dbgBrowser.MainWindowHandle); }
                        catch { }
                    }
                }

                if (!bIgnoreOpenInNewBrowserFlag)
                {
                    // "true" forces a new browser, "false" returns without opening one, and an
                    // empty value keeps the reuse logic; any other text makes bool.Parse throw.
                    string sOpenInNewBrowserFlag = Common.GetUserRegistryParam("DebugOpenInNewBrowserWindow", true);
                    if (!String.IsNullOrEmpty(sOpenInNewBrowserFlag))
                    {
                        bool bOpenInNewBrowserFlag = bool.Parse(sOpenInNewBrowserFlag);
                        if (bOpenInNewBrowserFlag)
                        {
                            bForceFirstCheck = false;
                        }
                        else
                        { //Flag is false ... do not open new browser
                            return;
                        }
                    }
                }

                if (dbgBrowser == null || !bForceFirstCheck)
                {
                    // Remembers the new browser's PID so that the next call for the same URL can
                    // refocus it.
                    _debug_browser_process_id = Common.LaunchBrowser(_debug_launch_target_url);
                }
            }
            finally
            {
                // Only the local Process handle is released; the browser itself keeps running.
                if (dbgBrowser != null) dbgBrowser.Dispose();
            }

        }

        /// <summary>
        /// Closing the watcher stops further polling; the pending target fields are left as they
        /// are.
        /// </summary>
        private void _dlg_watcher_FormClosed(object sender, FormClosedEventArgs e)
        {
            if (_debug_launch_delay_timer != null) _debug_launch_delay_timer.Stop();
        }

        /// <summary>
        /// Each run counts an attempt, resolves the transport, engine and machine, and asks the
        /// service for the worker PID. It restarts the timer while the PID is -1, and attaches once
        /// the PID appears in the machine's process list. Timer ticks run off the UI thread, so the
        /// watcher is disposed through Invoke.
        /// </summary>
        private void _debug_launch_delay_timer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            try
            {

                _debug_launch_attempt++;

                // At 500 ms per restart, 120 attempts wait roughly 60 seconds plus the time taken
                // by each service call.
                if (_debug_launch_attempt > 120)
                {
                    if (_debug_launch_delay_timer != null) _debug_launch_delay_timer.Stop();

                    if (_dlg_watcher != null)
                    {
                        _dlg_watcher.Invoke(new Action(delegate
                        {
                            _dlg_watcher.Dispose();
                        }));
                        _dlg_watcher = null;
                    }

                    MessageBox.Show("The worker process could not be found. The debug process watcher will be terminated.",
                        "Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);

                    return;
                }

                EnvDTE80.Debugger2 d2 = m_dte.Debugger as EnvDTE80.Debugger2;
                // Item(1) is the fallback when no transport name matches; the loop keeps the last
                // transport whose name matches.
                EnvDTE80.Transport transport = d2.Transports.Item(1);
                for (int iTransport = 1; iTransport <= d2.Transports.Count; iTransport++)
                {
                    if (d2.Transports.Item(iTransport).Name == _debug_transport)
                    {
                        transport = d2.Transports.Item(iTransport);
                    }
                }

                EnvDTE80.Engine eng = null;
                if (_debug_transport == "Default")
                {
                    eng = transport.Engines.Item("Managed");
                }
                else
                {
                    eng = transport.Engines.Item(1);
                }


                // An invalid URL throws here and is handled by the catch below like any other
                // failure.
                Uri webtarget = new Uri(_debug_launch_target_url);
                string sWebTargetMachineName;
                // With a project, the remote server address or localhost is used; without one, the
                // host part of the URL is used.
                if (_debug_project != null)
                {
                    if (_debug_project.UseRemoteServer)
                    {
                        sWebTargetMachineName = _debug_project.RemoteConnection.Address;
                    }
                    else
                    {
                        sWebTargetMachineName = "localhost";
                    }
                }
                else
                {
                    sWebTargetMachineName = webtarget.Host;
                }

                _debug_wp_process_id = _debug_launch_service_proxy.GetWebApplicationPID(_debug_launch_target_url);
                if (_debug_wp_process_id == -1)
                {
                    // AutoReset is false, so each unsuccessful run must restart the timer itself
                    // to keep polling.
                    _debug_launch_delay_timer.Start();
                    return;
                }

                EnvDTE.Processes dbgProcesses = d2.GetProcesses(transport, sWebTargetMachineName);
                if (dbgProcesses.Count == 0)
                {
                    if (_debug_launch_delay_timer != null) _debug_launch_delay_timer.Stop();

                    if (_dlg_watcher != null)
                    {
                        _dlg_watcher.Invoke(new Action(delegate
                        {
                            _dlg_watcher.Dispose();
                        }));
                        _dlg_watcher = null;
                    }
                   
                    throw new Exception("No processes could be found on server " + sWebTargetMachineName + ". This could be due to a logon failure.");
                }

                foreach (EnvDTE80.Process2 curProcess in dbgProcesses)
                {
                    if (curProcess.ProcessID == _debug_wp_process_id)
                    {

                        // Polling stops and the watcher closes before attaching, so an exception
                        // from the attach does not leave the timer running.
                        if (_debug_launch_delay_timer != null) _debug_launch_delay_timer.Stop();

                        if (_dlg_watcher != null)
                        {
                            _dlg_watcher.Invoke(new Action(delegate {
                                _dlg_watcher.Dispose(); 
                            }));
                            _dlg_watcher = null;
                        }
                        
                        if (curProcess.IsBeingDebugged)
                        {
                            throw new Exception("The process is already being debugged.");
                            
                        }
                        else
                        {
                            curProcess.Attach2(eng);
                        }

                        return;
                    }
                }
                // If the reported PID is not among the listed processes, the timer is not
                // restarted and no further attempt is made.
                return;
            }
            catch (Exception ex)
            {
                // 0 differs from -1, so a failure in the first synchronous run keeps
                // AttachDebugger from showing the watcher or starting the timer.
                _debug_wp_process_id = 0;
                DialogError.ShowError(ex,
                    "Failed to attach debugger. For remote debugging please read the msdn article http://msdn.microsoft.com/en-us/library/y7f5zaaa.aspx.", false);

                // Cleanup errors are swallowed so the handler never throws after the error dialog
                // has been shown.
                try
                {
                    if (_debug_launch_delay_timer != null) _debug_launch_delay_timer.Stop();
                    if (_dlg_watcher != null)
                    {
                        _dlg_watcher.Invoke(new Action(delegate
                        {
                            _dlg_watcher.Dispose();
                        }));
                        _dlg_watcher = null;
                    }
                }
                catch
                {
                }

            }
        }
    }
}
