using log4net.Appender;
using log4net.Repository;
using Pithos.ViewModels;
using System.Windows;
using System.Windows.Controls;
using log4net;
using log4net.Core;
using log4net.Layout.Pattern;
using log4net.Repository.Hierarchy;
using log4net.Util;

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
