// Stub: stands in for AVORS.OzVisual's OperationModeSelector (the lidar detect-mode picker).
using System;
using System.Windows;
using System.Windows.Controls;
using AVORS.OzData;

namespace AVORS.OzVisual
{
    /// <summary>A ComboBox listing the OzDetectMode values; SelectedItem is kept in step with Mode.</summary>
    public class OperationModeSelector : ComboBox
    {
        public static readonly DependencyProperty ModeProperty =
            DependencyProperty.Register("Mode", typeof(OzDetectMode), typeof(OperationModeSelector),
                new FrameworkPropertyMetadata(OzDetectMode.SCAN, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                    OnModeChanged));

        public OperationModeSelector()
        {
            ItemsSource = Enum.GetValues(typeof(OzDetectMode));
            SelectedItem = Mode;
        }

        public OzDetectMode Mode
        {
            get { return (OzDetectMode)GetValue(ModeProperty); }
            set { SetValue(ModeProperty, value); }
        }

        private static void OnModeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            OperationModeSelector selector = (OperationModeSelector)d;
            if (!e.NewValue.Equals(selector.SelectedItem))
                selector.SelectedItem = e.NewValue;
        }

        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            base.OnSelectionChanged(e);
            if (SelectedItem is OzDetectMode && (OzDetectMode)SelectedItem != Mode)
                Mode = (OzDetectMode)SelectedItem;
        }
    }
}
