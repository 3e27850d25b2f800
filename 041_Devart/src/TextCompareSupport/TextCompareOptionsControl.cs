/*
 * Implements the options page for the three comparison highlight colors. LoadToControls picks the
 * light or dark option group by the current style, starts editing it and fills the three ColorEdit
 * editors, using each option's default when the stored value is Color.Empty. ApplyChanges writes
 * the colors back and commits, while DiscardChanges ends the edit without saving. Each editor's
 * ColorChanged handler rebuilds a translucent brush and repaints the preview picture, whose Paint
 * handler overlays those brushes on fixed rectangles of a theme-specific image.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Devart.SytaTor;
using Devart.SytaTor.LanguageService;
using Devart.SytaTor.Resources;
using Devart.SytaTor.Utils;
using Devart.Shell;
using Devart.Shell.Compare;
using Devart.Shell.Controls;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using System.Drawing.Drawing2D;
using Image = System.Drawing.Image;
using Color = System.Drawing.Color;

namespace TextCompareSupport
{
	[TextEditorOptionPageCategory, OptionPage(Id = "InternalTextCompare", Order = 60, Category = "TextEditor", Name = "OptionsForm_TextCompare", Resource = typeof(CommonServicesSR), Feature = "TextCompareControl")]
	internal class TextCompareOptionsControl: BaseOptionsControl
	{
		private LabelControl sourceColorLabel;
		private LabelControl targetColorLabel;
		private LabelControl diffColorLabel;
		private ColorEdit sourceColorEdit;
		private ColorEdit targetColorEdit;
		private ColorEdit diffColorEdit;
		private SimpleButton sourceDefaultButton;
		private SimpleButton targetDefaultButton;
		private SimpleButton diffDefaultButton;
		private TableLayoutPanel layoutPanel;
		private TableLayoutPanel colorsLayoutPanel;
		private PictureEdit previewPicture;
		private ToolTip toolTip;
		private IOptionGroup optionGroup;
		/// <summary>
		/// Defaults of the edited group, read once per load; the Use Default buttons and the
		/// Default display text compare against them.
		/// </summary>
		private Color defaultSourceColor;
		private Color defaultTargetColor;
		private Color defaultModifiedColor;
		/// <summary>
		/// Kept so FinishEditGroup closes the same group StartEditGroup opened, even if the style
		/// changes in between.
		/// </summary>
		private string optionGroupName;
		private Brush modifiedBrush;
		private Brush sourceBrush;
		private Brush targetBrush;
		private System.Drawing.Rectangle modifiedLeftRect;
		private System.Drawing.Rectangle modifiedRightRect;
		private System.Drawing.Rectangle sourceRect;
		private System.Drawing.Rectangle targetRect;
		/// <summary>
		/// False until LoadToControls has filled the editors and again after Dispose, so
		/// PreviewPaint does not draw with brushes that are still null or already disposed.
		/// </summary>
		private bool isPreviewReady;
		private System.ComponentModel.IContainer components;

		public TextCompareOptionsControl()
		{
			InitializeComponent();
			LocalizeControls();
			// Fixed pixel positions on the preview image; both modified rectangles are filled with
			// the same diff brush.
			modifiedLeftRect = new System.Drawing.Rectangle(113, 76, 30, 15);
			modifiedRightRect = new System.Drawing.Rectangle(349, 76, 31, 15);
			sourceRect = new System.Drawing.Rectangle(0, 31, 202, 15);
			targetRect = new System.Drawing.Rectangle(232, 46, 222, 15);
			isPreviewReady = false;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && this.components != null)
			{
				this.components.Dispose();
			}
			if (sourceBrush != null)
			{
				sourceBrush.Dispose();
			}
			if (this.targetBrush != null)
			{
				this.targetBrush.Dispose();
			}
			if (this.modifiedBrush != null)
			{
				this.modifiedBrush.Dispose();
			}
			isPreviewReady = false;
			base.Dispose(disposing);
		}

		public override string HelpKeyword
		{
			get
			{
				return DbHelpKeywords.OptionsSchemaComparison;
			}
		}

		public override void LoadToControls()
		{
			IVisualStyleService visualStyleService = ServiceManager.TryGetService<IVisualStyleService>();
			// These names match the OptionGroup attributes on the light and dark option group
			// classes.
			optionGroupName = visualStyleService.IsDark ? "InternaltextCompareControlDark" : "InternaltextCompareControl";
			optionGroup = ServiceManager.Options.StartEditGroup(optionGroupName);
			defaultSourceColor = (Color)optionGroup.GetDefaultValue<Color>("ColorOnlyInSource");
			defaultTargetColor = (Color)optionGroup.GetDefaultValue<Color>("ColorOnlyInTarget");
			defaultModifiedColor = (Color)optionGroup.GetDefaultValue<Color>("ColorModified");
			sourceColorEdit.Color = SytaTorUtils.GetOptionValue<Color>(optionGroup, "ColorOnlyInSource", default(Color));
			targetColorEdit.Color = SytaTorUtils.GetOptionValue<Color>(optionGroup, "ColorOnlyInTarget", default(Color));
			diffColorEdit.Color = SytaTorUtils.GetOptionValue<Color>(optionGroup, "ColorModified", default(Color));
			// Color.Empty is what the option groups' constructors store, so it marks a color never
			// chosen and is replaced by the group default.
			if (sourceColorEdit.Color == Color.Empty)
			{
				sourceColorEdit.Color = defaultSourceColor;
			}
			if (targetColorEdit.Color == Color.Empty)
			{
				targetColorEdit.Color = defaultTargetColor;
			}
			if (diffColorEdit.Color == Color.Empty)
			{
				diffColorEdit.Color = defaultModifiedColor;
			}
			previewPicture.Image = (Image)(visualStyleService.IsDark ? Resources.comparePictureDark : Resources.comparePicture);
			// Set only after the editors hold their colors, so the refresh paints with the brushes
			// their ColorChanged handlers built.
			isPreviewReady = true;
			previewPicture.Refresh();
		}

		public override void ApplyChanges()
		{
			optionGroup.SetValue("ColorOnlyInSource", (object)sourceColorEdit.Color);
			optionGroup.SetValue("ColorOnlyInTarget", (object)targetColorEdit.Color);
			optionGroup.SetValue("ColorModified", (object)diffColorEdit.Color);
			// Passing true commits the edited values; DiscardChanges passes false for the same
			// group.
			ServiceManager.Options.FinishEditGroup(optionGroupName, true);
		}

		public override void DiscardChanges()
		{
			base.DiscardChanges();
			ServiceManager.Options.FinishEditGroup(optionGroupName, false);
		}

		private void InitializeComponent()
		{
			this.components = (System.ComponentModel.IContainer)new System.ComponentModel.Container();
			this.layoutPanel = new System.Windows.Forms.TableLayoutPanel();
			this.colorsLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
			this.sourceColorLabel = new DevExpress.XtraEditors.LabelControl();
			this.sourceColorEdit = new DevExpress.XtraEditors.ColorEdit();
			this.sourceDefaultButton = new DevExpress.XtraEditors.SimpleButton();
			this.targetColorLabel = new DevExpress.XtraEditors.LabelControl();
			this.targetColorEdit = new DevExpress.XtraEditors.ColorEdit();
			this.targetDefaultButton = new DevExpress.XtraEditors.SimpleButton();
			this.diffColorLabel = new DevExpress.XtraEditors.LabelControl();
			this.diffColorEdit = new DevExpress.XtraEditors.ColorEdit();
			this.diffDefaultButton = new DevExpress.XtraEditors.SimpleButton();
			this.previewPicture = new DevExpress.XtraEditors.PictureEdit();
			this.toolTip = new System.Windows.Forms.ToolTip(this.components);
			this.layoutPanel.SuspendLayout();
			this.colorsLayoutPanel.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.sourceColorEdit)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.sourceColorEdit.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.targetColorEdit)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.targetColorEdit.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.diffColorEdit)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.diffColorEdit.Properties)).BeginInit();
			this.SuspendLayout();
			this.layoutPanel.ColumnCount = 1;
			this.layoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100f));
			this.layoutPanel.Controls.Add((System.Windows.Forms.Control)this.colorsLayoutPanel, 0, 0);
			this.layoutPanel.Controls.Add((System.Windows.Forms.Control)this.previewPicture, 0, 1);
			this.layoutPanel.Dock = System.Windows.Forms.DockStyle.Fill;
			this.layoutPanel.Location = new System.Drawing.Point(0, 0);
			this.layoutPanel.Name = "layoutPanel";
			this.layoutPanel.RowCount = 2;
			this.layoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 90f));
			this.layoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.layoutPanel.Size = new System.Drawing.Size(501, 320);
			this.layoutPanel.TabIndex = 4;
			this.previewPicture.Size = new System.Drawing.Size(448, 108);
			this.previewPicture.Properties.AllowFocused = false;
			this.previewPicture.Properties.ContextMenuStrip = new System.Windows.Forms.ContextMenuStrip();
			this.previewPicture.Paint += new System.Windows.Forms.PaintEventHandler(this.PreviewPaint);
			this.colorsLayoutPanel.ColumnCount = 3;
			this.colorsLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 40f));
			this.colorsLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 30f));
			this.colorsLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 30f));
			this.colorsLayoutPanel.Controls.Add((System.Windows.Forms.Control)this.sourceColorLabel, 0, 0);
			this.colorsLayoutPanel.Controls.Add((System.Windows.Forms.Control)this.sourceColorEdit, 1, 0);
			this.colorsLayoutPanel.Controls.Add((System.Windows.Forms.Control)this.sourceDefaultButton, 2, 0);
			this.colorsLayoutPanel.Controls.Add((System.Windows.Forms.Control)this.targetColorLabel, 0, 1);
			this.colorsLayoutPanel.Controls.Add((System.Windows.Forms.Control)this.targetColorEdit, 1, 1);
			this.colorsLayoutPanel.Controls.Add((System.Windows.Forms.Control)this.targetDefaultButton, 2, 1);
			this.colorsLayoutPanel.Controls.Add((System.Windows.Forms.Control)this.diffColorLabel, 0, 2);
			this.colorsLayoutPanel.Controls.Add((System.Windows.Forms.Control)this.diffColorEdit, 1, 2);
			this.colorsLayoutPanel.Controls.Add((System.Windows.Forms.Control)this.diffDefaultButton, 2, 2);
			this.colorsLayoutPanel.Dock = System.Windows.Forms.DockStyle.Fill;
			this.colorsLayoutPanel.Location = new System.Drawing.Point(0, 21);
			this.colorsLayoutPanel.Margin = new System.Windows.Forms.Padding(0);
			this.colorsLayoutPanel.Name = "colorsLayoutPad";
			this.colorsLayoutPanel.RowCount = 3;
			this.colorsLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.colorsLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.colorsLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.colorsLayoutPanel.Size = new System.Drawing.Size(501, 309);
			this.colorsLayoutPanel.TabIndex = 8;
			this.sourceColorLabel.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Horizontal;
			this.sourceColorLabel.Location = new System.Drawing.Point(8, 0);
			this.sourceColorLabel.Margin = new System.Windows.Forms.Padding(8, 7, 0, 0);
			this.sourceColorLabel.Name = "lbSourceColor";
			this.sourceColorLabel.TabIndex = 0;
			this.sourceColorLabel.Text = "Only In Source Records";
			this.sourceColorEdit.Dock = System.Windows.Forms.DockStyle.Fill;
			this.sourceColorEdit.Name = "cbSourceColor";
			((DevExpress.XtraEditors.Repository.RepositoryItemTextEdit)this.sourceColorEdit.Properties).AllowNullInput = DevExpress.Utils.DefaultBoolean.True;
			((DevExpress.XtraEditors.Repository.RepositoryItemButtonEdit)this.sourceColorEdit.Properties).Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
				new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
			this.sourceColorEdit.TabIndex = 1;
			((DevExpress.XtraEditors.Repository.RepositoryItem)this.sourceColorEdit.Properties).CustomDisplayText += new DevExpress.XtraEditors.Controls.CustomDisplayTextEventHandler(ColorCustomDisplayText);
			this.sourceColorEdit.ColorChanged += new System.EventHandler(this.SourceColorChanged);
			this.sourceDefaultButton.Margin = new System.Windows.Forms.Padding(4, 0, 0, 4);
			this.sourceDefaultButton.Name = "btSourceColor";
			this.sourceDefaultButton.Size = new System.Drawing.Size(75, 23);
			this.sourceDefaultButton.TabIndex = 10;
			this.sourceDefaultButton.Text = "Use Default";
			this.sourceDefaultButton.Click += new System.EventHandler(this.SourceDefaultClick);
			this.targetColorLabel.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Horizontal;
			this.targetColorLabel.Location = new System.Drawing.Point(8, 27);
			this.targetColorLabel.Margin = new System.Windows.Forms.Padding(8, 7, 0, 0);
			this.targetColorLabel.Name = "lbTargetColor";
			this.targetColorLabel.TabIndex = 0;
			this.targetColorLabel.Text = "Only In Target Records";
			this.targetColorEdit.Dock = System.Windows.Forms.DockStyle.Fill;
			this.targetColorEdit.Name = "cbTargetColor";
			((DevExpress.XtraEditors.Repository.RepositoryItemTextEdit)this.targetColorEdit.Properties).AllowNullInput = DevExpress.Utils.DefaultBoolean.True;
			((DevExpress.XtraEditors.Repository.RepositoryItemButtonEdit)this.targetColorEdit.Properties).Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
				new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
			this.targetColorEdit.TabIndex = 11;
			((DevExpress.XtraEditors.Repository.RepositoryItem)this.targetColorEdit.Properties).CustomDisplayText += new DevExpress.XtraEditors.Controls.CustomDisplayTextEventHandler(ColorCustomDisplayText);
			this.targetColorEdit.ColorChanged += new System.EventHandler(this.TargetColorChanged);
			this.targetDefaultButton.Margin = new System.Windows.Forms.Padding(4, 0, 0, 4);
			this.targetDefaultButton.Name = "btTargetColor";
			this.targetDefaultButton.Size = new System.Drawing.Size(75, 23);
			this.targetDefaultButton.TabIndex = 11;
			this.targetDefaultButton.Text = "Use Default";
			this.targetDefaultButton.Click += new System.EventHandler(this.TargetDefaultClick);
			this.diffColorLabel.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Horizontal;
			this.diffColorLabel.Location = new System.Drawing.Point(8, 54);
			this.diffColorLabel.Margin = new System.Windows.Forms.Padding(8, 7, 0, 0);
			this.diffColorLabel.Name = "lbDiffColor";
			this.diffColorLabel.TabIndex = 0;
			this.diffColorLabel.Text = "Different Records";
			this.diffColorEdit.Dock = System.Windows.Forms.DockStyle.Fill;
			this.diffColorEdit.Name = "cbDiffColor";
			((DevExpress.XtraEditors.Repository.RepositoryItemTextEdit)this.diffColorEdit.Properties).AllowNullInput = DevExpress.Utils.DefaultBoolean.True;
			((DevExpress.XtraEditors.Repository.RepositoryItemButtonEdit)this.diffColorEdit.Properties).Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
				new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
			this.diffColorEdit.TabIndex = 12;
			((DevExpress.XtraEditors.Repository.RepositoryItem)this.diffColorEdit.Properties).CustomDisplayText += new DevExpress.XtraEditors.Controls.CustomDisplayTextEventHandler(ColorCustomDisplayText);
			this.diffColorEdit.ColorChanged += new System.EventHandler(this.ModifiedColorChanged);
			this.diffDefaultButton.Margin = new System.Windows.Forms.Padding(4, 0, 0, 4);
			this.diffDefaultButton.Name = "btDiffColor";
			this.diffDefaultButton.Size = new System.Drawing.Size(75, 23);
			this.diffDefaultButton.TabIndex = 12;
			this.diffDefaultButton.Text = "Use Default";
			this.diffDefaultButton.Click += new System.EventHandler(this.ModifiedDefaultClick);
			this.AutoScroll = true;
			this.Controls.Add((System.Windows.Forms.Control)this.layoutPanel);
			this.Name = "TextCompareControlGeneralOptions";
			this.Size = new System.Drawing.Size(501, 330);
			this.layoutPanel.ResumeLayout(false);
			this.layoutPanel.PerformLayout();
			this.colorsLayoutPanel.ResumeLayout(false);
			this.colorsLayoutPanel.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.sourceColorEdit.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.sourceColorEdit)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.targetColorEdit.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.targetColorEdit)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.diffColorEdit.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.diffColorEdit)).EndInit();
			this.ResumeLayout(false);
		}

		private void LocalizeControls()
		{
			sourceColorLabel.Text = CommonServicesRes.TextCompareControlGeneralOptions_lbSourceColor_Text;
			diffColorLabel.Text = CommonServicesRes.TextCompareControlGeneralOptions_lbDiffColor_Text;
			targetColorLabel.Text = CommonServicesRes.TextCompareControlGeneralOptions_lbTargetColor_Text;
			sourceDefaultButton.Text = CommonServicesRes.TextCompareControlGeneralOptions_btSourceColor_Text;
			targetDefaultButton.Text = CommonServicesRes.TextCompareControlGeneralOptions_btTargetColor_Text;
			diffDefaultButton.Text = CommonServicesRes.TextCompareControlGeneralOptions_btDiffColor_Text;
		}

		private static Color FindKnownColor(int argb)
		{
			// Returns the first KnownColor whose ARGB equals the argument, so a named color comes
			// back with its name; if none matches, a plain unnamed color with that ARGB is
			// returned.
			foreach (object obj in Enum.GetValues(typeof(KnownColor)))
			{
				KnownColor knownColor = (KnownColor)obj;
				Color result = Color.FromKnownColor(knownColor);
				if (argb == result.ToArgb())
				{
					return result;
				}
			}
			return Color.FromArgb(argb);
		}

		private void SourceColorChanged(object sender, EventArgs e)
		{
			if (sourceBrush != null)
			{
				sourceBrush.Dispose();
			}
			// Alpha 65 of 255 makes the overlay translucent so the preview image shows through;
			// the source and modified brushes also pass through TransformToMergedBlockColor, while
			// the target brush does not.
			sourceBrush = new SolidBrush(DefaultColors.TransformToMergedBlockColor((Color.FromArgb(65, sourceColorEdit.Color))));
			previewPicture.Refresh();
		}

		private void TargetColorChanged(object sender, EventArgs e)
		{
			if (targetBrush != null)
			{
				targetBrush.Dispose();
			}
			targetBrush = new SolidBrush(Color.FromArgb(65, targetColorEdit.Color));
			previewPicture.Refresh();
		}

		private void ModifiedColorChanged(object sender, EventArgs e)
		{
			if (modifiedBrush != null)
			{
				this.modifiedBrush.Dispose();
			}
			modifiedBrush = new SolidBrush(DefaultColors.TransformToMergedBlockColor((Color.FromArgb(65, diffColorEdit.Color))));
			previewPicture.Refresh();
		}

		private void PreviewPaint(object sender, System.Windows.Forms.PaintEventArgs e)
		{
			// Before load the brushes are null, so nothing is filled and only the plain image
			// shows.
			if (isPreviewReady)
			{
				e.Graphics.FillRectangle(modifiedBrush, modifiedLeftRect);
				e.Graphics.FillRectangle(modifiedBrush, modifiedRightRect);
				e.Graphics.FillRectangle(sourceBrush, sourceRect);
				e.Graphics.FillRectangle(targetBrush, targetRect);
			}
		}

		private void SourceDefaultClick(object sender, EventArgs e)
		{
			sourceColorEdit.Color = defaultSourceColor;
		}

		private void TargetDefaultClick(object sender, EventArgs e)
		{
			targetColorEdit.Color = defaultTargetColor;
		}

		private void ModifiedDefaultClick(object sender, EventArgs e)
		{
			diffColorEdit.Color = defaultModifiedColor;
		}

		private void ColorCustomDisplayText(object sender, CustomDisplayTextEventArgs e)
		{
			if (!(e.Value is Color))
			{
				return;
			}
			Color color = (Color) e.Value;
			// Shows Default only when the editor's color equals that editor's own default; for
			// example, a target color equal to the source default is still shown as a color.
			if ((sender == sourceColorEdit && color == defaultSourceColor) || (sender == targetColorEdit && color == defaultTargetColor) || (sender == diffColorEdit && color == defaultModifiedColor))
			{
				e.DisplayText = "Default";
			}
		}
	}
}
