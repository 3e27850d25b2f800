/*
 * Wraps an AuthenticationInfo object and exposes its user, password and save-password flag as
 * bindable properties. Each setter writes straight into the wrapped object and raises a notice
 * only when the value actually differs. Editing the user also clears UserErrorText.
 */
using System.ComponentModel;
using Devart.ComponentModel;
using Devart.Shell.Common;

namespace Devart.SytaTor.VersionControl.ViewModels
{
    public class AuthenticationInfoViewModel : ViewModelBase
    {
        private string _userErrorText;

        public AuthenticationInfoViewModel()
        {
            // Starts with an empty info object so the property getters have something to read
            // before a caller replaces it.
            AuthenticationInfo = new AuthenticationInfo();
        }

        /// <summary>
        /// Can be swapped for another object, as ProxyInfoViewModel does. Swapping raises no
        /// notices, so bound controls do not refresh on their own.
        /// </summary>
        public AuthenticationInfo AuthenticationInfo
        {
            get; set;
        }

        [Bindable(true)]
        public string UserErrorText
        {
            get
            {
                return _userErrorText;
            }
            set
            {
                if (_userErrorText != value)
                {
                    _userErrorText = value;
                    OnPropertyChanged("UserErrorText");
                }
            }
        }

        [Bindable(true)]
        public string User
        {
            get { return AuthenticationInfo.User; }
            set
            {
                // The static string.Equals treats two nulls as equal, so a null-to-null assignment
                // raises nothing.
                if(string.Equals(AuthenticationInfo.User, value))
                    return;
                AuthenticationInfo.User = value;
                // A new user name makes any earlier user error obsolete, so it is cleared before
                // the User notice.
                this.UserErrorText = null;
                OnPropertyChanged("User");
            }
        }

        [Bindable(true)]
        public string Password
        {
            get { return AuthenticationInfo.Password; }
            set
            {
                if (string.Equals(AuthenticationInfo.Password, value))
                    return;
                AuthenticationInfo.Password = value;
                OnPropertyChanged("Password");
            }
        }

        [Bindable(true)]
        public bool SavePassword
        {
            get { return AuthenticationInfo.SavePassword; }
            set
            {
                if (AuthenticationInfo.SavePassword == value)
                    return;

                AuthenticationInfo.SavePassword = value;
                OnPropertyChanged("SavePassword");
            }
        }
    }
}
