namespace BelleNex
{
    internal static class WebBrowserExtensions
    {
        /// <summary>
        /// Opens the url in the default web browser.
        /// </summary>
        internal static void GoToWebpage(this System.Windows.Forms.WebBrowser browser, string url)
        {
            System.Diagnostics.Process.Start(url);
        }
    }
}
