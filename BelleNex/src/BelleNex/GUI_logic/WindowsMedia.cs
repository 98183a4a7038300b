/*
 * Declares P/Invoke entry points into winmm.dll for reading and setting wave-out volume and for
 * playing sounds; waveOutSetVolume is bound twice, under its own name and under a capitalized
 * alias.
 */
using System;
using System.Runtime.InteropServices;

namespace BelleNex.GUI_logic
{
    class WindowsMedia
    {
        [DllImport("winmm.dll")]
        public static extern int waveOutGetVolume(IntPtr hwo, out uint dwVolume);

        [DllImport("winmm.dll")]
        public static extern int waveOutSetVolume(IntPtr hwo, uint dwVolume);

        [DllImport("winmm.dll", EntryPoint = "waveOutSetVolume")]
        public static extern int WaveOutSetVolume(IntPtr hwo, uint dwVolume);

        [DllImport("winmm.dll", SetLastError = true)]
        public static extern bool PlaySound(string pszSound, IntPtr hmod, uint fdwSound);
    }
}
