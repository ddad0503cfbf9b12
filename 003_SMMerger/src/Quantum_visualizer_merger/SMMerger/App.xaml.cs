/*
 * Stores any command-line arguments on MainWindow at startup so that the window can start a merge
 * once it loads.
 */
using System.Windows;

namespace SMMerger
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
                SMMerger.MainWindow.CommandLineArgs = e.Args;
            }
        }
    }
}
