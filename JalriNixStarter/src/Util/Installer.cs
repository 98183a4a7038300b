/*
 * Runs an installer executable in one of two ways. StartInstall runs it on a BackgroundWorker
 * under a one-shot watchdog timer and reports the end through InstallCompletedHandler and, on
 * expiry, InstallTimeoutHandler. StartInstallProcessAndReturn only starts the process. Callers set
 * InstallerFileName and InstallerArguments before starting. The timer, the worker and
 * CancelInstall share the p_installing and bgw_cancelled flags: a timeout or cancel sets
 * bgw_cancelled and requests cancellation, and the worker then kills the process at its next poll.
 */
using System;

using System.Collections;
using System.Collections.Generic;

using System.Threading;

using System.ComponentModel;
using System.Diagnostics;
using System.Timers;

namespace JalriNixStarter.Util
{
    class Installer
    {
        public event AsyncCompletedEventHandler InstallCompletedHandler;
        public event ElapsedEventHandler InstallTimeoutHandler;

        /// <summary>
        /// Records a timeout or CancelInstall and is reported as Cancelled in the completion args,
        /// since DoWork never sets the worker's own Cancel flag; it is reset after each completion.
        /// </summary>
        private bool bgw_cancelled;
        /// <summary>
        /// Cleared by the timeout before the worker actually finishes, so StartInstall also checks
        /// bgw.IsBusy.
        /// </summary>
        private bool p_installing;
        private string installerFileName;
        private IList<string> installerArguments;


        public string InstallerFileName
        {
            get { return installerFileName; }
            set { installerFileName = value; }
        }

        public IList<string> InstallerArguments
        {
            get { return installerArguments; }
            set { installerArguments = value; }
        }

        /// <summary>
        /// Initialize sets AutoReset to false, so the timer fires once, about ten minutes after
        /// each StartInstall unless it is stopped earlier.
        /// </summary>
        private System.Timers.Timer timer = new System.Timers.Timer(600 * 1000); // 600 seconds
        private System.ComponentModel.BackgroundWorker bgw = new System.ComponentModel.BackgroundWorker();

        /// <summary>
        /// Constructor
        /// </summary>
        public Installer()
        {
            Initialize(null);
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="syncobj">Reference to the Windows Form</param>
        public Installer(ISynchronizeInvoke syncobj)
        {
            Initialize(syncobj);
        }

        /// <summary>
        /// Setup the bgw and timer  
        /// </summary>
        /// <param name="syncobj">Reference to the form add to Timer.SynchronizingObject member</param>
        private void Initialize(ISynchronizeInvoke syncobj)
        {
            //
            // Timer
            //
            timer.Elapsed += new System.Timers.ElapsedEventHandler(timer_TimedEvent);
            timer.Enabled = false;
            timer.AutoReset = false;
            // The parameterless constructor passes null, so Elapsed is raised on a thread-pool
            // thread rather than through a synchronizing object.
            timer.SynchronizingObject = syncobj;

            //
            // BackgroundWorker
            //
            bgw.DoWork += new DoWorkEventHandler(this.bgw_DoWork);
            bgw.RunWorkerCompleted += new RunWorkerCompletedEventHandler(this.bgw_RunWorkerCompleted);
            bgw.WorkerReportsProgress = false;
            bgw.WorkerSupportsCancellation = true;

            bgw_cancelled = false;
        }

        /// <summary>
        /// Timer event
        /// </summary>
        private void timer_TimedEvent(System.Object source, System.Timers.ElapsedEventArgs e)
        {
            timer.Stop();

            // if still installing => get out
            if (p_installing == true)
            {
                bgw_cancelled = true;
                bgw.CancelAsync();
                p_installing = false;
                if (InstallTimeoutHandler != null)
                {
                    InstallTimeoutHandler(source, e);
                }
            }
        }

        /// <summary>
        /// Start
        /// </summary>
        public void StartInstall()
        {
            // Both checks are needed: after a timeout p_installing is already false while the
            // worker may still be running.
            if (p_installing == false && bgw.IsBusy == false)
            {
                this.bgw_cancelled = false;
                this.p_installing = true;
                timer.Start();
                this.bgw.RunWorkerAsync();
            }
            else
            {
                throw new QuanoRex.QuanoRexException("Already installing");
            }
        }

        /*
         * bgw Completed event and invoke event
         */
        private void bgw_RunWorkerCompleted(Object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
        {
            this.p_installing = false;
            timer.Stop();

            if (InstallCompletedHandler != null)
            {
                // Error comes from an exception rethrown in DoWork, and Cancelled comes from
                // bgw_cancelled; the process exit code is not part of these args.
                AsyncCompletedEventArgs args = new AsyncCompletedEventArgs(e.Error, bgw_cancelled, null);
                InstallCompletedHandler(sender, args);
            }
            bgw_cancelled = false;
        }

        /*
        * bgw Start install event
        */
        private void bgw_DoWork(Object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            try
            {
                Process installerProcess = new Process();
                installerProcess.StartInfo.FileName = InstallerFileName;
                installerProcess.StartInfo.CreateNoWindow = true;
                // MSI arguments os default managed UAC issues:        /quiet /norestart
                if (InstallerArguments != null)
                {
                    // Each argument is followed by a space. For example, [/quiet, /norestart]
                    // gives "/quiet /norestart ". An empty list gives "", which passes no
                    // arguments.
                    String args = "";
                    foreach (String argument in InstallerArguments)
                    {
                        args += argument;
                        args += " ";
                    }
                    installerProcess.StartInfo.Arguments = args;
                }
                else
                {
                    // Defaults apply only when no argument list was set at all.
                    installerProcess.StartInfo.Arguments = "/quiet /norestart";
                }

                installerProcess.Start();
                // No timeout here; the timer or CancelInstall cancels the worker, which then kills the installer
                while (!installerProcess.WaitForExit(500))
                {
                    if (bgw.CancellationPending)
                    {
                        installerProcess.Kill();
                    }
                }
                e.Result = installerProcess.ExitCode;
                installerProcess.Dispose();
            }
            catch (Exception ex)
            {
                e.Result = ex; // Return error
                // Rethrowing lets BackgroundWorker pass the exception to RunWorkerCompleted as
                // e.Error.
                throw (ex);
            }
        }

        /// <summary>
        /// Only start and return process
        /// </summary>
        public void StartInstallProcessAndReturn()
        {
            try
            {
                Trace.WriteLine("StartInstallProcessAndReturn");
                Process installerProcess = new Process();
                Trace.WriteLine(InstallerFileName);
                installerProcess.StartInfo.FileName = InstallerFileName;
                if (InstallerArguments != null)
                {
                    String args = "";
                    foreach (String argument in InstallerArguments)
                    {
                        args += argument;
                        args += " ";
                    }
                    installerProcess.StartInfo.Arguments = args;
                }
                Trace.WriteLine(installerProcess.StartInfo.Arguments);
                installerProcess.Start();
            }
            catch (Exception ex)
            {
                // Start errors reach the caller, which restores the controls.
                throw (ex);
            }
        }

        /// <summary>
        /// Query if the installation is in progress
        /// </summary>
        /// <returns>true if in progress</returns>
        internal bool IsInstalling()
        {
            return p_installing;
        }

        /// <summary>
        /// Cancel install
        /// </summary>
        /// <returns>true if a running install was cancelled</returns>
        internal bool CancelInstall()
        {
            bool retval = false;
            if ((bgw != null) && (p_installing))
            {
                timer.Stop();
                retval = true;
                bgw_cancelled = true;
                bgw.CancelAsync();
            }
            return retval;
        }

    }
}
