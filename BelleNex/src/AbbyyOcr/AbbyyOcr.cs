/*
 * Wraps a native OCR library behind IAbbyyFREngine. AbbyyOcrBase holds the shared logic and
 * declares abstract Int_ hooks, and AbbyyOcr8, AbbyyOcr10 and AbbyyOcr11 implement each hook by
 * forwarding to the Cdecl export of the same name in their own DLL. Initialize, UnInitialize,
 * SetLanguage, InitLoadLibs and RecognizeImageFromFile run their native call on the WPF
 * application dispatcher through Dispatcher.Invoke. The delegate reports back through captured
 * local flags, and the method then throws or returns on the calling thread. Recognized text is not
 * returned: it is copied from a native Unicode pointer, the pointer is released, the text is
 * filtered, and the result is raised through textScannedEvent.
 */
using System;
using System.Windows;
using System.Runtime.InteropServices;

namespace AbbyyOcr
{
    /// <summary>
    /// Subclasses supply only the native bindings and set dllVersion in their constructor. All
    /// caller-facing behavior, including dispatcher use, status checks and exceptions, lives here.
    /// </summary>
    abstract class AbbyyOcrBase : IAbbyyFREngine
    {
	/// <summary>
	/// Each Int_ hook must return the native status unchanged, because the base methods compare it
	/// with ABBYYOCR_API_OK to decide success.
	/// </summary>
	public abstract AbbyyOcrAPIStatus Int_InitializeAbbyyOcr();
	public abstract AbbyyOcrAPIStatus Int_UnInitializeAbbyyOcr();
	/// <summary>
	/// Takes the path as a wide string. On success, result receives a native string pointer that
	/// must be passed back to Int_AbbyyReleaseString.
	/// </summary>
	public abstract AbbyyOcrAPIStatus Int_WAbbyyRecognizeImage([MarshalAs(UnmanagedType.LPWStr)] string filePath,
								       ref IntPtr result);
	/// <summary>
	/// Same as the wide recognize call, with an extra flag marshaled as a one-byte bool.
	/// InitLoadLibs passes true for it.
	/// </summary>
	public abstract AbbyyOcrAPIStatus Int_AbbyyRecognizeImageOverload([MarshalAs(UnmanagedType.LPWStr)] string filePath,
									  ref IntPtr result,
									  [MarshalAs(UnmanagedType.I1)] bool ignorePen);
	/// <summary>
	/// Narrow-string variant of the recognize call, where the path is marshaled as an ANSI string.
	/// </summary>
	public abstract AbbyyOcrAPIStatus Int_AbbyyRecognizeImage([MarshalAs(UnmanagedType.LPStr)] string filePath,
								  ref IntPtr result);

	/// <summary>
	/// Frees a pointer produced by one of the recognize calls. It is taken by reference so the
	/// native side can update the caller's variable.
	/// </summary>
	public abstract AbbyyOcrAPIStatus Int_AbbyyReleaseString(ref IntPtr result);
	public abstract AbbyyOcrAPIStatus Int_SetOcrReadingLanguage([MarshalAs(UnmanagedType.LPStr)] string language);
	public abstract AbbyyOcrAPIStatus Int_SetAbbyyOcrAPILogLevel(AbbyyOcrAPILogLevel logLevel);
	public abstract AbbyyOcrAPIStatus Int_SetFREnginePath([MarshalAs(UnmanagedType.LPStr)] string path);

	/// <summary>
	/// Backing delegate for textScannedEvent. RecognizeImageFromFile invokes it directly, and it
	/// holds no handlers until one is added through the accessor below.
	/// </summary>
	private TextScanned textScannedEvt;
	public event TextScanned textScannedEvent
	{
	    add { textScannedEvt += value; }
	    remove { textScannedEvt -= value; }
	}

	/// <summary>
	/// Version string passed to the native InitializeAbbyyOcr. Each subclass constructor assigns
	/// it.
	/// </summary>
	protected string dllVersion;

	/// <summary>
	/// The flag is static, so it is shared by every instance of every subclass, not kept per
	/// engine.
	/// </summary>
	private static bool initialized = false;

	public bool IsInitialized()
	{
	    return initialized;
	}

	/// <summary>
	/// Runs the native initializer synchronously on the dispatcher thread. A non-Ok status throws
	/// AbbyyInitException and leaves initialized as it was; only success sets it to true.
	/// </summary>
	public void Initialize()
	{
	    bool exceptionOccurred = false;

	    // The delegate records failure in a captured local, which this thread reads once Invoke
	    // has returned.
	    GenDelegate dlg = delegate()
		{
		    AbbyyOcrAPIStatus status = Int_InitializeAbbyyOcr();
		    if (status != AbbyyOcrAPIStatus.ABBYYOCR_API_OK)
		    {
			exceptionOccurred = true;
		    }
		};

	    // Dispatcher.Invoke blocks until the delegate has run on the dispatcher thread, so
	    // exceptionOccurred is final when it is checked below.
	    System.Windows.Application.Current.Dispatcher.Invoke(dlg, null);
	    if (exceptionOccurred)
	    {
		throw new QuanoRex.AbbyyInitException("Failed to initialize AbbyyOcr dll");
	    }

	    initialized = true;
	}

	/// <summary>
	/// Mirrors Initialize. A non-Ok status throws QuanoRexException and leaves initialized set;
	/// only success clears it.
	/// </summary>
	public void UnInitialize()
	{
	    bool exceptionOccurred = false;

	    GenDelegate dlg = delegate()
		{
		    AbbyyOcrAPIStatus status = Int_UnInitializeAbbyyOcr();
		    if (status != AbbyyOcrAPIStatus.ABBYYOCR_API_OK)
		    {
			exceptionOccurred = true;
		    }
		};
	    System.Windows.Application.Current.Dispatcher.Invoke(dlg, null);
	    if (exceptionOccurred)
	    {
		throw new QuanoRex.QuanoRexException("Failed to uninitilalize AbbyyOcr");
	    }
	    initialized = false;
	}

	/// <summary>
	/// Any failure is rethrown as a QuanoRexException. The outer catch also catches the two exceptions
	/// thrown inside the try, so callers only ever see the "(2)" message, never the status or "(1)"
	/// text.
	/// </summary>
	public void SetLanguage(string language)
	{
	    try
	    {
		bool exceptionOccurred = false;
		// This flag separates an exception from the native call from a non-Ok status. At most one
		// of the two flags can be set, because a throw skips the status check.
		bool dllCallThrew = false;

		GenDelegate dlg = delegate()
		    {
			try
			{
			    // The language string is marshaled as an ANSI string.
			    AbbyyOcrAPIStatus status = Int_SetOcrReadingLanguage(language);

			    if (status != AbbyyOcrAPIStatus.ABBYYOCR_API_OK)
			    {
				exceptionOccurred = true;
			    }
			}
			catch (Exception)
			{
			    dllCallThrew = true;
			}
		    };
		// Runs synchronously, so both flags are settled before they are tested below.
		System.Windows.Application.Current.Dispatcher.Invoke(dlg, null);
		if (exceptionOccurred)
		{
		    throw new QuanoRex.QuanoRexException("Failed to set reading language to: " + language);
		}
		if (dllCallThrew)
		{
		    throw new QuanoRex.QuanoRexException("Failed to call abbyy dll (1)");
		}
	    }
	    catch (Exception)
	    {
		throw new QuanoRex.QuanoRexException("Failed to call abbyy dll (2)");
	    }

	}

	/// <summary>
	/// Runs one recognition of "init.bmp" with ignorePen set, so the engine libraries are loaded
	/// before real scans. The file is resolved by the native side against its current directory.
	/// Returns false on a non-Ok status or any exception and never throws; the returned text
	/// pointer is released unread.
	/// </summary>
	public bool InitLoadLibs()
	{
	    bool retVal = false;
	    // retVal stays false unless the native call returns Ok, and the catch below keeps any
	    // exception inside the delegate.
	    GenDelegate dlg = delegate()
		{
		    try
		    {
			AbbyyOcrAPIStatus status;

			IntPtr txtPtr = IntPtr.Zero;
			status = Int_AbbyyRecognizeImageOverload("init.bmp", ref txtPtr, true);
			if (status == AbbyyOcrAPIStatus.ABBYYOCR_API_OK) retVal = true;
			// The pointer is released whenever the native side wrote one, even on a non-Ok status,
			// and its text is never read.
			if (txtPtr != IntPtr.Zero) Int_AbbyyReleaseString(ref txtPtr);
		    }
		    catch
		    {
		    }
		};

	    // Invoke blocks until the warm-up recognition has finished on the dispatcher thread.
	    System.Windows.Application.Current.Dispatcher.Invoke(dlg, null);
	    return retVal;
	}

	/// <summary>
	/// Runs the Unicode recognize on the dispatcher, strips junk characters and raises
	/// textScannedEvent with the result. Listeners run on the dispatcher thread before this method
	/// returns. A non-Ok status throws QuanoRexException after the dispatcher call.
	/// </summary>
	public void RecognizeImageFromFile(string path)
	{
	    bool exceptionOccurredNPE = false;
	    bool failedToRecognize = false;

	    GenDelegate dlg = delegate()
		{
		    AbbyyOcrAPIStatus status;

		    IntPtr txtPtr = IntPtr.Zero;
		    // Wide-string recognize. On Ok, txtPtr points to native UTF-16 text.
		    status = Int_WAbbyyRecognizeImage(path, ref txtPtr);
		    if (status == AbbyyOcrAPIStatus.ABBYYOCR_API_OK)
		    {
			// A zero pointer only sets a flag here. Execution still continues into the copy,
			// release and event below, and the flag becomes an ArgumentNullException after Invoke
			// returns.
			if (txtPtr == IntPtr.Zero)
			{
			    exceptionOccurredNPE = true;
			}

			// The text is copied into a managed string before the native buffer is released on the
			// next line, because txtPtr must not be read after release.
			string res = Marshal.PtrToStringUni(txtPtr);
			Int_AbbyyReleaseString(ref txtPtr);

			res = this.RemoveJunkChar(res);

			// Handlers run here, on the dispatcher thread, before any of the exception checks
			// below.
			this.textScannedEvt(res);
		    }
		    else
		    {
			failedToRecognize = true;
		    }
		};

	    System.Windows.Application.Current.Dispatcher.Invoke(dlg, null);

	    // This check comes before failedToRecognize. The two are exclusive, since the zero-pointer
	    // case arises only on an Ok status.
	    if (exceptionOccurredNPE)
	    {
		throw new System.ArgumentNullException("path");
	    }
	    if (failedToRecognize)
	    {
		throw new QuanoRex.QuanoRexException("Failed to recognize scanned image as text");
	    }
	}

	/// <summary>
	/// Removes every occurrence of each character listed in junk from text, using one Replace pass
	/// per character, and returns the filtered string.
	/// </summary>
	public string RemoveJunkChar(string text)
	{
	    string junk = "";
	    foreach (char c in junk)
	    {
		text = text.Replace(c.ToString(), "");
	    }

	    return text;
	}

	/// <summary>
	/// Calls the native side directly on the caller's thread, without the dispatcher. Returns true
	/// only for an Ok status; any other status, or an exception (which is traced first), gives
	/// false.
	/// </summary>
	public bool SetLogLevel(AbbyyOcrAPILogLevel logLevel)
	{
	    try
	    {
		if (Int_SetAbbyyOcrAPILogLevel(logLevel) == AbbyyOcrAPIStatus.ABBYYOCR_API_OK)
		{
		    return true;
		}
	    }
	    catch (Exception e)
	    {
		QuanoRex.Util.dbg_msg.traceException(e);

		return false;
	    }
	    return false;
	}

	/// <summary>
	/// Same pattern as SetLogLevel, also without the dispatcher. OcrEngingeFactory calls this right
	/// after creating a wrapper, so the path is set before the caller can initialize it.
	/// </summary>
	public bool SetFREnginePath (string path)
	{
	    try
	    {
		if (Int_SetFREnginePath(path) == AbbyyOcrAPIStatus.ABBYYOCR_API_OK)
		{
		    return true;
		}
	    }
	    catch (Exception e)
	    {
		QuanoRex.Util.dbg_msg.traceException(e);
	    }
	    return false;
	}

    }


    /// <summary>
    /// Binds the base hooks to AbbyyOcr8.dll. Each Int_ override forwards its arguments unchanged
    /// to the extern of the same name.
    /// </summary>
    class AbbyyOcr8 : AbbyyOcrBase
    {
	private const string Abbyydll = "AbbyyOcr8.dll";

	/// <summary>
	/// CallingConvention.Cdecl has to match how the DLL exports these functions, or the stack is
	/// left unbalanced after each call.
	/// </summary>
	[DllImport(Abbyydll, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
	static extern AbbyyOcrAPIStatus InitializeAbbyyOcr([MarshalAs(UnmanagedType.LPStr)] string dllVersion);
	[DllImport(Abbyydll, CharSet = CharSet.Auto, CallingConvention = CallingConvention.Cdecl)]
	static extern AbbyyOcrAPIStatus UnInitializeAbbyyOcr();
	[DllImport(Abbyydll, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
	static extern AbbyyOcrAPIStatus WAbbyyRecognizeImage([MarshalAs(UnmanagedType.LPWStr)] string filePath,
							     ref IntPtr result);
	[DllImport(Abbyydll, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
	static extern AbbyyOcrAPIStatus AbbyyRecognizeImageOverload([MarshalAs(UnmanagedType.LPWStr)] string filePath,
								    ref IntPtr result, [MarshalAs(UnmanagedType.I1)] bool ignorePen);

	[DllImport(Abbyydll, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
	static extern AbbyyOcrAPIStatus AbbyyRecognizeImage([MarshalAs(UnmanagedType.LPStr)] string filePath,
							    ref IntPtr result);
	/// <summary>
	/// No CharSet is given because only a pointer crosses the boundary, passed by reference.
	/// </summary>
	[DllImport(Abbyydll, CallingConvention = CallingConvention.Cdecl)]
	static extern AbbyyOcrAPIStatus AbbyyReleaseString(ref IntPtr result);
	[DllImport(Abbyydll, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
	static extern AbbyyOcrAPIStatus SetOcrReadingLanguage([MarshalAs(UnmanagedType.LPStr)] string language);
	[DllImport(Abbyydll, CallingConvention = CallingConvention.Cdecl)]
	static extern AbbyyOcrAPIStatus SetAbbyyOcrAPILogLevel(AbbyyOcrAPILogLevel logLevel);
	[DllImport(Abbyydll, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
	static extern AbbyyOcrAPIStatus SetFREnginePath([MarshalAs(UnmanagedType.LPStr)] string path);

	/// <summary>
	/// This value reaches the native InitializeAbbyyOcr through Int_InitializeAbbyyOcr.
	/// </summary>
	public AbbyyOcr8()
	{
	    dllVersion = "1.0.5.27";
	}

	public override AbbyyOcrAPIStatus Int_InitializeAbbyyOcr()
	{
	    return InitializeAbbyyOcr(dllVersion);
	}

	public override AbbyyOcrAPIStatus Int_UnInitializeAbbyyOcr()
	{
	    return UnInitializeAbbyyOcr();
	}

	public override AbbyyOcrAPIStatus Int_WAbbyyRecognizeImage([MarshalAs(UnmanagedType.LPWStr)] string filePath,
								   ref IntPtr result)
	{
	    return WAbbyyRecognizeImage(filePath, ref result);
	}

	public override AbbyyOcrAPIStatus Int_AbbyyRecognizeImageOverload([MarshalAs(UnmanagedType.LPWStr)] string filePath,
									  ref IntPtr result,
									  [MarshalAs(UnmanagedType.I1)] bool ignorePen)
	{
	    return AbbyyRecognizeImageOverload(filePath, ref result, ignorePen);
	}

	public override AbbyyOcrAPIStatus Int_AbbyyRecognizeImage([MarshalAs(UnmanagedType.LPStr)] string filePath,
								  ref IntPtr result)
	{
	    return AbbyyRecognizeImage(filePath, ref result);
	}

	public override AbbyyOcrAPIStatus Int_AbbyyReleaseString(ref IntPtr result)
	{
	    return AbbyyReleaseString(ref result);
	}

	public override AbbyyOcrAPIStatus Int_SetOcrReadingLanguage([MarshalAs(UnmanagedType.LPStr)] string language)
	{
	    return SetOcrReadingLanguage(language);
	}

	public override AbbyyOcrAPIStatus Int_SetAbbyyOcrAPILogLevel(AbbyyOcrAPILogLevel logLevel)
	{
	    return SetAbbyyOcrAPILogLevel(logLevel);
	}

	public override AbbyyOcrAPIStatus Int_SetFREnginePath([MarshalAs(UnmanagedType.LPStr)] string path)
	{
	    return SetFREnginePath(path);
	}

    }

    /// <summary>
    /// Same bindings as AbbyyOcr8, but against AbbyyOcr10.dll. Some of these externs are public, so
    /// they can be called without going through the Int_ overrides.
    /// </summary>
    class AbbyyOcr10 : AbbyyOcrBase
    {
	private const string Abbyydll = "AbbyyOcr10.dll";

	[DllImport(Abbyydll, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
	public static extern AbbyyOcrAPIStatus InitializeAbbyyOcr([MarshalAs(UnmanagedType.LPStr)] string dllVersion);
	[DllImport(Abbyydll, CharSet = CharSet.Auto, CallingConvention = CallingConvention.Cdecl)]
	static extern AbbyyOcrAPIStatus UnInitializeAbbyyOcr();
	[DllImport(Abbyydll, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
	static extern AbbyyOcrAPIStatus WAbbyyRecognizeImage([MarshalAs(UnmanagedType.LPWStr)] string filePath,
							     ref IntPtr result);
	[DllImport(Abbyydll, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
	static extern AbbyyOcrAPIStatus AbbyyRecognizeImage([MarshalAs(UnmanagedType.LPStr)] string filePath,
							    ref IntPtr result);
	[DllImport(Abbyydll, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
	static extern AbbyyOcrAPIStatus AbbyyRecognizeImageOverload([MarshalAs(UnmanagedType.LPWStr)] string filePath,
								    ref IntPtr result, [MarshalAs(UnmanagedType.I1)] bool ignorePen);

	[DllImport(Abbyydll, CallingConvention = CallingConvention.Cdecl)]
	static extern AbbyyOcrAPIStatus AbbyyReleaseString(ref IntPtr result);
	[DllImport(Abbyydll, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
	static extern AbbyyOcrAPIStatus SetOcrReadingLanguage([MarshalAs(UnmanagedType.LPStr)] string language);
	[DllImport(Abbyydll, CallingConvention = CallingConvention.Cdecl)]
	public static extern AbbyyOcrAPIStatus SetAbbyyOcrAPILogLevel(AbbyyOcrAPILogLevel logLevel);
	[DllImport(Abbyydll, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
	public static extern AbbyyOcrAPIStatus SetFREnginePath([MarshalAs(UnmanagedType.LPStr)] string path);

	/// <summary>
	/// Assigns the version string that Int_InitializeAbbyyOcr passes to this DLL.
	/// </summary>
	public AbbyyOcr10()
	{
	    dllVersion = "1.0.8.1";
	}

	public override AbbyyOcrAPIStatus Int_InitializeAbbyyOcr()
	{
	    return InitializeAbbyyOcr(dllVersion);
	}

	public override AbbyyOcrAPIStatus Int_UnInitializeAbbyyOcr()
	{
	    return UnInitializeAbbyyOcr();
	}

	public override AbbyyOcrAPIStatus Int_WAbbyyRecognizeImage([MarshalAs(UnmanagedType.LPWStr)] string filePath,
								   ref IntPtr result)
	{
	    return WAbbyyRecognizeImage(filePath, ref result);
	}

	public override AbbyyOcrAPIStatus Int_AbbyyRecognizeImage([MarshalAs(UnmanagedType.LPStr)] string filePath,
								  ref IntPtr result)
	{
	    return AbbyyRecognizeImage(filePath, ref result);
	}

	public override AbbyyOcrAPIStatus Int_AbbyyRecognizeImageOverload([MarshalAs(UnmanagedType.LPWStr)] string filePath,
									  ref IntPtr result,
									  [MarshalAs(UnmanagedType.I1)] bool ignorePen)
	{
	    return AbbyyRecognizeImageOverload(filePath, ref result, ignorePen);
	}

	public override AbbyyOcrAPIStatus Int_AbbyyReleaseString(ref IntPtr result)
	{
	    return AbbyyReleaseString(ref result);
	}

	public override AbbyyOcrAPIStatus Int_SetOcrReadingLanguage([MarshalAs(UnmanagedType.LPStr)] string language)
	{
	    return SetOcrReadingLanguage(language);
	}

	public override AbbyyOcrAPIStatus Int_SetAbbyyOcrAPILogLevel(AbbyyOcrAPILogLevel logLevel)
	{
	    return SetAbbyyOcrAPILogLevel(logLevel);
	}

	public override AbbyyOcrAPIStatus Int_SetFREnginePath([MarshalAs(UnmanagedType.LPStr)] string path)
	{
	    return SetFREnginePath(path);
	}

    }

    /// <summary>
    /// Same bindings again, against AbbyyOcr11.dll. The factory prefers this wrapper when its
    /// engine is found.
    /// </summary>
    class AbbyyOcr11 : AbbyyOcrBase
    {
	private const string Abbyydll = "AbbyyOcr11.dll";

	[DllImport(Abbyydll, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
	public static extern AbbyyOcrAPIStatus InitializeAbbyyOcr([MarshalAs(UnmanagedType.LPStr)] string dllVersion);
	[DllImport(Abbyydll, CharSet = CharSet.Auto, CallingConvention = CallingConvention.Cdecl)]
	static extern AbbyyOcrAPIStatus UnInitializeAbbyyOcr();
	[DllImport(Abbyydll, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
	static extern AbbyyOcrAPIStatus WAbbyyRecognizeImage([MarshalAs(UnmanagedType.LPWStr)] string filePath,
							     ref IntPtr result);
	[DllImport(Abbyydll, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
	static extern AbbyyOcrAPIStatus AbbyyRecognizeImage([MarshalAs(UnmanagedType.LPStr)] string filePath,
							    ref IntPtr result);
	[DllImport(Abbyydll, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
	static extern AbbyyOcrAPIStatus AbbyyRecognizeImageOverload([MarshalAs(UnmanagedType.LPWStr)] string filePath,
								    ref IntPtr result, [MarshalAs(UnmanagedType.I1)] bool ignorePen);

	[DllImport(Abbyydll, CallingConvention = CallingConvention.Cdecl)]
	static extern AbbyyOcrAPIStatus AbbyyReleaseString(ref IntPtr result);
	[DllImport(Abbyydll, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
	static extern AbbyyOcrAPIStatus SetOcrReadingLanguage([MarshalAs(UnmanagedType.LPStr)] string language);
	[DllImport(Abbyydll, CallingConvention = CallingConvention.Cdecl)]
	public static extern AbbyyOcrAPIStatus SetAbbyyOcrAPILogLevel(AbbyyOcrAPILogLevel logLevel);
	[DllImport(Abbyydll, CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
	public static extern AbbyyOcrAPIStatus SetFREnginePath([MarshalAs(UnmanagedType.LPStr)] string path);

	/// <summary>
	/// Assigns the version string that Int_InitializeAbbyyOcr passes to this DLL.
	/// </summary>
	public AbbyyOcr11()
	{
	    dllVersion = "1.0.9.0";
	}

	public override AbbyyOcrAPIStatus Int_InitializeAbbyyOcr()
	{
	    return InitializeAbbyyOcr(dllVersion);
	}

	public override AbbyyOcrAPIStatus Int_UnInitializeAbbyyOcr()
	{
	    return UnInitializeAbbyyOcr();
	}

	public override AbbyyOcrAPIStatus Int_WAbbyyRecognizeImage([MarshalAs(UnmanagedType.LPWStr)] string filePath,
								   ref IntPtr result)
	{
	    return WAbbyyRecognizeImage(filePath, ref result);
	}

	public override AbbyyOcrAPIStatus Int_AbbyyRecognizeImage([MarshalAs(UnmanagedType.LPStr)] string filePath,
								  ref IntPtr result)
	{
	    return AbbyyRecognizeImage(filePath, ref result);
	}

	public override AbbyyOcrAPIStatus Int_AbbyyRecognizeImageOverload([MarshalAs(UnmanagedType.LPWStr)] string filePath,
									  ref IntPtr result,
									  [MarshalAs(UnmanagedType.I1)] bool ignorePen)
	{
	    return AbbyyRecognizeImageOverload(filePath, ref result, ignorePen);
	}

	public override AbbyyOcrAPIStatus Int_AbbyyReleaseString(ref IntPtr result)
	{
	    return AbbyyReleaseString(ref result);
	}

	public override AbbyyOcrAPIStatus Int_SetOcrReadingLanguage([MarshalAs(UnmanagedType.LPStr)] string language)
	{
	    return SetOcrReadingLanguage(language);
	}

	public override AbbyyOcrAPIStatus Int_SetAbbyyOcrAPILogLevel(AbbyyOcrAPILogLevel logLevel)
	{
	    return SetAbbyyOcrAPILogLevel(logLevel);
	}

	public override AbbyyOcrAPIStatus Int_SetFREnginePath([MarshalAs(UnmanagedType.LPStr)] string path)
	{
	    return SetFREnginePath(path);
	}

    }

}
