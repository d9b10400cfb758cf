/*
 * Code-behind for the shell window; it only loads its XAML.
 */
using System.Windows;

namespace Pithos.Client.WPF.Shell
{
    public partial class ShellView : Window
    {
        public ShellView()
        {
            InitializeComponent();
        }
    }
}
