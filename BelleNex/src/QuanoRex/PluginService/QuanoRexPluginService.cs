using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.Threading;

namespace QuanoRex.PluginService
{
    /// <summary>
    /// One instance serves every client, and WCF may run its calls on several threads at once.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single,
 ConcurrencyMode = ConcurrencyMode.Multiple)]
    public class QuanoRexPluginService : ICPenPluginService, IDisposable
    {
        /// <summary>
        /// Counts the static dictionary, so it is the same for every instance.
        /// </summary>
        public int NumClients { get { return clientDict.Count; } }

        #region Private objects
        private static ServiceHost host;
        /// <summary>
        /// clientDict
        /// Every client must first "Connect" and then they get a QuanoRexCallback-type object (ICPenCallback-interface-type object)
        /// to the client in order to be able to call the client
        /// Calls come on several threads, so every read or change of it is done under lock (clientDict).
        /// </summary>
        private static Dictionary<QuanoRexClient, ICPenCallback> clientDict = new Dictionary<QuanoRexClient, ICPenCallback>();
        private static bool serverOpen = false;

		// Declare the delegate (if using non-generic pattern).
		private static TextDelegate textFromClientEventHandler;
		// Declare the event.
		public static event TextDelegate textFromClientEvent
		{
			// Unlike the connect and disconnect events, this one adds and removes with a plain
			// read-modify-write, not a compare-and-swap loop.
			add { textFromClientEventHandler += value; }
			remove { textFromClientEventHandler -= value; }
		}

        /// <summary>
        /// ClientConnectedEvent
        /// Event for client connect
        /// </summary>
        private static ConnectedDelegate clientConnectedEventHandler;
        public static event ConnectedDelegate clientConnected
        {
            add
            {
                ConnectedDelegate ch;
                // Delegates are immutable, so a combined delegate is built and swapped in only if
                // no other thread replaced the field since it was read. Otherwise the loop retries
                // with the newer value.
                do
                {
                    ch = clientConnectedEventHandler;
                    ConnectedDelegate nvh = (ConnectedDelegate)Delegate.Combine(ch, value);
                    if (Interlocked.CompareExchange<ConnectedDelegate>(ref clientConnectedEventHandler, nvh, ch) == ch)
                        break;
                } while (true);
            }
            remove
            {
                ConnectedDelegate ch;
                do
                {
                    ch = clientConnectedEventHandler;
                    ConnectedDelegate nvh = (ConnectedDelegate)Delegate.Remove(ch, value);
                    if (Interlocked.CompareExchange<ConnectedDelegate>(ref clientConnectedEventHandler, nvh, ch) == ch)
                        break;
                } while (true);
            }
        }

        /// <summary>
        /// ClientDisonnectedEvent
        /// Event for client disconnect
        /// </summary>
        private static ConnectedDelegate clientDisconnectedEventHandler;
        public static event ConnectedDelegate clientDisconnected
        {
            add
            {
                ConnectedDelegate ch;
                do
                {
                    ch = clientDisconnectedEventHandler;
                    ConnectedDelegate nvh = (ConnectedDelegate)Delegate.Combine(ch, value);
                    if (Interlocked.CompareExchange<ConnectedDelegate>(ref clientDisconnectedEventHandler, nvh, ch) == ch)
                        break;
                } while (true);
            }
            remove
            {
                ConnectedDelegate ch;
                do
                {
                    ch = clientDisconnectedEventHandler;
                    ConnectedDelegate nvh = (ConnectedDelegate)Delegate.Remove(ch, value);
                    if (Interlocked.CompareExchange<ConnectedDelegate>(ref clientDisconnectedEventHandler, nvh, ch) == ch)
                        break;
                } while (true);
            }
        }
        #endregion

        public bool ServerOpen { get { return serverOpen; } set { serverOpen = value; } }
        /// <summary>
        /// Because the host is built from the type, WCF creates its own service instance on the
        /// first call instead of using this object. All shared state therefore lives in static
        /// fields, which both instances see.
        /// </summary>
        public void Start()
        {
            host = new ServiceHost(typeof(QuanoRexPluginService));
            // Subscribe to the ServiceHost.Closed event.
            host.Closed += new EventHandler(host_Closed);
            // Hooked before Open so the Opened event is not missed. ServerOpen turns true only
            // there, and every send method checks it.
            host.Opened += new EventHandler(host_Opened);
            host.Faulted += new EventHandler(host_Faulted);


            host.Open();
            

            // Subscribed only after Open succeeded, because Open throws when the host cannot
            // start.
            QuanoRex.Util.ProfileManager.activeProfileUpdatedEvent += ProfileManager_activeProfileChangeEvent;
        }

        /// <summary>
        /// Clients are dropped without being told. With ServerOpen false, every send method returns
        /// without calling anyone.
        /// </summary>
        void host_Faulted(object sender, EventArgs e)
        {
            System.Diagnostics.Trace.WriteLine("QuanoRexPluginService: host_Faulted");
            lock (clientDict) clientDict.Clear();
            ServerOpen = false;
        }

        void host_Opened(object sender, EventArgs e)
        {
            System.Diagnostics.Trace.WriteLine("QuanoRexPluginService: host_Opened");
            ServerOpen = true;
        }

        void host_Closed(object sender, EventArgs e)
        {
            System.Diagnostics.Trace.WriteLine("QuanoRexPluginService: host_Closed");
            lock (clientDict) clientDict.Clear();
            ServerOpen = false;
        }


        /// <summary>
        /// Clients are told first because SendServerDisconnect acts only while ServerOpen is true.
        /// Closing the host raises Closed, which clears the dictionary and resets the flag.
        /// </summary>
        public void Stop()
        {
            // Send disconnect to clients
            SendServerDisconnect();
               
            if (host != null)
            {
                try
                {
                    // Exceptions from Close are traced and the host reference is cleared anyway,
                    // so Start can build a new one.
                    host.Close();
                }
                catch (Exception ex)
                {
                    QuanoRex.Util.dbg_msg.traceException(ex);
                    
                }

            }
            host = null;
        }

        /// <summary>
        /// Get the current caller before changing thread
        /// NOTE:
        /// This has to be done in the called method itself (taken directly from current message/calling WCF channel)
        /// if the thread is changed or relayed to other method the ps is lost -> null ptr exception
        /// </summary>
        /// 
        public ICPenCallback CurrentCallback { get { return OperationContext.Current.GetCallbackChannel<ICPenCallback>(); } }

        /// <summary>
        /// Utility function that removes client from dictionary and
        /// raises event to notify other parts of app that client is removed
        /// </summary>
        /// <param name="client"></param>
        private void removeClientFromDictionary(QuanoRexClient client)
        {
            // The disconnect event is raised with the name even if the entry was no longer in the
            // dictionary.
            lock (clientDict) clientDict.Remove(client);
            if (clientDisconnectedEventHandler != null)
                clientDisconnectedEventHandler(client.Name);

        }
        /// <summary>
        /// Connect
        /// The function that all clients call in order to be able to use the scan service
        /// if it returns true then you have connected
        /// </summary>
        /// <param name="name">name of client</param>
        /// <param name="conResult">status of the connection request</param>
        /// <returns>true if connected OK</returns>
        public bool Connect(string name, out QuanoRexConnectionResult conResult)
        {
            System.Diagnostics.Trace.WriteLine(string.Format("QuanoRexWCFService: Connect request from client {0}", name));
            conResult = new QuanoRexConnectionResult();
            conResult.Status = QuanoRexConnectionStatus.STATUS_NA;
            conResult.Status = QuanoRexConnectionStatus.STATUS_NA;
            // An empty name is refused with STATUS_NA; a null name throws here.
            if (name.Length == 0) return false;
            // Failed entries are collected and removed after the loop, because changing the
            // dictionary while enumerating its keys makes the enumerator throw.
            List<QuanoRexClient> removeClients = new List<QuanoRexClient>();
            lock (clientDict) foreach (QuanoRexClient client in clientDict.Keys)
            {

                try
                {
                    // Names match case-insensitively, so "Reader" and "reader" count as the same
                    // client.
                    if (client.Name.ToLower().CompareTo(name.ToLower()) == 0)
                    {
                        // call back on the same client i.e. the client is connected, but sends a new connection request
                        // so they have been unable to exit the application properly...
                        ICPenCallback CurrentCB = clientDict[client];
                        // If the existing client answers the ping, the new request is refused. If
                        // the ping throws, the stale entry is dropped below and the connection
                        // goes ahead.
                        CurrentCB.PingFromServer();
                        conResult.Status = QuanoRexConnectionStatus.HAS_CLIENT_CONNECTION;
                        return false;
                    }
                }
                catch
                {
                    removeClients.Add(client);
                    // Only the first failing entry is removed here; later stale entries stay until
                    // another call sweeps them.
                    break; // the TryCall failed, no need to check the others
                }
            }
            if (removeClients.Count > 0)
            {
                foreach (QuanoRexClient client in removeClients)
                {
                    removeClientFromDictionary(client);
                }
            }

            // Does anyone listen to new client connect event? and if, accept?
            if (clientConnectedEventHandler != null) 
                if (!clientConnectedEventHandler(name))
                {
                    // Reached when the connect handler returns false. With several subscribers,
                    // only the last one's return value is seen.
                    conResult.Status = QuanoRexConnectionStatus.CONNECTION_FAIL;
                    return false;
                }

            // add the client and callback to the dictionary
            QuanoRexClient cclient = new QuanoRexClient();
            cclient.Name = name;
            // The callback must be read here, still on the WCF thread of the Connect call, because
            // OperationContext.Current is not available on other threads.
            lock (clientDict) clientDict.Add(cclient, CurrentCallback);

            System.Diagnostics.Trace.WriteLine(String.Format("Add-on client has connected, num clients: {0}", clientDict.Count));
            conResult.Status = QuanoRexConnectionStatus.CONNECTION_OK;
            return true; // we actually go OK
        }


        public string GetPrisaRexVersion()
        {
            // Version of this service assembly, not of the pen firmware.
            return System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString();
        }

        public string GetQuanoRexSerialNr()
        {
            return BelleNex.App.TheWindow.GetPenSerialNr();
        }

        public string GetQuanoRexFWVersion()
        {
            return BelleNex.App.TheWindow.GetPenVersion();
        }

        public bool DoTextToSpeech(string text)
        {
            return BelleNex.App.TheWindow.BlockingSpeakText(text);
            
        }

        public void AbortTextToSpeech()
        {
            BelleNex.App.TheWindow.AbortCurrentTTS();
        }

        /// <summary>
        /// Copies the client's settings onto the loaded profile and always marks it as an add-on
        /// profile.
        /// </summary>
        private void UpdateProfileSettings(ref QuanoRex.Util.QuanoRexProfileSettings profileSettings, QuanoRexClient client)
        {
            System.Diagnostics.Trace.WriteLine("QuanoRexWCFService::UpdateProfileSettings");

            profileSettings.Name = client.Name;
            profileSettings.IsAddOnProfile = true;

            profileSettings.ButtonMode = client.FunctionButtonMode;
            profileSettings.PenReadMode = client.ReadMode;
            profileSettings.TextSepMode = client.TextSeparatorMode;
            profileSettings.FunctionButtonString = client.FunctionButtonString;
            profileSettings.PlaySound = client.PlayFailSound;
            profileSettings.ShowSplash = client.ShowScanSplashWindow;

            // PENCODE-740
            profileSettings.HideSettingsInPrisaRexUI = client.DisableSettingsInPrisaRexUI;
            profileSettings.DisableButtonHandlingInPrisaRex = client.DisableButtonHandlingInPrisaRex;
            profileSettings.AddonAssemblyPath = client.AssemblyPath;

            // OCR Config. languages
            lock (profileSettings.abbyy_lock)
            {
                if (client.InputLanguages != null)
                {
                    // The list is taken once: read again while empty, the getter would refill it
                    // from the input languages before the client's are added.
                    List<int> readingLangs = profileSettings.AbbyyReadingLangs;
                    readingLangs.Clear();
                    for (int i = 0; i < client.InputLanguages.Count; i++)
                    {
                        // An Id above -1 is taken as is. Otherwise the language name is looked up,
                        // and it is dropped when unknown. E.g. [{Id 5}, {Id -1, unknown name}]
                        // gives [5].
                        if (client.InputLanguages[i].Id > -1)
                        {
                            readingLangs.Add(
                                client.InputLanguages[i].Id);
                        }
                        else
                        {
                            // look up the id in the languages manager
                            int abbyyId = -1;
                            abbyyId =
                                QuanoRex.Util.AbbyyLangManager.GetInstance().GetAbbyyIntId(
                                client.InputLanguages[i].Language);
                            if (abbyyId > -1)
                            {
                                readingLangs.Add(abbyyId);
                            }
                        }
                    }
                }
                else
                {
                    // A null language list leaves the profile list empty, as an empty list does;
                    // the getter then refills it from the input languages.
                    profileSettings.AbbyyReadingLangs = new List<int>();
                }
            }
            
        }

        /// <summary>
        /// Removes every entry whose name matches case-insensitively, without calling the client
        /// back.
        /// </summary>
        public void Disconnect(string clientName)
        {
            System.Diagnostics.Trace.WriteLine(String.Format("client disconnect from:{0}", clientName));
            List<QuanoRexClient> removeClients = new List<QuanoRexClient>();

            lock (clientDict) foreach (QuanoRexClient client in clientDict.Keys)
            {
                if (client.Name.ToLower().CompareTo(clientName.ToLower()) == 0)
                {
                    removeClients.Add(client);
                }
            }
            if (removeClients.Count > 0)
            {
                foreach (QuanoRexClient client in removeClients)
                {
                    removeClientFromDictionary(client);
                }
            }
            System.Diagnostics.Trace.WriteLine(String.Format("num clients connected:{0}", clientDict.Count));
        }

        void ProfileManager_activeProfileChangeEvent(QuanoRex.Util.QuanoRexProfileSettings activeProfile)
        {
            // send new profile name to all connected plugins
            System.Diagnostics.Trace.WriteLine("ProfileManager_activeProfileChangeEvent");
            List<QuanoRexClient> removeClients = new List<QuanoRexClient>();

            lock (clientDict) foreach (QuanoRexClient client in clientDict.Keys)
            {

                try
                {
                    
                    ICPenCallback CurrentCB = clientDict[client];
                    CurrentCB.ActiveProfileChanged(activeProfile.Name);
                }
                catch
                {
                    removeClients.Add(client);
                    // Stops at the first failing client, so the rest are not told about this
                    // change and only that one is removed.
                    break; // the TryCall failed, no need to check the others
                }
            }
            if (removeClients.Count > 0)
            {
                foreach (QuanoRexClient client in removeClients)
                {
                    removeClientFromDictionary(client);
                }
            }

            System.Diagnostics.Trace.WriteLine("ProfileManager_activeProfileChangeEvent END");
        }

        // plugin has a new scan to read
        // pass it on to any interested app inplugin that is also connected
        public void TextFromClient(string clientName, String textFromClient)
        {
            // Forwards to subscribers without checking that clientName is connected.
            if (textFromClientEventHandler != null)
                textFromClientEventHandler(clientName, textFromClient);
        }

        #region ICPenCallback Implementation
        /// <summary>
        /// KeepAlive
        /// The client calls KeepAlive in order to make sure the connection isn't broken
        /// </summary>
        /// <returns>true if the client is good</returns>
        public bool KeepAlive()
        {
            System.Diagnostics.Trace.WriteLine("KeepAlive from client");
            return true;
        }

        /// <summary>
        /// Errors are ignored, since every client is dropped anyway once the server closes. Nothing
        /// happens while ServerOpen is false.
        /// </summary>
        public void SendServerDisconnect()
        {
            if (ServerOpen)
            {
                // tell all connected plugins that the server is closing
                lock (clientDict) foreach (QuanoRexClient client in clientDict.Keys)
                {

                    try
                    {
                        ICPenCallback CurrentCB = clientDict[client];
                        CurrentCB.ServerClosing();
                    }
                    catch
                    {

                    }
                }

                // remove all clients
                
                lock (clientDict) clientDict.Clear();
                
            }
        }

        /// <summary>
        /// SendTextToClient
        /// If the service wants to send some text to the client it calls this function
        /// </summary>
        /// <param name="clientName">the client name</param>
        /// <param name="text">the text bein sent</param>
        /// <returns>true if the text was delivered</returns>
        public bool SendTextToClient(string clientName, string text)
        {
            // Returns false without trying anyone when the server is not open.
            if (ServerOpen)
            {
                var retVal = false;

                var message = new QuanoRexMessage
                                  {
                                      ScannedText = text
                                  };
                List<QuanoRexClient> removeClients = new List<QuanoRexClient>();
                lock (clientDict) foreach (QuanoRexClient client in clientDict.Keys)
                {

                    try
                    {
                        if (clientName.ToLower().CompareTo(client.Name.ToLower()) == 0)
                        {
                            ICPenCallback CurrentCB = clientDict[client];
                            System.Diagnostics.Trace.WriteLine("Sending text to plugin");
                            CurrentCB.NewScanComplete(message);
                            retVal = true; // we actually went OK
                        }
                    }
                    catch
                    {
                        System.Diagnostics.Trace.WriteLine("Exception in SendTextToClients");
                        removeClients.Add(client);
                        // A failure on any later entry overrides an earlier success, so the result
                        // reflects the last attempt that reached or failed a client.
                        retVal = false;
                    }
                }
                if (removeClients.Count > 0)
                {
                    foreach (QuanoRexClient client in removeClients)
                    {
                        System.Diagnostics.Trace.WriteLine("removing plugin client from list");
                        removeClientFromDictionary(client);
                    }
                }

                return retVal;
            }
            return false;
        }

        /// <summary>
        /// PenConnect
        /// In case the client wants to change the status of the Pen usage (PrisaRex-events remaining)
        /// </summary>
        /// <param name="connect"></param>
        public void PenConnect(bool connect)
        {
            // Goes to all clients, unlike the name-filtered sends, and every failing client is
            // removed, not just the first.
            if (ServerOpen)
            {
                List<QuanoRexClient> removeClients = new List<QuanoRexClient>();
                lock (clientDict) foreach (QuanoRexClient client in clientDict.Keys)
                {

                    try
                    {
                        ICPenCallback CurrentCB = clientDict[client];
                        CurrentCB.PenConnect(connect);
                    }
                    catch
                    {
                        removeClients.Add(client);
                    }
                }
                if (removeClients.Count > 0)
                {
                    foreach (QuanoRexClient client in removeClients)
                    {
                        removeClientFromDictionary(client);
                    }
                }
            }
        }

        /// <summary>
        /// ActiveButton
        /// The service call the a client if the button is pressed
        /// </summary>
        /// <param name="clientName">the client to receive the button event</param>
        /// <param name="buttonId">the button that is pressed (see T_FunctionButtonModes)</param>
        public void ActiveButton(string clientName, int buttonId)
        {
            if (ServerOpen)
            {
                List<QuanoRexClient> removeClients = new List<QuanoRexClient>();
                lock (clientDict) foreach (QuanoRexClient client in clientDict.Keys)
                {

                    try
                    {
                        if (clientName.ToLower().CompareTo(client.Name.ToLower()) == 0)
                        {
                            ICPenCallback CurrentCB = clientDict[client];
                            CurrentCB.ActiveButton(buttonId);
                        }
                    }
                    catch
                    {
                        removeClients.Add(client);
                    }
                }
                if (removeClients.Count > 0)
                {
                    foreach (QuanoRexClient client in removeClients)
                    {
                        removeClientFromDictionary(client);
                    }
                }
            }

        }

        public bool IsPenConnected()
        {
            return BelleNex.App.TheWindow.MyPenConnectionStatus.PenConnected;
        }

        public string GetPenType()
        {
            return BelleNex.App.TheWindow.GetPenModel();
        }

        public void SendButtonDownToClient(string clientName)
        {
            if (ServerOpen)
            {
                List<QuanoRexClient> removeClients = new List<QuanoRexClient>();
                lock (clientDict) foreach (QuanoRexClient client in clientDict.Keys)
                {

                    try
                    {
                        if (clientName.ToLower().CompareTo(client.Name.ToLower()) == 0)
                        {
                            ICPenCallback CurrentCB = clientDict[client];
                            CurrentCB.ButtonDown();
                        }
                    }
                    catch
                    {
                        removeClients.Add(client);
                    }
                }
                if (removeClients.Count > 0)
                {
                    foreach (QuanoRexClient client in removeClients)
                    {
                        removeClientFromDictionary(client);
                    }
                }
            }
        }

        public string GetActiveProfileName()
        {
            return QuanoRex.Util.ProfileManager.Instance().ActiveProfile.Name;
        }

        // The plugin can get their profile - if they have been created
        public QuanoRexClient GetProfileSettings(string clientName)
        {
            System.Diagnostics.Trace.WriteLine("QuanoRexWCFService::GetClientProfile - clientName=" + clientName);
            
            // returns profile settings
            QuanoRexClient retVal = new QuanoRexClient();
            QuanoRex.Util.QuanoRexProfileSettings profileSettings =
                QuanoRex.Util.ProfileManager.Instance().LoadProfile(clientName);
            System.Diagnostics.Trace.WriteLine("QuanoRexWCFService::GetClientProfile - settings=" + profileSettings);
            // When no profile exists for the name, an empty client object is returned, not null.
            if (profileSettings != null)
            {
                retVal.Name = profileSettings.Name;
                retVal.ReadMode.Mode = profileSettings.PenReadMode.Mode;
                retVal.FunctionButtonMode.Mode = profileSettings.ButtonMode.Mode;
                retVal.TextSeparatorMode.Mode = profileSettings.TextSepMode.Mode;

                retVal.FunctionButtonMode = profileSettings.ButtonMode;
                retVal.ReadMode = profileSettings.PenReadMode;
                retVal.TextSeparatorMode = profileSettings.TextSepMode;
                retVal.FunctionButtonString = profileSettings.FunctionButtonString;
                retVal.PlayFailSound = profileSettings.PlaySound;
                retVal.ShowScanSplashWindow = profileSettings.ShowSplash;

                // PENCODE-740
                retVal.DisableSettingsInPrisaRexUI = profileSettings.HideSettingsInPrisaRexUI;
                retVal.DisableButtonHandlingInPrisaRex = profileSettings.DisableButtonHandlingInPrisaRex;
                retVal.AssemblyPath = profileSettings.AddonAssemblyPath;

                // OCR Config. Get languages
                lock (profileSettings.abbyy_lock)
                {
                    retVal.InputLanguages = new List<QuanoRexInputLanguage>();
                    foreach (int abbyyLangId in
                                profileSettings.AbbyyReadingLangs)
                    {
                        QuanoRexInputLanguage input = new QuanoRexInputLanguage();
                        input.Id = abbyyLangId;
                        input.Language =
                            QuanoRex.Util.AbbyyLangManager.GetInstance().GetAbbyyLang(abbyyLangId);
                        retVal.InputLanguages.Add(input);
                    }
                }

            }

            return retVal;
        }

        public bool UpdateClientProfile(QuanoRexClient client)
        {
            System.Diagnostics.Trace.WriteLine("QuanoRexWCFService::UpdateClientProfile");
            // is the client wanting to update their profile
            QuanoRex.Util.QuanoRexProfileSettings profileSettings =
                QuanoRex.Util.ProfileManager.Instance().LoadProfile(client.Name);
            // Only an existing profile is updated; false tells the plugin there is none for its
            // name.
            if (profileSettings != null)
            {
                UpdateProfileSettings(ref profileSettings, client);

                // if that profile is already active update QuanoRex Core system
                if (QuanoRex.Util.ProfileManager.Instance().ActiveProfile.Equals(profileSettings.Name))
                {
                    QuanoRex.Util.ProfileManager.Instance().SetActiveProfile(profileSettings.Name);
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// LCIDToQuanoRexInputLanguage
        /// Plugins are demanded to send there LCOD in order 
        /// to perform OCR in the languages they support.
        /// 
        /// Call LCIDToQuanoRexInputLanguage to get a hold of the languages OCR engine understands.
        /// you don't have to use all languages, just use the ones you want.
        /// </summary>
        /// <param name="LCIDs"></param>
        /// <returns></returns>
        public IList<QuanoRexInputLanguage> LCIDToQuanoRexInputLanguage(List<int> LCIDs)
        {
            System.Diagnostics.Trace.WriteLine("LCIDToQuanoRexInputLanguage");
            List<QuanoRexInputLanguage> retVal = new List<QuanoRexInputLanguage>();
            // One LCID may map to several engine languages. Empty names and ids of -1 are skipped,
            // and duplicates are kept, so two LCIDs giving the same language yield two entries.
            foreach (int lcid in LCIDs)
            {
                var abbyyLangs = QuanoRex.Util.UserData.LCID_To_AbbyyLang(lcid);
                foreach (var abbyyLang in abbyyLangs)
                {

                    if (abbyyLang != "")
                    {
                        // get the int value for this language from the manager...
                        int id = QuanoRex.Util.AbbyyLangManager.GetInstance().GetAbbyyIntId(abbyyLang);
                        if (id != -1)
                        {
                            QuanoRexInputLanguage l = new QuanoRexInputLanguage();
                            l.Id = id;
                            l.Language = QuanoRex.Util.AbbyyLangManager.GetInstance().GetDisplayLang(id);
                            retVal.Add(l);
                        }
                    }
                }
            }
            return retVal;
        }


        /// <summary>
        /// GetAvailableLanguages
        /// This function returns a list of all languages supported by QuanoRex device and OCR engine
        /// </summary>
        /// <returns></returns>
        public IList<QuanoRexInputLanguage> GetAvailableLanguages()
        {
            List<QuanoRexInputLanguage> retVal = new List<QuanoRexInputLanguage>();
            string[] all = QuanoRex.Util.AbbyyLangManager.GetInstance().GetAllAvalibleLanguages2();
            foreach (var item in all)
            {
                int id = QuanoRex.Util.AbbyyLangManager.GetInstance().GetAbbyyIntIdFromDisplayLang(item);
                // Display names the manager cannot map back to an id are left out.
                if (id != -1)
                {
                    QuanoRexInputLanguage l = new QuanoRexInputLanguage();
                    l.Id = id;
                    l.Language = item;
                    retVal.Add(l);
                }
            }
            return retVal;
        }


        /// <summary>
        /// GetConnectedAddOns
        /// </summary>
        /// <returns>
        /// Returns a list of QuanoRexClients that have active connections to the service.
        /// If one or more clients do do not respond to a "keep-alive call" they will be removed 
        /// and thereafter not be a part of the generated list that is returned.
        /// </returns>
        public IList<QuanoRexClient> GetConnectedAddOns()
        {
            // Call all connected addons with a simple message, remove those
            // who don't answer back - if any.
            List<QuanoRexClient> retVal = new List<QuanoRexClient>();
            List<QuanoRexClient> removeClients = new List<QuanoRexClient>();
            // Every client is pinged with no early exit, so all non-responders are removed in one
            // pass and only those that answered are returned.
            lock (clientDict) foreach (QuanoRexClient client in clientDict.Keys)
            {
                try
                {
                    ICPenCallback CurrentCB = clientDict[client];
                    CurrentCB.PingFromServer();
                    retVal.Add(client);
                }
                catch
                {
                    removeClients.Add(client);
                }
            }
            // Remove clients
            if (removeClients.Count > 0)
            {
                foreach (QuanoRexClient client in removeClients)
                {
                    removeClientFromDictionary(client);
                }
            }
            return retVal;
        }


        #endregion

        #region IDisposable Members

        /// <summary>
        /// Releases nothing; the static host is closed only by Stop.
        /// </summary>
        public void Dispose()
        {
        }

        #endregion















        // 5.4.0.0 TTS settings for QuanoRex add ons

        /// <summary>
        /// Get list of available TTS voices on the computer (the voices that are installed into the SVOX folders)
        /// -> these will result in an empty list
        /// </summary>
        /// <returns></returns>
        public IList<BelleNex.Util.VoiceInfo> GetTTSVoices()
        {
            return SVOX.SVOXWrapper.GetInstalledVoices();
        }

        // string should match VoiceInfo.Name_en e.g "Mary English".
        // If string = "Quiet" -> voice output will be turned off
        public void SetTTSVoice(string voice)
        {
            // "Quiet" and "Download more voices" are reserved names compared case-sensitively; any
            // other string is treated as a voice name.
            if (voice.Equals("Quiet"))
            {
                // global volume has been turned off
                BelleNex.GUI_logic.Settings.CurAppSettings.TtsEnabledGlobal = false;
                BelleNex.GUI_logic.Settings.CurAppSettings.TtsVoiceGlobal = "-1";
                BelleNex.App.TheWindow.GlobalTTSVoice = null;
                return;
            }
            if (voice.Equals("Download more voices"))
            {
                // Opens the voices page through the default handler for the URL and changes no
                // setting.
                System.Diagnostics.Process.Start(BelleNex.GUI_logic.Settings.CurAppSettings.QuanoRexBaseUrl + "/software/voices/");
                return;
            }
            // normal situation selecting another voice
            var list = SVOX.SVOXWrapper.GetInstalledVoices();

            // If no installed voice matches, the previous voice stays while speech is still
            // switched on below. If several match, the last one wins.
            foreach (BelleNex.Util.VoiceInfo info in SVOX.SVOXWrapper.GetInstalledVoices())
            {
                if (info.Name_en.Equals(voice))
                {
                    BelleNex.GUI_logic.Settings.CurAppSettings.TtsVoiceGlobal = info.Id;
                    BelleNex.App.TheWindow.GlobalTTSVoice = info;
                }
            }
            BelleNex.GUI_logic.Settings.CurAppSettings.TtsEnabledGlobal = true;

        }

        public string GetActiveTTSVoice()
        {
            var list = SVOX.SVOXWrapper.GetInstalledVoices();
            // Stays empty when no installed voice equals the global voice, e.g. after "Quiet" set
            // it to null.
            string retVal = "";
            foreach (BelleNex.Util.VoiceInfo info in list)
            {
                if (info.Equals(BelleNex.App.TheWindow.GlobalTTSVoice))
                {
                    retVal = info.Name_en;
                }
            }
            return retVal;

        }

        public bool IsFreeVoiceInstalled()
        {
            return BelleNex.App.TheWindow.IsFreeVoiceInstalled();
        }

        public void InstallFreeTTSVoice()
        {
            BelleNex.App.TheWindow.OpenFreeTTSVoiceInstaller();
        }

        // END 5.4.0.0 TTS settings for QuanoRex add ons
    }
}
