/*
 * Shows the overloads of a called routine in a borderless, topmost window, along with help text
 * for the current parameter. ShowDeclarations stores the overload list and the parameter index,
 * moves to an overload that has enough parameters, and rebuilds the labels. The counter's
 * prev/next clicks and mouse-downs on the labels or panel cycle through the overloads, wrapping at
 * both ends. Hiding the window resets both indexes to zero. The label text comes from the content
 * generator, and the description labels hide themselves when their text is empty.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using Devart.SytaTor.DeclarationRepository;
using System.Globalization;
using DevExpress.Utils;
using DevExpress.XtraEditors;
using Devart.SytaTor.ZalbeLia;
using System.Collections.Generic;
using Devart.SytaTor;
using System.Drawing;
using Devart.SytaTor.LanguageService;
using System.Drawing.Drawing2D;
using Devart.SytaTor.ZalbeLia.Core.Features.ParameterInfo;

namespace ysxA
{
  internal class ParameterInfoWindow : ysWv
  {
    private Devart.SytaTor.ZalbeLia.ParameterInfoContentGenerator contentGenerator;
    /// <summary>
    /// Set by ShowDeclarations. It stays null until the first call, which is why HasDeclarations
    /// checks for null.
    /// </summary>
    private IList<IDeclaration> declarations;
    /// <summary>
    /// Zero-based index of the overload being shown. The counter displays this value plus one.
    /// </summary>
    private int currentIndex;
    private int parameterIndex;

    private IContainer components;
    internal CustomLabelControl lbFunctionDeclaration;
    internal CustomLabelControl lbFunctionDescription;
    internal CustomLabelControl lbParameterDescription;
    private wsND tableLayoutPanel;
    private CounterControl functionCounter;

    public ParameterInfoWindow(IZalbeLiaWindowHost host, ParameterInfoContentGenerator generator)
      : base(host)
    {
      this.contentGenerator = generator;
      this.InitializeComponent();
    }

    public override Font Font
    {
      get
      {
        return base.Font;
      }
      set
      {
        // The chained assignment gives the counter and the parameter label the same font.
        this.functionCounter.Font = this.lbParameterDescription.Font = value;
        this.lbFunctionDescription.Font = value;
        this.lbFunctionDeclaration.Font = value;
        base.Font = value;
      }
    }

    private bool HasDeclarations
    {
      get
      {
        return this.declarations != null && this.declarations.Count > 0;
      }
    }

    public bool HasMultipleDeclarations
    {
      get
      {
        return this.HasDeclarations && this.declarations.Count > 1;
      }
    }

    protected override void OnVisibleChanged(EventArgs e)
    {
      base.OnVisibleChanged(e);
      if (!this.Visible)
      {
        // Resetting here means the next ShowDeclarations starts from the first overload.
        this.currentIndex = 0;
        this.parameterIndex = 0;
      }
    }

    protected override void OnResize(EventArgs e)
    {
      base.OnResize(e);
      this.Invalidate();
    }

    protected override As8E CreateZalbeLiaWindowAccessibleObject()
    {
      return new zssn(this);
    }

    private int GetParameterCount(IDeclaration declaration)
    {
      ICompositeDeclaration compositeDeclaration = declaration as ICompositeDeclaration;
      if (compositeDeclaration == null)
        return 0;
      // Both ordinary and cursor parameters are counted. A null member list counts as zero.
      IList<IDeclaration> membersByMask = compositeDeclaration.Members.GetMembersByMask(DeclarationType.Parameter | DeclarationType.CursorParameter);
      if (membersByMask != null)
        return membersByMask.Count;
      return 0;
    }

    public void ShowDeclarations(IList<IDeclaration> declarations, int parameterIndex)
    {
      // An empty list would leave no overload to index, so it is refused.
      if (declarations == null || declarations.Count == 0)
        throw new InvalidOperationException();
      // A stale index left over from a longer earlier list is brought back into range.
      if (this.currentIndex >= declarations.Count)
        this.currentIndex = 0;
      this.declarations = declarations;
      this.parameterIndex = parameterIndex;
      // If the current overload has too few parameters to hold parameterIndex (for example, index
      // 2 with only 2 parameters), the loop picks the first overload with more. If no overload has
      // more, the current one stays. An index of 0 never starts the search.
      if (parameterIndex != 0 && this.GetParameterCount(declarations[this.currentIndex]) <= parameterIndex)
      {
        for (int index = 0; index < declarations.Count; ++index)
        {
          if (this.GetParameterCount(declarations[index]) > parameterIndex)
          {
            this.currentIndex = index;
            break;
          }
        }
      }
      this.UpdateContent(true);
    }

    private void ShowNextDeclaration()
    {
      this.SwitchDeclaration(true);
    }

    /// <summary>
    /// Steps one overload and wraps around. With 3 overloads, forward from 2 goes to 0 and backward
    /// from 0 goes to 2. ShowDeclarations must have run first, or declarations is null.
    /// </summary>
    public void SwitchDeclaration(bool directionForward)
    {
      if (directionForward)
      {
        ++this.currentIndex;
        if (this.currentIndex >= this.declarations.Count)
          this.currentIndex = 0;
      }
      else
      {
        --this.currentIndex;
        if (this.currentIndex < 0)
          this.currentIndex = this.declarations.Count - 1;
      }
      this.UpdateContent(false);
    }

    private void UpdateContent(bool invalidateNavigation)
    {
      // Layout is suspended so that setting the three labels resizes the window only once, when
      // the finally block resumes layout.
      this.tableLayoutPanel.SuspendLayout();
      this.SuspendLayout();
      try
      {
        // Counter visibility is recomputed only when a new list arrives. Switching within the same
        // list keeps it as it was.
        if (invalidateNavigation)
          this.functionCounter.Visible = this.HasMultipleDeclarations;
        // The invariant culture keeps the "2 of 3" text the same under every locale.
        this.functionCounter.Text = string.Format((IFormatProvider) CultureInfo.InvariantCulture, "{0} of {1}", (object) (this.currentIndex + 1), (object) this.declarations.Count);
        IDeclaration declaration = this.declarations[this.currentIndex];
        this.gsWN(this.lbFunctionDeclaration, this.contentGenerator.GetDeclarationText(declaration, this.parameterIndex), 0.7);
        this.gsWN(this.lbFunctionDescription, this.contentGenerator.GetFunctionDescription(declaration), 0.7);
        this.gsWN(this.lbParameterDescription, this.contentGenerator.GetParameterDescription(declaration, this.parameterIndex), 0.7);
      }
      finally
      {
        this.tableLayoutPanel.ResumeLayout(true);
        this.ResumeLayout(true);
      }
    }

    private void functionCounter_PrevItemClick(object sender, EventArgs e)
    {
      this.SwitchDeclaration(false);
    }

    private void functionCounter_NextItemClick(object sender, EventArgs e)
    {
      this.ShowNextDeclaration();
    }

    private void control_MouseDown(object sender, MouseEventArgs e)
    {
      this.ShowNextDeclaration();
    }

    private void label_TextChanged(object sender, EventArgs e)
    {
      LabelControl labelControl = sender as LabelControl;
      if (labelControl == null)
        return;
      // Hides a description label whose text is empty so that its table row takes no room.
      labelControl.Visible = !string.IsNullOrEmpty(labelControl.Text);
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing && this.components != null)
        this.components.Dispose();
      base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
      this.tableLayoutPanel = new wsND();
      this.lbFunctionDeclaration = new CustomLabelControl();
      this.lbFunctionDescription = new CustomLabelControl();
      this.lbParameterDescription = new CustomLabelControl();
      this.functionCounter = new CounterControl();
      this.tableLayoutPanel.SuspendLayout();
      this.SuspendLayout();
      this.lbFunctionDeclaration.AllowHtmlString = true;
      this.lbFunctionDeclaration.LookAndFeel.Style = DevExpress.LookAndFeel.LookAndFeelStyle.Office2003;
      this.lbFunctionDeclaration.LookAndFeel.UseWindowsXPTheme = true;
      this.lbFunctionDeclaration.AutoSizeMode = LabelAutoSizeMode.Vertical;
      this.lbFunctionDeclaration.Appearance.TextOptions.WordWrap = WordWrap.NoWrap;
      this.lbFunctionDeclaration.Margin = new Padding(4, 2, 2, 2);
      this.lbFunctionDeclaration.Name = "lbFunctionDeclaration";
      this.lbFunctionDeclaration.MouseDown += new MouseEventHandler(this.control_MouseDown);
      this.lbFunctionDescription.LookAndFeel.Style = DevExpress.LookAndFeel.LookAndFeelStyle.Office2003;
      this.lbFunctionDescription.LookAndFeel.UseWindowsXPTheme = true;
      this.lbFunctionDescription.AutoSizeMode = LabelAutoSizeMode.Vertical;
      this.lbFunctionDescription.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
      this.lbFunctionDescription.Appearance.TextOptions.WordWrap = WordWrap.NoWrap;
      this.lbFunctionDescription.Margin = new Padding(4, 0, 2, 2);
      this.lbFunctionDescription.Name = "lbFunctionDescription";
      this.lbFunctionDescription.Visible = false;
      this.lbFunctionDescription.TextChanged += new EventHandler(this.label_TextChanged);
      this.lbFunctionDescription.MouseDown += new MouseEventHandler(this.control_MouseDown);
      this.lbParameterDescription.AllowHtmlString = true;
      this.lbParameterDescription.LookAndFeel.Style = DevExpress.LookAndFeel.LookAndFeelStyle.Office2003;
      this.lbParameterDescription.LookAndFeel.UseWindowsXPTheme = true;
      this.lbParameterDescription.AutoSizeMode = LabelAutoSizeMode.Vertical;
      this.lbParameterDescription.Appearance.TextOptions.WordWrap = WordWrap.NoWrap;
      this.lbParameterDescription.Margin = new Padding(3, 0, 2, 2);
      this.lbParameterDescription.Name = "lbParameterDescription";
      this.lbParameterDescription.Visible = false;
      this.lbParameterDescription.TextChanged += new EventHandler(this.label_TextChanged);
      this.lbParameterDescription.MouseDown += new MouseEventHandler(this.control_MouseDown);
      this.functionCounter.AutoSize = true;
      this.functionCounter.AutoSizeMode = AutoSizeMode.GrowAndShrink;
      this.functionCounter.Margin = new Padding(4, 2, 2, 0);
      this.functionCounter.Name = "functionCounter";
      this.tableLayoutPanel.SetRowSpan((Control) this.functionCounter, 3);
      this.functionCounter.NextItemClick += new EventHandler(this.functionCounter_NextItemClick);
      this.functionCounter.PrevItemClick += new EventHandler(this.functionCounter_PrevItemClick);
      this.tableLayoutPanel.AutoSize = true;
      this.tableLayoutPanel.AutoSizeMode = AutoSizeMode.GrowAndShrink;
      this.tableLayoutPanel.BackColor = Color.Transparent;
      this.tableLayoutPanel.ColumnCount = 2;
      this.tableLayoutPanel.RowCount = 3;
      this.tableLayoutPanel.ColumnStyles.Add(new ColumnStyle());
      this.tableLayoutPanel.ColumnStyles.Add(new ColumnStyle());
      this.tableLayoutPanel.RowStyles.Add(new RowStyle());
      this.tableLayoutPanel.RowStyles.Add(new RowStyle());
      this.tableLayoutPanel.RowStyles.Add(new RowStyle());
      this.tableLayoutPanel.Controls.Add((Control) this.functionCounter, 0, 0);
      this.tableLayoutPanel.Controls.Add((Control) this.lbFunctionDeclaration, 1, 0);
      this.tableLayoutPanel.Controls.Add((Control) this.lbFunctionDescription, 1, 1);
      this.tableLayoutPanel.Controls.Add((Control) this.lbParameterDescription, 1, 2);
      this.tableLayoutPanel.Dock = DockStyle.Fill;
      this.tableLayoutPanel.Name = "tableLayoutPanel";
      this.tableLayoutPanel.MouseDown += new MouseEventHandler(this.control_MouseDown);
      this.AutoSize = true;
      this.AutoSizeMode = AutoSizeMode.GrowAndShrink;
      this.BackColor = SystemColors.Window;
      this.Controls.Add((Control) this.tableLayoutPanel);
      this.FormBorderStyle = FormBorderStyle.None;
      this.Name = "ParameterInfoWindow";
      this.TopMost = true;
      this.tableLayoutPanel.ResumeLayout(false);
      this.tableLayoutPanel.PerformLayout();
      this.ResumeLayout(false);
      this.PerformLayout();
    }
  }
}
