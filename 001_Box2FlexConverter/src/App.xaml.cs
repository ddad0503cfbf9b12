/*
 * Starts the converter: when any command line arguments are given they are stored in AppSettings
 * first, so that platform and application settings initialize with them already in place.
 */
using System.Windows;

namespace Box2FlexConverter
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
                AppSettings.CommandLineArgs = e.Args;
            }
            PlatformSettings.Initialize();
            AppSettings.Initialize();
        }
    }
}
