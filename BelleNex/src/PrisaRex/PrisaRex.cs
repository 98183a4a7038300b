/*
 * Declares status codes and callback signatures for interop with a native library, plus delegates
 * for managed notifications. The Cdecl delegates give the shapes of functions that native code
 * calls with coordinates, button presses, barcodes, scan images, pen data, connection, battery and
 * media changes. The Notify delegates carry managed strings and bools instead of pointers.
 */
using System;
using System.Runtime.InteropServices;

namespace PrisaRex
{
    /// <summary>
    /// Values run from 0 for no error to 7 for abort, and the enum travels by value as an int in
    /// the scan callbacks.
    /// </summary>
    internal enum PrisaRexScanError
    {
        PRISAREX_SCAN_NO_ERROR,
        PRISAREX_SCAN_OUT_OF_MEMORY,
        PRISAREX_SCAN_TOO_LONG_LINE,
        PRISAREX_SCAN_DIRECTION_CHANGE,
        PRISAREX_SCAN_NO_FRAMES_RECEIVED,
        PRISAREX_SCAN_INTERNAL_ERROR,
        PRISAREX_SCAN_BAD_IMAGE_MODE,
        PRISAREX_SCAN_ABORT,
    };


    internal enum PrisaRexAPIStatus
    {
        PRISAREX_API_OK,
        PRISAREX_API_FAIL,
        PRISAREX_API_NOTINITIALIZED,
        PRISAREX_API_VERSION_ERR,
    }

    internal enum PrisaRexAPILogLevel
    {
        PRISAREX_API_DEBUG,
        PRISAREX_API_ERROR,
        PRISAREX_API_NONE,
    }

    /// <summary>
    /// Public, unlike the other enums here; its values are 0 to 4 in declaration order.
    /// </summary>
    public enum PenBTStatus
    {
        PRISAREX_NO_BT,
        PRISAREX_UNPAIRED,
        PRISAREX_PAIRED_WITH_ME,
        PRISAREX_PAIRED_WITH_OTHER,
        PRISAREX_CONNECTED
    }

    internal enum PenConnectMessage
    {
        PRISAREX_PEN_CONNECT,
        PRISAREX_PEN_DISCONNECT,
        PRISAREX_PEN_MULTI_PEN,
        PRISAREX_PEN_ERROR,
    };

    internal enum MediaChangeMessage
    {
        PRISAREX_MEDIA_USB_CONNECT,
        PRISAREX_MEDIA_USB_DISCONNECT,
        PRISAREX_MEDIA_BT_CONNECT,
        PRISAREX_MEDIA_BT_DISCONNECT,
    };

    /// <summary>
    /// Cdecl tells the marshaller that the native caller cleans the stack. Any instance handed to
    /// native code must stay referenced from managed code while it can still be called, or the
    /// collector may free it.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    internal delegate void ButtonReceiverDelegate(byte btnNumber, byte up);
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    internal delegate void CoordDelegate(uint X, uint Y, uint Xfrac, uint Yfrac);
    /// <summary>
    /// barcode is a raw native pointer, so nothing is marshalled for it and the receiver must read
    /// the text itself.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    internal delegate void PenBarcodeDelegate(IntPtr barcode, uint scanIdentity, PrisaRexScanError error);
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    internal delegate void PenDataDelegate(IntPtr pPenData);
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    internal delegate int ScanStartDelegate();
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    internal delegate void ScanStopDelegate(int scanIdentity);
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    internal delegate void ScanImageDelegate(IntPtr pScanImage, int scanIdentity, PrisaRexScanError error);
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    internal delegate void PenConnectDelegate(PenConnectMessage connectInfo);
    /// <summary>
    /// charging uses default bool marshalling, a 4-byte Win32 BOOL, so the native side passes that
    /// size.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    internal delegate void BatteryStatusDelegate(UInt32 remainingCapacity, bool charging);
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    internal delegate void MediaChangeDelegate(MediaChangeMessage mediaChangeInfo);

    internal delegate void NotifyBarcodeDelegate(string barcode);
    internal delegate void NotifyButtonClickDelegate(byte button_id, byte up);
    internal delegate void NotifyImageScannedToFileDelegate(string path);
    internal delegate void NotifyPenConnectDelegate(bool connected);
    internal delegate void NotifyScanFailDelegate();
    internal delegate void NotifyScanStartDelegate();
    internal delegate void NotifyScanStopDelegate();
    internal delegate void callbackDelegate();
}
