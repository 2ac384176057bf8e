/*
 * Provides a templated WPF control for reaching a device through a cloud service, where the user
 * names a device and asks to connect or disconnect. The control raises events for these requests
 * instead of connecting itself. The host application reports progress through three properties:
 * IsRunning drives the RunningState visual group, while AccessingStates and ConnectingState
 * together drive the AccessingState group, and ConnectingState is only shown once cloud access is
 * Ok. OnApplyTemplate finds the parts and replays all three properties, because visual state
 * changes made before a template exists have no effect. It also shows a greeting or a login hint
 * based on an MXProxy identity check, and a separate button opens a login setup dialog.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media.Animation;
using LidarWare.Controls.WPF;
using OzMX;

namespace OzLidarRemoter.App
{
    [TemplatePart(Name = "PART_txtHost", Type = typeof(EditBox))]
    [TemplatePart(Name = "PART_btnChangeHost", Type = typeof(Button))]
    [TemplateVisualState(GroupName = "AccessingState", Name = "Idle")]
    [TemplateVisualState(GroupName = "AccessingState", Name = "Connecting")]
    [TemplateVisualState(GroupName = "AccessingState", Name = "Ok")]
    [TemplateVisualState(GroupName = "AccessingState", Name = "AccessDenied")]
    [TemplateVisualState(GroupName = "AccessingState", Name = "ServerNotReachable")]
    [TemplateVisualState(GroupName = "AccessingState", Name = "PMTDevNotExists")]
    [TemplateVisualState(GroupName = "AccessingState", Name = "PMTOffLine")]
    [TemplateVisualState(GroupName = "AccessingState", Name = "PMTOnLine")]
    [TemplateVisualState(GroupName = "AccessingState", Name = "PMTConnecting")]
    [TemplateVisualState(GroupName = "RunningState", Name = "Running")]
    [TemplateVisualState(GroupName = "RunningState", Name = "NotRunning")]
    public class TerminalPanelOnCloud : Control
    {
        /// <summary>
        /// Template parts found by name in OnApplyTemplate; txtUserName and btnStupLogin are not
        /// declared as TemplatePart, but the template must still contain them.
        /// </summary>
        EditBox _hostBox;
        Button _btnChange;
        TextBlock _userNameBox;
        Button _btnSetupLogin;

        /// <summary>
        /// 当请求连接PMT时引发
        /// </summary>
        public event EventHandler<RequestAccessOZEventArgs> DoConnectOZ;
        /// <summary>
        /// 当请求断开PMT时引发
        /// </summary>
        public event EventHandler DisconnectOZ;

        /// <summary>
        /// PMT的名称
        /// </summary>
        public static readonly DependencyProperty PMTNameProperty =
            DependencyProperty.Register("PMTName", typeof(string), typeof(TerminalPanelOnCloud), new UIPropertyMetadata(null));
        /// <summary>
        /// PMT运行状态属性
        /// </summary>
        public static readonly DependencyProperty IsRunningProperty =
            DependencyProperty.Register("IsRunning", typeof(bool), typeof(TerminalPanelOnCloud), new UIPropertyMetadata(false, new PropertyChangedCallback(OnIsRunningPropertyChanged)));
        /// <summary>
        /// 访问云端PMT状态属性
        /// </summary>
        public static readonly DependencyProperty AccessingStatesProperty =
            DependencyProperty.Register("AccessingStates", typeof(CloudConnectingStates), typeof(TerminalPanelOnCloud), new UIPropertyMetadata(CloudConnectingStates.Idle, new PropertyChangedCallback(OnAccessingStatesPropertyChanged)));
        /// <summary>
        /// PMT连接状态属性
        /// </summary>
        public static readonly DependencyProperty ConnectingStateProperty =
            DependencyProperty.Register("ConnectingState", typeof(ConnectionState), typeof(TerminalPanelOnCloud), new UIPropertyMetadata(ConnectionState.Disconnected, new PropertyChangedCallback(OnConnectingStatePropertyChanged)));

        static TerminalPanelOnCloud()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(TerminalPanelOnCloud), new FrameworkPropertyMetadata(typeof(TerminalPanelOnCloud)));
        }

        /// <summary>
        /// 云服务上的PMT名称
        /// </summary>
        public string PMTName
        {
            get { return (string)GetValue(PMTNameProperty); }
            set { SetValue(PMTNameProperty, value); }
        }

        /// <summary>
        /// 获取或设置PMT的运行状态
        /// </summary>
        public bool IsRunning
        {
            get { return (bool)GetValue(IsRunningProperty); }
            set { SetValue(IsRunningProperty, value); }
        }

        private static void OnIsRunningPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            ((TerminalPanelOnCloud)sender).OnIsRunningChanged((bool)args.NewValue);
        }

        private void OnIsRunningChanged(bool isRunning)
        {
            // Runs on every change and again from OnApplyTemplate, so the RunningState group
            // matches IsRunning once a template exists.
            if (isRunning)
                VisualStateManager.GoToState(this, "Running", true);
            else
                VisualStateManager.GoToState(this, "NotRunning", true);
        }

        /// <summary>
        /// 获取或设置访问云端PMT服务状态
        /// </summary>
        public CloudConnectingStates AccessingStates
        {
            get { return (CloudConnectingStates)GetValue(AccessingStatesProperty); }
            set { SetValue(AccessingStatesProperty, value); }
        }

        private static void OnAccessingStatesPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            ((TerminalPanelOnCloud)sender).OnAccessingStatesChanged((CloudConnectingStates)args.NewValue);
        }

        private void OnAccessingStatesChanged(CloudConnectingStates state)
        {
            switch (state)
            {
                case CloudConnectingStates.AccessDenied:
                    VisualStateManager.GoToState(this, "AccessDenied", true);
                    break;
                // ServerNotReachable shares the Connecting visual state.
                case CloudConnectingStates.Connecting:
                case CloudConnectingStates.ServerNotReachable:
                    VisualStateManager.GoToState(this, "Connecting", true);
                    break;
                case CloudConnectingStates.Idle:
                    VisualStateManager.GoToState(this, "Idle", true);
                    break;
                case CloudConnectingStates.Ok:
                    // Ok hands over to the device connection state, so the group shows PMTOffLine,
                    // PMTConnecting or PMTOnLine rather than a state named Ok; for example,
                    // setting Ok while ConnectingState is Connected leads to PMTOnLine.
                    OnConnectingStateChanged(ConnectingState);
                    break;
                case CloudConnectingStates.PMTDevNotExists:
                    VisualStateManager.GoToState(this, "PMTDevNotExists", true);
                    break;
                // Any other value leaves the AccessingState group where it was.
                default:
                    break;
            }
        }

        /// <summary>
        /// 获取或设置PMT的连接状态
        /// </summary>
        public ConnectionState ConnectingState
        {
            get { return (ConnectionState)GetValue(ConnectingStateProperty); }
            set { SetValue(ConnectingStateProperty, value); }
        }

        private static void OnConnectingStatePropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            ((TerminalPanelOnCloud)sender).OnConnectingStateChanged((ConnectionState)args.NewValue);
        }

        private void OnConnectingStateChanged(ConnectionState state)
        {
            // The device state is shown only while cloud access is Ok, and otherwise the access
            // visual stays. This check also passes when called from OnAccessingStatesChanged,
            // because the new value is already stored when a change callback runs.
            if (AccessingStates != CloudConnectingStates.Ok)
                return;
            switch (state)
            {
                case ConnectionState.Disconnected:
                    VisualStateManager.GoToState(this, "PMTOffLine", true);
                    break;
                case ConnectionState.Connecting:
                    VisualStateManager.GoToState(this, "PMTConnecting", true);
                    break;
                case ConnectionState.Connected:
                    VisualStateManager.GoToState(this, "PMTOnLine", true);
                    break;
                default:
                    break;
            }
        }

        public override void OnApplyTemplate()
        {
            // All four named elements must be present with these types; a missing one makes the
            // following subscription or assignment fail.
            _btnChange = Template.FindName("PART_btnChangeHost", this) as Button;
            _btnChange.Click += new RoutedEventHandler(btnChange_Click);
            _hostBox = Template.FindName("PART_txtHost", this) as EditBox;
            _hostBox.KeyDown += new KeyEventHandler(hostBox_KeyDown);
            _userNameBox = Template.FindName("txtUserName", this) as TextBlock;
            _btnSetupLogin = Template.FindName("btnStupLogin", this) as Button;
            _btnSetupLogin.Click += new RoutedEventHandler(_btnSetupLogin_Click);
            // Replays the current values; when access is Ok, the ConnectingState replay repeats
            // the transition just made, and otherwise it does nothing.
            OnIsRunningChanged(IsRunning);
            OnAccessingStatesChanged(AccessingStates);
            OnConnectingStateChanged(ConnectingState);
            // A new proxy is created only to choose the text, either a greeting with the user name
            // or a prompt to log in to the cloud.
            var client = new MXProxy();
            if (client.CheckIDInfo())
            {
                _userNameBox.Text = string.Format("你好, {0}", client.UserName);
            }
            else
            {
                _userNameBox.Text = "需要用户信息登录云端。";
            }
        }

        

        /// <summary>
        /// A fresh proxy pointed at the configured server is handed to the dialog, which starts
        /// from Success when an identity is already stored and from NoUserInfo otherwise.
        /// </summary>
        private void _btnSetupLogin_Click(object sender, RoutedEventArgs e)
        {
            var dlg = new LoginSetupDlg();
            var client = new MXProxy();
            client.ServiceURL = Properties.Settings.Default.Server;
            dlg.MXClient = client;
            if (client.CheckIDInfo())
                dlg.InitReason = LoginResult.Success;
            else
                dlg.InitReason = LoginResult.NoUserInfo;
            if (dlg.ShowDialog() == true)
            {
                // The name is read from the proxy that was handed to the dialog, so only an
                // accepted dialog updates the text.
                _userNameBox.Text = string.Format("欢迎，{0}", client.UserName);
            }
            // Logout is called whether the dialog was accepted or cancelled.
            client.Logout();
        }

        private void btnChange_Click(object sender, RoutedEventArgs e)
        {
            DoChangeHost();
        }

        private void hostBox_KeyDown(object sender, KeyEventArgs e)
        {
            // Enter submits only with non-empty text, while a button click submits whatever the
            // box holds.
            if (e.Key == Key.Return && !string.IsNullOrEmpty(_hostBox.TextValue))
                DoChangeHost();
        }

        private void DoChangeHost()
        {
            // IsRunning selects the request: a running device gets a disconnect request, and any
            // other gets a connect request carrying the box text as OZName. No button is disabled
            // here, so repeated clicks raise repeated events.
            if (IsRunning)
            {
                if (DisconnectOZ != null)
                    DisconnectOZ(this, new EventArgs());
            }
            else
            {
                if (DoConnectOZ != null)
                    DoConnectOZ(this, new RequestAccessOZEventArgs() { OZName = _hostBox.TextValue });
            }
        }
    }

    /// <summary>
    /// 定义访问云服务器上PMT名称的事件参数
    /// </summary>
    public class RequestAccessOZEventArgs : EventArgs
    {
        /// <summary>
        /// PMT的名称
        /// </summary>
        public string OZName { get; set; }
    }
}
