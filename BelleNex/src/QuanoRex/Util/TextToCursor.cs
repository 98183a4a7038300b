namespace QuanoRex.Util
{
    using System;
    using System.Text;
    using System.Windows.Forms;
    using System.Runtime.InteropServices;

    /// <summary>
    /// Sends text to the cursor position by simulated keystrokes.
    /// </summary>
    static class TextToCursor
    {
        /// <summary>
        /// Sends the string wait excel.
        /// </summary>
        /// <param name="text">The text.</param>
        public static void SendStringWaitExcel(string text)
        {
            try
            {
                // Null text is ignored silently. Any SendKeys failure is reported to the user in a
                // message box instead of being thrown, so callers never see the exception.
                if (text != null)
                {
                    SendKeys.SendWait(FixForExcel(text));                    
                }
            }
            catch (Exception e)
            {
                string message = string.Format("{0}:\r\n{1}", TextManager.GetInstance().GetText("APP_INVALID_COMMAND"),e.Message);
                System.Windows.MessageBox.Show(message, "C-Pen Core",
                    System.Windows.MessageBoxButton.OK,
                    System.Windows.MessageBoxImage.Exclamation);
            }
        }

        /// <summary>
        /// Sends the string wait.
        /// </summary>
        /// <param name="text">The text.</param>
        public static void SendStringWait(string text)
        {
            try
            {
                // Unlike SendStringWaitExcel, the text is passed through unescaped, so SendKeys
                // still treats characters such as + ^ % ~ ( ) { } as commands.
                if (text != null)
                {
                    SendKeys.SendWait(text);                    
                }
            }
            catch (Exception e)
            {
                string message = string.Format("{0}:\r\n{1}", TextManager.GetInstance().GetText("APP_INVALID_COMMAND"), e.Message);
                System.Windows.MessageBox.Show(message, "C-Pen Core",
                    System.Windows.MessageBoxButton.OK,
                    System.Windows.MessageBoxImage.Exclamation);
            }
        }

        /// <summary>
        /// Fixes for excel.
        /// </summary>
        /// <param name="inputString">The input string.</param>
        /// <returns>A string where [=,+,-,^]'s are converted to {=}, {+}, {-}, {^}</returns>
        public static string FixForExcel(string inputString)
        {
            if (inputString != null)
            {
                StringBuilder sb = new StringBuilder();

                for (int n = 0; n < inputString.Length; ++n)
                {
                    // A leading slash gets a space in front of it. For example, "/x" becomes "
                    // /x", so the slash is not the first keystroke in the cell.
                    if ((n == 0) && (inputString[n] == '/'))
                        sb.Append(CharToStr(' '));

                    // Every character goes through CharToStr, so SendKeys special characters
                    // arrive as literal keystrokes and tabs and newlines become {TAB} and {ENTER}.
                    sb.Append(CharToStr(inputString[n]));
                }
                return sb.ToString();
            }
            else
                return "";
        }

        /// <summary>
        /// Chars to string.
        /// </summary>
        /// <param name="c">The c.</param>
        /// <returns>A string with the character enclosed with {} </returns>
        private static string CharToStr(char c)
        {
            // Braces wrap SendKeys metacharacters so they are typed literally. For example, '+'
            // becomes "{+}"; any character not listed here passes through as itself.
            string outStr = "";

            switch (c)
            {
                case '+':
                    outStr = @"{+}";
                    break;
                case '-':
                    outStr = @"{-}";
                    break;
                case '^':
                    outStr = @"{^}";
                    break;
                case '{':
                    outStr = @"{{}";
                    break;
                case '}':
                    outStr = @"{}}";
                    break;
                case '\t':
                    outStr = @"{TAB}";
                    break;
                // Only '\n' maps to ENTER, and a '\r' passes through as a plain character.
                case '\n':
                    outStr = @"{ENTER}";
                    break;
                case '(':
                    outStr = @"{(}";
                    break;
                case ')':
                    outStr = @"{)}";
                    break;
                case '%':
                    outStr = @"{%}";
                    break;
                case '!':
                    outStr = @"{!}";
                    break;
                case '"':
                    outStr = @"{""}";
                    break;
                case '&':
                    outStr = @"{&}";
                    break;
                case '?':
                    outStr = @"{?}";
                    break;
                case '\\':
                    outStr = @"{\}";
                    break;
                case '*':
                    outStr = @"{*}";
                    break;
                case '#':
                    outStr = @"{#}";
                    break;
                case '=':
                    outStr = @"{=}";
                    break;
                case '_':
                    outStr = @"{_}";
                    break;
                case '@':
                    outStr = @"{@}";
                    break;
                case '~':
                    outStr = @"{~}";
                    break;
                default:
                    outStr = Convert.ToString(c);
                    break;
            }

            return outStr;
        }
    }
}
