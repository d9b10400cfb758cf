using System.Diagnostics;
using System.Windows;
using System.Windows.Documents;

namespace Pithos.Client.WPF.Shell
{
    /// <summary>
    ///   Interaction logic for AboutView.xaml
    /// </summary>
    /// 
    public partial class AboutView : Window
    {
        public AboutView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Shared by all four links in the window; opens the link's URL through the system's
        /// default handler.
        /// </summary>
        private void Hyperlink_Click(object sender, RoutedEventArgs e)
        {
            // Any failure to launch is swallowed, so a link click never throws out of the dialog.
            try
            {
                //Opens a web page with the link's URL
                Process.Start(((Hyperlink) e.OriginalSource).NavigateUri.OriginalString);
            }
                // ReSharper disable once EmptyGeneralCatchClause
            catch
            {
            }
        }
    }    
}
