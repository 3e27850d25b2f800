using System;

namespace fE2I
{
  /// <summary>
  /// One user settings entry: the option (category) it is stored under, the controller type that
  /// reads and writes it, and the option names it was stored under before. The default value is
  /// the empty entry.
  /// </summary>
  internal struct mQ98
  {
    /// <summary>
    /// The empty entry.
    /// </summary>
    public static readonly mQ98 lQ9q = default(mQ98);

    /// <summary>
    /// The option name, written as the Category attribute.
    /// </summary>
    public string gQ9Z;

    /// <summary>
    /// The controller type name, written as the Controller attribute.
    /// </summary>
    public string hQ9g;

    /// <summary>
    /// Former option names that still match this entry.
    /// </summary>
    public string[] GQ9P;

    public mQ98(string option, string controller, string[] obsoleteOptions)
    {
      gQ9Z = option;
      hQ9g = controller;
      GQ9P = obsoleteOptions;
    }

    /// <summary>
    /// Whether the name is one of the former option names.
    /// </summary>
    public bool tQ9l(string name)
    {
      return GQ9P != null && name != null && Array.IndexOf(GQ9P, name) >= 0;
    }

    /// <summary>
    /// Whether the entry is the empty one (no option and no controller).
    /// </summary>
    public static bool QQ91(mQ98 setting)
    {
      return string.IsNullOrEmpty(setting.gQ9Z) && string.IsNullOrEmpty(setting.hQ9g);
    }
  }
}
