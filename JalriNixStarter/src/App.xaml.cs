using System.Windows;

using System.Security.Principal;

namespace JalriNixStarter
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
    }
}
