using System;
using System.Diagnostics;
using System.Security.Principal;
using System.ServiceModel;
using System.Threading;

namespace QuanoRex.Util
{
    /// <summary>
    /// Keeps one running instance per machine with a named mutex made from the program GUID. The owner
    /// hosts ISingleInstanceService (endpoint in app.config); a later instance calls it through the
    /// client endpoint "SingleInstance".
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single)]
    public class SingleInstance : ISingleInstanceService, IDisposable
    {
        public delegate void BringWindowToFront();

        /// <summary>
        /// Raised in the owner when its window is to be shown.
        /// </summary>
        public event BringWindowToFront windowToFrontEvent;

        /// <summary>
        /// True when this instance created the mutex.
        /// </summary>
        public bool _owned;

        private Guid guid;
        private Mutex mutex;
        private ServiceHost host;

        /// <summary>
        /// Throws UnauthorizedAccessException when the mutex exists but may not be opened, e.g. it
        /// belongs to another user.
        /// </summary>
        public SingleInstance(Guid guid)
        {
            this.guid = guid;
            mutex = new Mutex(true, "Global\\" + guid.ToString(), out _owned);
        }

        public bool IsOwned()
        {
            return _owned;
        }

        public void StartServiceHost()
        {
            host = new ServiceHost(this);
            host.Open();
        }

        public void SendCommandLineArgs(string[] args)
        {
            CallOwner(delegate(ISingleInstanceService owner) { owner.ProcessArguments(guid, args); });
        }

        /// <summary>
        /// The owner raises windowToFrontEvent itself; any other instance asks the owner to.
        /// </summary>
        public void WindowToFront()
        {
            if (_owned)
            {
                if (windowToFrontEvent != null)
                    windowToFrontEvent();
            }
            else
            {
                CallOwner(delegate(ISingleInstanceService owner) { owner.BringToFront(guid); });
            }
        }

        /// <summary>
        /// The Windows user name of the owner, or null when the owner cannot be reached.
        /// </summary>
        public string GetOwnerUserName()
        {
            if (_owned)
            {
                return WindowsIdentity.GetCurrent().Name;
            }
            string name = null;
            CallOwner(delegate(ISingleInstanceService owner) { name = owner.GetOwnerUserName(); });
            return name;
        }

        public void BringToFront(Guid appGuid)
        {
            if (appGuid.Equals(guid))
                WindowToFront();
        }

        public void ProcessArguments(Guid appGuid, string[] args)
        {
            Trace.WriteLine(String.Format("SingleInstance: arguments from a second instance: {0}", String.Join(" ", args)));
        }

        private void CallOwner(Action<ISingleInstanceService> call)
        {
            ChannelFactory<ISingleInstanceService> factory = new ChannelFactory<ISingleInstanceService>("SingleInstance");
            try
            {
                call(factory.CreateChannel());
                factory.Close();
            }
            catch (Exception ex)
            {
                Trace.WriteLine("SingleInstance: owner not reached: " + ex.Message);
                factory.Abort();
            }
        }

        public void Dispose()
        {
            if (host != null)
            {
                try
                {
                    host.Close();
                }
                catch (Exception ex)
                {
                    Trace.WriteLine("SingleInstance: host close failed: " + ex.Message);
                    host.Abort();
                }
                host = null;
            }
            if (mutex != null)
            {
                if (_owned)
                    mutex.ReleaseMutex();
                mutex.Close();
                mutex = null;
            }
        }
    }
}
