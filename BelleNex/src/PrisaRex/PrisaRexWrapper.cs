/*
 * Wraps the native PrisaRex.dll for a pen scanner. Initialize starts the library, creates a shared
 * scan-settings handle, registers managed callbacks whose function pointers the native side calls
 * back into, and then reads the pen's serial and version strings. Most callbacks hand their work
 * to a new thread, and most of those threads raise the matching static event so subscribers run
 * off the native caller's thread. ScanImageCallback and PenBarcodeCallback instead raise their
 * events on the calling thread. Scan images and raw pen data are copied from native buffers into
 * managed arrays and written to fixed files under the user data path, each guarded by its own
 * lock. Host settings are pushed by building a temporary settings handle from the app settings and
 * the active profile, applying it and destroying it, while UnInitialize releases the shared handle
 * and shuts the library down.
 */
using QuanoRex;
using QuanoRex.Util;
using static QuanoRex.Util.ReadMode;
using BelleNex;
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Windows.Interop;
using System.Diagnostics;

namespace PrisaRex
{
    /// <summary>
    /// Every member is static, so the wrapper holds one process-wide library session, one shared
    /// settings handle and one set of registered callbacks.
    /// </summary>
    class PrisaRexWrapper
    {

        /// <summary>
        /// Every DllImport below binds to this library name, and each declares Cdecl, which has to
        /// match how the native exports are built.
        /// </summary>
        const string prisarexdll = "PrisaRex.dll";
        /// <summary>
        /// Raised by ScanImageCallback when a scan reports an error or the image copy throws, and
        /// by PenBarcodeCallback on a barcode scan error; in both cases it runs on the native
        /// caller's thread.
        /// </summary>
        static internal event NotifyScanFailDelegate scanFailEvent;
        /// <summary>
        /// Receives the full path of the bitmap just written. The path is the same file for every
        /// scan, so each new scan overwrites the previous image.
        /// </summary>
        static internal event NotifyImageScannedToFileDelegate imageScannedToFileEvent;
        /// <summary>
        /// Raised on a fresh thread per scan start, so a handler may run after ScanStartCallback
        /// has already returned the scan ID to the library.
        /// </summary>
        static internal event NotifyScanStartDelegate scanStartEvent;
        static internal event NotifyScanStopDelegate scanStopEvent;
        static internal event NotifyPenConnectDelegate penConnectEvent;
        static internal event NotifyButtonClickDelegate buttonClickEvent;
        static internal event MediaChangeDelegate mediaChangeEvent;
        static internal event BatteryStatusDelegate batteryStatusEvent;
        /// <summary>
        /// Receives the integer and fractional coordinate parts exactly as the native side passed
        /// them; nothing here scales or combines them.
        /// </summary>
        static internal event CoordDelegate coordEvent;
        /// <summary>
        /// Receives the decoded barcode text as a managed string read from the native ANSI buffer.
        /// </summary>
        static internal event NotifyBarcodeDelegate barcodeScannedEvent;
        /// <summary>
        /// Returns "-----" until GetSerialAndVersion reads a value from a connected pen, and
        /// returns it again whenever that read fails or no pen is present.
        /// </summary>
        static public string PenSerialNumber
        {
            get { return penSerialNumber; }
        }

        /// <summary>
        /// Follows the same placeholder rule as PenSerialNumber, but is read through GetPenVersion.
        /// </summary>
        static public string PenVersionNumber
        {
            get { return penVersionNumber; }
        }

        /// <summary>
        /// True only after every callback registration in Initialize has succeeded, and false again
        /// after a successful UnInitialize. A throw partway through Initialize leaves it false.
        /// </summary>
        static public bool IsInitialized
        {
            get { return initialized; }
        }

        /// <summary>
        /// Serializes PenDataCallback threads, which all rewrite the same raw.dat file.
        /// </summary>
        static private object _lockFileAccess = new object();
        /// <summary>
        /// Serializes ScanImageCallback calls, which all rewrite btmp.bmp and raise the file event
        /// while holding this lock.
        /// </summary>
        static private object _lockBmpFileAccess = new object();


        /* common settings */

        static int scanID = 0;
        /// <summary>
        /// Created by Initialize and released by UnInitialize. IntPtr.Zero means no handle is held,
        /// and UnInitialize checks this before destroying it. The SetPrisaRexHostSettings overloads
        /// use a local handle of the same name, not this field.
        /// </summary>
        static IntPtr scanSettingsHandle = IntPtr.Zero;
        static PrisaRexWrapper.PrisaRexSettings prisaRexSettings = new PrisaRexWrapper.PrisaRexSettings();
        /// <summary>
        /// "-----" marks an unknown value, and GetSerialAndVersion writes it back on every failure
        /// path.
        /// </summary>
        static string penSerialNumber = "-----";
        static string penVersionNumber = "-----";
        static bool initialized = false;

        /// <summary>
        /// Passes the text straight to the native support log, with no check that the library has
        /// been initialized.
        /// </summary>
        static public void writeStringToSupportLog(String s)
        {
            SupportLogStr(s);
        }
        /// <summary>
        /// Sets the path the native API logs to. The status from the native call is not passed back
        /// to the caller.
        /// </summary>
        static public void SetPrisaRexLogPath(String s)
        {
            SetPrisaRexAPILogPath(s);
        }
        /// <summary>
        /// Starts the native library, then registers each callback in a fixed sequence, throwing
        /// PrisaRexInitException at the first registration the library rejects. Any throw leaves
        /// initialized false. Callbacks registered before the failure, and the settings handle,
        /// stay in place.
        /// </summary>
        static public void Initialize()
        {
            String libver = "1.2.6.0";

            String clientName = @"C-Pen Core Application";
            // Passed by reference to the init call; its contents are not read afterwards.
            StringBuilder sb = new StringBuilder();

            clientName = "PrisaRex Application Sam Test";

            // Initialize PrisaRex API
            PrisaRexAPIStatus result = InitializePrisaRex(libver, clientName, ref sb);
            if (result == PrisaRexAPIStatus.PRISAREX_API_OK)
            {
                // The settings handle is created before any callback is registered. A failure here
                // throws QuanoRexException rather than PrisaRexInitException.
                CreateScanSettingsHandle();
                // Reused to hold each delegate's native function pointer in turn.
                IntPtr functionPtr = IntPtr.Zero;

                // Create scan start callback
                scanStartDelegate = new ScanStartDelegate(ScanStartCallback);
                // Each delegate is stored in a static field before its pointer is taken so that it
                // stays reachable. Once the garbage collector reclaims a delegate, the pointer the
                // library holds no longer points at live code.
                functionPtr = Marshal.GetFunctionPointerForDelegate(scanStartDelegate);
                result = SetScanStartCallbackFunc(functionPtr);

                // Every registration is checked at once, so the first failure stops Initialize and
                // the callbacks after it stay unregistered.
                if (result != PrisaRexAPIStatus.PRISAREX_API_OK)
                {
                    throw new PrisaRexInitException("Failed to set scan start callback");
                }

                // Create scan stop callback
                scanStopDelegate = new ScanStopDelegate(ScanStopCallback);
                functionPtr = Marshal.GetFunctionPointerForDelegate(scanStopDelegate);
                result = SetScanStopCallbackFunc(functionPtr);

                if (result != PrisaRexAPIStatus.PRISAREX_API_OK)
                {
                    throw new PrisaRexInitException("Failed to set scan stop callback");
                }

                // Create scan image callback
                scanImageDelegate = new ScanImageDelegate(ScanImageCallback);
                functionPtr = Marshal.GetFunctionPointerForDelegate(scanImageDelegate);
                result = SetScanImageCallbackFunc(functionPtr);

                if (result != PrisaRexAPIStatus.PRISAREX_API_OK)
                {
                    throw new PrisaRexInitException("Failed to set scan image callback");
                }

                // Create button callback
                buttonReceiverDelegate = new ButtonReceiverDelegate(ButtonCallback);
                functionPtr = Marshal.GetFunctionPointerForDelegate(buttonReceiverDelegate);
                result = SetButtonCallbackFunc(functionPtr);

                if (result != PrisaRexAPIStatus.PRISAREX_API_OK)
                {
                    throw new PrisaRexInitException("Failed to set button callback");
                }

                // Create pen connect callback
                penConnectDelegate = new PenConnectDelegate(PenConnectCallback);
                functionPtr = Marshal.GetFunctionPointerForDelegate(penConnectDelegate);
                result = SetPenConnectCallbackFunc(functionPtr);

                if (result != PrisaRexAPIStatus.PRISAREX_API_OK)
                {
                    throw new PrisaRexInitException("Failed to set pen connect callback");
                }

                // Create media change callback
                mediaChangeDelegate = new MediaChangeDelegate(MediaChangeCallback);
                functionPtr = Marshal.GetFunctionPointerForDelegate(mediaChangeDelegate);
                result = SetMediaChangeCallbackFunc(functionPtr);

                if (result != PrisaRexAPIStatus.PRISAREX_API_OK)
                {
                    throw new PrisaRexInitException("Failed to set media change callback");
                }

                // Create battery status callback
                batteryStatusDelegate = new BatteryStatusDelegate(BatteryStatusCallback);
                functionPtr = Marshal.GetFunctionPointerForDelegate(batteryStatusDelegate);
                result = SetBatteryStatusCallbackFunc(functionPtr);

                if (result != PrisaRexAPIStatus.PRISAREX_API_OK)
                {
                    throw new PrisaRexInitException("Failed to set battery status callback");
                }

                // Create coord callback
                coordDelegate = new CoordDelegate(CoordCallback);
                functionPtr = Marshal.GetFunctionPointerForDelegate(coordDelegate);
                result = SetScanImageCoordCallbackFunc(functionPtr);

                if (result != PrisaRexAPIStatus.PRISAREX_API_OK)
                {
                    throw new PrisaRexInitException("Failed to set coord callback");
                }

                //create pen data callback
                penDataDelegate = new PenDataDelegate(PenDataCallback);
                // Pen data is handled entirely inside PenDataCallback, which writes it to raw.dat;
                // no public event is raised for it.
                functionPtr = Marshal.GetFunctionPointerForDelegate(penDataDelegate);
                result = SetPenDataCallbackFunc(functionPtr);

                if (result != PrisaRexAPIStatus.PRISAREX_API_OK)
                {
                    throw new PrisaRexInitException("Failed to set pen data callback");
                }

                // Create barcode callback
                penBarcodeDelegate = new PenBarcodeDelegate(PenBarcodeCallback);
                // The native export for this registration is named SetBarCodeCallbackFunc, mapped
                // through the EntryPoint below.
                functionPtr = Marshal.GetFunctionPointerForDelegate(penBarcodeDelegate);
                result = SetBarcodeCallbackFunc(functionPtr);

                if (result != PrisaRexAPIStatus.PRISAREX_API_OK)
                {
                    throw new PrisaRexInitException("Failed to set barcode callback");
                }

                // Runs only after all callbacks are registered. With no pen present it just resets
                // both strings to "-----". If IsPenConnected throws, Initialize throws before
                // initialized is set.
                GetSerialAndVersion();//fetch pen serial and version, if pen connected
                


                initialized = true;
            }
            else
            {
                // Reached when the library itself fails to start, so no settings handle or
                // callback exists at this point.
                throw new PrisaRexInitException("Failed to initialize PrisaRex");
            }
        }

        /// <summary>
        /// Destroys the shared settings handle before shutting the library down. The handle is
        /// zeroed only after a successful destroy, so a failed destroy throws and leaves both the
        /// field and the library as they were.
        /// </summary>
        static public void UnInitialize()
        {
            if (scanSettingsHandle != IntPtr.Zero)
            {
                if (DestroyScanSettings(scanSettingsHandle) != PrisaRexAPIStatus.PRISAREX_API_OK)
                {
                    throw new QuanoRexException("Failed to destroy scan settings");
                }
                else
                {
                    scanSettingsHandle = IntPtr.Zero;
                }
            }

            // A failed shutdown throws QuanoRexException and leaves initialized true.
            if (UnInitializePrisaRex() != PrisaRexAPIStatus.PRISAREX_API_OK)
            {
                throw new QuanoRexException("Failed to uninitialize PrisaRex");
            }
            initialized = false;
        }

        /// <summary>
        /// Fills the shared scanSettingsHandle field through the ref argument, and throws
        /// QuanoRexException if the library refuses.
        /// </summary>
        private static void CreateScanSettingsHandle()
        {
            if (CreateScanSettings(ref scanSettingsHandle) != PrisaRexAPIStatus.PRISAREX_API_OK)
            {
                throw new QuanoRexException("Failed to create scan settings");
            }
        }

        /// <summary>
        /// Maps the native status to a bool: OK means a pen is present and FAIL means none, and any
        /// other status throws. The count written to numPen is not used. When the first status is
        /// not OK, a second IsPenPresent call decides between returning false and throwing.
        /// </summary>
        public static bool IsPenConnected()
        {
            System.Int32 numPen = 0;
            if (IsPenPresent(out numPen) == PrisaRexAPIStatus.PRISAREX_API_OK)
            {

                return true;
            }
            else if (IsPenPresent(out numPen) == PrisaRexAPIStatus.PRISAREX_API_FAIL)
            {
                return false;
            }
            else
            {
                throw new QuanoRexException("Failed to check if pen was present");
            }
        }

        public static void UpdateScanSettings()
        {
            Thread updateSettingsThread = new Thread(() =>
            {
            });
            updateSettingsThread.Start();
        }

        /// <summary>
        /// The return value is the scan ID handed back to the native library. scanID is
        /// post-incremented, so the first scan gets 0, the next 1, and so on. The event runs on its
        /// own thread so this call returns without waiting for subscribers.
        /// </summary>
        private static int ScanStartCallback()
        {
            Thread cbScanStart = new Thread(() =>
            {
                if (scanStartEvent != null)
                {
                    scanStartEvent();
                }
            });
            cbScanStart.Start();
            return scanID++; //Returning scan ID               
        }

        private static void ScanStopCallback(int scanIdentity) // scanIdentity essentially tells which "instance of a scan" this particular Image is associated with 
        {
            Thread cbScanStop = new Thread(() =>
            {
                if (scanStopEvent != null)
                {
                    scanStopEvent();
                }
            });
            cbScanStop.Start();
        }

        /// <summary>
        /// btnNumber and up are captured by the lambda, so each thread sees the values from its own
        /// callback call even when presses arrive quickly.
        /// </summary>
        private static void ButtonCallback(Byte btnNumber, Byte up)
        {
            Thread cbButtonReceiver = new Thread(() =>
            {
                if (buttonClickEvent != null)
                {
                    buttonClickEvent(btnNumber, up);
                }
            });
            cbButtonReceiver.Start();
        }

        private static void PenConnectCallback(PenConnectMessage connectInfo)
        {
        }

        /// <summary>
        /// Forwards the native message unchanged to subscribers on a new thread.
        /// </summary>
        private static void MediaChangeCallback(MediaChangeMessage mediaChangeInfo)
        {
            Thread cbmediaChange = new Thread(() =>
            {
                if (mediaChangeEvent != null)
                {
                    mediaChangeEvent(mediaChangeInfo);
                }
            });
            cbmediaChange.Start();
        }

        /// <summary>
        /// remainingCapacity and charging are passed through as received, with no range check or
        /// conversion.
        /// </summary>
        private static void BatteryStatusCallback(UInt32 remainingCapacity, bool charging)
        {
            Thread cbBatteryStatus = new Thread(() =>
            {
                if (batteryStatusEvent != null)
                {
                    batteryStatusEvent(remainingCapacity, charging);
                }
            });
            cbBatteryStatus.Start();
        }

        private static void CoordCallback(UInt32 X, UInt32 Y, UInt32 Xfrac, UInt32 Yfrac)
        {
            Thread cbCoord = new Thread(() =>
            {
                if (coordEvent != null)
                {
                    coordEvent(X, Y, Xfrac, Yfrac);
                }
            });
            cbCoord.Start();
        }


        /// <summary>
        /// Returns at once and does its work on a new thread. That thread asks the library for the
        /// data size, copies the data through an unmanaged buffer into raw.dat under the user data
        /// path, and destroys the native handle in finally whatever the outcome.
        /// </summary>
        private static void PenDataCallback(IntPtr handle)
        {

            Thread cbPenData = new Thread(() =>
            {
                PrisaRexAPIStatus penDataBufferSizeResult;
                UInt32 size = 0;
                // Every pen-data thread writes the same file, so the lock keeps their writes from
                // interleaving. Whichever thread takes the lock last leaves its data in raw.dat.
                lock (_lockFileAccess)
                {
                    try
                    {
                        // A size status other than OK skips the file write without any trace,
                        // though the handle is still destroyed below.
                        penDataBufferSizeResult = PenDataBufferSize(handle, ref size);
                        if (penDataBufferSizeResult == PrisaRexAPIStatus.PRISAREX_API_OK)
                        {

                            String path = QuanoRex.Util.UserData.GetUserDataPath() + "raw.dat";

                            IntPtr buffer = Marshal.AllocHGlobal((Int32)size);
                            if (WritePenDataToBuffer(handle, buffer, size) != PrisaRexAPIStatus.PRISAREX_API_OK)
                            {
                                // The buffer is freed here because the throw skips the FreeHGlobal
                                // further down.
                                Marshal.FreeHGlobal(buffer);
                                throw new QuanoRexException("WritePenDataToBuffer failed");
                            }

                            byte[] byteArray = new byte[size];

                            // Copies all size bytes out of unmanaged memory so the buffer can be
                            // freed before the file write.
                            Marshal.Copy(buffer, byteArray, 0, (Int32)size);

                            Marshal.FreeHGlobal(buffer);

                            // WriteAllBytes replaces any earlier raw.dat rather than appending to
                            // it.
                            File.WriteAllBytes(path, byteArray);
                        }
                    }
                    catch (Exception ex)
                    {
                        // Exceptions are only traced and not rethrown, because an exception
                        // escaping a thread's delegate would end the process.
                        Trace.WriteLine("exception in PenDataCallback");
                        Trace.WriteLine(ex.Message);
                    }
                    finally
                    {
                        // Destroys the native pen-data object on every path, including a failed
                        // size query and any exception.
                        DestroyPenData(ref handle);
                    }
                }
            });
            cbPenData.Start();
        }

        /// <summary>
        /// Runs on the native caller's thread, unlike most callbacks here. With no error, handle is
        /// read as a null-terminated ANSI string and passed to subscribers. With any error,
        /// scanFailEvent fires instead.
        /// </summary>
        private static void PenBarcodeCallback(
    IntPtr handle,
    UInt32 scanId
   , PrisaRexScanError error)
        {

            if (error == PrisaRexScanError.PRISAREX_SCAN_NO_ERROR)
            {
                try
                {
                    String barStr = Marshal.PtrToStringAnsi(handle);
                    if (barcodeScannedEvent != null)
                    {
                        barcodeScannedEvent(barStr);
                    }
                }
                catch (Exception ex)
                {
                    // Wraps any failure, including one thrown by a subscriber, in
                    // QuanoRexException with the original as the inner exception.
                    throw new QuanoRexException("PenBarcodeCallback failed", ex);
                }
            }
            else
            {
                if (scanFailEvent != null)
                {
                    scanFailEvent();
                }
            }
        }
    

        /// <summary>
        /// Reads both strings only when a pen is connected. Each string is fetched on its own, so
        /// if the serial read succeeds and the version read fails, you get a real serial and a
        /// "-----" version.
        /// </summary>
        public static void GetSerialAndVersion()
        {
            if (IsPenConnected())
            {

                IntPtr ptr = IntPtr.Zero;
                // The native library allocates the returned string, so it is handed back through
                // PrisaRexReleaseString once it has been copied into a managed string.
                if (GetPenSerialNumber(ref ptr) == PrisaRexAPIStatus.PRISAREX_API_OK)
                {
                    // An OK status with a null pointer is treated as an error and throws, rather
                    // than storing an empty value.
                    if (ptr == IntPtr.Zero)
                        throw new ArgumentNullException("ptr");
                    PrisaRexWrapper.penSerialNumber = Marshal.PtrToStringAnsi(ptr);
                    QuanoRex.Util.dbg_msg.trace(String.Format("GetSerialAndVersion() Pen s/n: {0}", PrisaRexWrapper.penSerialNumber));
                    PrisaRexReleaseString(ref ptr);
                }
                else
                {
                    PrisaRexWrapper.penSerialNumber = "-----";
                }

                // Reset so the version read starts from IntPtr.Zero whatever the release call left
                // in ptr.
                ptr = IntPtr.Zero;
                if (GetPenVersion(ref ptr) == PrisaRexAPIStatus.PRISAREX_API_OK)
                {
                    if (ptr == IntPtr.Zero)
                        throw new ArgumentNullException("ptr");
                    PrisaRexWrapper.penVersionNumber = Marshal.PtrToStringAnsi(ptr);
                    QuanoRex.Util.dbg_msg.trace(String.Format("GetSerialAndVersion() Pen version: {0}", PrisaRexWrapper.penVersionNumber));
                    PrisaRexReleaseString(ref ptr);
                }
                else
                {
                    PrisaRexWrapper.penVersionNumber = "-----";
                }
            }
            else
            {
                // Without a pen, both values revert to the placeholder so values from an earlier
                // pen are not kept.
                PrisaRexWrapper.penVersionNumber = "-----";
                PrisaRexWrapper.penSerialNumber = "-----";
            }
        }

        /// <summary>
        /// Runs on the native caller's thread and holds _lockBmpFileAccess through the copy, the
        /// file write and the event, so a second image callback waits until subscribers of the
        /// first have returned. On success it writes btmp.bmp and raises imageScannedToFileEvent
        /// with its path. A scan error or any exception raises scanFailEvent instead. The finally
        /// block destroys the native image on every path.
        /// </summary>
        private static void ScanImageCallback(IntPtr handle, int scanId, PrisaRexScanError error)
        {         
            // The numbered Trace lines mark how far a callback got. For example, a log ending at 3
            // means the size query failed, or building the path or allocating the buffer threw.
            Trace.WriteLine("1");
            lock (_lockBmpFileAccess)
            {
                PrisaRexAPIStatus penBmpSizeResult;
                Int64 size;


                try
                {
                    if (error == PrisaRexScanError.PRISAREX_SCAN_NO_ERROR)
                    {
                        size = 0;
                        Trace.WriteLine("2");
                        // size is Int64 here, unlike the UInt32 used for pen data, and is cast to
                        // Int32 for the allocation, the array and the copy.
                        penBmpSizeResult = GetScanImageBitmapSize(handle, ref size);
                        Trace.WriteLine("3");
                        if (penBmpSizeResult == PrisaRexAPIStatus.PRISAREX_API_OK)
                        {
                            String path = QuanoRex.Util.UserData.GetUserDataPath() + "btmp.bmp";

                            IntPtr buffer = Marshal.AllocHGlobal((Int32)size);
                            Trace.WriteLine("4");
                            if (WriteScanImageBitmap(handle, buffer, size) != PrisaRexAPIStatus.PRISAREX_API_OK)
                            {
                                // Freed here because the throw jumps past the later FreeHGlobal;
                                // the catch then reports the failure through scanFailEvent.
                                Marshal.FreeHGlobal(buffer);
                                throw new QuanoRexException("WriteScanImageBitmap failed");
                            }
                            Trace.WriteLine("5");

                            byte[] byteArray = new byte[size];

                            Marshal.Copy(buffer, byteArray, 0, (Int32)size);
                            Trace.WriteLine("6");
                            Marshal.FreeHGlobal(buffer);
                            Trace.WriteLine("7");
                            // Overwrites btmp.bmp from any earlier scan. Because the event runs
                            // inside the lock, the next callback cannot overwrite the file until
                            // every subscriber has returned.
                            File.WriteAllBytes(path, byteArray);


                            Trace.WriteLine("8");
                            if (imageScannedToFileEvent != null)
                            {

                                Trace.WriteLine("9");
                                QuanoRex.Util.dbg_msg.trace("ScanImageCallback, Image Path: " + path);
                                imageScannedToFileEvent(path);
                                Trace.WriteLine("10");
                            }
                        }
                        else
                        {
                            // Turns a size failure into an exception so it takes the same path as
                            // other errors: traced, then reported through scanFailEvent.
                            throw new QuanoRexException("GetScanImageBitmapSize failed");
                        }
                    }
                    else
                    {
                        // A scan reported with an error skips all file work but still reaches the
                        // finally block that destroys the image.
                        if (scanFailEvent != null)
                        {
                            scanFailEvent();
                        }
                    }
                }
                catch (Exception ex)
                {
                    System.Diagnostics.Trace.WriteLine("exception in ScanImageCallback");
                    System.Diagnostics.Trace.WriteLine(ex.Message);
                    // A subscriber that throws from imageScannedToFileEvent also lands here, so
                    // scanFailEvent can fire after the file was already written.
                    if (scanFailEvent != null)
                    {
                        scanFailEvent();
                        
                    }
                }
                finally
                {
                    // Destroys the native image handle whether the scan succeeded, failed or
                    // threw.
                    DestroyScanImage(handle);
                }
            }
            // Logged after the lock is released, marking the end of the callback.
            Trace.WriteLine("11");
        }
        /// <summary>
        /// Builds a fresh local settings handle from MainWindow.CurAppSettings and the active
        /// profile's read mode, then applies it with SetScanSettings and destroys it. The shared
        /// scanSettingsHandle field is shadowed here and left untouched.
        /// </summary>
        public static void SetPrisaRexHostSettings()
        {
            Trace.WriteLine("SetPrisaRexHostSettings:");
            IntPtr scanSettingsHandle = System.IntPtr.Zero;
            CreateScanSettings(ref scanSettingsHandle);
            EnableAdjustDeskewForAsianCharacters(scanSettingsHandle, MainWindow.CurAppSettings.AsianDesk);
            EnableLineExtraction(scanSettingsHandle, MainWindow.CurAppSettings.LineExtraction);
            EnableRasterFilter(scanSettingsHandle, MainWindow.CurAppSettings.RasterFilter);
            // Auto-invert goes to the library globally rather than onto the handle, because its
            // native call takes no handle argument.
            EnableInvertBackgroundAutoDetection(MainWindow.CurAppSettings.AutoInvert);
            SetThickness(scanSettingsHandle, MainWindow.CurAppSettings.Thickness);

            // Barcode reading is only ever switched on here. Other read modes leave the new
            // handle's barcode setting as the library created it.
            if (ProfileManager.Instance().ActiveProfile.PenReadMode.Mode == QuanoRexReadingMode.BARCODE)
            {
                EnableBarcode(scanSettingsHandle, true);
            }
            
            EnableSupportLog(scanSettingsHandle, MainWindow.CurAppSettings.EnableSupportLog);
               
            // All values are written to the handle before it is applied, because the handle is
            // destroyed right after this call.
            SetScanSettings(scanSettingsHandle);
            DestroyScanSettings(scanSettingsHandle);

        }

        /// <summary>
        /// Follows the same steps as the parameterless overload, but first passes the debug
        /// switches to the library and sets an explicit resolution. For example, lowRes true sends
        /// 400 to SetUlResulution, and false sends 800.
        /// </summary>
        public static void SetPrisaRexHostSettings(bool postScanLogg, bool monoBmpToFile, bool rgbBmpToFile, bool matrixToFile, bool imgRes, bool autoAEC, bool tinyFont, bool lowRes)
        {
            Trace.WriteLine("SetPrisaRexHostSettings:");

            // The debug flags go out before the settings handle is built. lowRes is passed in the
            // position the native declaration names bigHiRes.
            SetQuanoRexUVCDebugParams(postScanLogg, monoBmpToFile, rgbBmpToFile, matrixToFile, imgRes, autoAEC, tinyFont, lowRes);

            IntPtr scanSettingsHandle = System.IntPtr.Zero;
            CreateScanSettings(ref scanSettingsHandle);
            EnableAdjustDeskewForAsianCharacters(scanSettingsHandle, MainWindow.CurAppSettings.AsianDesk);
            EnableLineExtraction(scanSettingsHandle, MainWindow.CurAppSettings.LineExtraction);
            EnableRasterFilter(scanSettingsHandle, MainWindow.CurAppSettings.RasterFilter);
            EnableInvertBackgroundAutoDetection(MainWindow.CurAppSettings.AutoInvert);
            SetThickness(scanSettingsHandle, MainWindow.CurAppSettings.Thickness);

            if (ProfileManager.Instance().ActiveProfile.PenReadMode.Mode == QuanoRexReadingMode.BARCODE)
            {
                EnableBarcode(scanSettingsHandle, true);
            }

            EnableSupportLog(scanSettingsHandle, MainWindow.CurAppSettings.EnableSupportLog);
            if (lowRes)
            {
                SetUlResulution(scanSettingsHandle, 400);
            }else{
                SetUlResulution(scanSettingsHandle, 800);
            }
            SetScanSettings(scanSettingsHandle);
            DestroyScanSettings(scanSettingsHandle);

        }

        //----------------------------C PEN---------------------------
        //Initialization Function

        [DllImport(prisarexdll, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        internal static extern PrisaRexAPIStatus InitializePrisaRex(String dllVersion, String usingApp, ref StringBuilder sb);
        [DllImport(prisarexdll, CallingConvention = CallingConvention.Cdecl)]
        internal static extern PrisaRexAPIStatus UnInitializePrisaRex();
        [DllImport(prisarexdll, CallingConvention = CallingConvention.Cdecl)]
        internal static extern PrisaRexAPIStatus InitializeBTPenSupport();
        [DllImport(prisarexdll, CallingConvention = CallingConvention.Cdecl)]
        internal static extern PrisaRexAPIStatus UninitializeBTPenSupport();
        /// <summary>
        /// IsPenConnected relies only on the status this returns, not on the present count.
        /// </summary>
        [DllImport(prisarexdll, CallingConvention = CallingConvention.Cdecl)]
        internal static extern PrisaRexAPIStatus IsPenPresent(out int present);
        [DllImport(prisarexdll, CallingConvention = CallingConvention.Cdecl)]
        internal static extern PrisaRexAPIStatus SetPrisaRexAPILogLevel(PrisaRexAPILogLevel level);
    
        [DllImport(prisarexdll, CallingConvention = CallingConvention.Cdecl)]
        internal static extern PrisaRexAPIStatus PerformInquiry(Boolean returnAuthenticated, ref int numPen);
        [DllImport(prisarexdll, CallingConvention = CallingConvention.Cdecl)]
        internal static extern PrisaRexAPIStatus GetBTPenAddress(int penIndex, out UInt64 devAddr);

        //Scan Image Function
        [DllImport(prisarexdll, CallingConvention = CallingConvention.Cdecl)]
        internal static extern PrisaRexAPIStatus DestroyScanImage(IntPtr pScanImage);
        /// <summary>
        /// Takes an Int64 size, matching the Int64 that GetScanImageBitmapSize reports.
        /// </summary>
        [DllImport(prisarexdll, CallingConvention = CallingConvention.Cdecl)]
        internal static extern PrisaRexAPIStatus WriteScanImageBitmap(IntPtr handle, IntPtr buffer, System.Int64 size);
        [DllImport(prisarexdll, CallingConvention = CallingConvention.Cdecl)]
        internal static extern PrisaRexAPIStatus CreateScanSettings(ref System.IntPtr handle);
        [DllImport(prisarexdll, CallingConvention = CallingConvention.Cdecl)]
        internal static extern PrisaRexAPIStatus DestroyScanSettings(System.IntPtr handle);
        [DllImport(prisarexdll, CallingConvention = CallingConvention.Cdecl)]
        internal static extern PrisaRexAPIStatus SetScanSettings(System.IntPtr handle);
        /// <summary>
        /// UnmanagedType.I1 marshals the Boolean as one byte. Without it, the default marshalling
        /// passes a four-byte value.
        /// </summary>
        [DllImport(prisarexdll, CallingConvention = CallingConvention.Cdecl)]
        internal static extern PrisaRexAPIStatus EnableAdjustDeskewForAsianCharacters(System.IntPtr handle, [MarshalAs(UnmanagedType.I1)] Boolean enable);
        [DllImport(prisarexdll, CallingConvention = CallingConvention.Cdecl)]
        internal static extern PrisaRexAPIStatus GetAdjustDeskewForAsianCharacters(System.IntPtr handle, [MarshalAs(UnmanagedType.I1)] ref Boolean enabled);
   
        [DllImport(prisarexdll, CallingConvention = CallingConvention.Cdecl)]
        internal static extern PrisaRexAPIStatus EnableLineExtraction(IntPtr handle, [MarshalAs(UnmanagedType.I1)] Boolean enable);
        [DllImport(prisarexdll, CallingConvention = CallingConvention.Cdecl)]
        internal static extern PrisaRexAPIStatus SetUlResulution(IntPtr handle, uint value);
        
        [DllImport(prisarexdll, CallingConvention = CallingConvention.Cdecl)]
        internal static extern PrisaRexAPIStatus GetLineExtraction(IntPtr handle, [MarshalAs(UnmanagedType.I1)] ref Boolean enabled);

        //Barcode Function

        [DllImport(prisarexdll, EntryPoint = "EnableBarCode", CallingConvention = CallingConvention.Cdecl)]
        internal static extern PrisaRexAPIStatus EnableBarcode(IntPtr handle, [MarshalAs(UnmanagedType.I1)] Boolean enable);

        //Log Function
        [DllImport(prisarexdll, CallingConvention = CallingConvention.Cdecl)]
        internal static extern PrisaRexAPIStatus EnableSupportLog(IntPtr handle, [MarshalAs(UnmanagedType.I1)] Boolean enable);
        [DllImport(prisarexdll, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern void SupportLogStr(String textToSend);

        /// <summary>
        /// EntryPoint maps the managed name onto the native export's different capitalisation.
        /// </summary>
        [DllImport(prisarexdll, EntryPoint = "GetBarCode", CallingConvention = CallingConvention.Cdecl)]
        internal static extern PrisaRexAPIStatus GetBarcode(IntPtr handle, [MarshalAs(UnmanagedType.I1)] ref Boolean enabled);

        //Settings Function

        [DllImport(prisarexdll, CallingConvention = CallingConvention.Cdecl)]
        internal static extern PrisaRexAPIStatus EnableRasterFilter(IntPtr handle, [MarshalAs(UnmanagedType.I1)] Boolean enable);
        [DllImport(prisarexdll, CallingConvention = CallingConvention.Cdecl)]
        internal static extern PrisaRexAPIStatus GetRasterFilter(IntPtr handle, [MarshalAs(UnmanagedType.I1)] ref Boolean enabled);
        [DllImport(prisarexdll, CallingConvention = CallingConvention.Cdecl)]
        internal static extern PrisaRexAPIStatus SetThickness(IntPtr handle, Byte newValue);
        [DllImport(prisarexdll, CallingConvention = CallingConvention.Cdecl)]
        internal static extern PrisaRexAPIStatus GetThickness(IntPtr handle, ref Byte curValue);
        [DllImport(prisarexdll, CallingConvention = CallingConvention.Cdecl)]
        internal static extern PrisaRexAPIStatus EnableInvertBackgroundAutoDetection([MarshalAs(UnmanagedType.I1)] Boolean enable);
        [DllImport(prisarexdll, CallingConvention = CallingConvention.Cdecl)]
        internal static extern PrisaRexAPIStatus GetInvertBackgroundAutoDetection([MarshalAs(UnmanagedType.I1)] ref Boolean enabled);
       
        /// <summary>
        /// CharSet.Ansi has no effect on an IntPtr parameter; the caller reads the string
        /// afterwards with PtrToStringAnsi.
        /// </summary>
        [DllImport(prisarexdll, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern PrisaRexAPIStatus GetPenSerialNumber(ref IntPtr handle);

        [DllImport(prisarexdll, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        internal static extern PrisaRexAPIStatus GetPenVersion(ref IntPtr handle);
        /// <summary>
        /// GetSerialAndVersion uses this to hand back the strings returned by GetPenSerialNumber
        /// and GetPenVersion once they have been copied.
        /// </summary>
        [DllImport(prisarexdll, CallingConvention = CallingConvention.Cdecl)]
        internal static extern PrisaRexAPIStatus PrisaRexReleaseString(ref IntPtr handle);
        [DllImport(prisarexdll, CallingConvention = CallingConvention.Cdecl)]
        internal static extern PrisaRexAPIStatus DisconnectBTPen();

        // Pen Data Functions
        [DllImport(prisarexdll, CallingConvention = CallingConvention.Cdecl)]
        internal static extern PrisaRexAPIStatus PenDataBufferSize(IntPtr handle, ref UInt32 size);
        [DllImport(prisarexdll, CallingConvention = CallingConvention.Cdecl)]
        internal static extern PrisaRexAPIStatus WritePenDataToBuffer(IntPtr handle, IntPtr buffer, UInt32 size);
        /// <summary>
        /// Takes the handle by ref, unlike DestroyScanImage, which takes it by value.
        /// </summary>
        [DllImport(prisarexdll, CallingConvention = CallingConvention.Cdecl)]
        internal static extern PrisaRexAPIStatus DestroyPenData(ref IntPtr handle);
        [DllImport(prisarexdll, CallingConvention = CallingConvention.Cdecl)]
        internal static extern PrisaRexAPIStatus CreatePenData(ref IntPtr handle, System.IntPtr buffer, UInt32 size);
        [DllImport(prisarexdll, CallingConvention = CallingConvention.Cdecl)]
        internal static extern PrisaRexAPIStatus GetScanImageBitmapSize(System.IntPtr pScanImage, ref Int64 plSize);
        [DllImport(prisarexdll, CallingConvention = CallingConvention.Cdecl)]
        internal static extern PrisaRexAPIStatus ResendPenDataToImageLib(IntPtr handle);

        //2013-09-23 SENDLOGS
        [DllImport(prisarexdll, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern PrisaRexAPIStatus SetPrisaRexAPILogPath(String path);

        /// <summary>
        /// These Boolean parameters lack the I1 attribute, so they use the default four-byte
        /// marshalling.
        /// </summary>
        [DllImport(prisarexdll, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern PrisaRexAPIStatus SetQuanoRexUVCDebugParams(Boolean postScanLogg, Boolean monoBmpToFile, Boolean rgbBmpToFile, Boolean matrixToFile, Boolean imgRes, Boolean autoAEC, Boolean tinyFont, Boolean bigHiRes);
    

        //RegisterFunc

        [DllImport(prisarexdll, CallingConvention = CallingConvention.Cdecl)]
        private static extern PrisaRexAPIStatus SetScanStartCallbackFunc(IntPtr funcp);
        [DllImport(prisarexdll, CallingConvention = CallingConvention.Cdecl)]
        private static extern PrisaRexAPIStatus SetScanStopCallbackFunc(IntPtr funcp);
        [DllImport(prisarexdll, CallingConvention = CallingConvention.Cdecl)]
        private static extern PrisaRexAPIStatus SetScanImageCallbackFunc(IntPtr funcp);
        [DllImport(prisarexdll, CallingConvention = CallingConvention.Cdecl)]
        private static extern PrisaRexAPIStatus SetButtonCallbackFunc(IntPtr funcp);
        [DllImport(prisarexdll, CallingConvention = CallingConvention.Cdecl)]
        private static extern PrisaRexAPIStatus SetPenConnectCallbackFunc(IntPtr funcp);
        [DllImport(prisarexdll, CallingConvention = CallingConvention.Cdecl)]
        private static extern PrisaRexAPIStatus SetMediaChangeCallbackFunc(IntPtr funcp);
        /// <summary>
        /// CharSet.Unicode passes pin as a UTF-16 string, unlike the ANSI imports elsewhere in this
        /// class.
        /// </summary>
        [DllImport(prisarexdll, CharSet = System.Runtime.InteropServices.CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern PrisaRexAPIStatus PairBTPen(UInt64 btaddr, string pin);
        [DllImport(prisarexdll, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        public static extern PrisaRexAPIStatus GetPenBTStatus(ref PenBTStatus penStatus);
        [DllImport(prisarexdll, CallingConvention = CallingConvention.Cdecl)]
        private static extern PrisaRexAPIStatus SetBatteryStatusCallbackFunc(IntPtr funcp);
        [DllImport(prisarexdll, CallingConvention = CallingConvention.Cdecl)]
        private static extern PrisaRexAPIStatus SetScanImageCoordCallbackFunc(IntPtr funcp);
        [DllImport(prisarexdll, CallingConvention = CallingConvention.Cdecl)]
        private static extern PrisaRexAPIStatus SetPenDataCallbackFunc(IntPtr funcp);
        /// <summary>
        /// Maps onto the native export spelled SetBarCodeCallbackFunc.
        /// </summary>
        [DllImport(prisarexdll, EntryPoint = "SetBarCodeCallbackFunc", CallingConvention = CallingConvention.Cdecl)]
        private static extern PrisaRexAPIStatus SetBarcodeCallbackFunc(IntPtr funcp);

        /// <summary>
        /// Plain holder for settings values. The bool fields default to false and thickness starts
        /// at 0.
        /// </summary>
        internal class PrisaRexSettings
        {
            public bool adjustAsianChar;
            public bool rasterFilter;
            public bool lineExtraction;
            public bool invertBackgroundAuto;
            public Byte thickness = 0;
        }

        //CallBacks
        private static ScanStartDelegate scanStartDelegate;
        /// <summary>
        /// These static fields keep every registered callback delegate alive for as long as the
        /// library may call through the pointer taken from it in Initialize.
        /// </summary>
        private static ScanStopDelegate scanStopDelegate;
        private static ScanImageDelegate scanImageDelegate;
        private static ButtonReceiverDelegate buttonReceiverDelegate;
        private static PenConnectDelegate penConnectDelegate;
        private static MediaChangeDelegate mediaChangeDelegate;
        private static BatteryStatusDelegate batteryStatusDelegate;
        private static CoordDelegate coordDelegate;
        private static PenDataDelegate penDataDelegate;
        private static PenBarcodeDelegate penBarcodeDelegate;
    }

}
