/*
 * Turns an unhandled exception into a log entry and a user-facing error dialog.
 * ApplicationThreadException builds a short message and a longer log text, appends the log text to
 * a file under the user data path, then shows the short message. Any exception that escapes this
 * path, including logging failures other than IO errors, ends in a plain Fatal Error box.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Security.Permissions;
using System.Windows;
using QuanoRex.Util;

namespace QuanoRex.Util
{
    public class ThreadExceptionHandler
    {
        public ThreadExceptionHandler()
        {
        }

        public void ApplicationThreadException(Exception ex)
        {
            try
            {
                ShowThreadExceptionDialog(ex);
            }
            catch
            {
                MessageBox.Show("Fatal Error", "Fatal Error", MessageBoxButton.OK);
            }
        }

        private MessageBoxResult ShowThreadExceptionDialog(Exception ex)
        {
            // The dialog text holds only the message and the type. The log text adds the stack
            // trace and, one level deep, the inner exception's message, type and stack trace.
            string errorMsg = "Unexpected Exception:" + Environment.NewLine +
                                    ex.Message + Environment.NewLine + ex.GetType() +  Environment.NewLine + Environment.NewLine;
            string logMsg = errorMsg + "Stack Trace:" + Environment.NewLine + ex.StackTrace;

            if (ex.InnerException != null)
            {
                logMsg += "\r\n\r\nInner Exception:\r\n" +
                                    ex.InnerException.Message + Environment.NewLine + ex.InnerException.GetType() +  Environment.NewLine + Environment.NewLine +
                                "Stack Trace:" + Environment.NewLine +
                                ex.InnerException.StackTrace;
            }

            LogException(logMsg);

            return QuanoRexMessageBox.ShowUnexpectedError(errorMsg);
        }

        private void LogException(string errorMessage)
        {
            // Only IOException is caught here. Other failures, such as denied access, propagate to
            // ApplicationThreadException, which then shows the Fatal Error box instead of the
            // error dialog.
            try
            {
                Assembly assembly = Assembly.GetExecutingAssembly();
                string fileName = GetFileName();

                using (StreamWriter sw = File.AppendText(fileName))
                {
                    // Each entry starts with a separator line, then the assembly name and version,
                    // the local date and time, and the log text.
                    sw.WriteLine("---------------------------------------------------------");
                    string txt = assembly.GetName() + " - Version " + assembly.GetName().Version +
                       "\r\n" +
                       System.DateTime.Now.ToShortDateString() +
                       " " + System.DateTime.Now.ToShortTimeString() +
                       "\r\n\r\n" +
                        errorMessage;
                    sw.WriteLine(txt);
                }
            }
            catch (IOException)
            {
                MessageBox.Show("Failed to log exception message to file");    
            }

        }

        private string GetFileName()
         {
            return UserData.GetUserDataPath() + "PrisaRex_unexerr.txt";

        }

    }
}
