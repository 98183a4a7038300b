/*
 * Starts speech and abort requests on new background threads, builds the list of choices for voice
 * selection, and turns a chosen entry from that list back into global settings.
 * GetAvailabeLanguages and SetTTSVoice share the same texts: a quiet entry, the readable names of
 * installed voices, and a download entry. Both must therefore work in the same application
 * language. The active voice is held in App.TheWindow.GlobalTTSVoice and mirrored in the current
 * settings.
 */
using System.Collections.Generic;
using System.Threading;
using System;
using System.Media;
using QuanoRex.Util;


namespace BelleNex.TX_Text_Control.QuanoRex_Util
{
    class TextToSpeach
    {
        public void SpeakText(string text)
        {
            // OS major versions below 6 use the blocking speak call. Either way the call runs on
            // its own new thread, so SpeakText returns without waiting for speech.
            if (System.Environment.OSVersion.Version.Major < 6)
            {
                new GenDelegate(delegate()
                {
                    Thread t = new Thread(new ThreadStart(() =>
                                                          App.TheWindow.
                                                              BlockingSpeakText(text)));
                    t.Start();
                })();
            }
            else
            {
                new GenDelegate(delegate()
                {
                    Thread t = new Thread(new ThreadStart(() => App.TheWindow.SpeakText(text)));
                    t.Start();
                })();
            }
        }

        public void AbortSpeakText()
        {
            // The work runs on its own thread, so the caller never waits through the half-second
            // pause between the two abort calls.
            Thread t = new Thread(new ThreadStart(() =>
                {
                    QuanoRex.Util.dbg_msg.trace("Abort TTS");
                    SVOX.SVOXWrapper.Instance().Abort_Speak();
                    Thread.Sleep(500);
                    SVOX.SVOXWrapper.Instance().Abort();
                }));

            t.Start();

        }

        public IList<BelleNex.Util.VoiceInfo> GetTTSVoices()
        {
            return SVOX.SVOXWrapper.GetInstalledVoices();
        }

        public List<String> GetAvailabeLanguages()
        {
            App.TheWindow.GetPenModel();

            // The quiet entry comes first, then one readable name per installed voice, then the
            // download entry; with two installed voices the list has four items.
            List<String> availableLanguages = new List<string>();

            availableLanguages.Add(TextManager.GetInstance().GetText("TXT_TTS_QUIET"));

            IList<BelleNex.Util.VoiceInfo> tmpVoices = GetTTSVoices();
            foreach (BelleNex.Util.VoiceInfo voice in tmpVoices)
            {
                availableLanguages.Add(voice.getReadableName());
            }

            availableLanguages.Add(TextManager.GetInstance().GetText("TXT_TTS_DOWNLOAD_VOICES_BTN"));

            return availableLanguages;
        }

        public String GetActiveTTSVoice()
        {
            IList<BelleNex.Util.VoiceInfo> tmpVoices = SVOX.SVOXWrapper.GetInstalledVoices();
            // Stays empty when no global voice is set or it matches no installed voice. Matching
            // uses VoiceInfo.Equals (Id and Version), and if several voices match, the last one's
            // name wins.
            String res = "";
            foreach (BelleNex.Util.VoiceInfo voice in tmpVoices)
            {
                if (voice.Equals(App.TheWindow.GlobalTTSVoice))
                {
                    res = voice.getReadableName();
                }
            }
            return res;
        }


        public void SetTTSVoice(string voice)
        {
            // The quiet and download texts of GetAvailabeLanguages are recognized here; other
            // text is treated as a voice name.
            if (voice.Equals(TextManager.GetInstance().GetText("TXT_TTS_QUIET")))
            {
                BelleNex.GUI_logic.Settings.CurAppSettings.TtsEnabledGlobal = false;
                BelleNex.GUI_logic.Settings.CurAppSettings.TtsVoiceGlobal = "-1";
                App.TheWindow.GlobalTTSVoice = null;
            
            }else if (voice.Equals(TextManager.GetInstance().GetText("TXT_TTS_DOWNLOAD_VOICES_BTN")))
            {
                // Opens the voices page under the configured base URL; the settings and the active
                // voice stay unchanged.
                System.Diagnostics.Process.Start(BelleNex.GUI_logic.Settings.CurAppSettings.QuanoRexBaseUrl + @"/software/voices/");
            
            
            }
            else
            {
                
                // Matching is by readable name in the current application language. TTS is enabled
                // afterwards even when no voice matched, which keeps the previous voice.
                IList<BelleNex.Util.VoiceInfo> availableVoices = SVOX.SVOXWrapper.GetInstalledVoices();
            
                foreach (BelleNex.Util.VoiceInfo installedVoice in availableVoices)
                {

                    if (installedVoice.getReadableName().Equals(voice))
                    {
                        BelleNex.GUI_logic.Settings.CurAppSettings.TtsVoiceGlobal = installedVoice.Id;
                        App.TheWindow.GlobalTTSVoice = installedVoice;
                    }
                }

                BelleNex.GUI_logic.Settings.CurAppSettings.TtsEnabledGlobal = true;
            }

        }

        public String GetFreeTTSVoiceRegisterValue()
        {

            // Returns an empty string when this key is absent or holds no values. Otherwise the
            // string value "language" is read from the same key, opened again through its parent
            // (registry names ignore case).
            using (Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"SOFTWARE\C Technologies\language"))
            {
                if (key != null)
                {
                    if (key.ValueCount > 0)
                    {
                        using (Microsoft.Win32.RegistryKey parentKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey("Software\\C Technologies"))
                        using (Microsoft.Win32.RegistryKey keyToSet = parentKey.OpenSubKey("Language"))
                        {
                            return (String)keyToSet.GetValue("language");
                        }
                    }
                    else
                        return "";
                }
                else
                    return "";
            }
        }
    }
}
