/*
 * Exposes an SshInfo's fields for binding and switches between password and key-file
 * authentication. KeyChecked and PasswordChecked are two views of one flag. While key mode is off,
 * SshInfo.KeyFile is null, but the entered path is kept in m_keyFile and written back when key
 * mode returns. Assigning a new SshInfo re-derives the mode from whether it has a password and
 * raises a change for every bound property.
 */
using System.ComponentModel;
using Devart;
using Devart.SytaTor.VersionControl;
using Devart.Shell.Common;

namespace P2c4
{
  internal class SshInfoPageViewModel : ViewModelBase
  {
    private SshInfo m_sshInfo;
    private string m_keyFile;
    /// <summary>
    /// It defaults to key mode. The SshInfo built in the constructor does not go through
    /// InitializeProperties.
    /// </summary>
    private bool m_keyChecked = true;

    #region Properties

    [Bindable(true)]
    public SshInfo SshInfo
    {
      get => m_sshInfo;
      set
      {
        // The null check comes before the equality test, so null is refused even when the current
        // value is null.
        Guard.ArgumentNotNull(value, "SshInfo");
        if (value == m_sshInfo)
        {
          return;
        }
        m_sshInfo = value;
        InitializeProperties();
        OnPropertyChanged(nameof(SshInfo));
      }
    }

    [Bindable(true)]
    public string Password
    {
      get => SshInfo.Password;
      set
      {
        if (SshInfo.Password == value)
        {
          return;
        }
        SshInfo.Password = value;
        OnPropertyChanged(nameof(Password));
      }
    }

    [Bindable(true)]
    public bool SavePassword
    {
      get => SshInfo.SavePassword;
      set
      {
        if (SshInfo.SavePassword == value)
        {
          return;
        }
        SshInfo.SavePassword = value;
        OnPropertyChanged(nameof(SavePassword));
      }
    }

    [Bindable(true)]
    public string KeyFile
    {
      // In password mode SshInfo.KeyFile is null, so this falls back to the remembered path and
      // the field still shows it.
      get => SshInfo.KeyFile ?? m_keyFile;
      set
      {
        if (SshInfo.KeyFile == value)
        {
          return;
        }
        m_keyFile = value;
        // The path reaches SshInfo only in key mode and is otherwise only remembered.
        if (m_keyChecked)
        {
          SshInfo.KeyFile = value;
        }
        OnPropertyChanged(nameof(KeyFile));
      }
    }

    [Bindable(true)]
    public string Passphrase
    {
      get => SshInfo.Passphrase;
      set
      {
        if (SshInfo.Passphrase == value)
        {
          return;
        }
        SshInfo.Passphrase = value;
        OnPropertyChanged(nameof(Passphrase));
      }
    }

    [Bindable(true)]
    public bool SavePassphrase
    {
      get => SshInfo.SavePassphrase;
      set
      {
        if (SshInfo.SavePassphrase == value)
        {
          return;
        }
        SshInfo.SavePassphrase = value;
        OnPropertyChanged(nameof(SavePassphrase));
      }
    }

    [Bindable(true)]
    public bool PasswordChecked
    {
      get => !KeyChecked;
      set => KeyChecked = !value;
    }

    [Bindable(true)]
    public bool KeyChecked
    {
      get => m_keyChecked;
      set
      {
        if (m_keyChecked == value)
        {
          return;
        }
        m_keyChecked = value;
        if (m_keyChecked)
        {
          // Turning key mode back on restores the remembered path, and turning it off clears it
          // from SshInfo only.
          SshInfo.KeyFile = m_keyFile;
        }
        else
        {
          SshInfo.KeyFile = null;
        }
        OnPropertyChanged(nameof(PasswordChecked));
        OnPropertyChanged(nameof(KeyChecked));
      }
    }

    #endregion

    public SshInfoPageViewModel()
    {
      m_sshInfo = new SshInfo();
    }

    #region Methods

    private void InitializeProperties()
    {
      // Key mode is chosen when the password is null or empty, so a Password of "x" gives password
      // mode. The field is set directly, so SshInfo.KeyFile is left as loaded.
      m_keyChecked = string.IsNullOrEmpty(SshInfo.Password);
      m_keyFile = SshInfo.KeyFile;
      OnPropertyChanged(nameof(Password));
      OnPropertyChanged(nameof(SavePassword));
      OnPropertyChanged(nameof(KeyFile));
      OnPropertyChanged(nameof(Passphrase));
      OnPropertyChanged(nameof(SavePassphrase));
      OnPropertyChanged(nameof(PasswordChecked));
      OnPropertyChanged(nameof(KeyChecked));
    }

    #endregion
  }
}
