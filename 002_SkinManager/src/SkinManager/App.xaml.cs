/*
 * Starts SkinManager; when any command line arguments are given, it hands them to MainWindow
 * through its static CommandLineArgs property.
 */
using System.Windows;

namespace SkinManager
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            if (e.Args.Length >= 1)
            {
                SkinManager.MainWindow.CommandLineArgs = e.Args;
            }
        }
    }
}
