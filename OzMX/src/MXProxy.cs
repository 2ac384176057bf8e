/*
 * Defines the login result codes and a proxy that logs in to the remote service over net.tcp.
 * CheckIDInfo decrypts ozmxuser.id with the file's creation-time ticks as key. It sets UserName
 * from the first line and passes only when the stored name and the stored value match that line
 * and the current HostInfoHelper.GetHardDiskID result. Connect runs this check, reads the file
 * again to get the password, re-encrypts it with the user name and calls Login on a new client
 * kept in _client. Logout ends and clears that client.
 */
using System;
using System.Linq;
using System.IO;

using System.ServiceModel;
using System.ServiceModel.Channels;
using OzMX.MXService;
using LidarWare.Tools;

namespace OzMX
{
    /// <summary>
    /// 登录结果
    /// </summary>
    public enum LoginResult
    {
        /// <summary>
        /// 成功
        /// </summary>
        Success,
        /// <summary>
        /// 超时
        /// </summary>
        Timeout,
        /// <summary>
        /// 用户名或密码错误
        /// </summary>
        WrongPasswordorUserName,
        /// <summary>
        /// 为输入登录用的用户名或密码
        /// </summary>
        NoUserInfo
    }

    /// <summary>
    /// 服务代理
    /// </summary>
    public class MXProxy
    {
        #region 字段
        /// <summary>
        /// 远程访问的客户端
        /// </summary>
        private OzDevRemoterServiceClient _client = null;
        #endregion

        #region 属性
        /// <summary>
        /// Host part that Connect places between the net.tcp scheme and the OzDevRemoterService
        /// path.
        /// </summary>
        public string ServiceURL
        {
            get;
            set;
        }

        // 用户名
        public string UserName
        {
            get;
            set;
        }
        #endregion

        #region 方法
        /// <summary>
        /// 检查ID信息
        /// </summary>
        /// <returns></returns>
        public bool CheckIDInfo()
        {
            bool result = false;

            string currSerialNumber = HostInfoHelper.GetHardDiskID();
            if (string.IsNullOrEmpty(currSerialNumber))
                return false;

            var idFilePath = "ozmxuser.id";
            if (File.Exists(idFilePath))
            {
                var idInfo = File.ReadLines(idFilePath).ToArray<string>();
                // The file must hold exactly two lines, the user name and then the cipher text, or
                // the check fails.
                if (idInfo.Length != 2)
                    return false;
                // 获取用户名
                UserName = idInfo[0].Trim();

                if (!string.IsNullOrEmpty(UserName))
                {
                    // 设置ID文件密钥为其创建时间的Ticks
                    FileInfo info = new FileInfo(idFilePath);
                    var key = info.CreationTime.Ticks.ToString();
                    var srcDecrypt = DESEncrypt.Decrypt(idInfo[1], key);
                    // The first six characters are the three hex lengths, so shorter text cannot
                    // hold them.
                    if (srcDecrypt.Length > 6)
                    {
                        int[] dataLens = new int[3];
                        for (int i = 0; i < 3; ++i)
                            dataLens[i] = Convert.ToInt32(srcDecrypt.Substring(i * 2, 2), 16);
                        // The lengths must add up exactly. In the 3+8+6 example, 17 plus the 6
                        // header characters gives 23, and any other total fails the check.
                        int totalLens = dataLens[0] + dataLens[1] + dataLens[2] + 6;
                        if (srcDecrypt.Length == totalLens)
                        {
                            // 其他身份验证信息
                            var loginName = srcDecrypt.Substring(6, dataLens[0]);
                            // 检查登录用的用户名
                            if (loginName == UserName)
                            {
                                // The password that follows the value is not read here; Connect
                                // extracts it.
                                var serialNumber = srcDecrypt.Substring(6 + dataLens[0], dataLens[1]);
                                // 检查硬盘序列号
                                result = serialNumber == currSerialNumber;
                            }
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// 登录服务器
        /// </summary>
        /// <returns></returns>
        public LoginResult Connect()
        {
            // This result stays in place when CheckIDInfo fails or the names differ, so a missing
            // or mismatched ID file is reported as a wrong name or password.
            LoginResult result = LoginResult.WrongPasswordorUserName;

            bool userInfoChecked = CheckIDInfo();

            if (userInfoChecked)
            {
                try
                {
                    var idFilePath = "ozmxuser.id";
                    if (File.Exists(idFilePath))
                    {
                        var idInfo = File.ReadLines(idFilePath).ToArray<string>();
                        // 设置ID文件密钥为其创建时间的Ticks
                        FileInfo info = new FileInfo(idFilePath);
                        var key = info.CreationTime.Ticks.ToString();
                        // Relies on CheckIDInfo having just accepted this file's layout. Any
                        // exception raised here is caught below.
                        var srcDecrypt = DESEncrypt.Decrypt(idInfo[1], key);
                        int[] dataLens = new int[3];
                        for (int i = 0; i < 3; ++i)
                            dataLens[i] = Convert.ToInt32(srcDecrypt.Substring(i * 2, 2), 16);
                        // 登录名
                        var loginName = srcDecrypt.Substring(6, dataLens[0]);
                        // 检查登录用的用户名
                        if (loginName == UserName)
                        {
                            // The password starts after the header, the name and the value: 6+3+8
                            // = 17 in the 23-character example.
                            var passBeginPos = 6 + dataLens[0] + dataLens[1];
                            var pass = srcDecrypt.Substring(passBeginPos, dataLens[2]);
                            // The password is sent encrypted with the user name as key.
                            var psssWeb = DESEncrypt.Encrypt(pass, UserName);

                            var url = string.Format("net.tcp://{0}/OzDevRemoterService", ServiceURL);
                            NetTcpBinding tcpBings = new NetTcpBinding();
                            tcpBings.Security.Mode = SecurityMode.None;
                            // The quotas and message size are raised to Int32.MaxValue so that
                            // large replies are not rejected.
                            tcpBings.ReaderQuotas = new System.Xml.XmlDictionaryReaderQuotas();
                            tcpBings.ReaderQuotas.MaxArrayLength = Int32.MaxValue;
                            tcpBings.ReaderQuotas.MaxStringContentLength = Int32.MaxValue;
                            tcpBings.MaxReceivedMessageSize = Int32.MaxValue;
                            // 中止上次登录留下的客户端，再换成新的
                            if (_client != null)
                                _client.Abort();
                            _client = new OzDevRemoterServiceClient(tcpBings, new EndpointAddress(url));
                            // Login has to be the first call on the new session, because the
                            // contract marks every other operation as non-initiating.
                            if (_client.Login(UserName, psssWeb))
                                result = LoginResult.Success;
                            else
                                result = LoginResult.WrongPasswordorUserName;
                        }
                    }
                }
                catch (Exception)
                {
                    // Any exception, whether from file access or from the service call, is
                    // reported as Timeout.
                    result = LoginResult.Timeout;
                }
            }

            return result;
        }

        public OzDevRemoterServiceClient Client
        {
            get { return _client; }
        }

        public void Logout()
        {
            // Errors from Logout or Close are ignored, and _client is cleared only when both calls
            // succeed.
            try
            {
                if (_client != null)
                {
                    _client.Logout();
                    _client.Close();
                    _client = null;
                }
            }
            catch (Exception)
            {
            }
        }
        #endregion
    }
}
