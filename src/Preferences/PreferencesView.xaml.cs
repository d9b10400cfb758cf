/*
 * Code-behind for a preferences window. It copies the proxy password between a password box and
 * the view model's settings in code, and it fills a text box with diagnostics for the current
 * process when the system box is clicked.
 */
using System.Diagnostics;
using System.Windows;
using System.Windows.Input;

namespace Pithos.Client.WPF.Preferences
{
    /// <summary>
    ///     Interaction logic for PreferencesView.xaml
    /// </summary>
    public partial class PreferencesView : Window
    {
        public PreferencesView()
        {
            InitializeComponent();

            systemBox.MouseLeftButtonUp += systemBox_MouseLeftButtonUp;
            // The settings are read only on Loaded because they come from DataContext, which has
            // to be a PreferencesViewModel by then.
            Loaded += (sender, e) => Settings_ProxyPassword.Password = Settings.ProxyPassword;
            Settings_ProxyPassword.PasswordChanged += (sender, e) => Settings.ProxyPassword = Settings_ProxyPassword.Password;
        }

        /// <summary>
        /// DataContext is cast again on every access, so the cast throws if DataContext is not a
        /// PreferencesViewModel.
        /// </summary>
        private ClientSettings Settings => ((PreferencesViewModel)DataContext).Settings;

        private void systemBox_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            var p = Process.GetCurrentProcess();
            // Byte counts are divided by 1048576 (1024 × 1024) to show them as fractional
            // mebibytes, so 52428800 bytes appears as 50.
            logBox.Text = "Process: " + p.Id.ToString() + 
                "\n Base Prio: " + p.BasePriority.ToString() + 
                "\n Prio Class: " + p.PriorityClass.ToString() +
                "\n\n Physical: " + p.WorkingSet64 / 1048576f +
                "\n Paged Sys: " + p.PagedSystemMemorySize64 / 1048576f +
                "\n Paged: " + p.PrivateMemorySize64 / 1048576f +
                "\n Peak Paged: " + p.PeakPagedMemorySize / 1048576f +
                "\n Peak Virt: " + p.PeakVirtualMemorySize64 / 1048576f +
                "\n Peak Work: " + p.PeakWorkingSet64 / 1048576f +
                "\n \n User Time: " + p.UserProcessorTime.ToString() +
                "\n Total Time: " + p.TotalProcessorTime.ToString() +
                "\n Priv time: " + p.PrivilegedProcessorTime.ToString();
        }
    }
}
