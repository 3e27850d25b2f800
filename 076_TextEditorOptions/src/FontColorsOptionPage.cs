/*
 * A font-and-color options page for a text editor, built on an editor-styles base control whose
 * element list, color pickers and font-family combo it uses. At construction it enumerates
 * installed font families through a native call and records fixed-pitch names, which are then
 * drawn in bold in the family list and in the combo itself. Selecting a display item loads that
 * element's style into the Bold and Italic checks and enables only the controls the element
 * allows. Toggling those checks writes the style back and redraws the sample. Bordered elements
 * are previewed with a rectangle drawn around the sample text in their own color.
 */
namespace TextEditorOptions {
  using System;
  using System.Collections.Generic;
  using System.Drawing;
  using System.Windows.Forms;
  using Devart.Shell;
  using Devart.Shell.Common;
  using Devart.Shell.Common.Utils;
  using Devart.Shell.Controls;
  using Devart.Shell.Interfaces;

  using DevExpress.XtraEditors;

  [
  TextEditorOptionPageCategory,
  OptionPage(Id = "TextFontColors", Order = 30,
             Category = "TextEditor", Name = "OptionsForm_FontAndColors",
             Resource = typeof(TextEditorSR))]
  class FontColorsOptionPage : EditorStylesOptionsControl {
    public FontColorsOptionPage() {
      foreColor = Color.Empty;
      fontBold = VisualStyleConstants.FontUIBold;
      fontRegular = VisualStyleConstants.FontUI;

      InitializeComponent();
      ApplyResources();

      base.DefaultBackColorButtonVisible = true;
      base.DefaultForeColorButtonVisible = true;

      // Keys are face names kept in sorted order, and values are always null. 50 is only the
      // initial capacity.
      fixedFonts = new SortedList<string, string>(50);
      Devart.Common.NativeMethods.LogFont logfont = new Devart.Common.NativeMethods.LogFont();
      logfont.lfCharSet = 1;
      logfont.lfPitchAndFamily = 1;

      // EnumFontFamiliesEx calls EnumFontCallback for each matching face before it returns, so
      // fixedFonts is full by the time the device context is released.
      using (Graphics g = CreateGraphics()) {
        IntPtr dc = g.GetHdc();
        Devart.Common.UnsafeNativeMethods.EnumFontFamiliesEx(
          dc, ref logfont, new Devart.Common.UnsafeNativeMethods.FONTENUMPROC(EnumFontCallback), 0, 0);
        g.ReleaseHdc(dc);
      }
    }

    /// <summary>
    /// Holds the border color of the current bordered element. Color.Empty means lbFontSample_Paint
    /// draws no rectangle.
    /// </summary>
    private Color foreColor;

    protected override void Dispose(bool disposing) {
      if (disposing && components != null) {
        components.Dispose(); 
      }
      base.Dispose(disposing);
    }

    public override bool CustomResetPageDefault {
      get { return true; }
    }

    public override string HelpKeyword {
      get { return CommonHelpKeywords.OptionsTextEditorFontColors; }
    }

    public override string OptionGroupId {
      get { return "Text"; }
    }

    public override void LoadToControls() {
      base.LoadToControls();
      lbItems.SelectedIndex = lbItems.FindString(TextEditorSR.TextEditorOption_PlainText);
    }

    private int EnumFontCallback(ref Devart.Common.NativeMethods.ENUMLOGFONT lpelf, IntPtr lpntm, int FontType, IntPtr lParam) {
      // The ContainsKey check is needed because SortedList.Add throws on a duplicate key.
      if (String.Compare(lpelf.elfFullName, lastFamily, StringComparison.CurrentCulture) != 0 &&
          ((lpelf.elfLogFont.lfPitchAndFamily & 1) != 0) &&
          !fixedFonts.ContainsKey(lpelf.elfFullName))
        fixedFonts.Add(lpelf.elfFullName, null);
      // A nonzero return tells the enumeration to continue.
      return 1;
    }

    protected override void DrawFont() {
      // Falls back to the layout's colors when a picker holds Transparent or Empty.
      lbFontSample.ForeColor = tlpLayout.ForeColor;
      if (cbForeColor.Color != Color.Transparent && cbForeColor.Color != Color.Empty)
        lbFontSample.ForeColor = cbForeColor.Color;
      lbFontSample.BackColor = tlpLayout.BackColor;
      if (cbBackColor.Color != Color.Transparent && cbBackColor.Color != Color.Empty)
        lbFontSample.BackColor = cbBackColor.Color;

      TextElement element = (TextElement)items[GetCurrentElementKey()];
      // A new Font is built only when family, size or style differs. For example, checking Bold on
      // a regular 10pt face changes Style and triggers a rebuild.
      if (lbFontSample.Font.FontFamily.Name != currentFontName ||
        lbFontSample.Font.Size != currentFontSize ||
        element.FontStyle != lbFontSample.Font.Style) {
        WinUtils.FixFPU();
        try {
          lbFontSample.Font = new Font(currentFontName, (float)currentFontSize, element.FontStyle);
        }
        catch (ArgumentException e) {
          throw new MessageException(e.Message, e);
        }
      }
    }

    /// <summary>
    /// Clears the base table layout and re-adds its controls into 9 rows. Only the row holding the
    /// Bold/Italic panel is percent-sized, so it takes the spare height. Both check boxes share one
    /// handler.
    /// </summary>
    private void InitializeComponent() {
      this.chkItalic = new CheckEdit();
      this.chkBold = new CheckEdit();
      this.pnFontSettings = new FlowLayoutPanel();
      this.SuspendLayout();
      this.pnFontSettings.SuspendLayout();
      this.tlpLayout.SuspendLayout();
      // pnFontSettings
      this.pnFontSettings.Name = "pnFontSettings";
      this.pnFontSettings.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
      this.pnFontSettings.AutoSize = true;
      this.pnFontSettings.AutoSizeMode = AutoSizeMode.GrowAndShrink;
      this.pnFontSettings.Margin = new Padding(0, 8, 0, 0);
      this.pnFontSettings.WrapContents = false;
      this.pnFontSettings.Controls.Add(this.chkBold);
      this.pnFontSettings.Controls.Add(this.chkItalic);
      // tlpLayout
      tlpLayout.Controls.Clear();
      tlpLayout.RowStyles.Clear();
      tlpLayout.Controls.Add(this.lbFontName, 0, 0);
      tlpLayout.Controls.Add(this.lbFontSize, 2, 0);
      tlpLayout.Controls.Add(this.cbFontFamily, 0, 1);
      tlpLayout.Controls.Add(this.cbSize, 2,1);
      tlpLayout.Controls.Add(this.btDefaultFont, 3, 1);

      tlpLayout.Controls.Add(this.lbDisplayItems, 0, 2);
      tlpLayout.Controls.Add(this.lbItems, 0, 3);
      tlpLayout.SetRowSpan(this.lbItems, 4);
      
      tlpLayout.Controls.Add(this.lbForeColor, 2, 2);
      tlpLayout.Controls.Add(this.cbForeColor, 2, 3);
      tlpLayout.Controls.Add(this.btDefaultForeColor, 3, 3);
      
      tlpLayout.Controls.Add(this.lbBackColor, 2, 4);
      tlpLayout.Controls.Add(this.cbBackColor, 2, 5);
      tlpLayout.Controls.Add(this.btDefaultBackColor, 3, 5);

      tlpLayout.Controls.Add(this.pnFontSettings, 2, 6);
      tlpLayout.SetColumnSpan(this.pnFontSettings, 2);
      tlpLayout.Controls.Add(this.lbFontSampleSignature, 0, 7);
      tlpLayout.Controls.Add(this.pnFontSample, 0, 8);
      tlpLayout.SetColumnSpan(this.pnFontSample, 4);
      tlpLayout.RowCount = 9;
      tlpLayout.RowStyles.Add(new RowStyle());
      tlpLayout.RowStyles.Add(new RowStyle());
      tlpLayout.RowStyles.Add(new RowStyle());
      tlpLayout.RowStyles.Add(new RowStyle());
      tlpLayout.RowStyles.Add(new RowStyle());
      tlpLayout.RowStyles.Add(new RowStyle());
      tlpLayout.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
      tlpLayout.RowStyles.Add(new RowStyle());
      tlpLayout.RowStyles.Add(new RowStyle());
      // chkItalic
      this.chkItalic.Name = "chkItalic";
      this.chkItalic.TabIndex = 5; ((DevExpress.XtraEditors.Repository.RepositoryItemCheckEdit)(this.chkItalic.Properties)).AutoWidth = true;
      this.chkItalic.Margin = new Padding(8,0,0,0);
      this.chkItalic.CheckedChanged += new EventHandler(this.chkItalic_CheckedChanged);
      this.chkItalic.Text = "&Italic";
      // chkBold
      this.chkBold.Margin = new Padding(0);
      this.chkBold.Name = "chkBold";
      ((DevExpress.XtraEditors.Repository.RepositoryItemCheckEdit)(this.chkBold.Properties)).AutoWidth = true;
      this.chkBold.TabIndex = 6;
      this.chkBold.CheckedChanged += new EventHandler(this.chkItalic_CheckedChanged);
      this.chkBold.Text = "&Bold";
      this.cbFontFamily.DrawItem += new ListBoxDrawItemEventHandler(this.FontListBoxDrawItem);
      this.lbFontSample.Paint += new PaintEventHandler(this.lbFontSample_Paint);
      this.lbFontName.Text = "&Font (bold type indicates fixed-width fonts):";
      this.Name = "TextEditorFontColorsOptions";
      this.pnFontSettings.ResumeLayout(false);
      this.pnFontSettings.PerformLayout();
      this.tlpLayout.ResumeLayout(false);
      this.tlpLayout.PerformLayout();
      this.ResumeLayout(false);
      this.PerformLayout();
    }

    /// <summary>
    /// Overwrites the literal texts set in InitializeComponent, so it must run after it.
    /// </summary>
    private void ApplyResources() {
      this.chkItalic.Text = TextEditorRes.TextEditorFontColorsOptions_chkItalic_Text;
      this.chkBold.Text = TextEditorRes.TextEditorFontColorsOptions_chkBold_Text;
      this.lbFontName.Text = TextEditorRes.TextEditorFontColorsOptions_lbFontName_Text;
    }

    protected override void OnFontSelectedIndexChanged(object sender, EventArgs e) {
      // internalChange suppresses nested handling while the combo's font is switched. The base
      // handler still runs afterwards.
      if (internalChange)
        return;

      try {
        internalChange = true;
        System.Drawing.FontStyle fontStyle = FontStyle.Regular;
        if (fixedFonts != null && fixedFonts.ContainsKey((string)cbFontFamily.SelectedItem))
          fontStyle = FontStyle.Bold;
        cbFontFamily.Font = fontStyle == FontStyle.Regular ? fontRegular : fontBold;
      }
      finally {
        internalChange = false;
      }
      base.OnFontSelectedIndexChanged(sender, e);
    }

    protected override void OnItemsSelectedIndexChanged(object sender, EventArgs e) {
      base.OnItemsSelectedIndexChanged(sender, e);
      TextElement element = (TextElement)items[GetCurrentElementKey()];
      lbForeColor.Text = element.Bordered ? TextEditorSR.BorderColor_Text : TextEditorSR.ForeColor_Text;
      EnableControls(element);
      // loading keeps the Checked assignments below from triggering chkItalic_CheckedChanged and
      // writing the style straight back.
      loading = true;
      try {
        chkBold.Checked = (element.FontStyle & FontStyle.Bold) != 0;
        chkItalic.Checked = (element.FontStyle & FontStyle.Italic) != 0;
        if (element.Bordered) {
          foreColor = element.ForeColor;
          // For bordered elements, the text uses the "Code" element's color and the element's own
          // color is used for the border.
          lbFontSample.ForeColor = items["Code"].ForeColor;
        }
        else
          foreColor = Color.Empty;
        lbFontSample.Invalidate();
      }
      finally {
        loading = false;
      }
    }

    private void EnableControls(TextElement current) {
      // Each control is enabled only when its flag is set in the element's EnabledControls
      // bitmask.
      cbForeColor.Enabled = (current.EnabledControls & TextElementControls.ForeColorArray) != 0;
      cbBackColor.Enabled = (current.EnabledControls & TextElementControls.BackColorArray) != 0;
      chkBold.Enabled = chkItalic.Enabled = (current.EnabledControls & TextElementControls.FontStyleArray) != 0;
    }

    private void FontListBoxDrawItem(object sender, ListBoxDrawItemEventArgs e) {
      if (e.Index == -1) return;

      Font font = fontRegular;
      if (fixedFonts.ContainsKey((string)e.Item))
        font = fontBold;
      e.Appearance.Font = font;
    }

    private void chkItalic_CheckedChanged(object sender, System.EventArgs e) {
      if (loading) return;

      TextElement current = (TextElement)items[GetCurrentElementKey()];
      // The style is rebuilt only from the two checks, so any other style bits the element had are
      // dropped.
      FontStyle fontStyle = FontStyle.Regular;
      if (chkBold.Checked)
        fontStyle |= FontStyle.Bold;
      if (chkItalic.Checked)
        fontStyle |= FontStyle.Italic;
      current.FontStyle = fontStyle;
      DrawFont();
    }

    private void lbFontSample_Paint(object sender, PaintEventArgs e) {
      if (foreColor == Color.Empty) return;

      SizeF sampleSize = e.Graphics.MeasureString(lbFontSample.Text, lbFontSample.Font, lbFontSample.ClientSize.Width - 4);
      // The rectangle is centered by halving the leftover space. For example, a 200x60 client and
      // a 120x20 sample give a 120x20 rectangle at (40,20).
      PointF _rectPoint = (PointF)((SizeF)lbFontSample.ClientSize - sampleSize);
      _rectPoint.X /= 2; 
      _rectPoint.Y /= 2;
      System.Drawing.Rectangle r = new System.Drawing.Rectangle((int)_rectPoint.X, (int)_rectPoint.Y, (int)sampleSize.Width, (int)sampleSize.Height);
      using (Pen pen = new Pen(foreColor, 1)) {
        e.Graphics.DrawRectangle(pen, r);
      }
    }

    private CheckEdit chkItalic;
    private CheckEdit chkBold;
    private FlowLayoutPanel pnFontSettings;
    private Font fontBold;
    private Font fontRegular;
    private SortedList<string, string> fixedFonts;
  }
}
