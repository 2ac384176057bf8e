/*
 * Dialog that encrypts the entered user name and password, along with the
 * HostInfoHelper.GetHardDiskID value, into ozmxuser.id and then asks MXClient to connect. MXClient
 * must be set before Loaded fires, because the handler reads its UserName. The file must be
 * written before Connect runs, since Connect reads the credentials back from it. Only a Success
 * result closes the dialog with DialogResult true.
 */
using System;
using System.Text;
using System.IO;
using System.Windows;
using System.Windows.Controls;

using LidarWare.Tools;

namespace OzMX
{
    /// <summary>
    /// LoginSetupDlg.xaml 的交互逻辑
    /// </summary>
    public partial class LoginSetupDlg : Window
    {
        #region 构造函数
        public LoginSetupDlg()
        {
            InitializeComponent();

            this.Loaded += new RoutedEventHandler(LoginSetupDlg_Loaded);
        }
        #endregion

        #region 属性
        public MXProxy MXClient
        {
            get;
            set;
        }

        /// <summary>
        /// Holds Success until btnLogin_Click stores the result of a Connect call.
        /// </summary>
        public static readonly DependencyProperty InitReasonProperty =
            DependencyProperty.Register("InitReason", typeof(LoginResult), typeof(LoginSetupDlg),
            new UIPropertyMetadata(LoginResult.Success));

        public LoginResult InitReason
        {
            get { return (LoginResult)GetValue(InitReasonProperty); }
            set { SetValue(InitReasonProperty, value); }
        }
        #endregion

        #region 事件处理函数

        private void LoginSetupDlg_Loaded(object sender, RoutedEventArgs e)
        {
            // 用户名显示为上次登陆的用户名
            txtUserName.Text = MXClient.UserName;
        }
        

        private void btnLogin_Click(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrEmpty(txtUserName.Text.Trim()))
            {
                MessageBox.Show("请输入用户名！");
                txtUserName.Focus();
                return;
            }

            if (string.IsNullOrEmpty(txtPassword.Password.Trim()))
            {
                MessageBox.Show("请输入登录密码！");
                txtPassword.Focus();
                return;
            }

            // An empty value stops the login, because both the ID file and CheckIDInfo depend on
            // it.
            string serialNumber = HostInfoHelper.GetHardDiskID();

            if (string.IsNullOrEmpty(serialNumber))
            {
                MessageBox.Show("获取信息失败，请用管理员运行软件，并重试！");
                return;
            }

            string loginName = txtUserName.Text.Trim();
            string password = txtPassword.Password.Trim();

            // 保存ID信息
            byte[] dataByte = new byte[3] { (byte)loginName.Length, (byte)serialNumber.Length, (byte)password.Length };
            // The plain text is three two-digit hex lengths followed by the name, the value and
            // the password. For example, name "bob", an 8-character value and a 6-character
            // password give "030806" plus 17 characters, 23 in all. Each length is cast to a byte,
            // so only lengths up to 255 read back correctly.
            StringBuilder sbSrc = new StringBuilder();
            foreach (byte b in dataByte)
                sbSrc.AppendFormat("{0:X2}", b);
            sbSrc.Append(loginName);
            sbSrc.Append(serialNumber);
            sbSrc.Append(password);

            var idFilePath = "ozmxuser.id";
            // The writer creates the file first, so FileInfo can read its creation time. MXProxy
            // derives the same key from that time to decrypt the file.
            using (StreamWriter idInfoStream = new StreamWriter(idFilePath, false))
            {
                // 设置ID文件密钥为其创建时间的Ticks
                FileInfo info = new FileInfo(idFilePath);
                var key = info.CreationTime.Ticks.ToString();
                var srcDecrypt = DESEncrypt.Encrypt(sbSrc.ToString(), key);
                idInfoStream.WriteLine(loginName);
                idInfoStream.WriteLine(srcDecrypt);
            }

            LoginResult result = MXClient.Connect();
            InitReason = result;
            if (result == LoginResult.Success)
            {
                DialogResult = true;
                this.Close();
            }
        }
        #endregion
    }
}
