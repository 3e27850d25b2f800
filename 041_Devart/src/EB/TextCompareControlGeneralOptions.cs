/*
 * Provides an options page for editing five text-compare colors: removed line, added line, removed
 * block highlight, added block highlight and selected line. LoadToControls opens an option edit
 * group and LoadColors fills five ColorEdit editors from it, falling back to the group's default
 * values. While the page is open, each editor's ColorChanged handler copies its color into
 * pnSample, and each "Use Default" button puts the stored default back into its editor.
 * ApplyChanges writes the five colors into the group and commits it, while DiscardChanges closes
 * it without committing, so one of them must follow LoadToControls.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using Devart.SytaTor;
using Devart.SytaTor.Utils;
using Devart.Shell;
using Devart.Shell.Controls;

namespace EB
{
    /// <summary>
    /// The attributes carry the page id, resource type, name key, feature, order and category that
    /// the options framework reads for this page.
    /// </summary>
    [TextEditorOptionPageCategory]
    [OptionPage(
        Id = "InternalTextCompare",
        Resource = typeof(Devart.SytaTor.CommonServicesSR),
        Name = "OptionsForm_TextCompare",
        Feature = "TextCompareControlColors",
        Order = 60,
        Category = "TextEditor")]
    internal class TextCompareControlGeneralOptions : BaseOptionsControl
    {
        private LabelControl lbRemovedColor;
        private LabelControl lbAddedColor;
        private LabelControl lbRemovedHighlightColor;
        private LabelControl lbColors;
        private LabelControl lbSelectionColor;
        private LabelControl lbAddedHighlightColor;
        private LabelControl lbSample;
        private ColorEdit cbRemovedColor;
        private ColorEdit cbAddedColor;
        private ColorEdit cbRemovedHighlightColor;
        private ColorEdit cbAddedHighlightColor;
        private ColorEdit cbSelectionColor;
        private SimpleButton btRemovedColor;
        private SimpleButton btAddedColor;
        private SimpleButton btRemovedHighlightColor;
        private SimpleButton btAddedHighlightColor;
        private SimpleButton btSelectionColor;
        private TableLayoutPanel layoutPanel;
        private TableLayoutPanel colorsLayoutPanel;
        private ToolTip toolTip;
        /// <summary>
        /// Edit group opened by LoadToControls; every read and write of a color goes through it
        /// until ApplyChanges or DiscardChanges closes it.
        /// </summary>
        private IOptionGroup optionGroup;
        /// <summary>
        /// Defaults read from the option group by LoadColors, used as the fallback for empty
        /// values, by the reset buttons and by ColorEdit_CustomDisplayText.
        /// </summary>
        private Color defaultAddedColor;
        private Color defaultRemovedColor;
        private Color defaultRemovedHighlightColor;
        private Color defaultAddedHighlightColor;
        private Color defaultSelectionColor;
        /// <summary>
        /// The group name must be the same in StartEditGroup and FinishEditGroup, so it is kept
        /// here between load and apply or discard.
        /// </summary>
        private string groupName;
        private aBw pnSample;
        /// <summary>
        /// Handle returned for the visual style subscription, kept so Dispose can release it with
        /// the control.
        /// </summary>
        private IDisposable visualStyleSubscription;
        private System.ComponentModel.IContainer components;

        public TextCompareControlGeneralOptions()
        {
            InitializeComponent();
            LocalizeComponent();
            // The two callbacks attach and detach the StyleChanged handler on the visual style
            // service.
            visualStyleSubscription = ServiceManager.DoWhenServiceCreated<IVisualStyleService>(SubscribeToVisualStyle, UnsubscribeFromVisualStyle);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                components?.Dispose();
                components = null;

                // Releases the visual style subscription along with the designer components.
                visualStyleSubscription.Dispose();
            }

            base.Dispose(disposing);
        }

        public override string HelpKeyword
        {
            get { return DbHelpKeywords.OptionsSchemaComparison; }
        }

        public override void LoadToControls()
        {
            groupName = "InternaltextCompareControl";
            // Starts an edit session for the group; the session stays open until ApplyChanges or
            // DiscardChanges passes the same name to FinishEditGroup.
            optionGroup = ServiceManager.Options.StartEditGroup(groupName);

            LoadColors();
        }

        /// <summary>
        /// Reads from optionGroup, so LoadToControls must have opened the group before this runs.
        /// </summary>
        private void LoadColors()
        {
            defaultAddedColor = optionGroup.GetDefaultValue<Color>("ColorAddedLine");
            defaultRemovedColor = optionGroup.GetDefaultValue<Color>("ColorRemovedLine");
            defaultRemovedHighlightColor = optionGroup.GetDefaultValue<Color>("ColorRemovedBlockHighlight");
            defaultAddedHighlightColor = optionGroup.GetDefaultValue<Color>("ColorAddedBlockHighlight");
            defaultSelectionColor = optionGroup.GetDefaultValue<Color>("ColorSelectedLine");
            cbRemovedColor.Color = SytaTorUtils.GetOptionValue<Color>(optionGroup, "ColorRemovedLine");
            cbAddedColor.Color = SytaTorUtils.GetOptionValue<Color>(optionGroup, "ColorAddedLine");
            cbRemovedHighlightColor.Color = SytaTorUtils.GetOptionValue<Color>(optionGroup, "ColorRemovedBlockHighlight");
            cbAddedHighlightColor.Color = SytaTorUtils.GetOptionValue<Color>(optionGroup, "ColorAddedBlockHighlight");
            cbSelectionColor.Color = SytaTorUtils.GetOptionValue<Color>(optionGroup, "ColorSelectedLine");
            // A stored value of Color.Empty means no color is set. For example, if
            // "ColorRemovedLine" holds Color.Empty, the editor gets defaultRemovedColor instead.
            if (cbRemovedColor.Color == Color.Empty)
            {
                cbRemovedColor.Color = defaultRemovedColor;
            }
            if (cbAddedColor.Color == Color.Empty)
            {
                cbAddedColor.Color = defaultAddedColor;
            }
            if (cbRemovedHighlightColor.Color == Color.Empty)
            {
                cbRemovedHighlightColor.Color = defaultRemovedHighlightColor;
            }
            if (cbAddedHighlightColor.Color == Color.Empty)
            {
                cbAddedHighlightColor.Color = defaultAddedHighlightColor;
            }
            if (cbSelectionColor.Color == Color.Empty)
            {
                cbSelectionColor.Color = defaultSelectionColor;
            }
        }

        /// <summary>
        /// All five SetValue calls must come before FinishEditGroup, because passing true commits
        /// the edit group under groupName.
        /// </summary>
        public override void ApplyChanges()
        {
            optionGroup.SetValue("ColorAddedLine", cbAddedColor.Color);
            optionGroup.SetValue("ColorRemovedLine", cbRemovedColor.Color);
            optionGroup.SetValue("ColorRemovedBlockHighlight", cbRemovedHighlightColor.Color);
            optionGroup.SetValue("ColorAddedBlockHighlight", cbAddedHighlightColor.Color);
            optionGroup.SetValue("ColorSelectedLine", cbSelectionColor.Color);
            ServiceManager.Options.FinishEditGroup(groupName, true);
        }

        public override void DiscardChanges()
        {
            base.DiscardChanges();
            // Passing false ends the edit session without committing the values.
            ServiceManager.Options.FinishEditGroup(groupName, false);
        }

        /// <summary>
        /// Builds a one-column table with four rows: the Colors heading, a 5x3 grid of label, color
        /// editor and reset button, the Sample heading and pnSample. The grid rows are removed
        /// line, added line, removed block, added block and selected line. Every editor starts at
        /// Color.Empty, accepts null input and is wired to ColorEdit_CustomDisplayText and its own
        /// ColorChanged handler.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            layoutPanel = new TableLayoutPanel();
            lbColors = new LabelControl();
            colorsLayoutPanel = new TableLayoutPanel();
            lbSelectionColor = new LabelControl();
            lbAddedHighlightColor = new LabelControl();
            lbRemovedColor = new LabelControl();
            cbRemovedColor = new ColorEdit();
            btRemovedColor = new SimpleButton();
            lbAddedColor = new LabelControl();
            cbAddedColor = new ColorEdit();
            btAddedColor = new SimpleButton();
            lbRemovedHighlightColor = new LabelControl();
            cbRemovedHighlightColor = new ColorEdit();
            btRemovedHighlightColor = new SimpleButton();
            cbAddedHighlightColor = new ColorEdit();
            cbSelectionColor = new ColorEdit();
            btAddedHighlightColor = new SimpleButton();
            btSelectionColor = new SimpleButton();
            pnSample = new aBw();
            lbSample = new LabelControl();
            toolTip = new ToolTip(components);
            layoutPanel.SuspendLayout();
            colorsLayoutPanel.SuspendLayout();
            ((ISupportInitialize)cbRemovedColor).BeginInit();
            ((ISupportInitialize)cbRemovedColor.Properties).BeginInit();
            ((ISupportInitialize)cbAddedColor).BeginInit();
            ((ISupportInitialize)cbAddedColor.Properties).BeginInit();
            ((ISupportInitialize)cbRemovedHighlightColor).BeginInit();
            ((ISupportInitialize)cbRemovedHighlightColor.Properties).BeginInit();
            ((ISupportInitialize)cbAddedHighlightColor).BeginInit();
            ((ISupportInitialize)cbAddedHighlightColor.Properties).BeginInit();
            ((ISupportInitialize)cbSelectionColor).BeginInit();
            ((ISupportInitialize)cbSelectionColor.Properties).BeginInit();
            SuspendLayout();
            // 
            // layoutPanel
            // 
            layoutPanel.ColumnCount = 1;
            layoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            layoutPanel.Controls.Add(lbColors, 0, 0);
            layoutPanel.Controls.Add(colorsLayoutPanel, 0, 1);
            layoutPanel.Controls.Add(pnSample, 0, 3);
            layoutPanel.Controls.Add(lbSample, 0, 2);
            layoutPanel.Dock = DockStyle.Fill;
            layoutPanel.Location = new System.Drawing.Point(0, 0);
            layoutPanel.Name = "layoutPanel";
            layoutPanel.RowCount = 4;
            layoutPanel.RowStyles.Add(new RowStyle());
            layoutPanel.RowStyles.Add(new RowStyle());
            layoutPanel.RowStyles.Add(new RowStyle());
            layoutPanel.RowStyles.Add(new RowStyle());
            layoutPanel.Size = new System.Drawing.Size(501, 330);
            layoutPanel.TabIndex = 4;
            // 
            // lbColors
            // 
            lbColors.AllowHtmlString = true;
            lbColors.AutoSizeMode = LabelAutoSizeMode.Vertical;
            lbColors.LineVisible = true;
            lbColors.Location = new Point(0, 0);
            lbColors.Margin = new Padding(0, 0, 0, 8);
            lbColors.Name = "lbColors";
            lbColors.Size = new Size(501, 13);
            lbColors.TabIndex = 0;
            lbColors.Text = "<b>Colors</b>";
            // 
            // colorsLayoutPad
            // 
            colorsLayoutPanel.AutoSize = true;
            colorsLayoutPanel.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            colorsLayoutPanel.ColumnCount = 3;
            colorsLayoutPanel.ColumnStyles.Add(new ColumnStyle());
            colorsLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            colorsLayoutPanel.ColumnStyles.Add(new ColumnStyle());
            colorsLayoutPanel.Controls.Add(lbSelectionColor, 0, 4);
            colorsLayoutPanel.Controls.Add(lbAddedHighlightColor, 0, 3);
            colorsLayoutPanel.Controls.Add(lbRemovedColor, 0, 0);
            colorsLayoutPanel.Controls.Add(cbRemovedColor, 1, 0);
            colorsLayoutPanel.Controls.Add(btRemovedColor, 2, 0);
            colorsLayoutPanel.Controls.Add(lbAddedColor, 0, 1);
            colorsLayoutPanel.Controls.Add(cbAddedColor, 1, 1);
            colorsLayoutPanel.Controls.Add(btAddedColor, 2, 1);
            colorsLayoutPanel.Controls.Add(lbRemovedHighlightColor, 0, 2);
            colorsLayoutPanel.Controls.Add(cbRemovedHighlightColor, 1, 2);
            colorsLayoutPanel.Controls.Add(btRemovedHighlightColor, 2, 2);
            colorsLayoutPanel.Controls.Add(cbAddedHighlightColor, 1, 3);
            colorsLayoutPanel.Controls.Add(cbSelectionColor, 1, 4);
            colorsLayoutPanel.Controls.Add(btAddedHighlightColor, 2, 3);
            colorsLayoutPanel.Controls.Add(btSelectionColor, 2, 4);
            colorsLayoutPanel.Dock = DockStyle.Fill;
            colorsLayoutPanel.Location = new Point(8, 21);
            colorsLayoutPanel.Margin = new Padding(8, 0, 0, 0);
            colorsLayoutPanel.Name = "colorsLayoutPad";
            colorsLayoutPanel.RowCount = 5;
            colorsLayoutPanel.RowStyles.Add(new RowStyle());
            colorsLayoutPanel.RowStyles.Add(new RowStyle());
            colorsLayoutPanel.RowStyles.Add(new RowStyle());
            colorsLayoutPanel.RowStyles.Add(new RowStyle());
            colorsLayoutPanel.RowStyles.Add(new RowStyle());
            colorsLayoutPanel.Size = new Size(493, 132);
            colorsLayoutPanel.TabIndex = 8;
            // 
            // lbSelectionColor
            // 
            lbSelectionColor.Anchor = AnchorStyles.Left;
            lbSelectionColor.AutoSizeMode = LabelAutoSizeMode.Horizontal;
            lbSelectionColor.Location = new Point(0, 115);
            lbSelectionColor.Margin = new Padding(0);
            lbSelectionColor.Name = "lbSelectionColor";
            lbSelectionColor.Size = new Size(64, 13);
            lbSelectionColor.TabIndex = 12;
            lbSelectionColor.Text = "&Selected line:";
            // 
            // lbAddedHighlightColor
            // 
            lbAddedHighlightColor.Anchor = AnchorStyles.Left;
            lbAddedHighlightColor.AutoSizeMode = LabelAutoSizeMode.Horizontal;
            lbAddedHighlightColor.Location = new Point(0, 87);
            lbAddedHighlightColor.Margin = new Padding(0, 0, 0, 8);
            lbAddedHighlightColor.Name = "lbAddedHighlightColor";
            lbAddedHighlightColor.Size = new Size(119, 13);
            lbAddedHighlightColor.TabIndex = 9;
            lbAddedHighlightColor.Text = "&Added block highlighting:";
            // 
            // lbRemovedColor
            // 
            lbRemovedColor.Anchor = AnchorStyles.Left;
            lbRemovedColor.AutoSizeMode = LabelAutoSizeMode.Horizontal;
            lbRemovedColor.Location = new Point(0, 3);
            lbRemovedColor.Margin = new Padding(0, 0, 0, 8);
            lbRemovedColor.Name = "lbRemovedColor";
            lbRemovedColor.Size = new Size(68, 13);
            lbRemovedColor.TabIndex = 0;
            lbRemovedColor.Text = "&Removed line:";
            // 
            // cbRemovedColor
            // 
            cbRemovedColor.Dock = DockStyle.Fill;
            cbRemovedColor.EditValue = Color.Empty;
            cbRemovedColor.Location = new Point(137, 0);
            cbRemovedColor.Margin = new Padding(4, 0, 0, 8);
            cbRemovedColor.Name = "cbRemovedColor";
            cbRemovedColor.Properties.AllowNullInput = DevExpress.Utils.DefaultBoolean.True;
            cbRemovedColor.Properties.Buttons.AddRange(new[] { new EditorButton(ButtonPredefines.DropDown) });
            cbRemovedColor.Properties.CustomDisplayText += ColorEdit_CustomDisplayText;
            cbRemovedColor.Size = new Size(277, 20);
            cbRemovedColor.TabIndex = 1;
            cbRemovedColor.ColorChanged += cbRemovedColor_ColorChanged;
            // 
            // btRemovedColor
            // 
            btRemovedColor.Location = new Point(418, 0);
            btRemovedColor.Margin = new Padding(4, 0, 0, 8);
            btRemovedColor.Name = "btRemovedColor";
            btRemovedColor.Size = new Size(85, 20);
            btRemovedColor.TabIndex = 2;
            btRemovedColor.Text = "Use &Default";
            btRemovedColor.Click += btRemovedColor_Click;
            // 
            // lbAddedColor
            // 
            lbAddedColor.Anchor = AnchorStyles.Left;
            lbAddedColor.AutoSizeMode = LabelAutoSizeMode.Horizontal;
            lbAddedColor.Location = new Point(0, 31);
            lbAddedColor.Margin = new Padding(0, 0, 0, 8);
            lbAddedColor.Name = "lbAddedColor";
            lbAddedColor.Size = new Size(54, 13);
            lbAddedColor.TabIndex = 3;
            lbAddedColor.Text = "&Added line:";
            // 
            // cbAddedColor
            // 
            cbAddedColor.Dock = DockStyle.Fill;
            cbAddedColor.EditValue = Color.Empty;
            cbAddedColor.Location = new Point(137, 28);
            cbAddedColor.Margin = new Padding(4, 0, 0, 8);
            cbAddedColor.Name = "cbAddedColor";
            cbAddedColor.Properties.AllowNullInput = DevExpress.Utils.DefaultBoolean.True;
            cbAddedColor.Properties.Buttons.AddRange(new[] { new EditorButton(ButtonPredefines.DropDown) });
            cbAddedColor.Properties.CustomDisplayText += ColorEdit_CustomDisplayText;
            cbAddedColor.Size = new Size(277, 20);
            cbAddedColor.TabIndex = 4;
            cbAddedColor.ColorChanged += cbAddedColor_ColorChanged;
            // 
            // btAddedColor
            // 
            btAddedColor.Location = new Point(418, 28);
            btAddedColor.Margin = new Padding(4, 0, 0, 8);
            btAddedColor.Name = "btAddedColor";
            btAddedColor.Size = new Size(85, 20);
            btAddedColor.TabIndex = 5;
            btAddedColor.Text = "Use &Default";
            btAddedColor.Click += btAddedColor_Click;
            // 
            // lbRemovedHighlightColor
            // 
            lbRemovedHighlightColor.Anchor = AnchorStyles.Left;
            lbRemovedHighlightColor.AutoSizeMode = LabelAutoSizeMode.Horizontal;
            lbRemovedHighlightColor.Location = new Point(0, 59);
            lbRemovedHighlightColor.Margin = new Padding(0, 0, 0, 8);
            lbRemovedHighlightColor.Name = "lbRemovedHighlightColor";
            lbRemovedHighlightColor.Size = new Size(133, 13);
            lbRemovedHighlightColor.TabIndex = 6;
            lbRemovedHighlightColor.Text = "&Removed block highlighting:";
            // 
            // cbRemovedHighlightColor
            // 
            cbRemovedHighlightColor.Dock = DockStyle.Fill;
            cbRemovedHighlightColor.EditValue = Color.Empty;
            cbRemovedHighlightColor.Location = new Point(137, 56);
            cbRemovedHighlightColor.Margin = new Padding(4, 0, 0, 8);
            cbRemovedHighlightColor.Name = "cbRemovedHighlightColor";
            cbRemovedHighlightColor.Properties.AllowNullInput = DevExpress.Utils.DefaultBoolean.True;
            cbRemovedHighlightColor.Properties.Buttons.AddRange(new[] { new EditorButton(ButtonPredefines.DropDown) });
            cbRemovedHighlightColor.Properties.CustomDisplayText += ColorEdit_CustomDisplayText;
            cbRemovedHighlightColor.Size = new Size(277, 20);
            cbRemovedHighlightColor.TabIndex = 7;
            cbRemovedHighlightColor.ColorChanged += cbRemovedHighlightColor_ColorChanged;
            // 
            // btRemovedHighlightColor
            // 
            btRemovedHighlightColor.Location = new Point(418, 56);
            btRemovedHighlightColor.Margin = new Padding(4, 0, 0, 0);
            btRemovedHighlightColor.Name = "btRemovedHighlightColor";
            btRemovedHighlightColor.Size = new Size(85, 20);
            btRemovedHighlightColor.TabIndex = 8;
            btRemovedHighlightColor.Text = "Use &Default";
            btRemovedHighlightColor.Click += btRemovedHighlightColor_Click;
            // 
            // cbAddedHighlightColor
            // 
            cbAddedHighlightColor.Dock = DockStyle.Fill;
            cbAddedHighlightColor.EditValue = Color.Empty;
            cbAddedHighlightColor.Location = new Point(137, 84);
            cbAddedHighlightColor.Margin = new Padding(4, 0, 0, 8);
            cbAddedHighlightColor.Name = "cbAddedHighlightColor";
            cbAddedHighlightColor.Properties.AllowNullInput = DevExpress.Utils.DefaultBoolean.True;
            cbAddedHighlightColor.Properties.Buttons.AddRange(new[] { new EditorButton(ButtonPredefines.DropDown) });
            cbAddedHighlightColor.Properties.CustomDisplayText += ColorEdit_CustomDisplayText;
            cbAddedHighlightColor.Size = new Size(277, 20);
            cbAddedHighlightColor.TabIndex = 10;
            cbAddedHighlightColor.ColorChanged += cbAddedHighlightColor_ColorChanged;
            // 
            // cbSelectionColor
            // 
            cbSelectionColor.Dock = DockStyle.Fill;
            cbSelectionColor.EditValue = Color.Empty;
            cbSelectionColor.Location = new Point(137, 112);
            cbSelectionColor.Margin = new Padding(4, 0, 0, 0);
            cbSelectionColor.Name = "cbSelectionColor";
            cbSelectionColor.Properties.AllowNullInput = DevExpress.Utils.DefaultBoolean.True;
            cbSelectionColor.Properties.Buttons.AddRange(new[] { new EditorButton(ButtonPredefines.DropDown) });
            cbSelectionColor.Properties.CustomDisplayText += ColorEdit_CustomDisplayText;
            cbSelectionColor.Size = new Size(277, 20);
            cbSelectionColor.TabIndex = 13;
            cbSelectionColor.ColorChanged += cbSelectionColor_ColorChanged;
            // 
            // btAddedHighlightColor
            // 
            btAddedHighlightColor.Location = new Point(418, 84);
            btAddedHighlightColor.Margin = new Padding(4, 0, 0, 0);
            btAddedHighlightColor.Name = "btAddedHighlightColor";
            btAddedHighlightColor.Size = new Size(85, 20);
            btAddedHighlightColor.TabIndex = 11;
            btAddedHighlightColor.Text = "Use &Default";
            btAddedHighlightColor.Click += btAddedHighlightColor_Click;
            // 
            // btSelectionColor
            // 
            btSelectionColor.Location = new Point(418, 112);
            btSelectionColor.Margin = new Padding(4, 0, 0, 0);
            btSelectionColor.Name = "btSelectionColor";
            btSelectionColor.Size = new Size(85, 20);
            btSelectionColor.TabIndex = 14;
            btSelectionColor.Text = "Use &Default";
            btSelectionColor.Click += btSelectionColor_Click;
            // 
            // pnSample
            // 
            pnSample.AutoScroll = true;
            pnSample.Dock = DockStyle.Fill;
            pnSample.Location = new Point(8, 190);
            pnSample.Margin = new Padding(8, 0, 0, 8);
            pnSample.Name = "pnSample";
            pnSample.Size = new Size(493, 150);
            pnSample.TabIndex = 15;
            pnSample.UseCustomActiveControlTracking = false;
            // 
            // lbSample
            // 
            lbSample.AllowHtmlString = true;
            lbSample.AutoSizeMode = LabelAutoSizeMode.Vertical;
            lbSample.LineVisible = true;
            lbSample.Location = new Point(0, 169);
            lbSample.Margin = new Padding(0, 16, 0, 8);
            lbSample.Name = "lbSample";
            lbSample.Size = new Size(501, 13);
            lbSample.TabIndex = 0;
            lbSample.Text = "<b>Sample</b>";
            // 
            // TextCompareControlGeneralOptions
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            AutoScroll = true;
            Controls.Add(layoutPanel);
            Margin = new Padding(0);
            Name = "TextCompareControlGeneralOptions";
            Size = new System.Drawing.Size(501, 330);
            layoutPanel.ResumeLayout(false);
            layoutPanel.PerformLayout();
            colorsLayoutPanel.ResumeLayout(false);
            colorsLayoutPanel.PerformLayout();
            ((ISupportInitialize)cbRemovedColor.Properties).EndInit();
            ((ISupportInitialize)cbRemovedColor).EndInit();
            ((ISupportInitialize)cbAddedColor.Properties).EndInit();
            ((ISupportInitialize)cbAddedColor).EndInit();
            ((ISupportInitialize)cbRemovedHighlightColor.Properties).EndInit();
            ((ISupportInitialize)cbRemovedHighlightColor).EndInit();
            ((ISupportInitialize)cbAddedHighlightColor.Properties).EndInit();
            ((ISupportInitialize)cbAddedHighlightColor).EndInit();
            ((ISupportInitialize)cbSelectionColor.Properties).EndInit();
            ((ISupportInitialize)cbSelectionColor).EndInit();
            ResumeLayout(false);

        }

        /// <summary>
        /// Replaces the texts set in InitializeComponent with resource strings, so it must run
        /// after InitializeComponent or the designer texts would remain.
        /// </summary>
        private void LocalizeComponent()
        {
            lbColors.Text = TextCompareRes.TextCompareControlGeneralOptions_lbColors_Text;
            lbSelectionColor.Text = TextCompareRes.TextCompareControlGeneralOptions_lbSelectionColor_Text;
            lbAddedHighlightColor.Text = TextCompareRes.TextCompareControlGeneralOptions_lbAddedHighlightColor_Text;
            lbRemovedColor.Text = TextCompareRes.TextCompareControlGeneralOptions_lbRemovedColor_Text;
            btRemovedColor.Text = TextCompareRes.TextCompareControlGeneralOptions_btRemovedColor_Text;
            lbAddedColor.Text = TextCompareRes.TextCompareControlGeneralOptions_lbAddedColor_Text;
            btAddedColor.Text = TextCompareRes.TextCompareControlGeneralOptions_btAddedColor_Text;
            lbRemovedHighlightColor.Text = TextCompareRes.TextCompareControlGeneralOptions_lbRemovedHighlightColor_Text;
            btRemovedHighlightColor.Text = TextCompareRes.TextCompareControlGeneralOptions_btRemovedHighlightColor_Text;
            btAddedHighlightColor.Text = TextCompareRes.TextCompareControlGeneralOptions_btAddedHighlightColor_Text;
            btSelectionColor.Text = TextCompareRes.TextCompareControlGeneralOptions_btSelectionColor_Text;
            lbSample.Text = TextCompareRes.TextCompareControlGeneralOptions_lbSample_Text;
        }

        /// <summary>
        /// Each ColorChanged handler copies its editor's color into one matching pnSample property,
        /// so pnSample follows every color the editors report.
        /// </summary>
        private void cbRemovedColor_ColorChanged(object sender, EventArgs e)
        {
            pnSample.fCH = cbRemovedColor.Color;
        }

        private void cbAddedColor_ColorChanged(object sender, EventArgs e)
        {
            pnSample.hCG = cbAddedColor.Color;
        }

        private void cbRemovedHighlightColor_ColorChanged(object sender, EventArgs e)
        {
            pnSample.HCU = cbRemovedHighlightColor.Color;
        }

        private void cbAddedHighlightColor_ColorChanged(object sender, EventArgs e)
        {
            pnSample.lC1 = cbAddedHighlightColor.Color;
        }

        private void cbSelectionColor_ColorChanged(object sender, EventArgs e)
        {
            pnSample.yCq = cbSelectionColor.Color;
        }

        /// <summary>
        /// Each reset button puts back the default read by LoadColors; ColorEdit_CustomDisplayText
        /// then shows that editor's value as "Default".
        /// </summary>
        private void btRemovedColor_Click(object sender, EventArgs e)
        {
            cbRemovedColor.Color = defaultRemovedColor;
        }

        private void btAddedColor_Click(object sender, EventArgs e)
        {
            cbAddedColor.Color = defaultAddedColor;
        }

        private void btRemovedHighlightColor_Click(object sender, EventArgs e)
        {
            cbRemovedHighlightColor.Color = defaultRemovedHighlightColor;
        }

        private void btAddedHighlightColor_Click(object sender, EventArgs e)
        {
            cbAddedHighlightColor.Color = defaultAddedHighlightColor;
        }

        private void btSelectionColor_Click(object sender, EventArgs e)
        {
            cbSelectionColor.Color = defaultSelectionColor;
        }

        /// <summary>
        /// Shares one handler among all five editors and uses sender to decide which default to
        /// compare against.
        /// </summary>
        private void ColorEdit_CustomDisplayText(object sender, CustomDisplayTextEventArgs e)
        {
            // A value that is not a Color, such as null when the editor is cleared, keeps the
            // editor's normal display text.
            if (!(e.Value is Color))
            {
                return;
            }
            Color color = (Color)e.Value;

            // Color equality also compares name and state, so a color with the same ARGB value but
            // created differently from the default does not display as "Default".
            if (sender == cbRemovedColor && color == defaultRemovedColor ||
                sender == cbAddedColor && color == defaultAddedColor ||
                sender == cbRemovedHighlightColor && color == defaultRemovedHighlightColor ||
                sender == cbAddedHighlightColor && color == defaultAddedHighlightColor ||
                sender == cbSelectionColor && color == defaultSelectionColor)
            {
                e.DisplayText = "Default";
            }
        }
        /// <summary>
        /// A visual style change reloads both the defaults and the current values from the edit
        /// group, so any color chosen in an editor but not yet applied is replaced.
        /// </summary>
        private void VisualStyleService_StyleChanged(object sender, EventArgs e)
        {
            LoadColors();
        }

        private void SubscribeToVisualStyle(IVisualStyleService service)
        {
            service.StyleChanged += VisualStyleService_StyleChanged;
        }

        private void UnsubscribeFromVisualStyle(IVisualStyleService service)
        {
            service.StyleChanged -= VisualStyleService_StyleChanged;
        }
    }
}
