using QuanoRex.Util;

namespace CPad
{
    /** Wrapper class for CPad API. */
    static class CPadWrapper
    {
        #region Public static methods

        /// <summary>
        /// Every wrapper logs a trace line, then passes the call straight through and returns the
        /// native status code unchanged. Callers compare it to CPadAPIErrors.CPAD_NO_ERRORS.
        /// </summary>
        public static int Initialize()
        {
            dbg_msg.trace("Initialize");
            return CPad.QuanoRexMousePad_Initialize();
        }

        public static int UnInitialize()
        {
            dbg_msg.trace("UnInitialize");
            return CPad.QuanoRexMousePad_UnInitialize();
        }

        public static int SetMouseMoveSpeed(int speed)
        {
            dbg_msg.trace("SetMouseMoveSpeed");
            // The host sets the speed to 15 once, straight after Initialize.
            return CPad.QuanoRexMousePad_SetMouseMoveSpeed(speed);
        }

        /// <summary>
        /// The upper bound comes first and the lower second. InitializeCPad relies on this order
        /// when it passes max, then min.
        /// </summary>
        public static int GetVScrollCoord(ref double YHigh, ref double YLow)
        {
            dbg_msg.trace("GetVScrollCoord");
            return CPad.QuanoRexMousePad_GetVScrollCoord(ref YHigh, ref YLow);
        }

        /// <summary>
        /// The right (larger) bound comes first and the left second, in the same order as
        /// GetVScrollCoord.
        /// </summary>
        public static int GetHScrollCoord(ref double XRight, ref double XLeft)
        {
            dbg_msg.trace("GetHScrollCoord");
            return CPad.QuanoRexMousePad_GetHScrollCoord(ref XRight, ref XLeft);
        }

        /// <summary>
        /// The result is written to ret, and the int return is only the call status. The host
        /// passes its onMousePad field here, so every coordinate event overwrites that field.
        /// </summary>
        public static int IsMousePad(double X, double Y, ref bool ret)
        {
            dbg_msg.trace("IsMousePad");
            int i;
            i = CPad.QuanoRexMousePad_IsMousePad(X, Y, ref ret);
            return i;
        }

        public static int IsVerticalScroll(double X, double Y, ref bool ret)
        {
            dbg_msg.trace("IsVerticalScroll");
            return CPad.QuanoRexMousePad_IsVerticalScroll(X, Y, ref ret);
        }

        public static int IsHorizontalScroll(double X, double Y, ref bool ret)
        {
            dbg_msg.trace("IsHorizontalScroll");
            return CPad.QuanoRexMousePad_IsHorizontalScroll(X, Y, ref ret);
        }

        public static int IsActiveArea(double X, double Y, ref bool ret)
        {
            dbg_msg.trace("IsActiveArea");
            return CPad.QuanoRexMousePad_IsActiveArea(X, Y, ref ret);
        }

        /// <summary>
        /// A negative B is treated by the host as "no button at this point".
        /// </summary>
        public static int TranslateToButton(double X, double Y, ref long B)
        {
            dbg_msg.trace("TranslateToButton");
            return CPad.QuanoRexMousePad_TranslateToButton(X, Y, ref B);
        }

        /// <summary>
        /// The parameter order is X, Xfrac, Y, Yfrac. This differs from the host's coordEvent,
        /// which delivers X, Y, Xfrac, Yfrac, so keep the reordering at the call site.
        /// </summary>
        public static int GetCoordinate(uint X, uint Xfrac, uint Y, uint Yfrac, ref double Xout, ref double Yout)
        {
            dbg_msg.trace("GetCoordinate");
            return CPad.QuanoRexMousePad_GetCoordinate(X, Xfrac, Y, Yfrac, ref Xout, ref Yout);
        }

        //Mouse operations
        public static int MoveMouse(double XDistance, double YDistance)
        {
            // The distances are relative to the current pointer position, not absolute
            // coordinates.
            dbg_msg.trace("MoveMouse");
            return CPad.QuanoRexMousePad_MoveMouse(XDistance, YDistance);
        }

        public static int LeftButtonDown()
        {
            dbg_msg.trace("LeftButtonDown");
            return CPad.QuanoRexMousePad_LeftButtonDown();
        }

        public static int LeftButtonUp()
        {
            dbg_msg.trace("LeftButtonUp");
            return CPad.QuanoRexMousePad_LeftButtonUp();
        }

        /// <summary>
        /// True scrolls left.
        /// </summary>
        public static int HorizontalScroll(bool left)
        {
            dbg_msg.trace("HorizontalScroll");
            return CPad.QuanoRexMousePad_HorizontalScroll(left);
        }

        public static int VerticalScroll(bool up)
        {
            dbg_msg.trace("VerticalScroll");
            return CPad.QuanoRexMousePad_VerticalScroll(up);
        }

        public static int SetQuanoRexMousePadAPILogLevel(CPadAPILogLevel logLevel)
        {
            dbg_msg.trace("SetQuanoRexMousePadAPILogLevel");
            return CPad.QuanoRexMousePad_SetQuanoRexMousePadAPILogLevel(logLevel);
        }

        #endregion
    }
}
