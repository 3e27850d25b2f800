/*
 * Exposes an SshInfo to data binding, forwarding each credential property to it and raising change
 * notices. One flag chooses key-file or password authentication. Switching to password clears
 * SshInfo.KeyFile but keeps the last entered path in _oldKeyFile, so switching back restores it,
 * and KeyFile's getter falls back to that path. Assigning a new SshInfo re-derives the mode from
 * whether it has a password and re-raises every property.
 */
using System;
using System.ComponentModel;
using Devart.ComponentModel;
using Devart.Shell.Common;

namespace Devart.SytaTor.VersionControl
{
	internal class SshInfoViewModel : ViewModelBase
	{
		private SshInfo _sshInfo;
		/// <summary>
		/// Key mode is the default. PasswordChecked is only this field negated, so the choice lives
		/// here alone.
		/// </summary>
		private bool _keyChecked = true;
		private string _oldKeyFile;

		/// <summary>
		/// Constructor
		/// </summary>
		public SshInfoViewModel()
		{
			_sshInfo = new SshInfo();
		}

		/// <summary>
		/// SshInfo property
		/// </summary>
		[Bindable(true)]
		public SshInfo SshInfo
		{
			get
			{
				return _sshInfo;
			}
			set
			{
				// Null is rejected. Assigning the same instance returns early, so the mode is not
				// re-derived.
				Argument.VerifyNotNull(value, "SshInfo");

				if (value == _sshInfo)
					return;

				_sshInfo = value;

				FireSshInfoChanged();

				OnPropertyChanged("SshInfo");
			}
		}

		/// <summary>
		/// Password
		/// </summary>
		[Bindable(true)]
		public string Password
		{
			get
			{
				return SshInfo.Password;
			}
			set
			{
				if (SshInfo.Password == value)
					return;

				SshInfo.Password = value;
				OnPropertyChanged("Password");
			}
		}

		/// <summary>
		/// SavePassword
		/// </summary>
		[Bindable(true)]
		public bool SavePassword
		{
			get
			{
				return SshInfo.SavePassword;
			}
			set
			{
				if (SshInfo.SavePassword == value)
					return;

				SshInfo.SavePassword = value;
				OnPropertyChanged("SavePassword");
			}
		}

		/// <summary>
		/// Key file path
		/// </summary>
		[Bindable(true)]
		public string KeyFile
		{
			get
			{
				return SshInfo.KeyFile ?? _oldKeyFile;
			}
			set
			{
				// In password mode SshInfo.KeyFile is null, so the path is only remembered. For
				// example, typing "a.key" stores it in _oldKeyFile, leaves SshInfo unchanged, and
				// the getter still shows "a.key".
				if (SshInfo.KeyFile == value)
					return;

				_oldKeyFile = value;

				if (_keyChecked)
					SshInfo.KeyFile = value;
				OnPropertyChanged("KeyFile");
			}
		}

		/// <summary>
		/// Key passphrase
		/// </summary>
		[Bindable(true)]
		public string Passphrase
		{
			get
			{
				return SshInfo.Passphrase;
			}
			set
			{
				if (SshInfo.Passphrase == value)
					return;

				SshInfo.Passphrase = value;
				OnPropertyChanged("Passphrase");
			}
		}

		/// <summary>
		/// SavePassphrase
		/// </summary>
		[Bindable(true)]
		public bool SavePassphrase
		{
			get
			{
				return SshInfo.SavePassphrase;
			}
			set
			{
				if (SshInfo.SavePassphrase == value)
					return;

				SshInfo.SavePassphrase = value;
				OnPropertyChanged("SavePassphrase");
			}
		}

		/// <summary>
		/// Password radio button
		/// </summary>
		[Bindable(true)]
		public bool PasswordChecked
		{
			get
			{
				return !_keyChecked;
			}
			set
			{
				KeyChecked = !value;
			}
		}

		/// <summary>
		/// Key radio button
		/// </summary>
		[Bindable(true)]
		public bool KeyChecked
		{
			get
			{
				return _keyChecked;
			}
			set
			{
				if (_keyChecked == value)
					return;

				_keyChecked = value;

				// Turning key mode on restores the remembered path; turning it off clears it from
				// SshInfo.
				if (_keyChecked)
					SshInfo.KeyFile = _oldKeyFile;
				else
					SshInfo.KeyFile = null;

				// Both notices are raised because the two radio buttons read the same flag.
				OnPropertyChanged("PasswordChecked");
				OnPropertyChanged("KeyChecked");
			}
		}

		/// <summary>
		/// When rep settings has been changed
		/// </summary>
		private void FireSshInfoChanged()
		{
			// A null or empty password means key mode. The fields are written directly rather than
			// through KeyChecked, so SshInfo.KeyFile is left untouched.
			_keyChecked = String.IsNullOrEmpty(SshInfo.Password);
			_oldKeyFile = SshInfo.KeyFile;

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
