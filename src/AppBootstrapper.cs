/*
 * Starts the Caliburn.Micro application: it maps view models to views, registers binding
 * conventions for the toolkit controls, configures log4net, applies the saved settings, and then
 * opens the shell window.
 */
using System.Windows;
using System.Windows.Controls;
using Caliburn.Micro;
using log4net.Config;
using Pithos.ViewModels;
using Xceed.Wpf.Toolkit;

namespace Pithos.Client.WPF
{
    public class AppBootstrapper : BootstrapperBase
    {
        public AppBootstrapper()
        {
            Initialize();
        }

        protected override void Configure()
        {
            ViewLocator.AddNamespaceMapping("Pithos.ViewModels", "Pithos.Client.WPF.Shell");
            // Each convention names the dependency property that an x:Name binding targets and the
            // default event that triggers actions.
            ConventionManager.AddElementConvention<IntegerUpDown>(IntegerUpDown.ValueProperty, "Value", "TextChanged");
            ConventionManager.AddElementConvention<BusyIndicator>(BusyIndicator.IsBusyProperty, "IsBusy", "Loaded");
            ConventionManager.AddElementConvention<ComboBoxItem>(ListBoxItem.IsSelectedProperty, "IsSelected", "Selected");
            XmlConfigurator.Configure();
            ClientSettings.Load().Apply();
        }

        protected override void OnStartup(object sender, StartupEventArgs e)
        {
            DisplayRootViewFor<ShellViewModel>();
        }
    }
}
