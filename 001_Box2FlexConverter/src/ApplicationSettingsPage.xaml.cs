/*
 * A modal dialog for editing the shared static log viewer setting,
 * ApplicationSettings.LogviewerType, through three checkboxes. On load, the current value is
 * mapped onto the matching checkbox. Accept maps the checkboxes back to a value and closes with a
 * true DialogResult. Cancel closes with false and leaves the value as it is. Reset writes the
 * default into the static setting straight away and then refreshes the checkboxes.
 */
using System.Windows;
using System.Windows.Controls;

namespace Box2FlexConverter
{
    /// <summary>
    /// Interaction logic for ApplicationSettingsPage.xaml
    /// </summary>
    public partial class ApplicationSettingsPage : Window
    {
        public ApplicationSettingsPage()
        {
            this.InitializeComponent();
            // LoadSettings runs on Loaded, after InitializeComponent has created the named
            // checkboxes it sets.
            this.Loaded += ApplicationSettingsPage_Loaded;
        }

        void ApplicationSettingsPage_Loaded(object sender, RoutedEventArgs e)
        {
            LoadSettings();
        }

        private void LoadSettings()
        {
            if (ApplicationSettings.LogviewerType == LogviewerType.InApp)
            {
                this.chkbx_LogInApp.IsChecked = true;
            }
            else if (ApplicationSettings.LogviewerType == LogviewerType.External)
            {
                this.chkbx_LogExternal.IsChecked = true;
            }
            else
            {
                this.chkbx_LogBoth.IsChecked = true;
            }
        }
        private void btnAccept_Click(object sender, RoutedEventArgs e)
        {
            // External is checked first, then InApp, so if both are ticked External wins; if
            // neither is ticked, Both is stored.
            if (this.chkbx_LogExternal.IsChecked.Value == true)
            {
                ApplicationSettings.LogviewerType = Box2FlexConverter.LogviewerType.External;
            }
            else if (this.chkbx_LogInApp.IsChecked.Value == true)
            {
                ApplicationSettings.LogviewerType = Box2FlexConverter.LogviewerType.InApp;
            }
            else
            {
                ApplicationSettings.LogviewerType = Box2FlexConverter.LogviewerType.Both;
            }

            this.DialogResult = true;
            this.Close();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            // The static setting is not touched here, so any Reset done earlier in this dialog
            // still stays in effect.
            this.DialogResult = false;
            this.Close();
        }

        private void btnReset_Click(object sender, RoutedEventArgs e)
        {
            // The default (External) is stored at once, not on Accept, and LoadSettings then ticks
            // chkbx_LogExternal.
            ApplicationSettings.SetDefaults();
            LoadSettings();
        }
    }
}
