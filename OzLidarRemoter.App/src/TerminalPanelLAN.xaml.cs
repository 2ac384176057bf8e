/*
 * Provides a templated WPF control where the user enters a host address and asks to connect to it
 * or disconnect from it over the LAN. The control does not connect itself; it raises events and
 * leaves the work to the host application. The host application reports results back through
 * RemoterState and IsRemoterActived. Their change callbacks and OnApplyTemplate all lead to
 * UpdateState, which sets the button caption, whether the button is enabled, whether the host can
 * be edited, and the visual states. The template parts are only found in OnApplyTemplate, so every
 * state method returns early until then, and OnApplyTemplate replays the current values once the
 * parts exist.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media.Animation;
using LidarWare.Controls.WPF;

namespace OzLidarRemoter.App
{
    [TemplatePart(Name = "PART_txtHost", Type = typeof(EditBox))]
    [TemplatePart(Name = "PART_btnChangeHost", Type = typeof(Button))]
    [TemplateVisualState(GroupName = "OperationStates", Name = "Connect")]
    [TemplateVisualState(GroupName = "OperationStates", Name = "Disconnect")]
    [TemplateVisualState(GroupName = "RemotorStates", Name = "OnLine")]
    [TemplateVisualState(GroupName = "RemotorStates", Name = "Connecting")]
    [TemplateVisualState(GroupName = "RemotorStates", Name = "Offline")]
    public class TerminalPanelLAN : Control
    {
        /// <summary>
        /// Template parts found in OnApplyTemplate; they stay null until then, and the state
        /// methods test for that before touching them.
        /// </summary>
        private EditBox hostBox;
        private Button btnChange;

        /// <summary>
        /// Raised with the host box text when the user asks to connect while IsRemoterActived is
        /// false.
        /// </summary>
        public event EventHandler<DoConnectOZEventArgs> DoConnectOz;
        /// <summary>
        /// Raised when the user asks to disconnect while IsRemoterActived is true; it carries no
        /// data.
        /// </summary>
        public event EventHandler DisconnectPMT;

        /// <summary>
        /// PMT的IP地址
        /// </summary>
        public static readonly DependencyProperty HostURLProperty = DependencyProperty.Register("HostURL", typeof(string),
            typeof(TerminalPanelLAN), new FrameworkPropertyMetadata(null));
        /// <summary>
        /// PMT连接状态
        /// </summary>
        public static readonly DependencyProperty RemoterStateProperty = DependencyProperty.Register("RemoterState", typeof(ConnectionState),
            typeof(TerminalPanelLAN), new FrameworkPropertyMetadata(ConnectionState.Disconnected,
                new PropertyChangedCallback(OnRemoterStatePropertyChanged)));
        /// <summary>
        /// 是否已与PMT建立连接
        /// </summary>
        public static readonly DependencyProperty IsRemoterActivedProperty = DependencyProperty.Register("IsRemoterActived", typeof(bool),
            typeof(TerminalPanelLAN), new FrameworkPropertyMetadata(new PropertyChangedCallback(OnIsRemoterActivedPropertyChanged)));

        
        static TerminalPanelLAN()
        {
            // Makes the control look up its default style keyed by its own type, so the template
            // that holds the named parts comes from the theme.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(TerminalPanelLAN),
                 new FrameworkPropertyMetadata(typeof(TerminalPanelLAN)));
        }

        public override void OnApplyTemplate()
        {
            // The template must contain both named parts with these types; a missing or
            // differently typed part leaves the field null and the handler subscription fails.
            btnChange = Template.FindName("PART_btnChangeHost", this) as Button;
            btnChange.Click+=new RoutedEventHandler(btnChange_Click);
            hostBox = Template.FindName("PART_txtHost", this) as EditBox;
            hostBox.KeyDown+=new KeyEventHandler(hostBox_KeyDown);
            // Brings the buttons and visual states in line with values set before the template
            // existed; property callbacks that ran earlier found the fields still null and did
            // nothing.
            OnIsRemoterActivedChanged();
        }

        private void hostBox_KeyDown(object sender, KeyEventArgs e)
        {
            // Enter submits only when the host box has text, while a button click submits whatever
            // the box holds.
            if (e.Key == Key.Return && !string.IsNullOrEmpty(hostBox.TextValue))
                DoChangeHost();
        }

        /// <summary>
        /// 获取或设置操场的IP
        /// </summary>
        public string HostURL
        {
            get
            {
                return (string)GetValue(HostURLProperty);
            }
            set
            {
                SetValue(HostURLProperty, value);
            }
        }
        /// <summary>
        /// 获取或设置操控台连接状态
        /// </summary>
        public ConnectionState RemoterState
        {
            get
            {
                return (ConnectionState)GetValue(RemoterStateProperty);
            }
            set
            {
                SetValue(RemoterStateProperty, value);
            }
        }
        
        /// <summary>
        /// Runs UpdateState directly; before the template is applied that is a no-op.
        /// </summary>
        private static void OnRemoterStatePropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            ((TerminalPanelLAN)sender).UpdateState();
        }

        /// <summary>
        /// 获取或设置操控台是否已连接到PMT
        /// </summary>
        public bool IsRemoterActived
        {
            get
            {
                return (bool)GetValue(IsRemoterActivedProperty);
            }
            set
            {
                SetValue(IsRemoterActivedProperty, value);
            }
        }

        /// <summary>
        /// Sets the Connect/Disconnect operation state as well as the connection visuals.
        /// </summary>
        private static void OnIsRemoterActivedPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            ((TerminalPanelLAN)sender).OnIsRemoterActivedChanged();
        }

        private void OnIsRemoterActivedChanged()
        {
            if (btnChange == null)
                return;
            // Undoes the disabling done in DoChangeHost once the active flag changes.
            btnChange.IsEnabled = true;
            if (IsRemoterActived)
                VisualStateManager.GoToState(this, "Disconnect", true);
            else
                VisualStateManager.GoToState(this, "Connect", true);
            // The Connect/Disconnect operation state is set first, then UpdateState refines the
            // button and sets the RemotorStates group.
            UpdateState();
        }

        /// <summary>
        /// Maps the pair (RemoterState, IsRemoterActived) to the button caption, its enabled state,
        /// whether the host can be edited, and the RemotorStates visual state. A no-op until both
        /// parts exist.
        /// </summary>
        private void UpdateState()
        {
            if (hostBox == null || btnChange == null)
                return;
            switch (RemoterState)
            {
                case ConnectionState.Disconnected:
                    // Disconnected while still active means a connection was requested but has not
                    // come up, so the host is locked, the caption offers disconnect and the
                    // Connecting visual shows; the host is editable only when inactive.
                    if (IsRemoterActived)
                    {
                        hostBox.IsEditing = false;
                        btnChange.Content = "断开";
                        VisualStateManager.GoToState(this, "Connecting", true);
                    }
                    else
                    {
                        hostBox.IsEditing = true;
                        btnChange.Content = "连接";
                        VisualStateManager.GoToState(this, "Offline", true);
                    }
                    btnChange.IsEnabled = true;
                    break;
                case ConnectionState.Connected:
                    hostBox.IsEditing = false;
                    btnChange.Content = "断开";
                    // Example: Connected but not active keeps the disconnect caption yet disables
                    // the button, so the user cannot act on it; Connected and active enables it.
                    if (!IsRemoterActived)
                        btnChange.IsEnabled = false;
                    else
                        btnChange.IsEnabled = true;
                    VisualStateManager.GoToState(this, "OnLine", true);
                    break;
                case ConnectionState.Connecting:
                    VisualStateManager.GoToState(this, "Connecting", true);
                    btnChange.Content = "断开";
                    hostBox.IsEditing = false;
                    if (!IsRemoterActived)
                        btnChange.IsEnabled = false;
                    else
                        btnChange.IsEnabled = true;
                    break;
                // Any other state value leaves the button, host box and visuals unchanged.
                default:
                    break;
            }
        }

        private void btnChange_Click(object sender, RoutedEventArgs e)
        {
            DoChangeHost();
        }

        private void DoChangeHost()
        {
            // The request is chosen by IsRemoterActived, not RemoterState, so a click while a
            // connection is still being attempted asks to disconnect.
            if (IsRemoterActived)
            {
                if (DisconnectPMT != null)
                {
                    // Disabling before raising blocks a second click until a state update
                    // re-enables the button; with no subscriber nothing is raised and the button
                    // stays enabled.
                    btnChange.IsEnabled = false;
                    DisconnectPMT(this, new EventArgs());
                }
            }
            else
            {
                if (DoConnectOz != null)
                {
                    btnChange.IsEnabled = false;
                    // Passes the box text as it stands; it can be empty when the request comes
                    // from the button.
                    DoConnectOz(this, new DoConnectOZEventArgs() { OzConnectString = hostBox.TextValue });
                }
            }
        }
    }
}
