using System.ComponentModel;
using Devart.Shell.Common.OptionGroup;
using Color=System.Drawing.Color;

namespace Devart.Shell
{
  /// <summary>
  /// Mail sender options.
  /// </summary>
  internal class MailOptionGroup : Common.OptionGroup.OptionGroup
  {
    /// <summary>
    /// E-mail address.
    /// </summary>
    [DefaultValue("")]
    [Persistent]
    public string FromAddress { get; set; }
    /// <summary>
    /// Smtp address.
    /// </summary>
    [Persistent]
    [DefaultValue("")]
    public string SmtpServer { get; set; }
    /// <summary>
    /// Port number.
    /// </summary>
    [Persistent]
    [DefaultValue(25)]
    public int SmtpPort { get; set; }
    /// <summary>
    /// Timeout.
    /// </summary>
    [DefaultValue(100)]
    [Persistent]
    public int SmtpTimeout { get; set; }

    /// <summary>
    /// Is SSL enabled.
    /// </summary>
    [DefaultValue(false)]
    [Persistent]
    public bool SmtpEnableSsl { get; set; }

    /// <summary>
    /// Authentication required.
    /// </summary>
    [DefaultValue(false)]
    [Persistent]
    public bool SmtpRequireAuthentication { get; set; }

    /// <summary>
    /// Authentication name.
    /// </summary>
    [DefaultValue("")]
    [Persistent]
    public string SmtpAuthenticationName { get; set; }

    /// <summary>
    /// Authentication password.
    /// </summary>
    [DefaultValue("")]
    [TypeConverter(typeof(Common.EncodedStringTypeConverter))]
    [Persistent]
    public string SmtpAuthenticationPassword { get; set; }
  }
}
