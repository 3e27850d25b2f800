/*
 * Adds a bindable client certificate path to the authentication view model. It requires
 * AuthenticationInfo to hold an HttpAuthenticationInfo; the cast in TypedAuthenticationInfo throws
 * otherwise.
 */
using System.ComponentModel;
using System.Windows.Forms;
using Devart.Shell.Common;

namespace Devart.SytaTor.VersionControl.ViewModels
{
    internal class HttpAuthenticationInfoViewModel : AuthenticationInfoViewModel
    {
        private HttpAuthenticationInfo TypedAuthenticationInfo
        {
            get
            {
                return (HttpAuthenticationInfo)this.AuthenticationInfo;
            }
        }
        
        [Bindable(true)]
        public string ClientCertificate
        {
            get { return TypedAuthenticationInfo.ClientCertificate; }
            set
            {
                // An unchanged value returns early, so no redundant ClientCertificate notice is
                // raised.
                if (TypedAuthenticationInfo.ClientCertificate == value)
                    return;                   
                TypedAuthenticationInfo.ClientCertificate = value;
                OnPropertyChanged("ClientCertificate");
            }
        }
    }
}
