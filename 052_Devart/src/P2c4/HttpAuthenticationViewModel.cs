/*
 * Adds a bindable client-certificate setting on top of the base credential properties, reading and
 * writing it on the HTTP-specific info object held by the base class.
 */
using System.ComponentModel;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using Devart.SytaTor.VersionControl;
using Devart.Shell.Common;
using DevExpress.Utils;
using DevExpress.XtraEditors.DXErrorProvider;

namespace P2c4 
{
  internal class HttpAuthenticationViewModel : AuthenticationViewModel
  {
    private Devart.SytaTor.VersionControl.HttpAuthenticationInfo GetHttpAuthenticationInfo()
    {
      // Succeeds only when the object given to SetAuthenticationInfo is an HttpAuthenticationInfo;
      // otherwise this cast throws InvalidCastException.
      return (Devart.SytaTor.VersionControl.HttpAuthenticationInfo)(object)GetAuthenticationInfo();
    }

    [Bindable(true)]
    public string ClientCertificate
    {
      get { return GetHttpAuthenticationInfo().ClientCertificate; }
      set
      {
        if (GetHttpAuthenticationInfo().ClientCertificate == value)
          return;
        
        GetHttpAuthenticationInfo().ClientCertificate = value;
        OnPropertyChanged("ClientCertificate");
      }
    }
  }
}
