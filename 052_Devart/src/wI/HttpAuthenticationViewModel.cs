/*
 * Exposes the client certificate of HTTP authentication to data binding on top of the shared
 * authentication view model.
 */
using System.ComponentModel;
using Devart.SytaTor.VersionControl;
using Devart.SytaTor.VersionControl.ViewModels;

namespace wI
{
	internal class HttpAuthenticationViewModel : AuthenticationInfoViewModel
	{
		/// <summary>
		/// The cast throws InvalidCastException if the base holds any other kind of authentication
		/// info.
		/// </summary>
		private HttpAuthenticationInfo HttpInfo
		{
			get
			{
				return (HttpAuthenticationInfo)base.AuthenticationInfo;
			}
		}

		[Bindable(true)]
		public string ClientCertificate
		{
			get
			{
				return HttpInfo.ClientCertificate;
			}
			set
			{
				if (HttpInfo.ClientCertificate != value)
				{
					HttpInfo.ClientCertificate = value;
					OnPropertyChanged("ClientCertificate");
				}
			}
		}
	}
}
