/*
 * Exposes proxy address and port settings to data binding and keeps the nested authentication view
 * model pointed at the proxy's authentication info.
 */
using System;
using System.ComponentModel;
using System.Linq.Expressions;
using Devart.Shell.Common;
using Devart.SytaTor.VersionControl;
using Devart.SytaTor.VersionControl.ViewModels;

namespace wI
{
	internal class ProxyViewModel : ViewModelBase
	{
		private ProxyInfo proxyInfo = new ProxyInfo();

		private AuthenticationInfoViewModel authenticationInfoViewModel = new AuthenticationInfoViewModel();

		public ProxyInfo ProxyInfo
		{
			get
			{
				return proxyInfo;
			}
			// A null value throws when its authentication info is read; the view model is
			// repointed on every set, even with the same object.
			set
			{
				proxyInfo = value;
				this.AuthenticationInfoViewModel.AuthenticationInfo = value.AuthenticationInfo;
			}
		}

		[Bindable(true)]
		public string ProxyPort
		{
			get
			{
				// A missing ProxyInfo or a negative port shows as empty text.
				if (!(ProxyInfo?.Port >= 0))
				{
					return null;
				}
				return ProxyInfo.Port.ToString();
			}
			set
			{
				// Empty text stores -1, which the getter shows as empty again; non-numeric text
				// makes int.Parse throw FormatException.
				SetPropertyValue((Expression<Func<int>>)(() => ProxyInfo.Port), string.IsNullOrEmpty(value) ? (-1) : int.Parse(value));
			}
		}

		[Bindable(true)]
		public string ProxyAddress
		{
			get
			{
				return ProxyInfo.Address;
			}
			set
			{
				if (ProxyInfo.Address != value)
				{
					ProxyInfo.Address = value;
					OnPropertyChanged("ProxyAddress");
				}
			}
		}

		public AuthenticationInfoViewModel AuthenticationInfoViewModel
		{
			get
			{
				return authenticationInfoViewModel;
			}
			set
			{
				authenticationInfoViewModel = value;
			}
		}
	}
}
