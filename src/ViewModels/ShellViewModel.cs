/*
 * Root screen of the application. Each command opens a new view model: Preferences and About as
 * separate windows, and Feedback as a modal dialog.
 */
using Caliburn.Micro;
using Pithos.Client.WPF.Preferences;

namespace Pithos.ViewModels
{
    public class ShellViewModel : Screen
    {
        private readonly IWindowManager _windowManager = IoC.Get<IWindowManager>();

        public void ShowPreferences()
        {
            _windowManager.ShowWindow(new PreferencesViewModel());
        }

        public void ShowAbout()
        {
            _windowManager.ShowWindow(new AboutViewModel());
        }

        public void SendFeedback()
        {
            _windowManager.ShowDialog(new FeedbackViewModel());
        }
    }
}
