/*
 * Holds the credentials a view binds to and forwards every User, Password and SavePassword read
 * and write to the current AuthenticationInfo object, raising a change notification only when the
 * value actually differs. Setting User also clears UserErrorText, so a shown validation message
 * goes away as soon as the user edits the name.
 */
namespace P2c4 
{
  using System;
  using System.ComponentModel;

  using Devart.SytaTor.VersionControl;
  using Devart.Shell;
  using Devart.Shell.Common;

  internal class AuthenticationViewModel : ViewModelBase
  {
    string userErrorText;
    AuthenticationInfo authenticationInfo;

    /// <summary>
    /// Starts with an empty info object so the property getters never dereference null before a
    /// caller supplies real data.
    /// </summary>
    public AuthenticationViewModel()
    {
      SetAuthenticationInfo(new AuthenticationInfo());
    }

    public AuthenticationInfo GetAuthenticationInfo()
    {
      return authenticationInfo;
    }

    /// <summary>
    /// Swapping the object raises no notifications, so bound views keep showing the old values
    /// until each property is set again.
    /// </summary>
    public void SetAuthenticationInfo(AuthenticationInfo value)
    {
      authenticationInfo = value;
    }

    [Bindable(true)]
    public string UserErrorText
    {
      get { return userErrorText; }
      set
      {
        if (userErrorText == value)
          return;

        userErrorText = value;
        OnPropertyChanged("UserErrorText");
      }
    }

    [Bindable(true)]
    public string User
    {
      get { return GetAuthenticationInfo().User; }
      set
      {
        if (String.Equals(GetAuthenticationInfo().User, value))
          return;

        GetAuthenticationInfo().User = value;
        // Goes through the property rather than the field so that clearing a shown error also
        // notifies the view.
        UserErrorText = null;
        OnPropertyChanged("User");
      }
    }

    [Bindable(true)]
    public string Password
    {
      get { return GetAuthenticationInfo().Password; }
      set
      {
        if (String.Equals(GetAuthenticationInfo().Password, value))
          return;

        GetAuthenticationInfo().Password = value;
        OnPropertyChanged("Password");
      }
    }

    [Bindable(true)]
    public bool SavePassword
    {
      get { return GetAuthenticationInfo().SavePassword; }
      set
      {
        if (GetAuthenticationInfo().SavePassword == value)
          return;

        GetAuthenticationInfo().SavePassword = value;
        OnPropertyChanged("SavePassword");
      }
    }
  }
}
