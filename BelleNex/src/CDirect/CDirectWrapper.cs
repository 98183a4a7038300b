namespace CDirect
{
    using System.Runtime.InteropServices;

    /// <summary>
    /// Wrapper around the native CDirect library.
    /// </summary>
    class CDirectWrapper
    {
        #region Methods
        /// <summary>
        /// Initializes this instance.
        /// </summary>
        public static void Initialize()
        {
            // The native library is given an expected version string; any status other than
            // CDIRECT_API_OK becomes a QuanoRexException, so this call must succeed before the
            // library is used.
            CDirectAPIStatus res = InitializeCDirect("1.0.5.26");

            if (res != CDirectAPIStatus.CDIRECT_API_OK)
            {
                throw new QuanoRex.QuanoRexException("Failed to initialize CDirect dll");
            }
        }

        /// <summary>
        /// Sends the text to cursor.
        /// </summary>
        /// <param name="textToSend">The text to send.</param>
        public static void SendTextToCursor(string textToSend)
        {
            // Native failures are turned into exceptions, so callers must handle QuanoRexException
            // and not check a return value.
            if (WSendTextToCursor(textToSend) != CDirectAPIStatus.CDIRECT_API_OK)
            {
                throw new QuanoRex.QuanoRexException("Failed to send text to cursor");
            }
        }
        /// <summary>
        /// Initializes the C direct.
        /// </summary>
        /// <param name="dllVersion">The dll version.</param>
        /// <returns></returns>
        [DllImport("CDirect.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        private static extern CDirectAPIStatus InitializeCDirect(string dllVersion);

        /// <summary>
        /// Ws the send text to cursor.
        /// </summary>
        /// <param name="textToSend">The text to send.</param>
        /// <returns></returns>
        [DllImport("CDirect.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        private static extern CDirectAPIStatus WSendTextToCursor(string textToSend);

        #endregion Methods 
    }
}
