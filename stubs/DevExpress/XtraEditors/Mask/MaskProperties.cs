// Stand-in for the DevExpress.XtraEditors.Mask settings: the input mask of a text editor, checked on each change of the text.
using System;

namespace DevExpress.XtraEditors.Mask
{
  public enum MaskType
  {
    None,
    DateTime,
    DateTimeAdvancingCaret,
    Numeric,
    RegEx,
    Regular,
    Simple,
    Custom
  }

  public class MaskProperties
  {
    private string editMask = string.Empty;
    private MaskType maskType;

    internal event EventHandler Changed;

    /// <summary>The culture whose number and date formats the mask follows.</summary>
    public System.Globalization.CultureInfo Culture { get; set; } = System.Globalization.CultureInfo.CurrentCulture;

    public string EditMask
    {
      get { return editMask; }
      set
      {
        editMask = value ?? string.Empty;
        OnChanged();
      }
    }

    public MaskType MaskType
    {
      get { return maskType; }
      set
      {
        maskType = value;
        OnChanged();
      }
    }

    public bool ShowPlaceHolders { get; set; } = true;

    public bool UseMaskAsDisplayFormat { get; set; }

    public bool IgnoreMaskBlank { get; set; } = true;

    public char PlaceHolder { get; set; } = '_';

    /// <summary>Whether the text is allowed while being typed under this mask.</summary>
    public bool IsValid(string text)
    {
      if (string.IsNullOrEmpty(text))
        return true;
      switch (maskType)
      {
        case MaskType.RegEx:
          if (editMask.Length == 0)
            return true;
          return System.Text.RegularExpressions.Regex.IsMatch(text, "^(?:" + editMask + ")$");
        case MaskType.Numeric:
          decimal number;
          return text == "-" || decimal.TryParse(text, System.Globalization.NumberStyles.Number, System.Globalization.CultureInfo.CurrentCulture, out number);
        default:
          return true;
      }
    }

    private void OnChanged()
    {
      if (Changed != null)
        Changed(this, EventArgs.Empty);
    }
  }
}
