// Stub: stands in for LidarWare.Controls.WPF's MessageHint (a status message strip of the LidarWare UI library).
using System.Windows;
using System.Windows.Controls;

namespace LidarWare.Controls.WPF
{
    /// <summary>Shows the string Message as its text.</summary>
    public class MessageHint : TextBlock
    {
        public static readonly DependencyProperty MessageProperty =
            DependencyProperty.Register("Message", typeof(string), typeof(MessageHint),
                new PropertyMetadata(null, OnMessageChanged));

        public string Message
        {
            get { return (string)GetValue(MessageProperty); }
            set { SetValue(MessageProperty, value); }
        }

        private static void OnMessageChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((MessageHint)d).Text = (string)e.NewValue ?? string.Empty;
        }
    }
}
