using System;
using System.Runtime.InteropServices;

namespace QuanoRex.Util
{
    /// <summary>
    /// Facts about this program read from its assembly attributes.
    /// </summary>
    public static class ProgramInfo
    {
        /// <summary>
        /// The assembly's GuidAttribute value, or an empty string when the attribute is missing.
        /// </summary>
        public static string AssemblyGuid
        {
            get
            {
                object[] attributes = typeof(ProgramInfo).Assembly.GetCustomAttributes(typeof(GuidAttribute), false);
                if (attributes.Length == 0)
                {
                    return String.Empty;
                }
                return ((GuidAttribute)attributes[0]).Value;
            }
        }
    }
}
