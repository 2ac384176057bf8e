/*
 * A templated control for one status line: a Header of any type, an ItemStatu value and an integer
 * ErrorCode, all exposed for the template to bind. It registers no change callbacks. The only code
 * path is OnApplyTemplate, which at design time gives an empty header a placeholder so the item is
 * visible in the designer.
 */
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;
using LidarWare.Tools;

namespace OzLidarRemoter.App
{
    public class ItemStatuControl : Control
    {
        public static readonly DependencyProperty HeaderProperty;
        public static readonly DependencyProperty StatuProperty;
        public static readonly DependencyProperty ErrorCodeProperty;

        static ItemStatuControl()
        {
            HeaderProperty = DependencyProperty.Register("Header", typeof(object), typeof(ItemStatuControl));
            // Registered without metadata, so the default is the enum's zero value rather than an
            // explicitly chosen member.
            StatuProperty = DependencyProperty.Register("Statu", typeof(ItemStatu), typeof(ItemStatuControl));
            ErrorCodeProperty = DependencyProperty.Register("ErrorCode", typeof(int), typeof(ItemStatuControl), new PropertyMetadata(0));
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ItemStatuControl), new FrameworkPropertyMetadata(typeof(ItemStatuControl)));
        }

        public override void OnApplyTemplate()
        {
            #region Desingtime Support

            // At run time this condition is false and the method does nothing, leaving a null
            // Header as it is.
            if (DesignerProperties.GetIsInDesignMode(this) && Header == null)
            {
                Header = "DUC Item";
            }

            #endregion Desingtime Support
        }

        public object Header
        {
            get
            {
                return GetValue(HeaderProperty);
            }
            set
            {
                SetValue(HeaderProperty, value);
            }
        }

        public ItemStatu Statu
        {
            get
            {
                return (ItemStatu)GetValue(StatuProperty);
            }
            set
            {
                SetValue(StatuProperty, value);
            }
        }

        public int ErrorCode
        {
            get
            {
                return (int)GetValue(ErrorCodeProperty);
            }
            set
            {
                SetValue(ErrorCodeProperty, value);
            }
        }
    }
}
