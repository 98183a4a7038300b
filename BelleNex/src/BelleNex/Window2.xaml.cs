using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace BelleNex
{
    /// <summary>
    /// Interaction logic for Window2.xaml
    /// </summary>
    public partial class Window2 : Window
    {
        public Window2()
        {
            // Controls declared in the XAML stay null until InitializeComponent has run.
            InitializeComponent();
        }
    }
}
