/*
 * Adapts a ProxyInfo for binding. It shows the port as text, with -1 standing for no port, and
 * keeps the nested authentication view model pointed at the proxy's own credentials.
 */
using System.ComponentModel;
using Devart.Shell.Common;

namespace Devart.SytaTor.VersionControl.ViewModels
{
    internal class ProxyInfoViewModel : ViewModelBase
    {
        /// <summary>
        /// Defaults exist so that bound properties work before a caller assigns ProxyInfo.
        /// </summary>
        private ProxyInfo _proxyInfo = new ProxyInfo();
        private AuthenticationInfoViewModel _authenticationInfo = new AuthenticationInfoViewModel();

        public ProxyInfo ProxyInfo
        {
            get
            {
                return _proxyInfo;
            }
            set
            {
                _proxyInfo = value;
                // Repoints the nested view model at the new proxy's credentials so that edits
                // reach that object; no change notices are raised.
                AuthenticationInfo.AuthenticationInfo = value.AuthenticationInfo;
            }
        }

        public AuthenticationInfoViewModel AuthenticationInfo
        {
            get
            {
                return _authenticationInfo;
            }
            set
            {
                _authenticationInfo = value;
            }
        }

        [Bindable(true)]
        public string ProxyPort
        {
            // A negative port shows as empty, so -1 gives null and 8080 gives "8080".
            get { return ProxyInfo?.Port < 0 ? null : ProxyInfo?.Port.ToString(); }
            // An empty or null string stores -1; text that is not a number makes int.Parse throw
            // FormatException.
            set { SetPropertyValue(() => ProxyInfo.Port, string.IsNullOrEmpty(value) ? -1 : int.Parse(value)); }
        }
        
        [Bindable(true)]
        public string ProxyAddress
        {
            get { return ProxyInfo.Address; }
            set 
            {
                // An unchanged address returns early without a notice.
                if (ProxyInfo.Address == value)
                    return;
                ProxyInfo.Address = value;
                OnPropertyChanged("ProxyAddress");
            }
        }
    }
}
