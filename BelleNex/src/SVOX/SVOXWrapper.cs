using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using BelleNex.Util;
using QuanoRex.Util;
using System.Diagnostics;

namespace SVOX
{
   //Class SVOXWrapper is a singleton wrapper class for the SVOX text to speach engine. 
   //The wrapper does not include all functions and callbacks available in the SVOX 
   //C-api. Only the functions and callbacks needed by QuanoRex has been wrapped.
   class SVOXWrapper
   {                
      //All the functions in the C-api return an error code. An error code of 0 indicates
      //that the function succeeded.
      private enum SVOX_API_FUNC
      {                              
         /// <summary>
         /// Every wrapped C call returns one of these codes, and only 0 counts as success. The
         /// hundreds digit groups the codes: 1xx runtime, 2xx licence, 3xx lingware or voice data,
         /// 9xx arguments and handles.
         /// </summary>
         SVOX_OK                    =   0,
         SVOX_ERR_SVOXNOTSTARTED    =  -101, // SVOXTV not started
         SVOX_ERR_MULTSTARTUP       =  -102, // Multiple start up
         SVOX_ERR_TOOMANYCHANS      =  -103, // Too many channels
         SVOX_ERR_CHANNOTCREATED    =  -104, // Channel cannot be crea
         SVOX_ERR_ILLEGFILEOUTPUT   =  -105, // Illegal file output
         SVOX_ERR_ILLEGPHONEOUTPUT  =  -106, // Illegal phoneme output
         SVOX_ERR_TEXTNOTFOUND      =  -107, // No text found in TS
         SVOX_ERR_NRSAMPLESTOOHIGH  =  -108, // Requested samples too lar
         SVOX_ERR_INSUFFMEM         =  -109, // Insufficient system memory
         SVOX_ERR_AUDIODECINST      =  -110, // Audio device in use inst
         SVOX_ERR_AUDIODECUSE       =  -111, // Audio device in use input
         SVOX_ERR_ILLEGGENOUTPUT    =  -112, // Illegal generated output
         SVOX_ERR_ILLEGCHANPROP     =  -113, // Illegal channel property
         SVOX_ERR_ITEMFILENOTFOUND  =  -114, // ODME item file not found
         SVOX_ERR_NOLINGWARE        =  -115, // No TTSLingware loaded
         SVOX_ERR_TOOMANYENGS       =  -116, // Too many engines

         SVOX_ERR_NOLICFILE         =  -201, // No SVOX licence file found
         SVOX_ERR_WRONGLICVERS      =  -202, // Wrong SVOX licence file version
         SVOX_ERR_CORRUPTLIC        =  -203, // Corrupt SVOX licence
         SVOX_ERR_EXPIREDLIC        =  -204, // Expired SVOX license
         SVOX_ERR_ILLEGHOST         =  -205, // Illegal host identification

         SVOX_ERR_NOLWFILE          =  -301, // No TTSLingware found
         SVOX_ERR_CORRUPTLWFILE     =  -302, // Corrupt TTSLingware file
         SVOX_ERR_INVALLWFILE       =  -303, // Invalid TTSLingware file
         SVOX_ERR_INSUFFLWMEM       =  -304, // Insufficient TTSLinware memory
         SVOX_ERR_NOVOICEDATA       =  -305, // No voice data available
         SVOX_ERR_CORRUPTVOICEDATA  =  -306, // Corrupt voice data

         SVOX_ERR_ARGERROR          =  -901, // Illegal function argument
         SVOX_ERR_INVALSVOXHANDLE   =  -902, // Invalid SVOXTV handle
         SVOX_ERR_INVALLWHANDLE     =  -903, // Invalid TTSLingware handl
         SVOX_ERR_INVALENGHANDLE    =  -904, // Invalid engine handle
         SVOX_ERR_INVALCHANHANDLE   =  -905, // Invalid channel handle
         SVOX_ERR_ILLEGVOICENUM     =  -906, // Illegal voice channel num
         SVOX_ERR_ILLEGENCSTRING    =  -907, // Illegal encoding ID strin
         SVOX_ERR_MISCERROR         = -9999 // Miscellaneous error
      };

      /// <summary>
      /// Holds the last scan of voice .pil files; its length is what CheckIfNewVoiceInstalled
      /// compares against.
      /// </summary>
      private string[] mPilArray;

      //SVOXWrapper should be a singleton. Mark the constructor as private 
      //to prevent creation of new instances
      private SVOXWrapper()
      {                                  
      }                

      //SVOXWrapper is created lazily during the first call to SVOXWrapper::Instance().
      public static SVOXWrapper Instance()
      {
         // The null check and the assignment are not locked, so two threads making the first call
         // at the same time can each create an instance.
         if (mInstance == null)
         {
            mInstance = new SVOXWrapper();
            // The first call only sets up the voice-file baseline; it does not load a language.
            // SetLanguage must still be called before any of the speak methods.
            mInstance.CheckIfNewVoiceInstalled();
         }
         
         return mInstance;
      }

      //Check if any instance of SVOXWrapper exists
      public static bool IsInitialized()
      {
         return (mInstance == null) ?false: true;
      }

      /// <summary>
      /// -1 means no voice count has been recorded yet. The base directory starts as the voices
      /// folder.
      /// </summary>
      int mNumVoices = -1;
      string mBaseDirCache = UserData.GetVoicesBasePath();
      //CheckIfNewVoiceInstalled returns true if any new voice has been installed since the SVOX Wrapper has been initialized
      internal bool CheckIfNewVoiceInstalled()
      {
         bool newInstalled = false;

         try
         {
            // While the voices folder does not exist nothing is scanned, and the count is taken
            // from whatever mPilArray already holds.
            if (Directory.Exists(mBaseDirCache))
            {
               // Compares the current voice count with the count from the previous call. The
               // result is true only when the number of files changed, so adding one voice and
               // removing another in the same interval goes unnoticed.
               if (mNumVoices != -1)
               {
                  mPilArray = Directory.GetFiles(mBaseDirCache, "svox*.pil", SearchOption.AllDirectories);
                    newInstalled = (mNumVoices != mPilArray.Length);
               }
               else
               {
                   mBaseDirCache = UserData.GetVoicesBasePath();
                   mPilArray = Directory.GetFiles(mBaseDirCache, "svox*.pil", SearchOption.AllDirectories);
               }
            }
         }
         catch (System.Exception e)
         {
            dbg_msg.traceException(e);
         }
         finally
         {
            // Runs even when the scan threw, so the baseline keeps the last successful array's
            // length.
            if (mPilArray != null)
            {
               mNumVoices = mPilArray.Length;
            }
         }

         return newInstalled;
      }
      
      /// <summary>
      /// Adds a VoiceInfo for each svox*.pil file found in any subdirectory. Each entry's companion
      /// text file is the same path with the last three characters replaced by "txt", for example
      /// svox-en.pil becomes svox-en.txt.
      /// </summary>
      internal static void AddVoicesInPath(string baseDir, IList<BelleNex.Util.VoiceInfo> list)
      {
          string [] pilArray = Directory.GetFiles(baseDir, "svox*.pil", SearchOption.AllDirectories);

          // The pen model decides whether voices in the "common" folder are listed. Only the TS1
          // model includes them.
          string compatDevice = BelleNex.App.TheWindow.GetPenModel();
          if (pilArray != null && pilArray.Length > 0)
          {
              for (int i = 0; i < pilArray.Length; ++i)
              {
                  // A failure on one file is logged, and the loop moves on to the rest.
                  try
                  {

                      FileInfo vf = new FileInfo(pilArray[i]);
                      string txtFile = vf.FullName;

                      if (!compatDevice.Equals("C-Pen TS1"))
                      {
                          // A plain substring match on the base path plus "common", so it also
                          // matches deeper folders whose path contains that text.
                          if (!vf.Directory.FullName.Contains(baseDir + "common"))
                          {
                              int len = txtFile.Length;
                              char[] txtArray = txtFile.ToCharArray();
                              txtArray[len - 1] = 't';
                              txtArray[len - 2] = 'x';
                              txtArray[len - 3] = 't';
                              txtFile = new string(txtArray);

                              list.Add(new VoiceInfo(pilArray[i], txtFile, true));
                          }
                      }
                      else 
                      {
                              int len = txtFile.Length;
                              char[] txtArray = txtFile.ToCharArray();
                              txtArray[len - 1] = 't';
                              txtArray[len - 2] = 'x';
                              txtArray[len - 3] = 't';
                              txtFile = new string(txtArray);

                              list.Add(new VoiceInfo(pilArray[i], txtFile, true));
                      }
                  }
                  catch (System.Exception e)
                  {
                      dbg_msg.traceException(e);
                  }
              }
          }
      }
      
      //Returns a list of installed lingware file names
      internal static IList<VoiceInfo> GetInstalledVoices()
      {
         // Checks the current voices folder first and falls back to the old location only when the
         // current one does not exist. The two are never merged, and an empty list is returned if
         // neither exists.
         IList<VoiceInfo> list = new List<VoiceInfo>();
         try
         {
            string baseDir = UserData.GetVoicesBasePath();
            if (Directory.Exists(baseDir))
            {
                AddVoicesInPath(baseDir, list);
            }
            else
            {
                baseDir = UserData.GetOldVoicesBasePath();
                if (Directory.Exists(baseDir))
                {
                    AddVoicesInPath(baseDir, list);
                }
            }
         }
         catch (System.Exception e)
         {
            dbg_msg.traceException(e);
            dbg_msg.trace("No lingware files found");
         }
         return list;
      }

      /// <summary>
      /// These callbacks only write trace output. Their delegates are held in static fields, so
      /// they stay alive while native code might call them.
      /// </summary>
      internal static void SampleProcCallback(IntPtr engine, IntPtr channel, short[] samples, int nrOfSamples, IntPtr userData)
      {
         Trace.WriteLine("SampleProcCallback");
      }

      internal static void PosMarkerProcCallback(IntPtr engine, IntPtr channel, string name, int nameEnc, IntPtr userData)
      {
         Trace.WriteLine(String.Format("PosMarkerProcCallback: name={0}", name));
      }

      internal static void VisemeProcCallback(IntPtr engine, IntPtr channel, int prevVisemeId,
                                             int prevLen, int nextVisemeId, int estimatedNextLen,
                                             int samplingRate, IntPtr userData)
      {
         Trace.WriteLine("VisemeProcCallback");
      }         
                 
      //Releases all memory used by the SVOX Wrapper
      public void Uninit()
      {
         try
         {
            // Closes resources in reverse order of creation: channel, engine, lingware, then
            // system. A failure at one step is logged and the remaining steps still run.
            SVOX_API_FUNC err = (SVOX_API_FUNC)SVOX_CloseChannel(mEnginePtr, ref mChannelPtr);
            if (err != SVOX_API_FUNC.SVOX_OK)
            {
               dbg_msg.trace(String.Format("SVOX_CloseChannel fail, error code: {0}", (int)err));
            }
 
            err = (SVOX_API_FUNC)SVOX_CloseEngine(mSystemPtr, ref mEnginePtr);
            if (err != SVOX_API_FUNC.SVOX_OK)
            {
               dbg_msg.trace(String.Format("SVOX_CloseEngine fail, error code: {0}", (int)err));
            }
            
            err = (SVOX_API_FUNC)SVOX_UnloadLingware(mSystemPtr, ref mLingwarePtr);
            if (err != SVOX_API_FUNC.SVOX_OK)
            {
               dbg_msg.trace(String.Format("SVOX_UnloadLingware fail, error code: {0}", (int)err));
            }

            err = (SVOX_API_FUNC)SVOX_Terminate(ref mSystemPtr);
            if (err != SVOX_API_FUNC.SVOX_OK)
            {
               dbg_msg.trace(String.Format("SVOX_Terminate fail, error code: {0}", (int)err));
            }
         }
         catch (System.Exception e)
         {
            dbg_msg.trace(String.Format("Uninit() error: {0}", e.Message));
            dbg_msg.trace(String.Format("Uninit() stack trace: {0}", e.StackTrace));
         }

         //Invalidate the SVOXWrapper instance
         mInstance = null;
         mInitialized = false;

      }

      //To use a language, first initialize the engine with SetLanguage.
      //Written languages as a whole is quite large and can take some time to load 
      //so use caution when deciding to call SetLanguage. Then use SpeakText
      //to produce speach sound for the current language.
      //
      //If a language is already loaded, it is released with Uninit before the
      //new language is loaded.
      public bool SetLanguage(SVOXLanguage language)
      {
         try
         {
            // The lock is taken before the try block's work. Uninit, called from inside it, also
            // touches the shared handles, so everything stays under one lock.
            mMutex.WaitOne();

            if (language != null)
            {
               if (mInitialized)
               {
                  // The old language is released first so that only one system, lingware, engine
                  // and channel exist at a time.
                  Uninit();
               }

               // The engine's system data is expected under the assembly folder, e.g. "<assembly
               // path>\system\".
               SVOX_API_FUNC err = (SVOX_API_FUNC)SVOX_Initialize(string.Format(@"{0}\{1}", UserData.GetAssemblyPath(), mEnginePath), ref mSystemPtr);
               if (err != SVOX_API_FUNC.SVOX_OK)
               {
                  dbg_msg.trace(String.Format("SVOX_Initialize fail, error code: {0}", (int)err));
                  // On any failure, Uninit releases whatever was already created and leaves
                  // mInitialized false.
                  Uninit();
                  return false;
               }

               //Load lingware file
               string lingwarePath = language.getLingwarePath() + Path.DirectorySeparatorChar;
               string lingwareFileName = language.getLingwareMainFile();
               err = (SVOX_API_FUNC)SVOX_LoadLingware(mSystemPtr, lingwarePath, lingwareFileName, ref mLingwarePtr);
               if (err != SVOX_API_FUNC.SVOX_OK)
               {
                  dbg_msg.trace(String.Format("SVOX_LoadLingware fail, error code: {0}", (int)err));
                  Uninit();
                  return false;
               }

               //Create a new SVOX engine instance
               err = (SVOX_API_FUNC)SVOX_NewEngine(mSystemPtr, "", ref mEnginePtr);
               if (err != SVOX_API_FUNC.SVOX_OK)
               {
                  dbg_msg.trace(String.Format("SVOX_NewEngine fail, error code: {0}", (int)err));
                  Uninit();
                  return false;
               }

               //Create a new SVOX voice channel instance
               err = (SVOX_API_FUNC)SVOX_NewChannel(mEnginePtr, "", ref mChannelPtr, ref mSampleRate);
               if (err != SVOX_API_FUNC.SVOX_OK)
               {
                  dbg_msg.trace(String.Format("SVOX_NewChannel fail, error code: {0}", (int)err));
                  Uninit();

                  return false;
               }

               //SVOXWrapper has been initialized properly
               mInitialized = true;
            }
            else
            {
               return false;
            }
         }
         catch (System.Exception e)
         {
            dbg_msg.trace(String.Format("SetLanguage() error: {0}", e.Message));
            dbg_msg.trace(String.Format("SetLanguage() stack trace: {0}", e.StackTrace));
         
            return false;
         }
         finally
         {
            // mInitialized is set above while the lock is still held.
            mMutex.ReleaseMutex();
         }

         //SVOX engine was successfully initialized
         return true;
      }


      //Synthesise a text as speech. When synthesisation is complete, the
      //text is played at the current audio device

      //Thread safe function for reading the synthesized string inside the text box
      public bool SpeakText(string text)
      {
         try
         {
            mMutex.WaitOne();

            if (!mInitialized)
            {
               dbg_msg.trace("SpeakText() error: not initialized");
               return false;
            }

            //Synthesise text to speech
            SVOX_API_FUNC err = (SVOX_API_FUNC)SVOX_SynthString(mEnginePtr, mChannelPtr, text, 1);
            if (err != SVOX_API_FUNC.SVOX_OK)
            {
               dbg_msg.trace(String.Format("SVOX_SynthString() fail, error code: {0}", (int)err));
               return false;
            }


         }
         catch (System.Exception e)
         {
            dbg_msg.trace(String.Format("SpeakText() error: {0}", e.Message));
            dbg_msg.trace(String.Format("SpeakText() stack trace: {0}", e.StackTrace));
            return false;
         }
         finally
         {
            mMutex.ReleaseMutex();
         }
         return true;
      }

      //Thread safe function for reading the synthesized string in GUI menu
      public bool SpeakTextGUI(string text)
      {
         try
         {
             // Same body as SpeakText; it exists as a separate entry point for menu speech.
             mMutex.WaitOne();

             if (!mInitialized)
             {
                 dbg_msg.trace("SpeakText() error: not initialized");
                 return false;
             }

             //Synthesise text to speech
             SVOX_API_FUNC err = (SVOX_API_FUNC)SVOX_SynthString(mEnginePtr, mChannelPtr, text, 1);
             if (err != SVOX_API_FUNC.SVOX_OK)
             {
                 dbg_msg.trace(String.Format("SVOX_SynthString() fail, error code: {0}", (int)err));
                 return false;
             }
         }
         catch (System.Exception e)
         {
             dbg_msg.trace(String.Format("SpeakText() error: {0}", e.Message));
             dbg_msg.trace(String.Format("SpeakText() stack trace: {0}", e.StackTrace));
             return false;
         }
         finally
         {
             mMutex.ReleaseMutex();
         }

         return true;
      }

      //Thread safe function for queueing a string into the synth
      public bool AddStringToSynth(string text)
      {
         try
         {
            mMutex.WaitOne();

            if (!mInitialized)
            {
               dbg_msg.trace("AddStringToSynth() error: not initialized");
               return false;
            }

            //Queue text for synthesis
            SVOX_API_FUNC err = (SVOX_API_FUNC)SVOX_SynthStr(mEnginePtr, mChannelPtr, text, 1);
            if (err != SVOX_API_FUNC.SVOX_OK)
            {
               dbg_msg.trace(String.Format("SVOX_SynthString() fail, error code: {0}", (int)err));
               return false;
            }
         }
         catch (System.Exception e)
         {
            dbg_msg.trace(String.Format("AddStringToSynth() error: {0}", e.Message));
            dbg_msg.trace(String.Format("AddStringToSynth() stack trace: {0}", e.StackTrace));
            return false;
         }
         finally
         {
            mMutex.ReleaseMutex();
         }

         return true;
      }

      //Thread safe function for marking the synth as finished, i.e. to start processing the queue in the synth
      public bool SynthFinish()
      {
         try
         {
            mMutex.WaitOne();

            if (!mInitialized)
            {
               dbg_msg.trace("SynthFinish() error: not initialized");
               return false;
            }

            //Finish the queued synthesis
            SVOX_API_FUNC err = (SVOX_API_FUNC)SVOX_SynthFinish(mEnginePtr, mChannelPtr);
            if (err != SVOX_API_FUNC.SVOX_OK)
            {
               dbg_msg.trace(String.Format("SVOX_SynthFinish() fail, error code: {0}", (int)err));
               return false;
            }

            //Resets/releases the channel
            err = (SVOX_API_FUNC)SVOX_CloseChannel(mEnginePtr, ref mChannelPtr);
            if (err != SVOX_API_FUNC.SVOX_OK)
            {
               dbg_msg.trace(String.Format("SVOX_CloseChannel fail, error code: {0}", (int)err));
            }
            // If NewChannel fails here the method still returns true. Later calls then use
            // whatever channel handle the failed call left behind.
            err = (SVOX_API_FUNC)SVOX_NewChannel(mEnginePtr, "", ref mChannelPtr, ref mSampleRate);
            if (err != SVOX_API_FUNC.SVOX_OK)
            {
               dbg_msg.trace(String.Format("SVOX_NewChannel fail, error code: {0}", (int)err));
            }

         }
         catch (System.Exception e)
         {
            dbg_msg.trace(String.Format("SVOX_SynthFinish() error: {0}", e.Message));
            dbg_msg.trace(String.Format("SVOX_SynthFinish() stack trace: {0}", e.StackTrace));
            return false;
         }
         finally
         {
            mMutex.ReleaseMutex();
         }

         return true;
      }

      //Thread safe function for aborting the synth and resetting the abort state
      public bool Abort()
      {
         try
         {
            mMutex.WaitOne();

            if (!mInitialized)
            {
               dbg_msg.trace("Abort() error: not initialized");
               return false;
            }

            //Set abort flag
            SVOX_API_FUNC err = (SVOX_API_FUNC)SVOX_Abort(mEnginePtr, mChannelPtr);
            if (err != SVOX_API_FUNC.SVOX_OK)
            {
               dbg_msg.trace(String.Format("Abort() fail, error code: {0}", (int)err));
               return false;
            }

            //Reset abort flag
            err = (SVOX_API_FUNC)SVOX_ResetAbort(mEnginePtr, mChannelPtr);
            if (err != SVOX_API_FUNC.SVOX_OK)
            {
               dbg_msg.trace(String.Format("Abort() fail, error code: {0}", (int)err));
               return false;
            }
         }
         catch (System.Exception e)
         {
            dbg_msg.trace(String.Format("Abort() error: {0}", e.Message));
            dbg_msg.trace(String.Format("Abort() stack trace: {0}", e.StackTrace));
            return false;
         }
         finally
         {
            mMutex.ReleaseMutex();
         }

         return true;
      }

      /// <summary>
      /// Takes no lock, skips the initialization check and sends no reset. The abort flag stays
      /// set, and zero handles are passed through when the engine has not been set up.
      /// </summary>
      public void Abort_Speak()
      {
          SVOX_Abort(mEnginePtr, mChannelPtr);
      }

      /// <summary>
      /// Instance data is static, so it outlives Uninit's reset of mInstance and is shared by every
      /// instance ever created.
      /// </summary>
      private static SVOXWrapper mInstance     = null;
      private static bool mInitialized = false;
      private static IntPtr mSystemPtr     = IntPtr.Zero;
      private static IntPtr mLingwarePtr   = IntPtr.Zero;
      private static IntPtr mEnginePtr     = IntPtr.Zero;
      private static IntPtr mChannelPtr    = IntPtr.Zero;
      private static int mSampleRate = 0;
      private static readonly string mEnginePath = "system\\";
      
      private static SVOX_SamplesProcDelegate samplesProcDelegate;
      private static SVOX_PosMarkerProcDelegate posMarkerProcDelegate;
      private static SVOX_VisemeProcDelegate visemeProcDelegate;

      //Implements mutual exclusion to prevent two threads from speaking at the same time
      private static Mutex mMutex = new Mutex();


      #region dll_functions

      /// <summary>
      /// Path and name strings use the Ansi declarations, which marshal as the system ANSI code
      /// page. Text that gets spoken uses the Unicode ones.
      /// </summary>
      [System.Runtime.InteropServices.DllImport("svoxdll.dll",
                CharSet = System.Runtime.InteropServices.CharSet.Ansi,
                CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl)]
        private static extern int SVOX_Initialize(string systemDataPath, ref IntPtr outSystem); 

      [System.Runtime.InteropServices.DllImport("svoxdll.dll",
                CharSet = System.Runtime.InteropServices.CharSet.Ansi,
                CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl)]
      private static extern int SVOX_LoadLingware(IntPtr system, string lingwareDataPath, string lingwareFileName, ref IntPtr outLingware);

      [System.Runtime.InteropServices.DllImport("svoxdll.dll",
                CharSet = System.Runtime.InteropServices.CharSet.Ansi,
                CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl)]
      private static extern int SVOX_NewEngine(IntPtr system, string engineDataPath, ref IntPtr outEngine);

      [System.Runtime.InteropServices.DllImport("svoxdll.dll",
                CharSet = System.Runtime.InteropServices.CharSet.Ansi,
                CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl)]
       private static extern int SVOX_NewChannel(IntPtr system, string voice, ref IntPtr outChannel, ref int outSampleRate); 

       [System.Runtime.InteropServices.DllImport("svoxdll.dll",
                   CharSet = System.Runtime.InteropServices.CharSet.Unicode,
                   CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl)]
       private static extern int SVOX_SynthString(IntPtr engine, IntPtr channel, string inStr, int strEnc);
      
       [System.Runtime.InteropServices.DllImport("svoxdll.dll",
                CharSet = System.Runtime.InteropServices.CharSet.Ansi,
                CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl)]
      private static extern int SVOX_CloseChannel(IntPtr engine, ref IntPtr channel);

      [System.Runtime.InteropServices.DllImport("svoxdll.dll",
                CharSet = System.Runtime.InteropServices.CharSet.Ansi,
                CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl)]
      private static extern int SVOX_CloseEngine(IntPtr engine, ref IntPtr inoutEngine); 

      [System.Runtime.InteropServices.DllImport("svoxdll.dll",
                CharSet = System.Runtime.InteropServices.CharSet.Ansi,
                CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl)]
      private static extern int SVOX_UnloadLingware(IntPtr system, ref IntPtr inoutLingware); 

      [System.Runtime.InteropServices.DllImport("svoxdll.dll",
                CharSet = System.Runtime.InteropServices.CharSet.Ansi,
                CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl)]
      private static extern int SVOX_Terminate(ref IntPtr inoutSystem); 

      [System.Runtime.InteropServices.DllImport("svoxdll.dll",
                CharSet = System.Runtime.InteropServices.CharSet.Ansi,
                CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl)]
      private static extern int SVOX_Abort(IntPtr engine, IntPtr channel); 

      [System.Runtime.InteropServices.DllImport("svoxdll.dll",
                CharSet = System.Runtime.InteropServices.CharSet.Ansi,
                CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl)]
      private static extern int SVOX_ResetAbort(IntPtr engine, IntPtr channel); 

      [System.Runtime.InteropServices.DllImport("svoxdll.dll",
                CharSet = System.Runtime.InteropServices.CharSet.Unicode,
                CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl)]
      private static extern int SVOX_SetOutputCallbacks(IntPtr engine, IntPtr channel, IntPtr samplesProc, IntPtr posMarkerProc, IntPtr visemeProc, IntPtr userData); 

      [System.Runtime.InteropServices.DllImport("svoxdll.dll",
                CharSet = System.Runtime.InteropServices.CharSet.Ansi,
                CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl)]
      private static extern int SVOX_PutPosMarker(IntPtr engine, IntPtr channel, string name, int nameEnc); 

       [System.Runtime.InteropServices.DllImport("svoxdll.dll",
                   CharSet = System.Runtime.InteropServices.CharSet.Unicode,
                   CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl)]
       private static extern int SVOX_SynthStr( IntPtr engine, IntPtr channel, string str, int strEnc); 

      [System.Runtime.InteropServices.DllImport("svoxdll.dll",
                CharSet = System.Runtime.InteropServices.CharSet.Unicode,
                CallingConvention=System.Runtime.InteropServices.CallingConvention.Cdecl)]
      private static extern int SVOX_SynthFinish(IntPtr engine, IntPtr channel); 

      #endregion
   }
}
