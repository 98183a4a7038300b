/*
 * Window hosting a browser control that loads a given address.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Threading;

namespace BelleNex
{
    /// <summary>
    /// Interaction logic for WebBrowser.xaml
    /// </summary>
    public partial class WebBrowser : Window
    {
        public WebBrowser()
        {
            InitializeComponent();
        }

        /// <summary>
        /// new Uri throws for a relative or malformed address.
        /// </summary>
        public void GoToWebpage(string url)
        {
            wbMain.Navigate(new Uri(url));
        }

    }
}
