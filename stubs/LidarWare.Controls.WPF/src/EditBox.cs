// Stub: stands in for LidarWare.Controls.WPF's EditBox (an editable text box of the LidarWare UI library).
using System.Windows;
using System.Windows.Controls;

namespace LidarWare.Controls.WPF
{
    /// <summary>
    /// A TextBox whose TextValue follows Text both ways, with IsEditing as the opposite of IsReadOnly.
    /// The DefaultStyleKey is not overridden, so the default TextBox template applies.
    /// </summary>
    public class EditBox : TextBox
    {
        public static readonly DependencyProperty TextValueProperty =
            DependencyProperty.Register("TextValue", typeof(string), typeof(EditBox),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                    OnTextValueChanged));

        public string TextValue
        {
            get { return (string)GetValue(TextValueProperty); }
            set { SetValue(TextValueProperty, value); }
        }

        /// <summary>True when the box can be edited, i.e. it is not read-only.</summary>
        public bool IsEditing
        {
            get { return !IsReadOnly; }
            set { IsReadOnly = !value; }
        }

        private static void OnTextValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            EditBox box = (EditBox)d;
            string text = (string)e.NewValue ?? string.Empty;
            if (box.Text != text)
                box.Text = text;
        }

        protected override void OnTextChanged(TextChangedEventArgs e)
        {
            base.OnTextChanged(e);
            if ((TextValue ?? string.Empty) != Text)
                TextValue = Text;
        }
    }
}
