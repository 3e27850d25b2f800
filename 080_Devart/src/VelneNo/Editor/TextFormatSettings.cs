/*
 * Presents a gutter's appearance as simple settings values, with colours as text, and works in two
 * modes. With no gutter, each property reads and writes only its private field. With a gutter,
 * getters read live from the gutter and setters update both the field and the gutter. AttachTarget
 * pushes the stored fields into a newly bound gutter, and PullFromTarget copies the gutter's
 * current values back into the fields.
 */
using System.Drawing;

namespace VelneNo.Editor
{
  internal class TextFormatSettings
  {
    private Gutter target;
    private bool bold;
    /// <summary>
    /// These initialisers from Defaults and Palette are what the properties report, and what
    /// AttachTarget pushes, until a setter or PullFromTarget replaces them.
    /// </summary>
    private int kind = Defaults.SmallIconSize;
    private string fillColor = Defaults.ControlFaceColor.Name;
    private string borderColor = Defaults.DimColor.Name;
    private float borderWidth = 1f;
    private bool showBorder = true;
    private bool isActive = true;
    private int marginLeft = Defaults.OneCount;
    private int marginTop = Defaults.TwoCount;
    private int marginRight = Defaults.TwoCount;
    private string headerColor = VelneNo.Common.Palette.i.Name;
    private string selectedColor = VelneNo.Common.Palette.h.Name;
    private string hoverColor = Defaults.HighlightBackColor.Name;
    private string focusColor = Defaults.OkColor.Name;
    private StringAlignment textAlignment = StringFormat.GenericTypographic.Alignment;
    private GutterOptions lineStyle = Defaults.DefaultMarkFlags;
    private int paddingX = Defaults.DigitLimit;
    private int paddingY = Defaults.CarriageReturnCode;

    public TextFormatSettings()
    {
    }

    public TextFormatSettings(Gutter gutter)
      : this()
    {
      this.target = gutter;
    }

    /// <summary>
    /// Each assignment goes through the property getter, which reads the bound gutter, so
    /// afterwards the fields mirror it; with no gutter nothing happens.
    /// </summary>
    public virtual void PullFromTarget()
    {
      if (this.target == null)
        return;
      this.kind = this.Kind;
      this.fillColor = this.FillColor;
      this.borderColor = this.BorderColor;
      this.borderWidth = this.BorderWidth;
      this.showBorder = this.ShowBorder;
      this.marginLeft = this.MarginLeft;
      this.marginTop = this.MarginTop;
      this.marginRight = this.MarginRight;
      this.headerColor = this.HeaderColor;
      this.selectedColor = this.SelectedColor;
      this.textAlignment = this.TextAlignment;
      this.lineStyle = this.LineStyle;
      this.paddingX = this.PaddingX;
      this.paddingY = this.PaddingY;
      this.bold = this.Bold;
      this.isActive = this.IsActive;
      this.hoverColor = this.HoverColor;
      this.focusColor = this.FocusColor;
    }

    /// <summary>
    /// The gutter is stored before the assignments so that every setter forwards its field's value
    /// to it, which overwrites the gutter's current settings with this object's.
    /// </summary>
    public virtual void AttachTarget(Gutter gutter)
    {
      this.target = gutter;
      this.Kind = this.kind;
      this.FillColor = this.fillColor;
      this.BorderColor = this.borderColor;
      this.BorderWidth = this.borderWidth;
      this.ShowBorder = this.showBorder;
      this.MarginLeft = this.marginLeft;
      this.MarginTop = this.marginTop;
      this.MarginRight = this.marginRight;
      this.HeaderColor = this.headerColor;
      this.SelectedColor = this.selectedColor;
      this.TextAlignment = this.textAlignment;
      this.LineStyle = this.lineStyle;
      this.PaddingX = this.paddingX;
      this.PaddingY = this.paddingY;
      this.Bold = this.bold;
      this.IsActive = this.isActive;
      this.HoverColor = this.hoverColor;
      this.FocusColor = this.focusColor;
    }

    /// <summary>
    /// Maps to the gutter's LineNumberWidth.
    /// </summary>
    public int Kind
    {
      get
      {
        if (this.target == null)
          return this.kind;
        return this.target.LineNumberWidth();
      }
      // The field is always updated first, so it keeps the last value set here; a change made
      // directly on the gutter shows only through the getter until PullFromTarget runs.
      set
      {
        this.kind = value;
        if (this.target == null)
          return;
        this.target.LineNumberWidth(value);
      }
    }

    /// <summary>
    /// Backed by the colour of the gutter's BackBrush. Only a SolidBrush has a colour to use: for
    /// any other brush the getter returns an empty string and the setter stores the text without
    /// touching the gutter. The brush object is changed in place.
    /// </summary>
    public string FillColor
    {
      get
      {
        if (this.target == null)
          return this.fillColor;
        if (!(this.target.BackBrush() is SolidBrush))
          return string.Empty;
        return VelneNo.Syntax.ColorText.ColorToText(((SolidBrush) this.target.BackBrush()).Color);
      }
      set
      {
        this.fillColor = value;
        if (this.target == null || !(this.target.BackBrush() is SolidBrush))
          return;
        ((SolidBrush) this.target.BackBrush()).Color = VelneNo.Syntax.ColorText.ParseColor(value);
      }
    }

    /// <summary>
    /// Backed by the colour of the pen BorderPen returns, changed on that pen object in place and
    /// converted through ColorText.
    /// </summary>
    public string BorderColor
    {
      get
      {
        if (this.target == null)
          return this.borderColor;
        return VelneNo.Syntax.ColorText.ColorToText(this.target.BorderPen().Color);
      }
      set
      {
        this.borderColor = value;
        if (this.target == null)
          return;
        this.target.BorderPen().Color = VelneNo.Syntax.ColorText.ParseColor(value);
      }
    }

    /// <summary>
    /// Width of the same BorderPen object.
    /// </summary>
    public float BorderWidth
    {
      get
      {
        if (this.target == null)
          return this.borderWidth;
        return this.target.BorderPen().Width;
      }
      set
      {
        this.borderWidth = value;
        if (this.target == null)
          return;
        this.target.BorderPen().Width = value;
      }
    }

    /// <summary>
    /// Maps to the gutter's ShowLineNumbers flag.
    /// </summary>
    public bool ShowBorder
    {
      get
      {
        if (this.target == null)
          return this.showBorder;
        return this.target.ShowLineNumbers();
      }
      set
      {
        this.showBorder = value;
        if (this.target == null)
          return;
        this.target.ShowLineNumbers(value);
      }
    }

    /// <summary>
    /// Maps to the gutter's LineNumberStart.
    /// </summary>
    public int MarginLeft
    {
      get
      {
        if (this.target == null)
          return this.marginLeft;
        return this.target.LineNumberStart();
      }
      set
      {
        this.marginLeft = value;
        if (this.target == null)
          return;
        this.target.LineNumberStart(value);
      }
    }

    /// <summary>
    /// Maps to the gutter's LeftPadding.
    /// </summary>
    public int MarginTop
    {
      get
      {
        if (this.target == null)
          return this.marginTop;
        return this.target.LeftPadding();
      }
      set
      {
        this.marginTop = value;
        if (this.target == null)
          return;
        this.target.LeftPadding(value);
      }
    }

    /// <summary>
    /// Maps to the gutter's RightPadding.
    /// </summary>
    public int MarginRight
    {
      get
      {
        if (this.target == null)
          return this.marginRight;
        return this.target.RightPadding();
      }
      set
      {
        this.marginRight = value;
        if (this.target == null)
          return;
        this.target.RightPadding(value);
      }
    }

    /// <summary>
    /// Maps to FoldLineColor through ColorText; an empty string sets Color.Empty.
    /// </summary>
    public string HeaderColor
    {
      get
      {
        if (this.target == null)
          return this.headerColor;
        return VelneNo.Syntax.ColorText.ColorToText(this.target.FoldLineColor());
      }
      set
      {
        this.headerColor = value;
        if (this.target == null)
          return;
        this.target.FoldLineColor(VelneNo.Syntax.ColorText.ParseColor(value));
      }
    }

    /// <summary>
    /// Maps to FoldBackColor through ColorText.
    /// </summary>
    public string SelectedColor
    {
      get
      {
        if (this.target == null)
          return this.selectedColor;
        return VelneNo.Syntax.ColorText.ColorToText(this.target.FoldBackColor());
      }
      set
      {
        this.selectedColor = value;
        if (this.target == null)
          return;
        this.target.FoldBackColor(VelneNo.Syntax.ColorText.ParseColor(value));
      }
    }

    /// <summary>
    /// Maps to the gutter's NumberAlignment.
    /// </summary>
    public StringAlignment TextAlignment
    {
      get
      {
        if (this.target == null)
          return this.textAlignment;
        return this.target.NumberAlignment();
      }
      set
      {
        this.textAlignment = value;
        if (this.target == null)
          return;
        this.target.NumberAlignment(value);
      }
    }

    /// <summary>
    /// Maps to the gutter's Options flags.
    /// </summary>
    public GutterOptions LineStyle
    {
      get
      {
        if (this.target == null)
          return this.lineStyle;
        return this.target.Options();
      }
      set
      {
        this.lineStyle = value;
        if (this.target == null)
          return;
        this.target.Options(value);
      }
    }

    /// <summary>
    /// Maps to the gutter's FallbackImageIndex.
    /// </summary>
    public int PaddingX
    {
      get
      {
        if (this.target == null)
          return this.paddingX;
        return this.target.FallbackImageIndex();
      }
      set
      {
        this.paddingX = value;
        if (this.target == null)
          return;
        this.target.FallbackImageIndex(value);
      }
    }

    /// <summary>
    /// Maps to the gutter's CurrentImageIndex.
    /// </summary>
    public int PaddingY
    {
      get
      {
        if (this.target == null)
          return this.paddingY;
        return this.target.CurrentImageIndex();
      }
      set
      {
        this.paddingY = value;
        if (this.target == null)
          return;
        this.target.CurrentImageIndex(value);
      }
    }

    /// <summary>
    /// Maps to the gutter's InvalidateOnChange flag.
    /// </summary>
    public bool Bold
    {
      get
      {
        if (this.target == null)
          return this.bold;
        return this.target.InvalidateOnChange();
      }
      set
      {
        this.bold = value;
        if (this.target == null)
          return;
        this.target.InvalidateOnChange(value);
      }
    }

    /// <summary>
    /// Maps to the gutter's AutoUpdate flag.
    /// </summary>
    public bool IsActive
    {
      get
      {
        if (this.target == null)
          return this.isActive;
        return this.target.AutoUpdate();
      }
      set
      {
        this.isActive = value;
        if (this.target == null)
          return;
        this.target.AutoUpdate(value);
      }
    }

    /// <summary>
    /// Maps to LineNumberColor through ColorText.
    /// </summary>
    public string HoverColor
    {
      get
      {
        if (this.target == null)
          return this.hoverColor;
        return VelneNo.Syntax.ColorText.ColorToText(this.target.LineNumberColor());
      }
      set
      {
        this.hoverColor = value;
        if (this.target == null)
          return;
        this.target.LineNumberColor(VelneNo.Syntax.ColorText.ParseColor(value));
      }
    }

    /// <summary>
    /// Maps to ActiveLineNumberColor through ColorText.
    /// </summary>
    public string FocusColor
    {
      get
      {
        if (this.target == null)
          return this.focusColor;
        return VelneNo.Syntax.ColorText.ColorToText(this.target.ActiveLineNumberColor());
      }
      set
      {
        this.focusColor = value;
        if (this.target == null)
          return;
        this.target.ActiveLineNumberColor(VelneNo.Syntax.ColorText.ParseColor(value));
      }
    }
  }
}
