using System;
using System.Runtime.InteropServices;



namespace SVOX
{
    /// <summary>
    /// Language choices that have voice data for the speech engine.
    /// </summary>
    internal enum Language
    {
        Swedish,
        English,
        German
    }
    

    /// <summary>
    /// Each language supplies the path and main file for its voice data and a name to show.
    /// </summary>
    public interface SVOXLanguage
    {
        string getLingwarePath();
        string getLingwareMainFile();
        string getReadableName();
    }

    internal enum Gender
    {
        SVOX_Female,
        SVOX_Male,
        SVOX_GenderUndef
    }

    internal enum Age
    {
        SVOX_Child,
        SVOX_Teen,
        SVOX_Adult,
        SVOX_Senior,
        SVOX_AgeUndef
    }

    /// <summary>
    /// Cdecl callback from the speech engine; the delegate must stay referenced while the engine
    /// can call it.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    internal delegate void
        SVOX_SamplesProcDelegate(IntPtr engine,
              IntPtr channel,
              [MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 3)] Int16[] samples, // the generated speech; 16-bit, mono, nrOfSamples long
              Int32 nrOfSamples,
              IntPtr userData);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    internal delegate void
        SVOX_PosMarkerProcDelegate(IntPtr engine,                   // the TTS engine object
              IntPtr channel,                         // the resultant channel object
              string name,                            // the name of the marker/bookmark. either a Ctrl sequence or an SSML mark
              Int32 nameEnc,            // encoding of the "name" argument
              IntPtr userData
            );

    /// <summary>
    /// Reports mouth-shape changes during speech, with lengths at the given sampling rate.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    internal delegate void
        SVOX_VisemeProcDelegate(IntPtr engine, IntPtr channel, Int32 prevVisemeId, Int32 prevLen, Int32 nextVisemeId, Int32 estimatedNextLen, Int32 samplingRate, IntPtr userData);
    
}
