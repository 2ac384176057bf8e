/*
 * Provides a templated WPF control that shows laser tuning flags and offers a repeak button,
 * reporting each click through the RequestRepeak event. IsLaserOn and IsOprating both lead to one
 * method that enables the button only when the laser is on and no operation is running. IsPeaking
 * and IsTracking are plain values for the template to show. The button is found in
 * OnApplyTemplate, which then applies the current rule, since property changes before that find no
 * button.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Animation;
using LidarWare.Controls.WPF;

namespace OzLidarRemoter.App
{
    public class TuningCrystalPanel:Control
    {
        /// <summary>
        /// Found by name in OnApplyTemplate; null before that, which the enabling method checks.
        /// </summary>
        Button _btnRepeak;

        public static readonly DependencyProperty IsPeakingProperty =
            DependencyProperty.Register("IsPeaking", typeof(bool), typeof(TuningCrystalPanel), new PropertyMetadata(false));
        public static readonly DependencyProperty IsTrackingProperty =
            DependencyProperty.Register("IsTracking", typeof(bool), typeof(TuningCrystalPanel), new PropertyMetadata(false));
        public static readonly DependencyProperty IsLaserOnProperty =
            DependencyProperty.Register("IsLaserOn", typeof(bool), typeof(TuningCrystalPanel), new PropertyMetadata(false, OnIsLaserOnPropertyChanged));
        /// <summary>
        /// This flag and IsLaserOn have change callbacks; the repeak button is enabled when no
        /// operation is running and the laser is on.
        /// </summary>
        public static readonly DependencyProperty IsOpratingProperty =
            DependencyProperty.Register("IsOprating", typeof(bool), typeof(TuningCrystalPanel), new PropertyMetadata(false, OnIsOpratingPropertyChanged));

        static TuningCrystalPanel()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(TuningCrystalPanel), new FrameworkPropertyMetadata(typeof(TuningCrystalPanel)));
        }

        /// <summary>
        /// 获取或设置激光器是否处于峰值状态
        /// </summary>
        public bool IsPeaking
        {
            get { return (bool)GetValue(IsPeakingProperty); }
            set { SetValue(IsPeakingProperty, value); }
        }
        
        /// <summary>
        /// 获取或设置激光器，谐波晶体，QSH是否处于跟踪状态
        /// </summary>
        public bool IsTracking
        {
            get { return (bool)GetValue(IsTrackingProperty); }
            set { SetValue(IsTrackingProperty, value); }
        }

        /// <summary>
        /// 获取或设置激光器是否激活
        /// </summary>
        public bool IsLaserOn
        {
            get { return (bool)GetValue(IsLaserOnProperty); }
            set { SetValue(IsLaserOnProperty, value); }
        }

        /// <summary>
        /// 获取或设置是否处于自动追踪操作中
        /// </summary>
        public bool IsOprating
        {
            get
            {
                return (bool)GetValue(IsOpratingProperty);
            }
            set
            {
                SetValue(IsOpratingProperty, value);
            }
        }

        private static void OnIsOpratingPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            ((TuningCrystalPanel)sender).OnIsOpratingChanged((bool)args.NewValue);
        }

        private static void OnIsLaserOnPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            TuningCrystalPanel panel = (TuningCrystalPanel)sender;
            // Passes the current IsOprating value so that a laser change re-evaluates the same
            // rule.
            panel.OnIsOpratingChanged(panel.IsOprating);
        }

        /// <summary>
        /// A no-op until the template supplies the button; OnApplyTemplate calls it then.
        /// </summary>
        private void OnIsOpratingChanged(bool isOperating)
        {
            if (_btnRepeak == null)
                return;
            // Example: laser on and idle enables the button, while laser off or a running
            // operation disables it.
            _btnRepeak.IsEnabled = !isOperating && IsLaserOn;
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // The template must contain a Button named btnRepeak, otherwise the subscription below
            // fails.
            _btnRepeak = Template.FindName("btnRepeak", this) as Button;
            _btnRepeak.Click += new RoutedEventHandler(_btnRepeak_Click);
            OnIsOpratingChanged(IsOprating);
        }

        private void _btnRepeak_Click(object sender, RoutedEventArgs e)
        {
            // The control does not disable the button itself; it stays enabled until the host sets
            // IsOprating or turns the laser off.
            if (RequestRepeak != null)
                RequestRepeak(this, new EventArgs());
        }

        /// <summary>
        /// 发生要求重新锁定操作
        /// </summary>
        public event EventHandler RequestRepeak;
    }
}
