/*
 * Hands the process arguments, when any are given, to MainWindow.CommandLineArgs so the window can
 * merge without user input once it has loaded.
 */
using System.Windows;

namespace XMLMerger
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
                XMLMerger.MainWindow.CommandLineArgs = e.Args;
			}

		}
	}
}
