namespace Devart.SytaTor.VersionControl.ViewModels
{
	/// <summary>
	/// Class represents Tfs Authentication info that can be shown on UI.
	/// </summary>
	public class TfsAuthenticationInfoViewModel : AuthenticationInfoViewModel
	{
		/// <summary>
		/// Authentication type
		/// </summary>
		public TfsAuthenticationType AuthenticationType 
		{
			get
			{
				return this.GetTfsAuthenticationInfo().AuthenticationType;
			}
			set
			{
				// Skips the change notification when the value is unchanged.
				if (this.AuthenticationType == value)
					return ;

				this.GetTfsAuthenticationInfo().AuthenticationType = value;
				this.OnPropertyChanged("AuthenticationType");
			}
		}

		/// <summary>
		/// Token
		/// </summary>
		public string Token 
		{
			get
			{
				return this.GetTfsAuthenticationInfo().Token;
			}
			set
			{
				if (this.Token == value)
					return ;

				this.GetTfsAuthenticationInfo().Token = value;
				this.OnPropertyChanged("Token");
			}
		}

		/// <summary>
		/// Logged on windows user name
		/// </summary>
		public string WindowsUser
		{
			get
			{
				// Read on each access and never stored, so it always reflects the current session
				// user.
				return Devart.Shell.Common.Utils.WinUtils.GetLoggedUserName();
			}
		}

		/// <summary>
		/// Returns AuthenticationInfo as TfsAuthenticationInfo
		/// </summary>
		/// <returns>TfsAuthenticationInfo</returns>
		private TfsAuthenticationInfo GetTfsAuthenticationInfo()
		{
			// Direct cast: AuthenticationInfo must hold a TfsAuthenticationInfo, otherwise every
			// property here throws InvalidCastException.
			return (TfsAuthenticationInfo)this.AuthenticationInfo;
		}
	}
}
