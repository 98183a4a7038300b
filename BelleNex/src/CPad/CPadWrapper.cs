/*
 * Binds the native functions of QuanoRexMousePad.dll with the cdecl calling convention, each
 * returning a CPadPadAPIStatus. They cover pointer movement, scrolling, key and button events, and
 * hit-testing points against pad regions. Initialize must succeed before the other entries are
 * used, and UnInitialize ends the session.
 */
using System.Runtime.InteropServices;
using QuanoRex;

namespace CPad
{
    class CPadWrapper
    {
        #region APIs

        /// <summary>
        /// The function is exported under a different name; EntryPoint maps it to InitializeCPad,
        /// and the version string is marshaled as ANSI.
        /// </summary>
        [DllImport("QuanoRexMousePad.dll", EntryPoint = "InitializeQuanoRexMousePad", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        internal static extern CPadPadAPIStatus InitializeCPad(string dllVersion);

        [DllImport("QuanoRexMousePad.dll", EntryPoint = "UnInitializeQuanoRexMousePad", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        internal static extern CPadPadAPIStatus UnInitializeCPad();

        [DllImport("QuanoRexMousePad.dll", CallingConvention = CallingConvention.Cdecl)]
        internal static extern CPadPadAPIStatus SetQuanoRexMousePadAPILogLevel(CPadAPILogLevel level);

        /// <summary>
        /// Relative movement, with dx and dy passed as doubles.
        /// </summary>
        [DllImport("QuanoRexMousePad.dll", CallingConvention = CallingConvention.Cdecl)]
        internal static extern CPadPadAPIStatus MoveMouse(double dx, double dy);

        /// <summary>
        /// The bool is marshaled by default as a 4-byte Win32 BOOL; the DLL decides what each
        /// direction value means.
        /// </summary>
        [DllImport("QuanoRexMousePad.dll", CallingConvention = CallingConvention.Cdecl)]
        internal static extern CPadPadAPIStatus VerticalScroll(bool direction);

        [DllImport("QuanoRexMousePad.dll", CallingConvention = CallingConvention.Cdecl)]
        internal static extern CPadPadAPIStatus HorizontalScroll(bool direction);

        [DllImport("QuanoRexMousePad.dll", CallingConvention = CallingConvention.Cdecl)]
        internal static extern CPadPadAPIStatus SetMouseMoveSpeed(int speed);

        /// <summary>
        /// Takes each axis as integer and fractional parts and writes the results into the two ref
        /// doubles.
        /// </summary>
        [DllImport("QuanoRexMousePad.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        internal static extern CPadPadAPIStatus GetCoordinate(uint x, uint xfrac, uint y, uint yfrac, ref double pXResult, ref double pYResult);

        /// <summary>
        /// Writes the vertical scroll range, max and min, through the ref arguments.
        /// </summary>
        [DllImport("QuanoRexMousePad.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        internal static extern CPadPadAPIStatus GetVScrollCoord(ref double pYMax, ref double pYMin);

        [DllImport("QuanoRexMousePad.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        internal static extern CPadPadAPIStatus GetHScrollCoord(ref double pXMax, ref double pXMin);

        /// <summary>
        /// KeyDown and KeyUp take the same 16-bit key code and send the press and the release
        /// separately.
        /// </summary>
        [DllImport("QuanoRexMousePad.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        internal static extern CPadPadAPIStatus KeyDown(ushort key);

        [DllImport("QuanoRexMousePad.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        internal static extern CPadPadAPIStatus KeyUp(ushort key);

        [DllImport("QuanoRexMousePad.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        internal static extern CPadPadAPIStatus LeftButtonDown();

        [DllImport("QuanoRexMousePad.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        internal static extern CPadPadAPIStatus LeftButtonUp();

        [DllImport("QuanoRexMousePad.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        internal static extern CPadPadAPIStatus RightButtonDown();

        [DllImport("QuanoRexMousePad.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        internal static extern CPadPadAPIStatus RightButtonUp();

        /// <summary>
        /// These hit tests write their answer into a ref bool, marshaled by default as a 4-byte
        /// BOOL, and return the status separately.
        /// </summary>
        [DllImport("QuanoRexMousePad.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        internal static extern CPadPadAPIStatus IsMousePad(double x, double y, ref bool IsOnMousePad);

        [DllImport("QuanoRexMousePad.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        internal static extern CPadPadAPIStatus IsVerticalScroll(double x, double y, ref bool IsOnVerticalScroll);

        [DllImport("QuanoRexMousePad.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        internal static extern CPadPadAPIStatus IsHorizontalScroll(double x, double y, ref bool IsOnHorizontalScroll);

        [DllImport("QuanoRexMousePad.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        internal static extern CPadPadAPIStatus IsActiveArea(double x, double y, ref bool IsOnActiveArea);

        /// <summary>
        /// Writes the button id for the point into a 64-bit long.
        /// </summary>
        [DllImport("QuanoRexMousePad.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        internal static extern CPadPadAPIStatus TranslateToButton(double x, double y, ref long ActiveBtn);

        #endregion

        /// <summary>
        /// Sends the fixed version string to the driver. Any status other than CPAD_API_OK throws, so
        /// callers must be ready for QuanoRexException before using the other entries.
        /// </summary>
        public static void Initialize()
        {
            // The version string is fixed in code and sent on each call.
            CPadPadAPIStatus status = InitializeCPad("1.0.1.3");
            if (status != CPadPadAPIStatus.CPAD_API_OK)
            {
                throw new QuanoRexException("Failed to initialize QuanoRexMousePad dll");
            }
        }

        /// <summary>
        /// The status from the native call is discarded, so a failed uninitialize is not reported.
        /// </summary>
        public static void UnInitialize()
        {
            UnInitializeCPad();
        }
    }
}
