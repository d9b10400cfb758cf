using System.Windows;


namespace Pithos.Client.WPF.SelectiveSynch
{
    /// <summary>
    /// Interaction logic for SelectiveSynchView.xaml
    /// </summary>
    public partial class SelectiveSynchView : Window
    {
        public SelectiveSynchView()
        {
            InitializeComponent();
        }
    }
}
