/*
 * Adapts an SshInfo credential record for binding and lets the user choose between password and
 * key-file authentication. KeyChecked and its inverse PasswordChecked select the mode. The keyFile
 * field remembers the typed path while SshInfo.KeyFile is cleared in password mode, so switching
 * back restores it. Replacing SshInfo re-derives the mode and the cached path from the new record
 * and raises change notifications for every bound property.
 */
using Devart;
using Devart.SytaTor.VersionControl;
using Devart.Shell.Common;

namespace SshSettings
{
    class SshSettingsViewModel : ViewModelBase
    {
        private string keyFile;
        /// <summary>
        /// Starts in key mode; NotifyAllChanged recomputes the mode whenever SshInfo is replaced.
        /// </summary>
        private bool keyChecked = true;

        public SshSettingsViewModel()
        {
            sshInfo = new SshInfo();
        }

        [System.ComponentModel.Bindable(true)]
        public SshInfo SshInfo
        {
            get
            {
                return sshInfo;
            }
            set
            {
                value.ArgumentNotNull("SshInfo");
                if(value == sshInfo)
                    return;
                sshInfo = value;
                NotifyAllChanged();
                OnPropertyChanged("SshInfo");
            }
        }

        [System.ComponentModel.Bindable(true)]
        public string Password
        {
            get
            {
                return SshInfo.Password;
            }
            set
            {
                if(SshInfo.Password == value)
                    return;
                SshInfo.Password = value;
                OnPropertyChanged("Password");
            }
        }

        [System.ComponentModel.Bindable(true)]
        public bool SavePassword
        {
            get
            {
                return SshInfo.SavePassword;
            }
            set
            {
                if(SshInfo.SavePassword == value)
                    return;
                SshInfo.SavePassword = value;
                OnPropertyChanged("SavePassword");
            }
        }

        [System.ComponentModel.Bindable(true)]
        public string KeyFile
        {
            get
            {
                // In password mode SshInfo.KeyFile is null, so the cached path is shown instead,
                // keeping the field filled without storing it in the record.
                return SshInfo.KeyFile ?? keyFile;
            }
            set
            {
                // Compares against the getter's merged value, so re-entering the displayed path
                // changes nothing and raises no notification.
                if(KeyFile == value)
                    return;
                keyFile = value;
                // Only key mode writes through to the record; in password mode the path waits in
                // keyFile until KeyChecked turns true.
                if(keyChecked)
                    SshInfo.KeyFile = value;
                OnPropertyChanged("KeyFile");
            }
        }

        [System.ComponentModel.Bindable(true)]
        public string Passphrase
        {
            get
            {
                return SshInfo.Passphrase;
            }
            set
            {
                if(SshInfo.Passphrase == value)
                    return;
                SshInfo.Passphrase = value;
                OnPropertyChanged("Passphrase");
            }
        }

        [System.ComponentModel.Bindable(true)]
        public bool SavePassphrase
        {
            get
            {
                return SshInfo.SavePassphrase;
            }
            set
            {
                if(SshInfo.SavePassphrase == value)
                    return;
                SshInfo.SavePassphrase = value;
                OnPropertyChanged("SavePassphrase");
            }
        }

        [System.ComponentModel.Bindable(true)]
        public bool PasswordChecked
        {
            get
            {
                return !KeyChecked;
            }
            set
            {
                KeyChecked = !value;
            }
        }

        [System.ComponentModel.Bindable(true)]
        public bool KeyChecked
        {
            get
            {
                return keyChecked;
            }
            set
            {
                if(keyChecked == value)
                    return;
                keyChecked = value;
                // For example, with a.key cached, unchecking sets SshInfo.KeyFile to null, and
                // checking again puts a.key back.
                if(keyChecked)
                    SshInfo.KeyFile = keyFile;
                else
                    SshInfo.KeyFile = null;
                // Both notifications are raised because PasswordChecked has no field of its own
                // and is derived from keyChecked.
                OnPropertyChanged("PasswordChecked");
                OnPropertyChanged("KeyChecked");
            }
        }
        private SshInfo sshInfo;
        private void NotifyAllChanged()
        {
            // A record without a password is taken to use a key, and a record with a password
            // opens in password mode.
            keyChecked = string.IsNullOrEmpty(SshInfo.Password);
            // Takes the new record's path as the cache; if that path is null, any previously typed
            // path is dropped.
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
