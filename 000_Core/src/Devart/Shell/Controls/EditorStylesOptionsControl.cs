using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Text;
using System.Globalization;
using System.Windows.Forms;
using Devart.Shell.Common;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;

namespace Devart.Shell.Controls
{
  /// <summary>
  /// The base of the fonts and colours options pages: the editor font (family and size) and, for
  /// each style element of an IEditorStylesOptionGroup (its ActiveStyles), the fore and back
  /// colour, with a sample of the text as it will look. The page edits copies of the elements
  /// (items, keyed as in the group) and writes them back to the group (OptionGroupId) on
  /// ApplyChanges. A derived page lays the controls out anew in tlpLayout and draws the sample
  /// its own way (DrawFont).
  /// </summary>
  public class EditorStylesOptionsControl : BaseOptionsControl
  {
    private static readonly string[] FontSizes =
    {
      "6", "7", "8", "9", "10", "11", "12", "14", "16", "18", "20", "22", "24", "26", "28", "36", "48", "72"
    };

    protected IContainer components;

    protected TableLayoutPanel tlpLayout;
    protected Label lbFontName;
    protected Label lbFontSize;
    protected ComboBoxEdit cbFontFamily;
    protected ComboBoxEdit cbSize;
    protected SimpleButton btDefaultFont;
    protected Label lbDisplayItems;
    protected ListBoxControl lbItems;
    protected Label lbForeColor;
    protected ColorEdit cbForeColor;
    protected SimpleButton btDefaultForeColor;
    protected Label lbBackColor;
    protected ColorEdit cbBackColor;
    protected SimpleButton btDefaultBackColor;
    protected Label lbFontSampleSignature;
    protected Panel pnFontSample;
    protected Label lbFontSample;

    /// <summary>The page's copies of the group's style elements by key; null until loaded.</summary>
    protected SortedList<string, ColoredElement> items;

    /// <summary>Set while the page itself changes its controls, so their change handlers let it be.</summary>
    protected bool internalChange;

    protected string currentFontName;

    protected float currentFontSize;

    /// <summary>The family last put into the font list; a repeat of it is not listed again.</summary>
    protected string lastFamily;

    private bool defaultForeColorButtonVisible;
    private bool defaultBackColorButtonVisible;

    public EditorStylesOptionsControl()
    {
      InitializeComponent();
      FillFontFamilies();
      cbSize.Properties.Items.AddRange(FontSizes);

      cbFontFamily.SelectedIndexChanged += new EventHandler(OnFontSelectedIndexChanged);
      cbSize.EditValueChanged += new EventHandler(OnFontSizeChanged);
      lbItems.SelectedIndexChanged += new EventHandler(lbItems_SelectedIndexChanged);
      cbForeColor.ColorChanged += new EventHandler(cbForeColor_ColorChanged);
      cbBackColor.ColorChanged += new EventHandler(cbBackColor_ColorChanged);
      cbForeColor.EnabledChanged += delegate { btDefaultForeColor.Enabled = cbForeColor.Enabled; };
      cbBackColor.EnabledChanged += delegate { btDefaultBackColor.Enabled = cbBackColor.Enabled; };
      btDefaultFont.Click += new EventHandler(btDefaultFont_Click);
      btDefaultForeColor.Click += delegate { cbForeColor.Color = Color.Empty; };
      btDefaultBackColor.Click += delegate { cbBackColor.Color = Color.Empty; };
    }

    /// <summary>Shows the button that gives the current element its default (Empty) fore colour.</summary>
    public bool DefaultForeColorButtonVisible
    {
      get { return defaultForeColorButtonVisible; }
      set
      {
        defaultForeColorButtonVisible = value;
        btDefaultForeColor.Visible = value;
      }
    }

    /// <summary>Shows the button that gives the current element its default (Empty) back colour.</summary>
    public bool DefaultBackColorButtonVisible
    {
      get { return defaultBackColorButtonVisible; }
      set
      {
        defaultBackColorButtonVisible = value;
        btDefaultBackColor.Visible = value;
      }
    }

    /// <summary>Resetting the page sets the whole group to its defaults (ResetPageToDefault), which the page then shows.</summary>
    public override bool CanResetPageDefaults
    {
      get { return true; }
    }

    public override void LoadToControls()
    {
      LoadFromGroup(ServiceManager.Options.GetOptionGroup(OptionGroupId) as IEditorStylesOptionGroup);
      base.LoadToControls();
    }

    public override void UpdateFromGroup(IOptionGroup optionGroup)
    {
      LoadFromGroup(optionGroup as IEditorStylesOptionGroup);
      base.UpdateFromGroup(optionGroup);
    }

    /// <summary>Writes the edited elements and the font into the group.</summary>
    public override void ApplyChanges()
    {
      if (items != null)
      {
        IOptionGroup group = ServiceManager.Options.StartEditGroup(OptionGroupId);
        if (group != null)
        {
          try
          {
            IEditorStylesOptionGroup stylesGroup = group as IEditorStylesOptionGroup;
            if (stylesGroup != null)
              SaveToGroup(stylesGroup);
          }
          finally
          {
            ServiceManager.Options.FinishEditGroup(OptionGroupId, true);
          }
        }
      }
      base.ApplyChanges();
    }

    /// <summary>The key in the group of the element selected in the list; null when none is.</summary>
    protected string GetCurrentElementKey()
    {
      ColoredElement element = lbItems.SelectedItem as ColoredElement;
      if (element == null || items == null)
        return null;
      int index = items.IndexOfValue(element);
      return index < 0 ? null : items.Keys[index];
    }

    /// <summary>Shows the sample in the current font and in the selected element's colours and style.</summary>
    protected virtual void DrawFont()
    {
      ColoredElement element = items[GetCurrentElementKey()];
      Color foreColor = cbForeColor.Color;
      Color backColor = cbBackColor.Color;
      lbFontSample.ForeColor = foreColor.IsEmpty || foreColor == Color.Transparent ? tlpLayout.ForeColor : foreColor;
      lbFontSample.BackColor = backColor.IsEmpty || backColor == Color.Transparent ? tlpLayout.BackColor : backColor;
      TextElement textElement = element as TextElement;
      FontStyle style = textElement != null ? textElement.FontStyle : FontStyle.Regular;
      Font font = lbFontSample.Font;
      if (font.FontFamily.Name != currentFontName || font.Size != currentFontSize || font.Style != style)
        lbFontSample.Font = new Font(currentFontName, currentFontSize, style);
    }

    /// <summary>The user picked a font family: the sample takes it.</summary>
    protected virtual void OnFontSelectedIndexChanged(object sender, EventArgs e)
    {
      if (loading || internalChange)
        return;
      string family = cbFontFamily.SelectedItem as string;
      if (family == null)
        return;
      currentFontName = family;
      RedrawSample();
    }

    /// <summary>An element was selected: its colours go into the colour pickers and the sample.</summary>
    protected virtual void OnItemsSelectedIndexChanged(object sender, EventArgs e)
    {
      string key = GetCurrentElementKey();
      if (key == null)
        return;
      ColoredElement element = items[key];
      internalChange = true;
      try
      {
        cbForeColor.Color = element.ForeColor;
        cbBackColor.Color = element.BackColor;
      }
      finally
      {
        internalChange = false;
      }
      DrawFont();
    }

    /// <summary>Takes copies of the group's elements and its font into the page and shows them.</summary>
    private void LoadFromGroup(IEditorStylesOptionGroup group)
    {
      string selectedKey = GetCurrentElementKey();
      loading = true;
      try
      {
        items = new SortedList<string, ColoredElement>(StringComparer.Ordinal);
        if (group != null)
        {
          foreach (KeyValuePair<string, ColoredElement> pair in group.ActiveStyles)
            items[pair.Key] = pair.Value == null ? null : (ColoredElement)pair.Value.Clone();
          currentFontName = group.FontName;
          currentFontSize = group.FontSize;
        }
        else
        {
          currentFontName = TextElement.DefaultFontName;
          currentFontSize = TextElement.DefaultFontSize;
        }

        // The list shows the elements by their names, in the order of the names.
        List<ColoredElement> elements = new List<ColoredElement>();
        foreach (ColoredElement element in items.Values)
        {
          if (element != null)
            elements.Add(element);
        }
        elements.Sort(delegate(ColoredElement x, ColoredElement y)
        {
          return string.Compare(x.Name, y.Name, StringComparison.CurrentCulture);
        });
        lbItems.Items.BeginUpdate();
        try
        {
          lbItems.Items.Clear();
          lbItems.Items.AddRange(elements.ToArray());
        }
        finally
        {
          lbItems.Items.EndUpdate();
        }

        ShowFont();
      }
      finally
      {
        loading = false;
      }

      int index = 0;
      if (selectedKey != null && items.ContainsKey(selectedKey) && items[selectedKey] != null)
        index = Math.Max(0, lbItems.Items.IndexOf(items[selectedKey]));
      lbItems.SelectedIndex = lbItems.Items.Count > 0 ? index : -1;
    }

    private void SaveToGroup(IEditorStylesOptionGroup group)
    {
      IDictionary<string, ColoredElement> styles = group.ActiveStyles;
      foreach (KeyValuePair<string, ColoredElement> pair in items)
        styles[pair.Key] = pair.Value == null ? null : (ColoredElement)pair.Value.Clone();
      // The font is kept on an element of the styles, so it is set after them.
      group.FontName = currentFontName;
      group.FontSize = currentFontSize;
    }

    /// <summary>Selects the current font's family and size in their lists.</summary>
    private void ShowFont()
    {
      int index = cbFontFamily.Properties.Items.IndexOf(currentFontName);
      if (index >= 0)
        cbFontFamily.SelectedIndex = index;
      cbSize.EditValue = currentFontSize.ToString(CultureInfo.CurrentCulture);
    }

    /// <summary>Redraws the sample when an element is selected to draw it for.</summary>
    private void RedrawSample()
    {
      if (GetCurrentElementKey() != null)
        DrawFont();
    }

    /// <summary>Lists the installed font families that have a regular style, each name once.</summary>
    private void FillFontFamilies()
    {
      List<string> names = new List<string>();
      using (InstalledFontCollection fonts = new InstalledFontCollection())
      {
        foreach (FontFamily family in fonts.Families)
        {
          if (family.Name != lastFamily && family.IsStyleAvailable(FontStyle.Regular))
            names.Add(family.Name);
          lastFamily = family.Name;
        }
      }
      names.Sort(StringComparer.CurrentCultureIgnoreCase);
      lastFamily = null;
      foreach (string name in names)
      {
        if (name == lastFamily)
          continue;
        cbFontFamily.Properties.Items.Add(name);
        lastFamily = name;
      }
    }

    /// <summary>A size typed or picked between 1 and 500 points becomes the font size.</summary>
    private void OnFontSizeChanged(object sender, EventArgs e)
    {
      if (loading || internalChange)
        return;
      float size;
      if (!float.TryParse(Convert.ToString(cbSize.EditValue, CultureInfo.CurrentCulture), NumberStyles.Float, CultureInfo.CurrentCulture, out size) ||
          size < 1f || size > 500f)
        return;
      currentFontSize = size;
      RedrawSample();
    }

    private void lbItems_SelectedIndexChanged(object sender, EventArgs e)
    {
      if (lbItems.SelectedIndex >= 0)
        OnItemsSelectedIndexChanged(sender, e);
    }

    private void cbForeColor_ColorChanged(object sender, EventArgs e)
    {
      if (loading || internalChange)
        return;
      string key = GetCurrentElementKey();
      if (key == null)
        return;
      items[key].ForeColor = cbForeColor.Color;
      DrawFont();
    }

    private void cbBackColor_ColorChanged(object sender, EventArgs e)
    {
      if (loading || internalChange)
        return;
      string key = GetCurrentElementKey();
      if (key == null)
        return;
      items[key].BackColor = cbBackColor.Color;
      DrawFont();
    }

    /// <summary>Goes back to the editor's default font (TextElement's).</summary>
    private void btDefaultFont_Click(object sender, EventArgs e)
    {
      currentFontName = TextElement.DefaultFontName;
      currentFontSize = TextElement.DefaultFontSize;
      ShowFont();
      RedrawSample();
    }

    private void InitializeComponent()
    {
      this.tlpLayout = new TableLayoutPanel();
      this.lbFontName = new Label();
      this.lbFontSize = new Label();
      this.cbFontFamily = new ComboBoxEdit();
      this.cbSize = new ComboBoxEdit();
      this.btDefaultFont = new SimpleButton();
      this.lbDisplayItems = new Label();
      this.lbItems = new ListBoxControl();
      this.lbForeColor = new Label();
      this.cbForeColor = new ColorEdit();
      this.btDefaultForeColor = new SimpleButton();
      this.lbBackColor = new Label();
      this.cbBackColor = new ColorEdit();
      this.btDefaultBackColor = new SimpleButton();
      this.lbFontSampleSignature = new Label();
      this.pnFontSample = new Panel();
      this.lbFontSample = new Label();
      this.tlpLayout.SuspendLayout();
      this.pnFontSample.SuspendLayout();
      this.SuspendLayout();
      // tlpLayout
      this.tlpLayout.Name = "tlpLayout";
      this.tlpLayout.Dock = DockStyle.Fill;
      this.tlpLayout.ColumnCount = 4;
      this.tlpLayout.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
      this.tlpLayout.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 12F));
      this.tlpLayout.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 150F));
      this.tlpLayout.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
      this.tlpLayout.Controls.Add(this.lbFontName, 0, 0);
      this.tlpLayout.Controls.Add(this.lbFontSize, 2, 0);
      this.tlpLayout.Controls.Add(this.cbFontFamily, 0, 1);
      this.tlpLayout.Controls.Add(this.cbSize, 2, 1);
      this.tlpLayout.Controls.Add(this.btDefaultFont, 3, 1);
      this.tlpLayout.Controls.Add(this.lbDisplayItems, 0, 2);
      this.tlpLayout.Controls.Add(this.lbItems, 0, 3);
      this.tlpLayout.SetRowSpan(this.lbItems, 4);
      this.tlpLayout.Controls.Add(this.lbForeColor, 2, 2);
      this.tlpLayout.Controls.Add(this.cbForeColor, 2, 3);
      this.tlpLayout.Controls.Add(this.btDefaultForeColor, 3, 3);
      this.tlpLayout.Controls.Add(this.lbBackColor, 2, 4);
      this.tlpLayout.Controls.Add(this.cbBackColor, 2, 5);
      this.tlpLayout.Controls.Add(this.btDefaultBackColor, 3, 5);
      this.tlpLayout.Controls.Add(this.lbFontSampleSignature, 0, 7);
      this.tlpLayout.Controls.Add(this.pnFontSample, 0, 8);
      this.tlpLayout.SetColumnSpan(this.pnFontSample, 4);
      this.tlpLayout.RowCount = 9;
      for (int i = 0; i < 6; i++)
        this.tlpLayout.RowStyles.Add(new RowStyle());
      this.tlpLayout.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
      this.tlpLayout.RowStyles.Add(new RowStyle());
      this.tlpLayout.RowStyles.Add(new RowStyle());
      this.tlpLayout.TabIndex = 0;
      // lbFontName
      this.lbFontName.Name = "lbFontName";
      this.lbFontName.AutoSize = true;
      this.lbFontName.Margin = new Padding(0, 0, 0, 3);
      this.lbFontName.Text = "&Font:";
      // lbFontSize
      this.lbFontSize.Name = "lbFontSize";
      this.lbFontSize.AutoSize = true;
      this.lbFontSize.Margin = new Padding(0, 0, 0, 3);
      this.lbFontSize.Text = "&Size:";
      // cbFontFamily
      this.cbFontFamily.Name = "cbFontFamily";
      this.cbFontFamily.Dock = DockStyle.Fill;
      this.cbFontFamily.Margin = new Padding(0, 0, 0, 8);
      this.cbFontFamily.Properties.TextEditStyle = TextEditStyles.DisableTextEditor;
      this.cbFontFamily.Properties.DropDownRows = 16;
      this.cbFontFamily.TabIndex = 1;
      // cbSize
      this.cbSize.Name = "cbSize";
      this.cbSize.Dock = DockStyle.Fill;
      this.cbSize.Margin = new Padding(0, 0, 0, 8);
      this.cbSize.Properties.DropDownRows = 12;
      this.cbSize.TabIndex = 2;
      // btDefaultFont
      this.btDefaultFont.Name = "btDefaultFont";
      this.btDefaultFont.Margin = new Padding(6, 0, 0, 8);
      this.btDefaultFont.TabIndex = 3;
      this.btDefaultFont.Text = "Default";
      // lbDisplayItems
      this.lbDisplayItems.Name = "lbDisplayItems";
      this.lbDisplayItems.AutoSize = true;
      this.lbDisplayItems.Margin = new Padding(0, 0, 0, 3);
      this.lbDisplayItems.Text = "&Display items:";
      // lbItems
      this.lbItems.Name = "lbItems";
      this.lbItems.Dock = DockStyle.Fill;
      this.lbItems.Margin = new Padding(0);
      this.lbItems.MinimumSize = new Size(0, 120);
      this.lbItems.TabIndex = 4;
      // lbForeColor
      this.lbForeColor.Name = "lbForeColor";
      this.lbForeColor.AutoSize = true;
      this.lbForeColor.Margin = new Padding(0, 0, 0, 3);
      this.lbForeColor.Text = "Item fore&ground:";
      // cbForeColor
      this.cbForeColor.Name = "cbForeColor";
      this.cbForeColor.Dock = DockStyle.Fill;
      this.cbForeColor.Margin = new Padding(0, 0, 0, 8);
      this.cbForeColor.Properties.Buttons.AddRange(new EditorButton[] { new EditorButton(ButtonPredefines.Combo) });
      this.cbForeColor.Properties.NullText = "Default";
      this.cbForeColor.TabIndex = 7;
      // btDefaultForeColor
      this.btDefaultForeColor.Name = "btDefaultForeColor";
      this.btDefaultForeColor.Margin = new Padding(6, 0, 0, 8);
      this.btDefaultForeColor.TabIndex = 8;
      this.btDefaultForeColor.Text = "Default";
      this.btDefaultForeColor.Visible = false;
      // lbBackColor
      this.lbBackColor.Name = "lbBackColor";
      this.lbBackColor.AutoSize = true;
      this.lbBackColor.Margin = new Padding(0, 0, 0, 3);
      this.lbBackColor.Text = "Item bac&kground:";
      // cbBackColor
      this.cbBackColor.Name = "cbBackColor";
      this.cbBackColor.Dock = DockStyle.Fill;
      this.cbBackColor.Margin = new Padding(0, 0, 0, 8);
      this.cbBackColor.Properties.Buttons.AddRange(new EditorButton[] { new EditorButton(ButtonPredefines.Combo) });
      this.cbBackColor.Properties.NullText = "Default";
      this.cbBackColor.TabIndex = 9;
      // btDefaultBackColor
      this.btDefaultBackColor.Name = "btDefaultBackColor";
      this.btDefaultBackColor.Margin = new Padding(6, 0, 0, 8);
      this.btDefaultBackColor.TabIndex = 10;
      this.btDefaultBackColor.Text = "Default";
      this.btDefaultBackColor.Visible = false;
      // lbFontSampleSignature
      this.lbFontSampleSignature.Name = "lbFontSampleSignature";
      this.lbFontSampleSignature.AutoSize = true;
      this.lbFontSampleSignature.Margin = new Padding(0, 8, 0, 3);
      this.lbFontSampleSignature.Text = "Sample:";
      // pnFontSample
      this.pnFontSample.Name = "pnFontSample";
      this.pnFontSample.Dock = DockStyle.Fill;
      this.pnFontSample.Margin = new Padding(0);
      this.pnFontSample.Height = 64;
      this.pnFontSample.BorderStyle = BorderStyle.FixedSingle;
      this.pnFontSample.Controls.Add(this.lbFontSample);
      // lbFontSample
      this.lbFontSample.Name = "lbFontSample";
      this.lbFontSample.Dock = DockStyle.Fill;
      this.lbFontSample.AutoSize = false;
      this.lbFontSample.TextAlign = ContentAlignment.MiddleCenter;
      this.lbFontSample.UseMnemonic = false;
      this.lbFontSample.Text = "AaBbCcXxYyZz";
      // EditorStylesOptionsControl
      this.Controls.Add(this.tlpLayout);
      this.Name = "EditorStylesOptionsControl";
      this.Size = new Size(460, 380);
      this.pnFontSample.ResumeLayout(false);
      this.tlpLayout.ResumeLayout(false);
      this.tlpLayout.PerformLayout();
      this.ResumeLayout(false);
    }
  }
}
