using System;

namespace Devart.Shell.Wizards
{
  /// <summary>
  /// One entry of a wizard's list of steps (Wizard.GetSteps): the page's id and caption, and
  /// whether the user may jump to it by clicking it. Shown by its caption.
  /// </summary>
  public sealed class WizardPageInfo : IEquatable<WizardPageInfo>
  {
    private readonly string id;
    private readonly string caption;
    private readonly bool allowNavigation;

    public WizardPageInfo(string id, string caption, bool allowNavigation)
    {
      this.id = id;
      this.caption = caption;
      this.allowNavigation = allowNavigation;
    }

    public string Id
    {
      get { return id; }
    }

    public string Caption
    {
      get { return caption; }
    }

    public bool AllowNavigation
    {
      get { return allowNavigation; }
    }

    public bool Equals(WizardPageInfo other)
    {
      return other != null && id == other.id && caption == other.caption && allowNavigation == other.allowNavigation;
    }

    public override bool Equals(object obj)
    {
      return Equals(obj as WizardPageInfo);
    }

    public override int GetHashCode()
    {
      return (id ?? string.Empty).GetHashCode() ^ (caption ?? string.Empty).GetHashCode() ^ allowNavigation.GetHashCode();
    }

    public override string ToString()
    {
      return caption ?? id;
    }
  }
}
