// Stand-in for the DevExpress XtraBars BarLocalizer and BarString: the strings of the bars' own screens (the customization
// form), answered by the active localizer, which also makes the customization control.
using DevExpress.Utils.Localization;
using DevExpress.XtraBars.Customization;

namespace DevExpress.XtraBars.Localization
{
  public enum BarString
  {
    CustomizeWindowCaption,
    NewToolbarName,
    NewToolbarCaption,
    RenameToolbarCaption,
    ToolbarNameCaption
  }

  public class BarLocalizer : XtraLocalizer<BarString>
  {
    private static BarLocalizer active;

    /// <summary>The localizer in use; the English one until another is set.</summary>
    public static BarLocalizer Active
    {
      get { return active ?? (active = new BarLocalizer()); }
      set { active = value; }
    }

    public override string GetLocalizedString(BarString id)
    {
      switch (id)
      {
        case BarString.CustomizeWindowCaption:
          return "Customize";
        case BarString.NewToolbarName:
          return "Custom {0}";
        case BarString.NewToolbarCaption:
          return "New Toolbar";
        case BarString.RenameToolbarCaption:
          return "Rename Toolbar";
        case BarString.ToolbarNameCaption:
          return "&Toolbar Name:";
        default:
          return id.ToString();
      }
    }

    /// <summary>Makes the control the customization form shows.</summary>
    protected virtual CustomizationControl CreateCustomizationControl()
    {
      return new CustomizationControl();
    }

    internal CustomizationControl CreateControl()
    {
      return CreateCustomizationControl();
    }
  }
}
