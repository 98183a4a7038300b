/*
 * Shared helpers for a WPF desktop application: a holder for form POST parameters, small UI
 * helpers (forced refresh, a two-button dialog, an enum-to-bool binding converter, a wait cursor),
 * application exception types, timestamped tracing, Win32 interop for windows and the taskbar, and
 * file and HKCU registry helpers. QuanoRexWebComm builds every server address from one base URL.
 * It posts form-encoded ISO-8859-1 bodies that carry a checksum parameter and parses the XML
 * replies. It also runs one asynchronous file download at a time into the temp folder, with a
 * one-shot timer that cancels the download after ten minutes without progress.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Net;
using System.IO;
using System.Diagnostics;
using System.Xml;
using System.Runtime.InteropServices;
using System.Runtime.Serialization.Json;
using System.Threading;
using System.Security.Principal;
using System.Drawing;
using Microsoft.Win32;
using System.Windows.Interop;
using System.Windows.Forms;
using System.Web;
using System.Collections;
using System.Windows.Threading;
using System.ComponentModel;
using System.Timers;
using System.Management;

namespace BelleNex
{
    /// <summary>
    /// One named value for a form POST, which may be a plain string or file content with its own
    /// file name; Type says which.
    /// </summary>
    public class PostDataParam
    {
        public string Name;           //Name of input param
        public string FileName;       //Filename for post data (in case of file)
        public string Value;          //Value of input (base64 encoded file or direct string value)
        public PostDataParamType Type; //Type of POST parameter

        /// <summary>
        /// Constructor for plain values; FileName stays null.
        /// </summary>
        public PostDataParam(string name, string value, PostDataParamType type)
        {
            Name = name;
            Value = value;
            Type = type;
        }

        /// <summary>
        /// Constructor for file parameters, where Value holds the file content as text and FileName
        /// the name to send with it.
        /// </summary>
        public PostDataParam(string name, string filename, string value, PostDataParamType type)
        {
            Name = name;
            Value = value;
            FileName = filename;
            Type = type;
        }
    }

    public static class ExtensionMethods
    {
        /// <summary>
        /// A delegate that does nothing, shared by every Refresh call, so each call does not
        /// allocate a new one.
        /// </summary>
        private static Action EmptyDelegate = delegate { };

        /// <summary>
        /// Forces a UI element to redraw while the calling code still holds the UI thread.
        /// </summary>
        public static void Refresh(this UIElement uiElement)
        {
            // Invoke is synchronous and waits until the dispatcher reaches Render priority, so
            // queued work of higher priority, such as layout, runs before this returns; the
            // delegate itself does nothing.
            uiElement.Dispatcher.Invoke(DispatcherPriority.Render,
                                    EmptyDelegate);
        }
    }
}

namespace QuanoRex
{
    /// <summary>
    /// Base exception class for C-Pen applications.
    /// </summary>
    public class QuanoRexException : ApplicationException
    {
        /// <summary>
        /// Root of the application's own exceptions, so callers can catch all of them with one
        /// handler.
        /// </summary>
        public QuanoRexException() { }
        public QuanoRexException(string message) : base(message) { }
        public QuanoRexException(string message, Exception inner) : base(message, inner) { }
    }

    //PrisaRexInitException gets thrown if there's some other problem with PrisaRex
    //user should consider restarting the computer
    class PrisaRexInitException : QuanoRexException
    {
        /// <summary>
        /// Same three constructors as the base, only to give a distinct type to catch.
        /// </summary>
        public PrisaRexInitException() { }
        public PrisaRexInitException(string message) : base(message) { }
        public PrisaRexInitException(string message, Exception inner) : base(message, inner) { }
    }

    //AbbyyInitException gets thrown in case of missing language, permission issues, etc.
    class AbbyyInitException : QuanoRexException
    {
        /// <summary>
        /// Same three constructors as the base, only to give a distinct type to catch.
        /// </summary>
        public AbbyyInitException() { }
        public AbbyyInitException(string message) : base(message) { }
        public AbbyyInitException(string message, Exception inner) : base(message, inner) { }
    }
}

namespace QuanoRex.Util
{
    //Factory class for creating message boxes; an instance is a dialog with two buttons
    public class QuanoRexMessageBox : Window
    {
        /// <summary>
        /// Chooses the button captions: Yes/No or OK/Cancel.
        /// </summary>
        public enum Type { YESNO, OKCANCEL }
        /// <summary>
        /// YES or OK comes from the first button, NO or CANCEL from the second or from closing the
        /// window.
        /// </summary>
        public enum ResultType { YES, NO, OK, CANCEL }

        /// <summary>The clicked button; NO or CANCEL when the dialog is closed without one.</summary>
        public ResultType Result { get; private set; }

        /// <summary>
        /// Builds the whole dialog in code: a wrapping message above a right-aligned row of two
        /// buttons, centred on screen and sized to its content.
        /// </summary>
        public QuanoRexMessageBox(Type type, string message, string caption)
        {
            bool yesNo = type == Type.YESNO;
            Title = caption;
            SizeToContent = SizeToContent.WidthAndHeight;
            ResizeMode = ResizeMode.NoResize;
            WindowStartupLocation = WindowStartupLocation.CenterScreen;
            // Set before the buttons are made, so the negative answer is both the result for a
            // closed window and the value the second button stores.
            Result = yesNo ? ResultType.NO : ResultType.CANCEL;
            StackPanel buttons = new StackPanel { Orientation = System.Windows.Controls.Orientation.Horizontal, HorizontalAlignment = System.Windows.HorizontalAlignment.Right };
            // The first button is the default, so Enter clicks it.
            buttons.Children.Add(NewButton(yesNo ? "Yes" : "OK", yesNo ? ResultType.YES : ResultType.OK, true));
            // The second button is the cancel button, so Escape clicks it; it stores the negative
            // Result chosen above.
            buttons.Children.Add(NewButton(yesNo ? "No" : "Cancel", Result, false));
            StackPanel panel = new StackPanel { Margin = new Thickness(12) };
            // MaxWidth makes long messages wrap at 400 units instead of widening the window
            // without bound.
            panel.Children.Add(new TextBlock { Text = message, TextWrapping = TextWrapping.Wrap, MaxWidth = 400, Margin = new Thickness(0, 0, 0, 12) });
            panel.Children.Add(buttons);
            Content = panel;
        }

        private System.Windows.Controls.Button NewButton(string text, ResultType result, bool isDefault)
        {
            // IsCancel is the inverse of IsDefault, so each button takes exactly one of the Enter
            // and Escape roles.
            System.Windows.Controls.Button button = new System.Windows.Controls.Button { Content = text, MinWidth = 75, Margin = new Thickness(6, 0, 0, 0), IsDefault = isDefault, IsCancel = !isDefault };
            // Setting DialogResult closes a window opened with ShowDialog; ShowDialog then returns
            // true for the first button and false for the second.
            button.Click += delegate { Result = result; DialogResult = isDefault; };
            return button;
        }

        /// <summary>
        /// Shows a plain information box with only an OK button, owned by the given window.
        /// </summary>
        public static void Show(Window win, string text)
        {
            System.Windows.MessageBox.Show(win, text, "C-Pen Core Message", MessageBoxButton.OK, MessageBoxImage.Asterisk);
        }

        /// <summary>
        /// Tells the user that an error report file exists and where it is, then returns the button
        /// pressed, which can only be OK.
        /// </summary>
        public static MessageBoxResult ShowUnexpectedError(string text)
        {
            // The file name is appended directly to the string returned by GetUserDataPath, with
            // no separator added here.
            string errFile = UserData.GetUserDataPath() + "PrisaRex_unexerr.txt";

            // Placeholder {0} is a Windows line break and {1} the file path, so the path stands on
            // its own line.
            string msg = string.Format("C-Pen Core has encountered an unexpected error.{0}{0}To get service support for this error send the file:{0}{1}{0}to support@company.example{0}{0}", "\r\n", errFile);
            
            return System.Windows.MessageBox.Show(msg, "C-Pen Core - unexpected error occured", MessageBoxButton.OK, MessageBoxImage.Exclamation);
        }
    }

    /// <summary>
    /// Converter for one-to-many binding with (bool)enum and readonly properties
    /// </summary>
    public class EnumMatchToBooleanConverter : IValueConverter
    {
        /// <summary>
        /// Returns true when the bound value's text equals the converter parameter, ignoring case.
        /// For example, value Mode.Fast with parameter "fast" gives true, and Mode.Slow gives
        /// false.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // A missing value or parameter counts as no match rather than an error.
            if (value == null || parameter == null)
            {
                return false;
            }
            string checkValue = value.ToString();
            string targetValue = parameter.ToString();
            // Comparing the ToString forms lets the XAML parameter be a plain string while the
            // bound value is an enum.
            return checkValue.Equals(targetValue,
                     StringComparison.InvariantCultureIgnoreCase);
        }

        /// <summary>
        /// Turns a checked control back into the enum member named by the parameter. An unchecked
        /// control yields null, so clearing one option writes nothing.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value == null || parameter == null)
            {
                return null;
            }

            // Cast without a check: a non-bool value throws InvalidCastException here.
            bool useValue = (bool)value;
            string targetValue = parameter.ToString();
            // Enum.Parse throws if the parameter does not name a member of targetType.
            if (useValue)
                return Enum.Parse(targetType, targetValue);


            return null;
        }
    }

    /// <summary>
    /// DEBUG lib for writing debug string out with timestamp infomationen
    /// </summary>
    public class dbg_msg
    {
        /// <summary>
        /// Writes one line to the Trace listeners, prefixed with the local time.
        /// </summary>
        public static void trace(string msg)
        {
            // The time parts are not zero-padded, so 9:05:03.007 becomes "[9:5:3.7]".
            string date_msg = string.Format("[{0}:{1}:{2}.{3}]", DateTime.Now.Hour.ToString(), DateTime.Now.Minute.ToString(), DateTime.Now.Second.ToString(), DateTime.Now.Millisecond.ToString());
            Trace.WriteLine(string.Format("{0} {1}", date_msg, msg));
        }

        /// <summary>
        /// Writes two trace lines for an exception, message then stack trace, both with the same
        /// timestamp.
        /// </summary>
        public static void traceException(Exception ex)
        {
            string date_msg = string.Format("[{0}:{1}:{2}.{3}]", DateTime.Now.Hour.ToString(), DateTime.Now.Minute.ToString(), DateTime.Now.Second.ToString(), DateTime.Now.Millisecond.ToString());
            Trace.WriteLine(string.Format("{0} Exception message: {1}", date_msg, ex.Message));
            Trace.WriteLine(string.Format("{0} Exception stack trace: {1}", date_msg, ex.StackTrace));
        }
    }

    /// <summary>
    /// Class for showing a waiting cursor.
    /// 
    /// Sample:
    /// 
    /// using( new WaitCursor)
    /// {
    ///     // Do something 
    /// }
    /// 
    /// </summary>
    class WaitCursor : IDisposable
    {
        /// <summary>
        /// Sets the Windows Forms wait cursor when created; the using block in the summary resets
        /// it when it ends.
        /// </summary>
        public WaitCursor()
        {
            // Wait
            System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
        }

        #region IDisposable Members

        /// <summary>
        /// Sets the default arrow again; it does not restore whatever cursor was showing before
        /// construction.
        /// </summary>
        public void Dispose()
        {
            System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
        }

        #endregion
    }

    /// <summary>
    /// Empty test class for flashing the system tray icon
    /// </summary>
    class FlashWindow
    {
        public FlashWindow()
        {
        }
    }

    /// <summary>
    /// User32 wrapper.
    /// </summary>
    /// <remarks>
    /// http://www.pinvoke.net/
    /// </remarks>
    public class User32
    {
        /// <summary>
        /// Win32 constants: the broadcast window handle, the normal show state, the extended-style
        /// index and the tool-window style bit.
        /// </summary>
        public const int HWND_BROADCAST = 0xFFFF;
        public const int SW_SHOWNORMAL = 1;
        public const int GWL_EXSTYLE = (int)GetWindowLongFields.GWL_EXSTYLE;
        public const int WS_EX_TOOLWINDOW = (int)ExtendedWindowStyles.WS_EX_TOOLWINDOW;

        [Flags]
        public enum ExtendedWindowStyles
        {
            WS_EX_TOOLWINDOW = 0x00000080,
        }

        public enum GetWindowLongFields
        {
            GWL_EXSTYLE = (-20),
        }

        [DllImport("user32.dll")]
        public static extern IntPtr GetForegroundWindow();

        [DllImport("user32", CharSet = CharSet.Auto)]
        public static extern int RegisterWindowMessage(string message);

        /// <summary>
        /// Formats the name first, then registers it; Windows gives the same message number to
        /// every caller that registers the same string.
        /// </summary>
        public static int RegisterWindowMessage(string format, params object[] args)
        {
            return RegisterWindowMessage(String.Format(format, args));
        }

        [DllImport("user32", CharSet = CharSet.Auto)]
        public static extern bool PostMessage(IntPtr hwnd, int msg, IntPtr wparam, IntPtr lparam);

        [DllImport("user32.dll")]
        public static extern bool ShowWindow(IntPtr hWnd, int nCmdShow);

        [DllImport("user32.dll")]
        public static extern bool SetForegroundWindow(IntPtr hWnd);

        [DllImport("user32.dll")]
        public static extern bool RegisterHotKey(IntPtr hWnd, int id, int fsModifiers, Keys vlc);

        [DllImport("user32.dll")]
        public static extern bool UnregisterHotKey(IntPtr hWnd, int id);

        [StructLayout(LayoutKind.Sequential)]
        public struct PointAPI
        {
            public int X;
            public int Y;
        }

        [DllImport("USER32.DLL", SetLastError = true)]
        public static extern bool GetCursorPos(out PointAPI lpPoint);

        /// <summary>
        /// Restores the window to its normal size and position first, then asks Windows to make it
        /// the foreground window.
        /// </summary>
        public static void ShowToFront(IntPtr window)
        {
            ShowWindow(window, SW_SHOWNORMAL);
            SetForegroundWindow(window);
        }

        [DllImport("user32.dll")]
        public static extern IntPtr GetWindowLong(IntPtr hWnd, int nIndex);

        /// <summary>
        /// Writes a window field with the API that fits the process bitness and throws
        /// Win32Exception when the call reports failure.
        /// </summary>
        public static IntPtr SetWindowLong(IntPtr hWnd, int nIndex, IntPtr dwNewLong)
        {
            int error = 0;
            IntPtr result = IntPtr.Zero;
            // Win32 SetWindowLong doesn't clear error on success
            SetLastError(0);

            // IntPtr.Size is 4 only in a 32-bit process, where the 32-bit SetWindowLong entry
            // point is used.
            if (IntPtr.Size == 4)
            {
                // use SetWindowLong
                Int32 tempResult = IntSetWindowLong(hWnd, nIndex, IntPtrToInt32(dwNewLong));
                // The error must be read right after the native call, before any other call can
                // change it.
                error = Marshal.GetLastWin32Error();
                result = new IntPtr(tempResult);
            }
            else
            {
                // use SetWindowLongPtr
                result = IntSetWindowLongPtr(hWnd, nIndex, dwNewLong);
                error = Marshal.GetLastWin32Error();
            }

            // A zero result is also a valid previous value, so it counts as failure only together
            // with a non-zero error. This is why SetLastError(0) runs first: without it, a stale
            // error could turn a success into an exception.
            if ((result == IntPtr.Zero) && (error != 0))
            {
                throw new System.ComponentModel.Win32Exception(error);
            }

            return result;
        }

        [DllImport("user32.dll", EntryPoint = "SetWindowLongPtr", SetLastError = true)]
        private static extern IntPtr IntSetWindowLongPtr(IntPtr hWnd, int nIndex, IntPtr dwNewLong);

        [DllImport("user32.dll", EntryPoint = "SetWindowLong", SetLastError = true)]
        private static extern Int32 IntSetWindowLong(IntPtr hWnd, int nIndex, Int32 dwNewLong);

        [DllImport("kernel32.dll", EntryPoint = "SetLastError")]
        public static extern void SetLastError(int dwErrorCode);

        /// <summary>
        /// Keeps the low 32 bits without an overflow check, for passing a pointer-sized value to
        /// the 32-bit API.
        /// </summary>
        private static int IntPtrToInt32(IntPtr intPtr)
        {
            return unchecked((int)intPtr.ToInt64());
        }
    }

    /// <summary>
    /// Static file utility class.
    /// </summary>
    public class FileSystem
    {
        //Recursively copies all files in a dir and all subdirs to destination
        public static void copyDirectory(string Src, string Dst)
        {
            // Ensures Dst ends in a separator so names can be appended directly. Dst must not be
            // empty, or indexing Length - 1 throws.
            if (Dst[Dst.Length - 1] != Path.DirectorySeparatorChar)
                Dst += Path.DirectorySeparatorChar;

            if (!Directory.Exists(Dst))
                Directory.CreateDirectory(Dst);

            // Entries are files and folders alike; each one is tested below to tell them apart.
            String[] Files = Directory.GetFileSystemEntries(Src);

            foreach (string Element in Files)
            {
                // For example, copying Src "C:\a" to Dst "D:\b" turns the folder "C:\a\x" into the
                // recursive call ("C:\a\x", "D:\b\x").
                if (Directory.Exists(Element))
                {
                    //if subdir, copy all files underneath
                    copyDirectory(Element, Dst + Path.GetFileName(Element));
                }
                else
                {
                    // Overwrite is false, so an existing target file makes File.Copy throw and
                    // stops the copy partway through.
                    File.Copy(Element, Dst + Path.GetFileName(Element), false);
                }
            }
        }
    }


    //Util class with static classes for handling HKCU registry entries
    class Util
    {
        /// <summary>
        /// All three registry helpers lock on this one object, so their reads and writes of HKCU
        /// never overlap within this process.
        /// </summary>
        private static object lockObj = new object();

        /// <summary>
        /// Reads a string value under HKCU, returning null for any failure. A missing key makes
        /// OpenSubKey return null and the next call throw; a value that is not a string fails the
        /// cast. Both end in the catch.
        /// </summary>
        internal static string GetRegistryKey(string inKey, string inName)
        {
            string returnValue;
            RegistryKey subkey;

            lock (lockObj)
            {
                returnValue = null;

                try
                {
                    subkey = Registry.CurrentUser.OpenSubKey(inKey);
                    returnValue = (string)subkey.GetValue(inName);
                    subkey.Close();
                }
                catch (Exception)
                {
                    returnValue = null;
                }

                return returnValue;
            }
        }

        /// <summary>
        /// Sets a string value under HKCU. The key must already exist, because OpenSubKey returns
        /// null for a missing key and the next line then throws; exceptions are not caught here.
        /// </summary>
        internal static void WriteRegistryKey(string inKey, string inName, string inValue)
        {
            RegistryKey subkey;

            lock (lockObj)
            {
                subkey = Registry.CurrentUser.OpenSubKey(inKey, true);
                subkey.SetValue(inName, inValue);
                subkey.Close();
            }
        }

        /// <summary>
        /// Removes one value from an existing HKCU key. Passing false means a missing value is
        /// ignored, while a missing key still throws.
        /// </summary>
        internal static void DeleteRegistryKey(string inKey, string inName)
        {
            RegistryKey subkey;

            lock (lockObj)
            {
                subkey = Registry.CurrentUser.OpenSubKey(inKey, true);
                subkey.DeleteValue(inName, false);
                subkey.Close();
            }
        }
    }

    /// <summary>
    /// Class to identify the systray position on the desktop
    /// http://www.codeproject.com/KB/cs/appbarsincsharp.aspx
    /// </summary>
    class AppBarUtil
    {
        /// <summary>
        /// Native layout for SHAppBarMessage; cbSize must hold the size of the struct before the
        /// call.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct APPBARDATA
        {
            public Int32 cbSize;
            public IntPtr hWnd;
            public Int32 uCallbackMessage;
            public Int32 uEdge;
            public RECT rc;
            public IntPtr lParam;
        }
        /// <summary>
        /// Message that asks the shell for the taskbar rectangle.
        /// </summary>
        private const Int32 ABM_GETTASKBARPOS = 0x00000005;

        [DllImport("shell32.dll")]
        private static extern IntPtr SHAppBarMessage(int msg, ref APPBARDATA data);


        /// <summary>
        /// Asks the shell for the taskbar rectangle and returns it as a Rectangle.
        /// </summary>
        public static Rectangle GetTaskbarPosition()
        {
            APPBARDATA abd = new AppBarUtil.APPBARDATA();
            // The shell reads cbSize to know which struct version it got, so it is set before the
            // call.
            abd.cbSize = Marshal.SizeOf(abd);

            IntPtr result = SHAppBarMessage(ABM_GETTASKBARPOS, ref abd);
            // A zero return means the shell gave no rectangle; that is turned into an exception
            // here.
            if (result == IntPtr.Zero)
            {
                throw new Win32Exception("Please re-install Windows");
            }

            // Converts edges to sizes: left 0, top 1040, right 1920, bottom 1080 gives
            // Rectangle(0, 1040, 1920, 40).
            Int32 width = abd.rc.right - abd.rc.left;
            Int32 height = abd.rc.bottom - abd.rc.top;

            return new Rectangle(abd.rc.left, abd.rc.top, width, height);
        }


        /// <summary>
        /// Possible locations for the systray location
        /// </summary>
        public enum AppBarLocation : int
        {
            Top = 0,
            Bottom,
            Left,
            Right,
            Unknown
        };

        [StructLayout(LayoutKind.Sequential)]
        private struct RECT
        {
            public Int32 left, top, right, bottom;
        }

        /// <summary>
        /// Guesses the taskbar edge on the primary screen by comparing the full bounds with the
        /// working area, the part not covered by docked bars.
        /// </summary>
        public static AppBarLocation GetTaskbarLocation()
        {
            //if the height or the width is smaller than the screen size then there must be a taskbar
            AppBarLocation location = AppBarLocation.Unknown;

            Rectangle screen = Screen.PrimaryScreen.Bounds;
            Rectangle appBar = Screen.PrimaryScreen.WorkingArea;

            // Height is checked before width. Any shorter working area counts as a top or bottom
            // bar, and only a full-height area can report Left or Right.
            if (appBar.Height < screen.Height && appBar.Y > 0)
            {
                location = AppBarLocation.Top;
            }
            else if (appBar.Height < screen.Height && appBar.Y == 0)
            {
                // With a 1920x1080 screen and a 40-pixel bar at the bottom, the working area
                // starts at Y 0 with height 1040, which lands here.
                location = AppBarLocation.Bottom;
            }
            else if (appBar.Width < screen.Width && appBar.X > 0)
            {
                // A bar on the left pushes the working area to the right, so X is greater than
                // zero.
                location = AppBarLocation.Left;
            }
            else if (appBar.Width < screen.Width && appBar.X == 0)
            {
                location = AppBarLocation.Right;
            }
            else
            {
                // Working area equals the screen, for example with an auto-hidden taskbar.
                location = AppBarLocation.Unknown;
            }

            return location;
        }

    }

    /// <summary>
    /// Talks to the web server under one base URL. It sends form posts that carry a checksum
    /// parameter, reads the XML replies, and downloads one file at a time with an inactivity
    /// timeout.
    /// </summary>
    public class QuanoRexWebComm
    {
        /// <summary>
        /// Every request address is this value followed by a fixed path.
        /// </summary>
        string p_base_web_page = "";
        private WebClient downloader = new WebClient();
        /// <summary>
        /// Full path of the file being downloaded; set only after the name passes the temp-folder
        /// check.
        /// </summary>
        string p_tempfile;
        /// <summary>
        /// True from the start of a download until WebClient reports it complete or cancelled.
        /// </summary>
        bool p_downloading = false;
        /// <summary>
        /// Used only by GenerateChkParameter.
        /// </summary>
        CRC32Util crcUtil = new CRC32Util();

        /// <summary>
        /// 600000 ms is ten minutes. The timer is restarted on every progress event, so it fires
        /// only after ten minutes with no progress.
        /// </summary>
        System.Timers.Timer timer = new System.Timers.Timer(600000);

        /// <summary>
        /// Forwarded from WebClient after the internal handler has cleared the downloading state.
        /// </summary>
        public event AsyncCompletedEventHandler DownloadFileCompletedHandler;
        public event DownloadProgressChangedEventHandler DownloadProgressChangedHandler;
        /// <summary>
        /// Raised when the inactivity timer cancels a download; the completed event still follows
        /// through WebClient.
        /// </summary>
        public event ElapsedEventHandler DownloadTimeoutHandler;

        public QuanoRexWebComm(ISynchronizeInvoke synchronizingObject)
        {
            // WebClient events are wired once here and reused for every download made through this
            // instance.
            downloader.DownloadFileCompleted += new AsyncCompletedEventHandler(downloader_DownloadFileCompleted);
            downloader.DownloadProgressChanged += new DownloadProgressChangedEventHandler(downloader_DownloadProgressChanged);

            timer.Elapsed += new ElapsedEventHandler(timer_TimedEvent);
            timer.Enabled = false;
            // One-shot timer: it fires once and stays stopped until started again.
            timer.AutoReset = false;
            // Elapsed runs on the thread of the given object, for example a UI window, so handlers
            // may touch that object.
            timer.SynchronizingObject = synchronizingObject;

            // The base URL is copied once at construction; later changes to the settings reach
            // this instance only through BaseWebPage.
            p_base_web_page = BelleNex.MainWindow.CurAppSettings.QuanoRexBaseUrl;
        }

        public String BaseWebPage
        {
            get { return p_base_web_page; }
            set { p_base_web_page = value; }
        }

        /// <summary>
        /// Returns true only when the server answers with a reply/status element whose text is "OK"
        /// in any case.
        /// </summary>
        internal bool PingQuanoRexWebServer()
        {
            bool reply = false;
            string webPage = p_base_web_page + "/webif/status.php";

            IList<string> bufferList = new List<string>();
            // No seed value, so the checksum covers only the fixed value inside
            // GenerateChkParameter.
            bufferList.Add("chk=" + GenerateChkParameter(null));

            // On any failure PostWebRequest returns an empty document, the node lookup then finds
            // nothing and the method returns false.
            XmlDocument readerXML = PostWebRequest(webPage, bufferList);
            XmlNode n = readerXML.SelectSingleNode("/reply/status");
            if (n != null && n.InnerText != null && n.InnerText.Length > 0)
            {
                if ("OK".Equals(n.InnerText.ToUpperInvariant()))
                {
                    reply = true;
                }
            }

            return reply;
        }

        /// <summary>
        /// Posts an empty body to the counters path plus the given name.
        /// </summary>
        internal bool IncreaseAddonWebCounter(String inName)
        {
            bool reply = false;
            string webPage = p_base_web_page + "/counters/";

            if (inName != null)
            {
                webPage += inName;
                PostWebRequestIgnoreResult(webPage, null);
                // True means only that a request was attempted; the post ignores both the response
                // and any failure.
                reply = true;
            }

            return reply;
        }

        /// <summary>
        /// Starts an asynchronous download into the temp folder and returns the full local path.
        /// Completion, progress and timeout arrive later through the events.
        /// </summary>
        public String StartDownloadFile(String uri, String localFilename)
        {
            p_downloading = true;
            string tempDir = Path.GetFullPath(Path.GetTempPath());
            // The trailing separator keeps the prefix test below from accepting a sibling folder
            // whose name starts with the temp folder's name.
            if (tempDir[tempDir.Length - 1] != Path.DirectorySeparatorChar)
                tempDir += Path.DirectorySeparatorChar;
            string targetFile = Path.GetFullPath(Path.Combine(tempDir, localFilename));
            // Rejects names that resolve outside the temp folder or to the folder itself. With
            // temp "C:\Temp\", "..\x.zip" resolves to "C:\x.zip", which fails the prefix test, and
            // an empty name resolves to the folder itself.
            if (!targetFile.StartsWith(tempDir, StringComparison.OrdinalIgnoreCase) || targetFile.Length == tempDir.Length)
            {
                // Clears the flag set above so a rejected name does not leave the instance looking
                // busy.
                p_downloading = false;
                throw new ArgumentException("Invalid local file name", "localFilename");
            }
            p_tempfile = targetFile;
            downloader.DownloadFileAsync(new Uri(uri), p_tempfile);
            // The inactivity timer starts together with the download.
            timer.Start();

            return p_tempfile;
        }

        public Boolean IsDownloadingFile()
        {
            return p_downloading;
        }

        /// <summary>
        /// Runs for success, error and cancellation alike, so this is the one place the downloading
        /// state ends.
        /// </summary>
        void downloader_DownloadFileCompleted(object sender, AsyncCompletedEventArgs e)
        {
            p_downloading = false;
            // Stopped before forwarding, so a late timeout cannot follow a finished download.
            timer.Stop();
            if (DownloadFileCompletedHandler != null)
            {
                DownloadFileCompletedHandler(sender, e);
            }
        }

        void downloader_DownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {
            // Stop then Start resets the full ten-minute interval on each progress report.
            timer.Stop();
            timer.Start();
            if (DownloadProgressChangedHandler != null)
            {
                DownloadProgressChangedHandler(sender, e);
            }
        }

        /// <summary>
        /// Inactivity timeout: cancels a running download and tells listeners. WebClient then
        /// reports the cancellation through DownloadFileCompleted, which clears the flag.
        /// </summary>
        void timer_TimedEvent(Object source, ElapsedEventArgs e)
        {
            timer.Stop();
            if (p_downloading && downloader != null)
            {
                downloader.CancelAsync();
                if (DownloadTimeoutHandler != null)
                {
                    DownloadTimeoutHandler(source, e);
                }
            }
        }

        /// <summary>
        /// Returns true only when a download was running and cancellation was requested; the end of
        /// the download is still reported through the completed event.
        /// </summary>
        public bool CancelDownload()
        {
            bool reply = false;
            if (downloader != null && p_downloading)
            {
                timer.Stop();
                reply = true;
                downloader.CancelAsync();
            }
            return reply;
        }

        /// <summary>
        /// Lists applications of one type across all ids.
        /// </summary>
        public IList<ApplicationInfoObject> GetAllTalteNixApplicationInfoByType(String inType)
        {
            return PrivateGetTalteNixApplicationInfo(null, inType);
        }

        /// <summary>
        /// Returns the first application the server lists for the id, or null when it lists none.
        /// </summary>
        public ApplicationInfoObject GetTalteNixApplicationInfoById(String inId)
        {
            ApplicationInfoObject retObj = null;

            IList<ApplicationInfoObject> retList = PrivateGetTalteNixApplicationInfo(inId, null);
            if (retList != null && retList.Count > 0)
            {
                retObj = retList[0];
            }
            
            return retObj ;
        }

        public IList<ApplicationInfoObject> GetAllTalteNixApplicationInfo()
        {
            return PrivateGetTalteNixApplicationInfo(null, null);
        }

        /// <summary>
        /// Asks the server for application records, filtered by id and type, where null means ALL,
        /// and maps each XML application element to an ApplicationInfoObject.
        /// </summary>
        private IList<ApplicationInfoObject> PrivateGetTalteNixApplicationInfo(String inId, String inType)
        {
            IList<ApplicationInfoObject> retList = new List<ApplicationInfoObject>();
            string webPage = p_base_web_page + "/webif/listctechapplications.php";

            IList<string> bufferList = new List<String>();
            String chkSeed = "";
            // The id, or ALL, also seeds the checksum; the type does not take part in it.
            if (inId != null)
            {
                bufferList.Add("id=" + inId);
                chkSeed = inId;
            }
            else
            {
                bufferList.Add("id=ALL");
                chkSeed = "ALL";
            }
            if (inType != null)
            {
                bufferList.Add("type=" + inType);
            }
            else
            {
                bufferList.Add("type=ALL");
            }
            // Parameters are sent as given and are not URL-encoded. For example, both filters null
            // give "id=ALL&type=ALL&chk=" followed by the checksum.
            bufferList.Add("chk=" + GenerateChkParameter(chkSeed));

            XmlDocument readerXML = PostWebRequest(webPage, bufferList);
            // A failed request returns an empty document, so the loop is skipped and the list
            // comes back empty.
            XmlNodeList nodes = readerXML.SelectNodes("/reply/application");
            if (nodes != null && nodes.Count > 0)
            {
                foreach (XmlNode n in nodes)
                {
                    // Every listed child element must be present: a missing one makes
                    // SelectSingleNode return null and the InnerText access throws out of this
                    // method.
                    ApplicationInfoObject aio = new ApplicationInfoObject();

                    // Element text is HTML-decoded, so entities such as &amp; become plain
                    // characters.
                    aio.ApplicationName = HttpUtility.HtmlDecode(n.SelectSingleNode("applicationname").InnerText);
                    aio.Name_en = HttpUtility.HtmlDecode(n.SelectSingleNode("name_en").InnerText);
                    aio.Name_de = HttpUtility.HtmlDecode(n.SelectSingleNode("name_de").InnerText);
                    aio.Name_sv = HttpUtility.HtmlDecode(n.SelectSingleNode("name_sv").InnerText);

                    aio.Name_es = HttpUtility.HtmlDecode(n.SelectSingleNode("name_es").InnerText);
                    aio.Name_it = HttpUtility.HtmlDecode(n.SelectSingleNode("name_it").InnerText);
                    aio.Name_fr = HttpUtility.HtmlDecode(n.SelectSingleNode("name_fr").InnerText);

                    aio.Provider = HttpUtility.HtmlDecode(n.SelectSingleNode("provider").InnerText);
                    aio.Version = HttpUtility.HtmlDecode(n.SelectSingleNode("version").InnerText);
                    aio.Filename = HttpUtility.HtmlDecode(n.SelectSingleNode("filename").InnerText);
                    aio.DownloadURL = HttpUtility.HtmlDecode(n.SelectSingleNode("downloadurl").InnerText);
                    aio.InfoURL = HttpUtility.HtmlDecode(n.SelectSingleNode("infourl").InnerText);
                    aio.Extra1 = HttpUtility.HtmlDecode(n.SelectSingleNode("extra1").InnerText);
                    aio.Extra2 = HttpUtility.HtmlDecode(n.SelectSingleNode("extra2").InnerText);
                    aio.Extra3 = HttpUtility.HtmlDecode(n.SelectSingleNode("extra3").InnerText);
                    aio.Type = HttpUtility.HtmlDecode(n.SelectSingleNode("type").InnerText);
                    // The id comes from the element's id attribute, trimmed; without that
                    // attribute Id keeps its default.
                    foreach (XmlAttribute atr in n.Attributes)
                    {
                        if ("id".Equals(atr.Name))
                        {
                            aio.Id = atr.InnerText.Trim();
                        }
                    }
                    retList.Add(aio);
                }
            }
            return retList;
        }

        /// <summary>
        /// Sends a form post and discards the reply. Every exception is caught and only traced, so
        /// callers never learn whether it worked.
        /// </summary>
        protected void PostWebRequestIgnoreResult(String strPage, IList<String> bufferList)
        {
            try
            {
                StringBuilder bufferB = new StringBuilder();

                if (bufferList != null && bufferList.Count > 0)
                {
                    // Construct the content string
                    bool separatorNeeded = false;
                    // Joins the parts with "&": ["a=1", "b=2"] becomes "a=1&b=2". A null or empty
                    // list sends an empty body.
                    foreach (String bufferPart in bufferList)
                    {
                        if (separatorNeeded)
                        {
                            bufferB.Append("&");
                        }
                        else
                        {
                            separatorNeeded = true;
                        }
                        bufferB.Append(bufferPart);
                    }
                }

                Trace.WriteLine(String.Format("PostWebRequest: {0}", strPage));
                // Uses the system proxy with the logged-on user's default credentials.
                WebProxy proxy = WebProxy.GetDefaultProxy();
                proxy.Credentials = CredentialCache.DefaultCredentials;

                HttpWebRequest objRequest = (HttpWebRequest)WebRequest.Create (strPage);
                objRequest.Proxy = proxy;
                objRequest.Method = "POST";
                objRequest.ContentType = "application/x-www-form-urlencoded";

                // The body is ISO-8859-1 encoded, and ContentLength is the byte count of that
                // encoding.
                byte[] encodedBytes = GetEncoding().GetBytes(bufferB.ToString());
                objRequest.ContentLength = encodedBytes.Length;

                using (Stream dataStream = objRequest.GetRequestStream())
                {
                    dataStream.Write(encodedBytes, 0, encodedBytes.Length);
                }
                // Getting the response completes the request; it is closed at once because its
                // content is not read.
                objRequest.GetResponse().Close();
            }
            catch (Exception)
            {
                Trace.WriteLine("Web call failed");
            }
        }

        /// <summary>
        /// Sends a form post and loads the reply as XML. On any exception the error is traced and
        /// the document is returned as it stands, so callers must cope with missing nodes instead
        /// of exceptions.
        /// </summary>
        protected XmlDocument PostWebRequest(String strPage, IList<String> bufferList)
        {
            XmlDocument readerXML = new XmlDocument ();
            // No resolver, so loading the reply never fetches external DTDs or entities.
            readerXML.XmlResolver = null;

            try
            {
                StringBuilder bufferB = new StringBuilder ();

                // Same "&" joining as in PostWebRequestIgnoreResult.
                if (bufferList != null && bufferList.Count > 0)
                {
                    // Construct the content string
                    bool separatorNeeded = false;
                    foreach (String bufferPart in bufferList) 
                    {
                        if (separatorNeeded) 
                        {
                            bufferB.Append ("&");
                        }
                        else 
                        {
                            separatorNeeded = true;
                        }
                        bufferB.Append (bufferPart);
                    }
                }

                dbg_msg.trace(String.Format("PostWebRequest: {0}", strPage));
                // Same proxy and credential setup as in PostWebRequestIgnoreResult.
                WebProxy proxy = WebProxy.GetDefaultProxy();
                proxy.Credentials = CredentialCache.DefaultCredentials;

                HttpWebRequest objRequest = (HttpWebRequest)WebRequest.Create (strPage);
                objRequest.Proxy = proxy;
                objRequest.Method = "POST";
                objRequest.ContentType = "application/x-www-form-urlencoded";

                // Request and response use the same single-byte encoding from GetEncoding.
                byte[] encodedBytes = GetEncoding().GetBytes(bufferB.ToString());
                objRequest.ContentLength = encodedBytes.Length;

                using (Stream dataStream = objRequest.GetRequestStream())
                {
                    dataStream.Write(encodedBytes, 0, encodedBytes.Length);
                }
                dbg_msg.trace("PostWebRequest end");

                // The response, its stream and the reader are all disposed, even when Load throws.
                using (HttpWebResponse resp = (HttpWebResponse)objRequest.GetResponse ()) 
                {
                    using (Stream respStream = resp.GetResponseStream ()) 
                    {
                        using (StreamReader sr = new StreamReader (respStream, GetEncoding ())) 
                        {
                            readerXML.Load (sr);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Failures of any kind, network or XML, end here.
                dbg_msg.traceException(ex);
            }
            return readerXML;
        }

        /// <summary>
        /// Encoding used both to write request bodies and to read replies.
        /// </summary>
        private Encoding GetEncoding()
        {
            return Encoding.GetEncoding("ISO-8859-1");
        }

        /// <summary>
        /// Builds the chk value: the seed followed by a fixed value, run through crcUtil.Compute
        /// and turned into text.
        /// </summary>
        public string GenerateChkParameter(string seedValue)
        {
            string globalSecretValue = "YOUR_WEB_INTERFACE_SECRET";

            // A null seed is treated as empty, so only the fixed value is hashed.
            if (seedValue == null)
            {
                seedValue = "";
            }

            // The seed comes first: seed "ALL" hashes "ALL" followed by the fixed value.
            string tmpStr = seedValue + globalSecretValue;
            String retValue = Convert.ToString(crcUtil.Compute(tmpStr));

            return retValue;
        }
    }
}
