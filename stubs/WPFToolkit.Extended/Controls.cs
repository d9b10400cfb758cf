// Stand-in for the two Extended WPF Toolkit controls that the views use; not the toolkit itself.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.xceed.com/wpf/xaml/toolkit", "Xceed.Wpf.Toolkit")]

namespace Xceed.Wpf.Toolkit
{
    public class IntegerUpDown : TextBox
    {
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value", typeof(int?),
            typeof(IntegerUpDown), new PropertyMetadata(null, (d, e) => ((IntegerUpDown)d).Text = e.NewValue?.ToString()));

        public int Minimum { get; set; }

        protected override void OnTextChanged(TextChangedEventArgs e)
        {
            base.OnTextChanged(e);
            int value;
            if (!int.TryParse(Text, out value)) return;
            if (value < Minimum) Text = Minimum.ToString();
            else SetValue(ValueProperty, value);
        }
    }

    public class BusyIndicator : ContentControl
    {
        /// <summary>
        /// Setting IsBusy here only disables the content and shows nothing, unlike the toolkit's
        /// BusyIndicator, which overlays a busy message.
        /// </summary>
        public static readonly DependencyProperty IsBusyProperty = DependencyProperty.Register("IsBusy", typeof(bool),
            typeof(BusyIndicator), new PropertyMetadata(false, (d, e) => ((BusyIndicator)d).IsEnabled = !(bool)e.NewValue));
    }
}
