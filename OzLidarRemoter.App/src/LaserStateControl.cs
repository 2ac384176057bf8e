/*
 * Shows the laser state as an integer. The default, -1, puts the control in the "Idle" visual
 * state. Values 0 to 9 index three parallel arrays that give the visual state name and the two
 * text lines written into the template's txtState and txtState1 blocks. Changes that arrive before
 * a template exists are ignored, and OnApplyTemplate replays the current value once the text
 * blocks are found. For example, LaserState 6 selects "PulsedLaserOn" and the entries at index 6
 * of both text arrays.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using LidarWare.Controls;

namespace OzLidarRemoter.App
{
    [TemplateVisualState(GroupName = "LaserState", Name = "Idle")]
    [TemplateVisualState(GroupName = "LaserState", Name = "BootFault")]
    [TemplateVisualState(GroupName = "LaserState", Name = "WarmUp")]
    [TemplateVisualState(GroupName = "LaserState", Name = "ReadyForRun")]
    [TemplateVisualState(GroupName = "LaserState", Name = "FlashingLampDisabled")]
    [TemplateVisualState(GroupName = "LaserState", Name = "FlashingWaittingShutter")]
    [TemplateVisualState(GroupName = "LaserState", Name = "FlashingPulseEnabled")]
    [TemplateVisualState(GroupName = "LaserState", Name = "PulsedLaserOn")]
    [TemplateVisualState(GroupName = "LaserState", Name = "ThermallyStabilized")]
    [TemplateVisualState(GroupName = "LaserState", Name = "NLOOptimization")]
    [TemplateVisualState(GroupName = "LaserState", Name = "APMOk")]
    public class LaserStateControl : Control
    {
        /// <summary>
        /// Index i here, in _stateTxt and in _stateTxt2 describes the same state, so the three
        /// arrays must keep the same order and the same length of ten.
        /// </summary>
        string[] _stateNames = { 
                               "BootFault",
                               "WarmUp",
                               "ReadyForRun",
                               "FlashingLampDisabled",
                               "FlashingWaittingShutter",
                               "FlashingPulseEnabled",
                               "PulsedLaserOn",
                               "ThermallyStabilized",
                               "NLOOptimization",
                               "APMOk",
                           };

        string[] _stateTxt = { "启动失败",
                            "预热中...",
                            "预备开启",
                            "开启中",
                            "开启中",
                            "开启中",
                            "激光发射",
                            "激光发射",
                            "NLO优化",
                            "APM OK",
                         };

        /// <summary>
        /// Empty entries clear the second text line for states that have no extra detail.
        /// </summary>
        string[] _stateTxt2 = { "请检查",
                             "请等待",
                             "",
                             "闪光灯关闭",
                             "等待遮光板",
                             "闪光灯开启",
                             "脉冲开启",
                             "热稳定",
                             "",
                             "",
                         };

        public static readonly DependencyProperty LaserStateProperty;

        static LaserStateControl()
        {
            // Valid values are -1 and 0 to 9; -1 is the default and the only value handled without
            // indexing the arrays.
            LaserStateProperty = DependencyProperty.Register("LaserState", typeof(int), typeof(LaserStateControl),
                new PropertyMetadata(-1, OnLaserStatePropertyChanged));

            DefaultStyleKeyProperty.OverrideMetadata(typeof(LaserStateControl), new FrameworkPropertyMetadata(typeof(LaserStateControl)));
        }
        
        public int LaserState
        {
            get
            {
                return (int)GetValue(LaserStateProperty);
            }
            set
            {
                SetValue(LaserStateProperty, value);
            }
        }
 
        private static void OnLaserStatePropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            ((LaserStateControl)sender).OnLaserStateChanged((int)args.NewValue);
        }

        TextBlock _txt;
        TextBlock _txt1;
        /// <summary>
        /// False until OnApplyTemplate has looked up the text blocks; it keeps OnLaserStateChanged
        /// from using _txt and _txt1 before they are assigned.
        /// </summary>
        bool _isTemplated = false;
        private void OnLaserStateChanged(int state)
        {
            if (!_isTemplated)
                return;
            // The Idle branch leaves the text blocks unchanged, so they keep the previous state's
            // text.
            if (state == -1)
            {
                VisualStateManager.GoToState(this, "Idle", true);
            }
            else
            {
                _txt.Text = _stateTxt[state];
                _txt1.Text = _stateTxt2[state];
                VisualStateManager.GoToState(this, _stateNames[state], true);
            }
        }

        public override void OnApplyTemplate()
        {
            _txt = Template.FindName("txtState", this) as TextBlock;
            _txt1 = Template.FindName("txtState1", this) as TextBlock;

            _isTemplated = true;

            // Replays the current value, including one set before templating, whose change was
            // skipped.
            OnLaserStateChanged(LaserState);
        }

    }
}
