/*
 * Exposes SSH password and key settings of an SshInfo to data binding, with two mutually exclusive
 * modes: key file or password. In password mode SshInfo.KeyFile is cleared, but the chosen path is
 * kept in a field so switching back restores it. Assigning a new SshInfo picks the mode from
 * whether it has a password and raises change notification for every property.
 */
using System.ComponentModel;
using Devart.ComponentModel;
using Devart.Shell.Common;
using Devart.SytaTor.VersionControl;

namespace wI
{
	internal class SshAuthenticationViewModel : ViewModelBase
	{
		private SshInfo sshInfo;

		/// <summary>
		/// Remembers the key path while password mode leaves SshInfo.KeyFile null.
		/// </summary>
		private string keyFile;

		private bool keyChecked = true;

		[Bindable(true)]
		public SshInfo SshInfo
		{
			get
			{
				return sshInfo;
			}
			set
			{
				// Null is rejected; assigning the same instance again skips the refresh.
				Devart.ComponentModel.Argument.VerifyNotNull<SshInfo>(value, "SshInfo");
				if (!ReferenceEquals(value, sshInfo))
				{
					sshInfo = value;
					RefreshAll();
					OnPropertyChanged("SshInfo");
				}
			}
		}

		[Bindable(true)]
		public string Password
		{
			get
			{
				return SshInfo.Password;
			}
			set
			{
				if (SshInfo.Password != value)
				{
					SshInfo.Password = value;
					OnPropertyChanged("Password");
				}
			}
		}

		[Bindable(true)]
		public bool SavePassword
		{
			get
			{
				return SshInfo.SavePassword;
			}
			set
			{
				if (SshInfo.SavePassword != value)
				{
					SshInfo.SavePassword = value;
					OnPropertyChanged("SavePassword");
				}
			}
		}

		[Bindable(true)]
		public string KeyFile
		{
			get
			{
				return SshInfo.KeyFile ?? keyFile;
			}
			set
			{
				// Example: in password mode, setting "a.key" stores it only in keyFile and
				// SshInfo.KeyFile stays null; turning KeyChecked on later copies "a.key" into
				// SshInfo.
				if (SshInfo.KeyFile != value)
				{
					keyFile = value;
					if (keyChecked)
					{
						SshInfo.KeyFile = value;
					}
					OnPropertyChanged("KeyFile");
				}
			}
		}

		[Bindable(true)]
		public string Passphrase
		{
			get
			{
				return SshInfo.Passphrase;
			}
			set
			{
				if (SshInfo.Passphrase != value)
				{
					SshInfo.Passphrase = value;
					OnPropertyChanged("Passphrase");
				}
			}
		}

		[Bindable(true)]
		public bool SavePassphrase
		{
			get
			{
				return SshInfo.SavePassphrase;
			}
			set
			{
				if (SshInfo.SavePassphrase != value)
				{
					SshInfo.SavePassphrase = value;
					OnPropertyChanged("SavePassphrase");
				}
			}
		}

		[Bindable(true)]
		public bool PasswordChecked
		{
			get
			{
				// Always the inverse of KeyChecked, so both radio buttons stay consistent.
				return !KeyChecked;
			}
			set
			{
				KeyChecked = !value;
			}
		}

		[Bindable(true)]
		public bool KeyChecked
		{
			get
			{
				return keyChecked;
			}
			set
			{
				if (keyChecked != value)
				{
					keyChecked = value;
					if (keyChecked)
					{
						SshInfo.KeyFile = keyFile;
					}
					else
					{
						SshInfo.KeyFile = null;
					}
					// Both properties change together, so both are notified.
					OnPropertyChanged("PasswordChecked");
					OnPropertyChanged("KeyChecked");
				}
			}
		}

		public SshAuthenticationViewModel()
		{
			sshInfo = new SshInfo();
		}

		private void RefreshAll()
		{
			// Key mode is chosen when the new info has no password, e.g. an empty password with a
			// key file selects key mode.
			keyChecked = string.IsNullOrEmpty(SshInfo.Password);
			keyFile = SshInfo.KeyFile;
			OnPropertyChanged("Password");
			OnPropertyChanged("SavePassword");
			OnPropertyChanged("KeyFile");
			OnPropertyChanged("Passphrase");
			OnPropertyChanged("SavePassphrase");
			OnPropertyChanged("PasswordChecked");
			OnPropertyChanged("KeyChecked");
		}
	}
}
