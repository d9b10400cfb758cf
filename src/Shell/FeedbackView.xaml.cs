using System.Windows;

namespace Pithos.Client.WPF.Shell
{
    /// <summary>
    ///   Interaction logic for FeedbackView.xaml
    /// </summary>
    /// 
    public partial class FeedbackView : Window
    {
        /// <summary>
        /// No handlers here: Message, Data and Send are bound by name through Caliburn.Micro
        /// conventions.
        /// </summary>
        public FeedbackView()
        {
            InitializeComponent();
        }
    }
}
