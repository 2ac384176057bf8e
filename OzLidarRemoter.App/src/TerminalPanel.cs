/*
 * Host entry box and connect/disconnect button, built as a templated WPF control. Pressing the
 * button, or Return in a non-empty host box, raises DoConnectDev with the box text when
 * IsRemoterActived is false and DisconnectDev when it is true. The button is then disabled until a
 * state update enables it again. Changes to ConnectionState and IsRemoterActived drive the visual
 * states, the button label and whether the host box is editable, but only after OnApplyTemplate
 * has found both parts.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace OzLidarRemoter.App {
  public class RequestChangeHostEventArgs:EventArgs {
    public string HostURL { get; set; }
    public bool ActiveRemoter { get; set; }
  }
  [TemplatePart(Name = "PART_txtHost", Type = typeof(LidarWare.Controls.WPF.EditBox))]
  [TemplatePart(Name = "PART_btnChangeHost", Type = typeof(Button))]
  [TemplateVisualState(GroupName="OperationStates",Name="Connect")]
  [TemplateVisualState(GroupName="OperationStates",Name="Disconnect")]
  [TemplateVisualState(GroupName="ConnectionStates",Name="OnLine")]
  [TemplateVisualState(GroupName="ConnectionStates",Name="Connecting")]
  [TemplateVisualState(GroupName="ConnectionStates",Name="Offline")]
  public class TerminalPanel :Control {
    #region Fields
    #region Controls
    LidarWare.Controls.WPF.EditBox hostBox;
    Button btnChange;
    #endregion

    /// <summary>
    /// 主机 URL
    /// </summary>
    public static readonly DependencyProperty HostURLProperty;
    /// <summary>
    /// 连接状态
    /// </summary>
    public static readonly DependencyProperty ConnectionStateProperty;
    /// <summary>
    /// 远程控制是否激活
    /// </summary>
    public static readonly DependencyProperty IsRemoterActivedProperty;
    #endregion
    #region Constructors
    /// <summary>
    /// The readonly dependency property fields are assigned here, after the default style key
    /// override. HostURL defaults to null, ConnectionState to Disconnected and IsRemoterActived to
    /// false, and only the last two have change callbacks.
    /// </summary>
    static TerminalPanel() {
      FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(TerminalPanel), new FrameworkPropertyMetadata(typeof(TerminalPanel)));
      HostURLProperty = DependencyProperty.Register("HostURL",typeof(string),typeof(TerminalPanel), new FrameworkPropertyMetadata(null));
      ConnectionStateProperty = DependencyProperty.Register("ConnectionState", typeof(ConnectionState), typeof(TerminalPanel), new UIPropertyMetadata(OzLidarRemoter.App.ConnectionState.Disconnected, OnConnectionStatePropertyChanged));
      IsRemoterActivedProperty = DependencyProperty.Register("IsRemoterActived", typeof(bool), typeof(TerminalPanel),new FrameworkPropertyMetadata(false, OnIsRemoterActivedPropertyChanged));
    }
    #endregion

    #region Events
    public event EventHandler<RequestChangeHostEventArgs> RequestChangedHost;
    public event EventHandler<DoConnectOZEventArgs> DoConnectDev;
    public event EventHandler DisconnectDev;
    #endregion
    #region EventHandlers
    private static void OnConnectionStatePropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args) {
      ((TerminalPanel)sender).UpdateState();
    }
    private static void OnIsRemoterActivedPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args) {
      ((TerminalPanel)sender).OnIsRemoterActivedChanged();
    }
    #endregion

    #region Propreties
    /// <summary>
    /// 主机 URL
    /// </summary>
    public string HostURL {
      get { return (string)GetValue(HostURLProperty); }
      set { SetValue(HostURLProperty, value); }
    }
    /// <summary>
    /// 连接状态
    /// </summary>
    public ConnectionState ConnectionState {
      get { return (ConnectionState)GetValue(ConnectionStateProperty); }
      set { SetValue(ConnectionStateProperty, value); }
    }

    /// <summary>
    /// 远程控制是否激活
    /// </summary>
    public bool IsRemoterActived {
      get { return (bool)GetValue(IsRemoterActivedProperty); }
      set { SetValue(IsRemoterActivedProperty, value); }
    }
    #endregion

    #region PrivateMethods
    /// <summary>
    /// Enables the button again after DoChangeHost disabled it. Switches the OperationStates group
    /// to Disconnect when remote control is active and to Connect otherwise, then refreshes the
    /// connection group through UpdateState. Returns early before the template is applied.
    /// </summary>
    private void OnIsRemoterActivedChanged() {
      if (btnChange == null)
        return;
      btnChange.IsEnabled = true;
      if (IsRemoterActived)
        VisualStateManager.GoToState(this, "Disconnect",true);
      else
        VisualStateManager.GoToState(this, "Connect",true);
      UpdateState();
    }
    #endregion

    /// <summary>
    /// Both btnChange and hostBox are assigned before OnIsRemoterActivedChanged runs, because that
    /// call, and the UpdateState it makes, do nothing while either one is null.
    /// </summary>
    public override void OnApplyTemplate() {
      btnChange = Template.FindName("PART_btnChangeHost", this) as Button;
      btnChange.Click += new RoutedEventHandler(btnChange_Click);
      hostBox = Template.FindName("PART_txtHost", this) as LidarWare.Controls.WPF.EditBox;
      hostBox.KeyDown += new KeyEventHandler(hostBox_KeyDown);
      OnIsRemoterActivedChanged();
    }
    #region EventHandlers
    private void hostBox_KeyDown(object sender, KeyEventArgs e) {
      // Only Return with non-empty text submits from the box; the button path in btnChange_Click
      // has no text check.
      if (e.Key == Key.Return && !string.IsNullOrEmpty(hostBox.TextValue))
        DoChangeHost();
    }
    private void btnChange_Click(object sender, RoutedEventArgs e) {
      DoChangeHost();
    }

    /// <summary>
    /// The button is disabled only when a handler is attached to the event about to be raised; with
    /// no handler nothing changes. It is enabled again through UpdateState or
    /// OnIsRemoterActivedChanged.
    /// </summary>
    private void DoChangeHost() {
      if (IsRemoterActived) {
        if (DisconnectDev != null) {
          btnChange.IsEnabled = false;
          DisconnectDev(this, new EventArgs());
        }
      }
      else {
        if (DoConnectDev != null) {
          btnChange.IsEnabled = false;
          DoConnectDev(this, new DoConnectOZEventArgs() { OzConnectString = hostBox.TextValue });
        }
      }
    }

    #endregion
    /// <summary>
    /// Maps ConnectionState and IsRemoterActived onto the host box, the button label and the
    /// ConnectionStates visual. Disconnected with remote control active shows Connecting and keeps
    /// the box locked. Disconnected otherwise shows Offline with an editable box, and both
    /// Disconnected cases enable the button. Connected and Connecting lock the box and enable the
    /// button only when remote control is active.
    /// </summary>
    private void UpdateState() {
      if (hostBox == null || btnChange == null)
        return;
      switch (ConnectionState) {
        case OzLidarRemoter.App.ConnectionState.Disconnected:
          if (IsRemoterActived) {
            hostBox.IsEditing = false;
            btnChange.Content = "断开";
            VisualStateManager.GoToState(this, "Connecting", true);
          }
          else {
            hostBox.IsEditing = true;
            btnChange.Content = "连接";
            VisualStateManager.GoToState(this, "Offline", true);
          }
          btnChange.IsEnabled = true;
          break;
        case OzLidarRemoter.App.ConnectionState.Connected:
          hostBox.IsEditing = false;
          btnChange.Content = "断开";
          if(!IsRemoterActived)
            btnChange.IsEnabled = false;
          else
            btnChange.IsEnabled = true;
          VisualStateManager.GoToState(this, "OnLine", true);
          break;
        case OzLidarRemoter.App.ConnectionState.Connecting:
          VisualStateManager.GoToState(this, "Connecting", true);
          btnChange.Content = "断开";
          hostBox.IsEditing = false;
          if (!IsRemoterActived)
            btnChange.IsEnabled = false;
          else
            btnChange.IsEnabled = true;
          break;
      }
    }
  }
}
