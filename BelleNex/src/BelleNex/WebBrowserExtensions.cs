namespace BelleNex
{
    internal static class WebBrowserExtensions
    {
        /// <summary>
        /// Opens the url in the default web browser, as the rest of the program does.
        /// </summary>
        internal static void GoToWebpage(this System.Windows.Forms.WebBrowser browser, string url)
        {
            MainWindow.OpenBrowser(url);
        }
    }
}
