// Stub: stands in for AVORS.OzVisual's SetComputeParamDlg (the inversion-parameter dialog).
using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32;
using AVORS.OzData;

namespace AVORS.OzVisual
{
    /// <summary>Chooses between the device's default parameters and a custom parameter file.</summary>
    public class SetComputeParamDlg : Window
    {
        private readonly RadioButton _rbDefault = new RadioButton() { Content = "使用设备默认反演参数", Margin = new Thickness(4) };
        private readonly RadioButton _rbCustom = new RadioButton() { Content = "使用自定义反演参数文件", Margin = new Thickness(4) };
        private readonly TextBox _txtFile = new TextBox() { Width = 280, Margin = new Thickness(4) };
        private readonly Button _btnBrowse = new Button() { Content = "浏览...", Margin = new Thickness(4), Padding = new Thickness(6, 0, 6, 0) };
        private readonly CheckBox _cbxSync = new CheckBox() { Content = "同步到设备", Margin = new Thickness(4) };

        public SetComputeParamDlg()
        {
            Title = "设置反演参数";
            SizeToContent = SizeToContent.WidthAndHeight;
            ResizeMode = ResizeMode.NoResize;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;

            _rbDefault.IsChecked = true;
            _rbCustom.Checked += delegate { UpdateEnabled(); };
            _rbCustom.Unchecked += delegate { UpdateEnabled(); };
            _btnBrowse.Click += delegate
            {
                OpenFileDialog dlg = new OpenFileDialog();
                dlg.Filter = "反演参数文件 (*.xml;*.cpf)|*.xml;*.cpf|所有文件 (*.*)|*.*";
                if (dlg.ShowDialog(this) == true) _txtFile.Text = dlg.FileName;
            };

            StackPanel fileRow = new StackPanel() { Orientation = Orientation.Horizontal, Margin = new Thickness(20, 0, 0, 0) };
            fileRow.Children.Add(_txtFile);
            fileRow.Children.Add(_btnBrowse);

            Button ok = new Button() { Content = "确定", Width = 75, Margin = new Thickness(4), IsDefault = true };
            ok.Click += delegate { DialogResult = true; };
            Button cancel = new Button() { Content = "取消", Width = 75, Margin = new Thickness(4), IsCancel = true };
            StackPanel buttons = new StackPanel() { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right };
            buttons.Children.Add(ok);
            buttons.Children.Add(cancel);

            StackPanel root = new StackPanel() { Margin = new Thickness(8) };
            root.Children.Add(_rbDefault);
            root.Children.Add(_rbCustom);
            root.Children.Add(fileRow);
            root.Children.Add(_cbxSync);
            root.Children.Add(buttons);
            Content = root;
            UpdateEnabled();
        }

        /// <summary>Whether "同步到设备" may be ticked.</summary>
        public bool EnableSyncParams
        {
            set { _cbxSync.IsEnabled = value; if (!value) _cbxSync.IsChecked = false; }
        }

        public bool UseDefaultParam
        {
            get { return _rbDefault.IsChecked == true; }
            set { _rbDefault.IsChecked = value; _rbCustom.IsChecked = !value; }
        }

        /// <summary>The device's current parameters (kept only; the stand-in shows no editor).</summary>
        public OzComputeParam DefaultComputeParam { private get; set; }

        public string CPFFileName
        {
            get { return _txtFile.Text; }
            set { _txtFile.Text = value ?? string.Empty; }
        }

        public bool SyncParams
        {
            get { return _cbxSync.IsEnabled && _cbxSync.IsChecked == true; }
        }

        private void UpdateEnabled()
        {
            bool custom = _rbCustom.IsChecked == true;
            _txtFile.IsEnabled = custom;
            _btnBrowse.IsEnabled = custom;
        }
    }
}
