/*
 * Connects a pen scanner, an OCR engine, a mouse-pad module (CPad) and a text-entry module
 * (CDirect) to the rest of the application, and re-raises their results as static events.
 * InitializeQuanoRexHostSDK must run first. It creates the OCR engine, brings up OCR, CPad and
 * CDirect, and then PrisaRex, whose device callbacks it wires to the private handlers below.
 * Scanned images go to OCR, and the recognized text comes back through newTextEvent. Barcodes,
 * button presses, battery levels, scan start/stop and connection changes are forwarded through
 * static delegates shared by every instance. Pen coordinates that fall on the mouse pad move the
 * system cursor or drive background scroll threads. Connection state lives in one static
 * PenConnectionStatus.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Threading;
using System.Diagnostics;
using PrisaRex;
using AbbyyOcr;
using CPad;
using CDirect;
using System.Threading;
using QuanoRex;
using QuanoRex.Util;


namespace DorvaRel
{
    /** delegate to call when connection state changes */
    public delegate void PenConnectionDelegate(PenConnectionStatus penConnectionStatus);
    /** delegate to call when OCR-scanned text is available. */
    public delegate void NewTextDelegate(string text);
    /** delegate to call when user pressed a button on MousePad. */
    public delegate void ActiveButtonDelegate(long btnId);
    /** delegate that will invoke the MousePad mode. */
    public delegate void MousePadDelegate();

	/** class controlling connection/communication with C-Pen Scanner.
	 *  as well as OCR processing of image/text. QuanoRexHost contains a
	 *  PrisaRex instance to talk to C-Pen Scanner hardware, and an 
	 *  AbbyyOcr instance to process image data. Events are also available
	 *  to signify connection/disconnection/error, and when two types
	 *  of results are ready - OCR-recognized text, and barcode. */
    public class QuanoRexHost
    {
        /// <summary>
        /// Starts with both scroll threads marked stopped and the previous coordinates at the -99.9
        /// sentinel, so the first coordinate event after construction seeds the position instead of
        /// moving the cursor.
        /// </summary>
        public QuanoRexHost()
        {
            YPrevCoord = -99.9;
            XPrevCoord = -99.9;
            autoTriggerBtnDown = false;
            stopVScrollThread = true;
            stopHScrollThread = true;

            // PenModelDictionary is static and filled with Add, which throws on duplicate keys.
            // Only one QuanoRexHost can be constructed per process.
            PenModelDictionary.Add(QuanoRex.Util.Constants.PenModel.QUANOREX20_PID, "C-Pen 20");
            PenModelDictionary.Add(QuanoRex.Util.Constants.PenModel.QUANOREX_3_0_PID, "C-Pen 3.0");
            PenModelDictionary.Add(QuanoRex.Util.Constants.PenModel.QUANOREX_3_5_PID, "C-Pen 3.5");
            PenModelDictionary.Add(QuanoRex.Util.Constants.PenModel.BELREMEX_PID, 	"Belremex/C-Pen");
            PenModelDictionary.Add(QuanoRex.Util.Constants.PenModel.BELREMEX_W_PID, 	"Belremex/C-Pen Wireless");
            PenModelDictionary.Add(QuanoRex.Util.Constants.PenModel.HANVON_PID, 	"Hanvon Scanner");
            PenModelDictionary.Add(QuanoRex.Util.Constants.PenModel.LUFENG_PID, 	"Lufeng");
            PenModelDictionary.Add(QuanoRex.Util.Constants.PenModel.MINISCANEYE_PID, "MiniScanEye");
            PenModelDictionary.Add(QuanoRex.Util.Constants.PenModel.PAYPEN_PID, 	"PayPen");
            PenModelDictionary.Add(QuanoRex.Util.Constants.PenModel.PAYPEN_W_PID, 	"PayPen Wireless");
            PenModelDictionary.Add(QuanoRex.Util.Constants.PenModel.ISAAC_PID,		"C-Pen TS1");
			PenModelDictionary.Add(QuanoRex.Util.Constants.PenModel.ISAAC_TEST_PID,	"C-Pen TS1 Prototype");
        }

        /// <summary>indicates whether a C-Pen scanner device is connected.</summary>
        internal bool IsPenConnected
        {
            get { return PrisaRex.PrisaRexWrapper.IsPenConnected(); }
        }

        /// <summary>serial number of a connected scanning device.</summary>
        /// <returns>a serial number for a connected C-Pen.</returns>
        internal string PenSerialNumber
        {
            get { return PrisaRex.PrisaRexWrapper.PenSerialNumber; }
        }

        /// <summary>version number of a connected scanning device.</summary>
        /// <returns>a version number for a connected C-Pen.</returns>
        internal string PenVersionNumber
        {
            get { return PrisaRex.PrisaRexWrapper.PenVersionNumber; }
        }

        /// <summary>indicates whether QuanoRexHost is inialized.</summary>
        internal bool IsInitialized
        {
            // True only when both the core and the OCR engine report initialized. Before
            // InitializeQuanoRexHostSDK has created mFrEngine, reading this throws.
            get { return (PrisaRexWrapper.IsInitialized && mFrEngine.IsInitialized()); }
        }

        /// <summary>Changes the language used for OCR recognition,
        /// on the Abbyy OCR module.
        /// </summary>
        /// <param name="lang">OCR recognition language, such as 'English'.</param>
        internal void SetLanguage(string lang)
        {
            mFrEngine.SetLanguage(lang);
        }

        /// <summary>performs OCR recognition on a image file (of JPG type). After
        /// the file has been recognized, an event is generated with the
        /// recognized text.</summary>
        /// <param name="path">path for the JPG image to process</param>
        internal void RecognizeImageFromFile(string path)
        {
            mFrEngine.RecognizeImageFromFile(path);
        }

        /// <summary>sends the current OCR-recognized text in a
        /// simulated text entry into the input method of Windows OS.</summary>
        ///<param name="text">the text to simulate as manual entry</param>
        internal void SendTextToCursor(String text)
        {
            CDirectWrapper.SendTextToCursor(text);
        }

        //events
        internal static event PenConnectionDelegate penConnectionEvent
        {
            // The backing delegate is static, so a handler added through any instance, or before
            // one exists, receives callbacks raised by every instance.
            add { penConnectionHandler += value; }
            remove { penConnectionHandler -= value; }
        }

        internal static event NewTextDelegate newTextEvent
        {
            add { newTextHandler += value; }
            remove { newTextHandler -= value; }
        }

        internal static event NewTextDelegate newBarcodeEvent
        {
            add { newBarcodeHandler += value; }
            remove { newBarcodeHandler -= value; }
        }

        internal static event PrisaRex.NotifyScanFailDelegate scanFailEvent
        {
            add { scanFailHandler += value; }
            remove { scanFailHandler -= value; }
        }

        internal static event PrisaRex.NotifyScanStartDelegate scanStartEvent
        {
            add { scanStartHandler += value; }
            remove { scanStartHandler -= value; }
        }

        internal static event PrisaRex.NotifyScanStopDelegate scanStopEvent
        {
            add { scanStopHandler += value; }
            remove { scanStopHandler -= value; }
        }

        internal static event ButtonClickDelegate buttonClickEvent
        {
            add { buttonClickHandler += value; }
            remove { buttonClickHandler -= value; }
        }

        internal static event PrisaRex.BatteryStatusDelegate batteryStatusEvent
        {
            add { batteryStatusHandler += value; }
            remove { batteryStatusHandler -= value; }
        }

        internal static event PrisaRex.BatteryStatusDelegate lowBatteryStatusEvent
        {
            add { lowBatteryStatusHandler += value; }
            remove { lowBatteryStatusHandler -= value; }
        }

        internal static event ActiveButtonDelegate activeButtonEvent
        {
            add { activeButtonHandler += value; }
            remove { activeButtonHandler -= value; }
        }

        internal static event MousePadDelegate mousePadEvent
        {
            add { mousePadHandler += value; }
            remove { mousePadHandler -= value; }
        }

        internal static event InitDelegate quanorexHostInitComplete
        {
            add { quanorexHostInitCompleteHandler += value; }
            remove { quanorexHostInitCompleteHandler -= value; }
        }

        private static event InitDelegate prisaRexInit
        {
            add { prisaRexInitHandler += value; }
            remove { prisaRexInitHandler -= value; }
        }

        private static event InitDelegate abbyyInit
        {
            add { abbyyInitHandler += value; }
            remove { abbyyInitHandler -= value; }
        }


        /**Initialize QuanoRexHost SDK. Must be called at start of program.*/
		public bool InitializeQuanoRexHostSDK()
		{
			// The PrisaRex log path is set before anything else so that logging from the later
			// initialization steps lands in the application-data folder.
			PrisaRexWrapper.SetPrisaRexLogPath(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\Northwind Devices\\JalriNix");
			try
			{
				//create FR and OCR engines
				mFrEngine = OcrEngingeFactory.CreateFREngine();
				// With no OCR engine the method returns false before CPad, CDirect or PrisaRex are
				// initialized, so none of the pen callbacks are wired.
				if (mFrEngine == null)
				{
					Trace.WriteLine("OcrEngingeFactory failed, no engine installed!");
					if (MessageBoxResult.Yes.Equals(MessageBox.Show(QuanoRex.Util.TextManager.GetInstance().GetText("TXT_NO_OCR_INSTALLED"), "C-Pen Core", MessageBoxButton.OK)))
					{
						Trace.WriteLine("Start automatic install of Abbyy OCR");
					}
					return false;
				}

				//initialize OCR and OCR UI .NET bridge and start OCR.
				//this is a dll -Pls. note that no messages can be sent to and
				//received from AbbyyOcr before PrisaRex is inited
				try
				{
					// Every exception from OCR initialization is traced and swallowed here,
					// including AbbyyInitException, so initialization continues even when OCR
					// fails to start.
					this.InitializeAbbyyOcr();
				}
				catch (Exception e) { dbg_msg.traceException(e); }

				//initialize CPad
				this.InitializeCPad();

				//initialize CDirect
				this.InitializeCDirect();

				//load some library files
				try
				{
					dbg_msg.trace("before make fake scan");
					// Exceptions from InitLoadLibs are likewise traced and swallowed without
					// stopping initialization.
					mFrEngine.InitLoadLibs();
					dbg_msg.trace("after make fake scan");
				}
				catch (Exception e) { dbg_msg.traceException(e); }

				//initialize PrisaRex and initialize communication with QuanoRex
				this.InitializePrisaRex();
			}
			catch (PrisaRexInitException e)
			{
				// Only these three exception types turn into a false result. Exceptions from OCR
				// initialization and InitLoadLibs were already caught above, and any other
				// exception type propagates to the caller.
				dbg_msg.traceException(e);
				return false;
			}
			catch (AbbyyInitException e)
			{
				dbg_msg.traceException(e);
				return false;
			}
			catch (QuanoRexException e)
			{
				dbg_msg.traceException(e);
				return false;
			}

			dbg_msg.trace("Init QuanoRexHost OK");
			return true;
		}

        /// <summary>
        /// Returns true only when the pen reports present and its model id is one of three models:
        /// QUANOREX_3_0, BELREMEX_W or ISAAC. A non-OK status, any other model, or an exception all
        /// give false.
        /// </summary>
        public bool GetConnectedPenHasBT()
        {
            int penModel = 0;
            try
            {
                if (PrisaRex.PrisaRexWrapper.IsPenPresent(out penModel) == PrisaRexAPIStatus.PRISAREX_API_OK)
                {
                    //Has BT
                    return penModel == (int) QuanoRex.Util.Constants.PenModel.QUANOREX_3_0_PID
                        || penModel == (int)QuanoRex.Util.Constants.PenModel.BELREMEX_W_PID
                        || penModel == (int)QuanoRex.Util.Constants.PenModel.ISAAC_PID;
                }
            }
            catch (Exception e)
            {
                dbg_msg.traceException(e);
                return false;
            }
            return false;
        }

        public string GetConnectedPenModelString()
        {
            // "-" is returned when no pen is present, and "-----" when the lookup throws.
            string retVal = "-";
            try
            {
                int penModel = 0;
                if (PrisaRex.PrisaRexWrapper.IsPenPresent(out penModel) == PrisaRexAPIStatus.PRISAREX_API_OK)
                {
                    // The dictionary indexer throws KeyNotFoundException for a model id not added
                    // in the constructor, such as 0, so an unknown model yields "-----" instead of
                    // a name.
                    retVal = PenModelDictionary[(Constants.PenModel)penModel];
                }
            }
            catch (Exception)
            {
                retVal = "-----";
            }

            return retVal;
        }


        /**Uninitialize QuanoRexHost SDK. Must be called at end of program.*/
        public void UnInitializeQuanoRexHostSDK()
        {
            // The static init flags are cleared first, so they read false even if a later teardown
            // step throws.
            dbg_msg.trace("UnInitializeQuanoRexHostSDK");
            //Set init signal variables to false
            prisaRexInitDone = false;
			abbyyInitDone = false;
            
            try
            {
                //Uninitialize PrisaRex
                this.UninitBTSupport();
                // Bluetooth is disconnected and its support torn down before PrisaRex itself is
                // uninitialized.
                PrisaRex.PrisaRexWrapper.UnInitialize();
                //Uninitialize abbyy ocr; there is none when no OCR engine was installed
                if (mFrEngine != null)
                    mFrEngine.UnInitialize();

                // CPad is uninitialized last. A QuanoRexException from an earlier step skips this
                // call and is rethrown after tracing.
                CPadWrapper.UnInitialize();
            }
            catch (QuanoRexException e)
            {
                dbg_msg.trace("UnInitializeQuanoRexHostSDK - exception: " + e.Message);
                throw e;
            }
        }

        internal void SetLogLevel(QuanoRexHostLogLevel logLevel)
        {
            // This is a no-op until InitializeQuanoRexHostSDK has created the engine. Values
            // outside the three levels are ignored.
            if (mFrEngine == null)
                return;

			// Each recognized level sets the same severity on all three modules: PrisaRex, the OCR
			// engine and CPad.
			switch (logLevel)
			{
				case QuanoRexHostLogLevel.DEBUG:
					PrisaRexWrapper.SetPrisaRexAPILogLevel(PrisaRex.PrisaRexAPILogLevel.PRISAREX_API_DEBUG);
					mFrEngine.SetLogLevel(AbbyyOcr.AbbyyOcrAPILogLevel.ABBYYOCR_API_DEBUG);
					CPadWrapper.SetQuanoRexMousePadAPILogLevel(CPad.CPadAPILogLevel.CPAD_API_DEBUG);
					break;
				case QuanoRexHostLogLevel.ERROR:
					PrisaRexWrapper.SetPrisaRexAPILogLevel(PrisaRex.PrisaRexAPILogLevel.PRISAREX_API_ERROR);
					mFrEngine.SetLogLevel(AbbyyOcr.AbbyyOcrAPILogLevel.ABBYYOCR_API_ERROR);
					CPadWrapper.SetQuanoRexMousePadAPILogLevel(CPad.CPadAPILogLevel.CPAD_API_ERROR);
					break;
				case QuanoRexHostLogLevel.NONE:
					PrisaRexWrapper.SetPrisaRexAPILogLevel(PrisaRex.PrisaRexAPILogLevel.PRISAREX_API_NONE);
					mFrEngine.SetLogLevel(AbbyyOcr.AbbyyOcrAPILogLevel.ABBYYOCR_API_NONE);
					CPadWrapper.SetQuanoRexMousePadAPILogLevel(CPad.CPadAPILogLevel.CPAD_API_NONE);
					break;
				default:
					break;
			}
        }

        public void SetFREnginePath(string path)
        {
            // A false result from the engine is turned into a QuanoRexException that carries the
            // rejected path.
            if (!mFrEngine.SetFREnginePath(path))
                throw new QuanoRexException(String.Format( "Failed to set FREngine path to: {0}", path));
        }

        //Initialize Bluetooth support
        public bool InitBTSupport()
        {
            // Any status other than PRISAREX_API_OK is reported as false; the status itself is not
            // passed back.
            if (PrisaRexWrapper.InitializeBTPenSupport() != PrisaRexAPIStatus.PRISAREX_API_OK)
                return false;

            return true; //Success as default
        }

        public void UninitBTSupport()
        {
            // The status results of the disconnect and uninitialize calls are ignored, so this
            // always runs both steps.
            dbg_msg.trace("UninitBTSupport");
            //First try to disconnect bt device
            PrisaRexWrapper.DisconnectBTPen();
            //Then uninit bt support
            PrisaRexWrapper.UninitializeBTPenSupport();
            dbg_msg.trace("UninitBTSupport - done");
        }

        public bool SearchForBTPensInRange(ref List<ulong> btPensInRange)
        {
            try
            {
                // Addresses are appended to the caller's list without clearing it first, so
                // repeated calls accumulate entries.
                int padsInRange = 0;
                /*Search for pens in range - blocking call*/
                if (PrisaRexWrapper.PerformInquiry(false /*alwaysAsk*/, ref padsInRange) != PrisaRexAPIStatus.PRISAREX_API_OK)
                    return false;
                for (int i = 0; i < padsInRange; i++)
                {
                    ulong padAddr = 0;
                    // If reading any address fails, false is returned, but the addresses already
                    // read stay in the list. For example, with 3 pens found and index 1 failing,
                    // the list keeps one new address.
                    if (PrisaRexWrapper.GetBTPenAddress(i, out padAddr) != PrisaRexAPIStatus.PRISAREX_API_OK)
                        return false;
                    btPensInRange.Add(padAddr);
                }
            }
            catch (QuanoRexException) { throw; }

            return true;
        }

        public bool PairPen(ulong btaddr, string pin)
        {
            try
            {
                // Pairing success is reported only as true or false; the catch just rethrows
                // QuanoRexException unchanged.
                if (PrisaRexWrapper.PairBTPen(btaddr, pin) != PrisaRexAPIStatus.PRISAREX_API_OK)
                    return false;
            }
            catch (QuanoRexException) { throw; }

            return true;
        }

#region private methods

		private void InitializePrisaRex()
		{
			dbg_msg.trace("Start init PrisaRex");
			// Wiring happens only when PrisaRex is not yet initialized, so if it is already
			// running, this instance attaches none of its handlers.
			if (!PrisaRexWrapper.IsInitialized)
			{
				PrisaRexWrapper.Initialize();
				PrisaRexWrapper.scanStartEvent += new NotifyScanStartDelegate(PrisaRexWrapper_scanStartEvent);
				PrisaRexWrapper.scanStopEvent += new NotifyScanStopDelegate(PrisaRexWrapper_scanStopEvent);
				PrisaRexWrapper.imageScannedToFileEvent += new NotifyImageScannedToFileDelegate(PrisaRexWrapper_imageScannedToFileEvent);
				PrisaRexWrapper.scanFailEvent += new NotifyScanFailDelegate(PrisaRexWrapper_scanFailEvent);
				PrisaRexWrapper.buttonClickEvent += new NotifyButtonClickDelegate(PrisaRexWrapper_buttonClickEvent);
				PrisaRexWrapper.penConnectEvent += new NotifyPenConnectDelegate(PrisaRexWrapper_penConnectEvent);
				PrisaRexWrapper.mediaChangeEvent += new MediaChangeDelegate(PrisaRexWrapper_mediaChangeEvent);
				PrisaRexWrapper.batteryStatusEvent += new BatteryStatusDelegate(PrisaRexWrapper_batteryStatusEvent);
				PrisaRexWrapper.coordEvent += new CoordDelegate(PrisaRexWrapper_coordEvent);
				PrisaRexWrapper.barcodeScannedEvent += new NotifyBarcodeDelegate(PrisaRexWrapper_barcodeScannedEvent);
				// A pen already connected at startup is recorded as connected over USB. Bluetooth
				// state is only learned later from media-change events.
				if (PrisaRexWrapper.IsPenConnected())
				{
					penConnectionStatus.PenConnected = true;
					penConnectionStatus.UsbConnected = true;
				}
			}
			dbg_msg.trace("End init PrisaRex");
		}

		private void InitializeAbbyyOcr()
		{
			dbg_msg.trace("Start init Abbyy Ocr");
			// The textScannedEvent subscription is added only together with Initialize, so text
			// arrives only when this call actually initialized the engine.
			if (!mFrEngine.IsInitialized())
			{
				mFrEngine.Initialize();
				mFrEngine.textScannedEvent += new TextScanned(AbbyyOcrWrapper_textScannedEvent);
			}
			dbg_msg.trace("End init Abbyy Ocr");
		}

		private void InitializeCPad()
		{
			dbg_msg.trace("Start init CPad");
			CPadWrapper.Initialize();
			// Max and min are read by reference for each scroll zone, and the midpoint is halfway
			// between them. For example, max 100 and min 40 give a midpoint of 70. The scroll
			// threads measure distance from these midpoints.
			CPadWrapper.SetMouseMoveSpeed(15);
			CPadWrapper.GetVScrollCoord(ref this.vScrollYMax, ref this.vScrollYMin);
			this.vScrollMid = this.vScrollYMin + ((this.vScrollYMax - this.vScrollYMin) / 2);
			CPadWrapper.GetHScrollCoord(ref this.hScrollXMax, ref this.hScrollXMin);
			this.hScrollMid = this.hScrollXMin + ((this.hScrollXMax - this.hScrollXMin) / 2);
			dbg_msg.trace("End init CPad");
		}

		private void InitializeCDirect()
		{
			dbg_msg.trace("Start init CDirect");
			CDirectWrapper.Initialize();
		}

		#region Event handlers

        void PrisaRexWrapper_buttonClickEvent(byte buttonId, byte up)
        {
            // Button 2 stands in for the left mouse button while the pen is on the mouse pad. A
            // nonzero up presses the left button, zero releases it, and mouseBtnDown stops a
            // second press or a stray release from being sent.
            if(buttonId == 2)
            {
                if(this.onMousePad && up != 0 && !this.mouseBtnDown)
                {
                    CPadWrapper.LeftButtonDown();
                    this.mouseBtnDown = true;
                }
                else if(this.onMousePad && up == 0 && this.mouseBtnDown)
                {
                    CPadWrapper.LeftButtonUp();
                    this.mouseBtnDown = false;
                }
                else if (buttonClickHandler != null)
                {
                    buttonClickHandler(buttonId, up);
                }

            }
            else
            {
                // Any other button is the auto-trigger. Releasing it sets both stop flags, which
                // ends any running scroll thread at its next loop check. Pressing it only arms
                // scrolling, which the coordinate handler then starts.
                if (up == 0)
                {
                    this.autoTriggerBtnDown = false;
                    this.stopHScrollThread = true;
                    this.stopVScrollThread = true;
                }
                else
                    this.autoTriggerBtnDown = true;
            }
        }

        void PrisaRexWrapper_scanFailEvent()
		{
			dbg_msg.trace("QuanoRexHost: scan fail event");
			if (scanFailHandler != null)
			{
				scanFailHandler();
			}
		}

		void PrisaRexWrapper_scanStartEvent()
		{
			dbg_msg.trace("QuanoRexHost: scan start event");
			if (scanStartHandler != null)
			{
				scanStartHandler();
			}
		}

		void PrisaRexWrapper_scanStopEvent()
		{
			dbg_msg.trace("QuanoRexHost: scan stop event");
			// Resetting to the -99.9 sentinel makes the next coordinate event seed a fresh
			// position, so a new stroke does not jump the cursor by the distance from the last
			// one. The scroll stop flags are not touched here.
			this.YPrevCoord = -99.9;
			this.XPrevCoord = -99.9;
			this.onMousePad = false;
			this.autoTriggerBtnDown = false;
			this.mouseBtnDown = false;
			if (scanStopHandler != null)
			{
				scanStopHandler();
			}
		}

		void AbbyyOcrWrapper_textScannedEvent(string text)
		{
			dbg_msg.trace("QuanoRexHost: text scanned event");
			dbg_msg.trace(text);
			if (newTextHandler != null)
			{
				newTextHandler(text);
			}
		}

		void PrisaRexWrapper_imageScannedToFileEvent(string path)
		{
			dbg_msg.trace("QuanoRexHost: image scanned to file event");
			try
			{
				// A QuanoRexException from OCR is reported as a scan failure. Recognized text
				// arrives later through textScannedEvent.
				mFrEngine.RecognizeImageFromFile(path);
			}
			catch (QuanoRexException)
			{
				if (scanFailHandler != null)
				{
					scanFailHandler();
				}
			}
		}

        void PrisaRexWrapper_batteryStatusEvent(uint remainingCapacity, bool charging)
        {
            if(batteryStatusHandler != null)
            {
                batteryStatusHandler(remainingCapacity, charging);
            }
            // Both events fire when capacity is below 16. For example, 15 raises the general and
            // the low-battery event, while 16 raises only the general one.
            if(lowBatteryStatusHandler != null && remainingCapacity < 16)
            {
                lowBatteryStatusHandler(remainingCapacity, charging);
            }
        }

        /*Vertical scroll thread*/
        private void VScrollThread()
        {
            Trace.WriteLine("V scroll start");
            double currCoord;

            //Calculate T vector 
            double vMaxLength = this.vScrollYMax - vScrollMid;

            // The loop reads YPrevCoord, which the coordinate handler keeps updating on another
            // thread, and runs until a trigger-button release sets stopVScrollThread.
            while (!this.stopVScrollThread)
            {
                currCoord = this.YPrevCoord;

                //Calculate current S length
                double SLength = this.vScrollMid - currCoord;
                //Calculate vector T - S
                if (SLength < 0)
                {
                    SLength = SLength * -1;
                }
                // The result is the half-range minus the distance from the midpoint, so it shrinks
                // as the pen moves toward the zone's edge.
                SLength = vMaxLength - SLength;

                double speed = SLength;
                // The clamp to 2 and the 15 ms step mean the further from the middle, the shorter
                // the sleep. With max 100 and mid 70 (half-range 30), y=72 gives 28, a 420 ms
                // sleep, and y=95 gives 5, a 75 ms sleep. Positions past the edge, such as y=105,
                // clamp to 2, a 30 ms sleep. The int cast truncates, so 5.7 sleeps 75 ms.
                if (speed <= 2)
                    speed = 2;

                Trace.WriteLine(String.Format("speed: {0}", speed));
                /*Choose proper button to scroll */
                //Scroll up / down
                bool scrollUp;
                // Below the midpoint scrollUp is true, and VerticalScroll receives the negation,
                // false.
                if (currCoord < vScrollMid)
                    scrollUp = true;
                else
                    scrollUp = false;

                /*Invoke mouse button*/
                CPadWrapper.VerticalScroll(!scrollUp);
                /*Sleep for speed*/
                Thread.Sleep((int)speed * 15);
            }

            Trace.WriteLine("V scroll stop");
        }

        /*Horizontal scroll thread*/
        private void HScrollThread()
        {
            Trace.WriteLine("H scroll start");
            double currCoord;

            //Calculate T vector
            double hMaxLength = this.hScrollXMax - hScrollMid;

            // Same scheme as the vertical thread, driven by XPrevCoord and the horizontal zone
            // limits, and ended by stopHScrollThread.
            while (!this.stopHScrollThread)
            {
                currCoord = this.XPrevCoord;

                //Calculate current S length
                double SLength = this.hScrollMid - currCoord;
                //Calculate vector T - S
                if (SLength < 0)
                {
                    SLength = SLength * -1;
                }
                SLength = hMaxLength - SLength;

                double speed = SLength;
                if (speed <= 2)
                    speed = 2;

                Trace.WriteLine(String.Format("speed: {0}", speed));

                bool scrollLeft;
                // Left of the midpoint scrollLeft is true, and unlike the vertical case it is
                // passed to HorizontalScroll unchanged.
                if (currCoord < hScrollMid)
                    scrollLeft = true;
                else
                    scrollLeft = false;

                /*Choose proper button to scroll */
                CPadWrapper.HorizontalScroll(scrollLeft);
                /*Sleep for speed*/
                Thread.Sleep((int)speed * 15);
            }
            Trace.WriteLine("H scroll stop");
        }

        /*Start scrolling thread*/
        private void StartVScrollThread()
        {
            // Clearing the flag before starting the thread lets its loop run and makes a second
            // call while it runs do nothing, so at most one vertical thread runs per instance.
            if (this.stopVScrollThread)
            {
                this.stopVScrollThread = false;
                ThreadStart vThreadStart = new ThreadStart(VScrollThread);
                Thread vThread = new Thread(vThreadStart);
                vThread.Start();
            }
        }

        /*Start scrolling thread*/
        private void StartHScrollThread()
        {
            // Same single-thread guard as StartVScrollThread, applied to the horizontal flag.
            if (this.stopHScrollThread)
            {
                this.stopHScrollThread = false;
                ThreadStart hThreadStart = new ThreadStart(HScrollThread);
                Thread hThread = new Thread(hThreadStart);
                hThread.Start();
            }
        }

        /// <summary>
        /// Coordinates are first mapped through CPad, and an event whose mapping fails is dropped
        /// entirely.
        /// </summary>
        void PrisaRexWrapper_coordEvent(uint X, uint Y, uint Xfrac, uint Yfrac)
        {
            double Xout = -99.9, Yout = -99.9;
            //Map coordinates read from pen to coordinates of computer screen
            if (CPadWrapper.GetCoordinate(X, Xfrac, Y, Yfrac, ref Xout, ref Yout) != CPadPadAPIStatus.CPAD_API_OK)
            {
                return;
            }

            // mousePadEvent fires for every mapped coordinate, whether or not the pen is on the
            // pad.
            if (mousePadHandler != null)
            {
                mousePadHandler();
            }
            
            //Check if mouse pad
            if (this.YPrevCoord == -99.9 && this.XPrevCoord == -99.9)
            {
                // Only on the first event after a reset do both values still equal the sentinel.
                // Seeding them here makes the distances below zero, so the cursor does not jump.
                this.YPrevCoord = Yout;
                this.XPrevCoord = Xout;
            }

            // The flag IsMousePad writes here also decides, in the button handler, whether button
            // 2 acts as the left mouse button.
            CPadWrapper.IsMousePad(Xout, Yout, ref this.onMousePad);
            if (this.onMousePad)
            {
                /* pen moved while on mousepad*/
                //Get coordinates and calculate new position
                /* calculate distance */
                double XDistance = Xout - this.XPrevCoord;
                // Distances are taken before the previous position is updated. Off the pad the
                // previous position is left unchanged, so the first on-pad event after leaving
                // moves by the distance from the last on-pad point.
                double YDistance = Yout - this.YPrevCoord;

                /* check for scrolling */
                this.XPrevCoord = Xout;
                // Updating the previous position on every on-pad event also feeds the running
                // scroll threads, which read these fields.
                this.YPrevCoord = Yout;

                bool vScroll = false;
                bool hScroll = false;
                // The two zone checks are made independently. If both report true, vertical
                // scrolling is tried first and the method returns before the horizontal check.
                CPadWrapper.IsVerticalScroll(Xout, Yout, ref vScroll);
                CPadWrapper.IsHorizontalScroll(Xout, Yout, ref hScroll);

                //**Vertical scrolling 
                if (vScroll && this.autoTriggerBtnDown && this.stopVScrollThread)
                {
                    // A scroll thread starts only while the auto-trigger button is held and no
                    // thread of that direction is running. The return skips cursor movement for
                    // this event.
                    StartVScrollThread();
                    return;
                }

                //**Horizontal scrolling 
                if (hScroll && this.autoTriggerBtnDown && this.stopHScrollThread)
                {
                    StartHScrollThread();
                    return;
                }

                // The cursor moves by the relative distance only while neither scroll thread runs
                // and the pen has actually moved.
                if (this.stopVScrollThread && this.stopHScrollThread &&
                    (XDistance != 0 || YDistance != 0))
                {
                    //New position is set relative pointers old position
                    CPad.CPadWrapper.MoveMouse(XDistance, YDistance);
                }
            }
            else
            {
                // Off the pad, positions inside the active area are translated to a button id. Any
                // id of 0 or more is passed to activeButtonEvent, and a negative id is ignored.
                bool onActiveArea = false;
                long ActiveButtonId = 0;

                CPadWrapper.IsActiveArea(Xout, Yout, ref onActiveArea);
                if (onActiveArea)
                {
                    CPadWrapper.TranslateToButton(Xout, Yout, ref ActiveButtonId);

                    if (ActiveButtonId >= 0 && activeButtonHandler != null)
                        activeButtonHandler(ActiveButtonId);
                }
            }
        }

		/// <summary>
		/// One status object is shared by all instances and passed by reference to every
		/// subscriber, so the fields a handler sees can change after the call.
		/// </summary>
		private static PenConnectionStatus penConnectionStatus = new PenConnectionStatus();
		void PrisaRexWrapper_penConnectEvent(bool connected)
		{
			dbg_msg.trace("QuanoRexHost: pen connect event");
			// The work runs on a new thread, so the delays below do not block the PrisaRex
			// callback.
			Thread t = new Thread(() =>
			{
				penConnectionStatus.PenConnected = connected;
				if (connected)
				{
					Thread.Sleep(600);
					PrisaRex.PrisaRexWrapper.GetSerialAndVersion();
					// Serial and version are read after 600 ms, then re-read up to three more
					// times, one second apart, while the version still equals "-----". This delays
					// the notification by at most about 3.6 seconds. A disconnect notifies
					// immediately.
					for (int i = 0; PrisaRexWrapper.PenVersionNumber == "-----" && i < 3; i++)
					{
						PrisaRex.PrisaRexWrapper.GetSerialAndVersion();
						Thread.Sleep(1000);
					}
				}

				if (penConnectionHandler != null)
				{
					penConnectionHandler(penConnectionStatus);
				}
			});
			t.Start();
		}

        void PrisaRexWrapper_mediaChangeEvent(MediaChangeMessage mediaInfo)
        {
            dbg_msg.trace("QuanoRexHost: media change event");

            // Only the flag for the reported transport changes; any other message leaves the flags
            // as they were but still runs the checks and notification below.
            switch (mediaInfo)
            {
                case MediaChangeMessage.PRISAREX_MEDIA_BT_CONNECT:
                    penConnectionStatus.BtConnected = true;
                    break;
                case MediaChangeMessage.PRISAREX_MEDIA_BT_DISCONNECT:
                    penConnectionStatus.BtConnected = false;
                    break;
                case MediaChangeMessage.PRISAREX_MEDIA_USB_CONNECT:
                    penConnectionStatus.UsbConnected = true;
                    break;
                case MediaChangeMessage.PRISAREX_MEDIA_USB_DISCONNECT:
                    penConnectionStatus.UsbConnected = false;
                    break;
                default:
                    break;
            }

            // With neither USB nor Bluetooth marked connected, the pen is treated as disconnected
            // without asking PrisaRex.
            if (!penConnectionStatus.UsbConnected && !penConnectionStatus.BtConnected)
                penConnectionStatus.PenConnected = false;
            else
            {
                int penModel = 0;
                // If a transport is marked up but no pen model is reported, all flags are cleared.
                // Bluetooth is disconnected, its support torn down and initialized again, so a
                // later pairing starts from a clean state.
                if (PrisaRex.PrisaRexWrapper.IsPenPresent(out penModel) != PrisaRexAPIStatus.PRISAREX_API_OK || penModel == 0)
                {
                    //Pen not connected
                    penConnectionStatus.PenConnected = false;
                    penConnectionStatus.usbConnected = false;
                    penConnectionStatus.BtConnected = false;
                    PrisaRexWrapper.DisconnectBTPen();
                    PrisaRexWrapper.UninitializeBTPenSupport();
                    InitBTSupport();
                }
                else
                {
                    // Unlike the pen-connect handler, this reads serial and version synchronously
                    // on the callback's thread, with no retry.
                    penConnectionStatus.PenConnected = true;
                    if (mediaInfo == MediaChangeMessage.PRISAREX_MEDIA_BT_CONNECT)
                    {
                        Thread.Sleep(600);  //Catch bug Belremex pen F/W bug when reading serial number
                    }
                    PrisaRex.PrisaRexWrapper.GetSerialAndVersion();
                }
            }

            // Subscribers are notified after every media change, including messages that matched
            // no case.
            if (penConnectionHandler != null)
            {
                penConnectionHandler(penConnectionStatus);
            }
        }

        void PrisaRexWrapper_barcodeScannedEvent(string barcode)
        {
            // Barcodes bypass OCR entirely and are forwarded as-is to newBarcodeEvent subscribers.
            if (newBarcodeHandler != null)
            {
                newBarcodeHandler(barcode);
            }
        }

		#region private data members
		/// <summary>
		/// mFrEngine is null until InitializeQuanoRexHostSDK creates it.
		/// </summary>
		private AbbyyOcr.IAbbyyFREngine mFrEngine;
		private static bool prisaRexInitDone = false;
		private static bool abbyyInitDone = false;

		//Mouse pad group
		double vScrollYMax;
		/// <summary>
		/// Zone limits are filled once by InitializeCPad and are then only read, by the scroll
		/// threads and their midpoint math.
		/// </summary>
		double vScrollYMin;
		double vScrollMid;
		double hScrollXMax;
		double hScrollXMin;
		double hScrollMid;
		/// <summary>
		/// -99.9 is the "no position yet" sentinel, set by the constructor and by scan stop and
		/// checked by exact comparison in the coordinate handler.
		/// </summary>
		double YPrevCoord;
		double XPrevCoord;
		/// <summary>
		/// True while the trigger button (any button id other than 2) is held. Scroll threads start
		/// only while it is set.
		/// </summary>
		bool autoTriggerBtnDown;
		/// <summary>
		/// True means no thread of that direction is running, or that the running one should stop.
		/// The start methods clear it, and a trigger-button release sets it.
		/// </summary>
		bool stopVScrollThread;
		bool stopHScrollThread;
		/// <summary>
		/// Written by IsMousePad on each coordinate event and cleared on scan stop.
		/// </summary>
		bool onMousePad;
		bool mouseBtnDown;

		/// <summary>
		/// Static, so it is shared across instances. The constructor fills it, and
		/// GetConnectedPenModelString reads it.
		/// </summary>
		internal static Dictionary<QuanoRex.Util.Constants.PenModel, string> PenModelDictionary = new Dictionary<QuanoRex.Util.Constants.PenModel, string>();

		#endregion
		#endregion
		#endregion
		
		#region events
		/// <summary>
		/// Static backing delegates for the events above. Each stays null until something
		/// subscribes, which is why every raise checks for null first.
		/// </summary>
		private static PenConnectionDelegate penConnectionHandler;

		private static NewTextDelegate newTextHandler;

		private static NewTextDelegate newBarcodeHandler;

		private static PrisaRex.NotifyScanFailDelegate scanFailHandler;

		private static PrisaRex.NotifyScanStartDelegate scanStartHandler;

		private static PrisaRex.NotifyScanStopDelegate scanStopHandler;

		private static ButtonClickDelegate buttonClickHandler;

        private static PrisaRex.BatteryStatusDelegate batteryStatusHandler;

        private static PrisaRex.BatteryStatusDelegate lowBatteryStatusHandler;

        private static ActiveButtonDelegate activeButtonHandler;

        private static MousePadDelegate mousePadHandler;

        private static InitDelegate quanorexHostInitCompleteHandler;

        private static InitDelegate prisaRexInitHandler;

        private static InitDelegate abbyyInitHandler;
		#endregion

	}
}
