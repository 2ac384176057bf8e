/*
 * Turns a LoginResult into the message text that a WPF binding shows, and converts in one
 * direction only.
 */
using System;
using System.Windows.Data;

namespace OzMX
{
    class LoginResultStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string str = "";
            // A null value or Success matches no case, so it yields the empty string and no
            // message is shown.
            if (value != null)
            {
                switch ((LoginResult)value)
                {
                    case LoginResult.NoUserInfo:
                        str = "请输入用户名和密码";
                        break;
                    case LoginResult.Timeout:
                        str = "登录超时，请重试";
                        break;
                    case LoginResult.WrongPasswordorUserName:
                        str = "错误的用户名或密码";
                        break;
                }
            }
            return str;
        }

        /// <summary>
        /// Any binding that tries to write a value back will throw here.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
