/*
 * Shows a dialog that tells the user a new version is available and offers update, buy and
 * ask-later choices. The constructor builds the controls, swaps in localized texts, then binds
 * labels and buttons to an UpdateFormViewModel and gives the view model a back reference to the
 * form. Button and hyperlink clicks only forward to the view model's commands. The image box
 * paints a rounded badge with the view model's NewVersion text over its background image, using a
 * green color and an 11-point font the form creates and later disposes.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraEditors;
using Devart.Shell;
using Devart.Shell.Common.Utils;

namespace Devart.Shell
{
  internal class UpdateForm : XtraForm
  {
    private UpdateFormViewModel _viewModel;
    private Color _lightBackground;
    private Font _lightFont;
    private System.ComponentModel.IContainer components;
    private System.Windows.Forms.PictureBox pbLogo;
    private System.Windows.Forms.TableLayoutPanel tlpButtons;
    private DevExpress.XtraEditors.SimpleButton btnAskLater;
    private DevExpress.XtraEditors.SimpleButton btnUpdate;
    private Devart.Shell.Controls.AutoSizeSimpleButton btnActivate;
    private System.Windows.Forms.TableLayoutPanel tlpLayout;
    private DevExpress.XtraEditors.LabelControl lbDaysLabel;
    private DevExpress.XtraEditors.LabelControl lbSubscription;
    private DevExpress.XtraEditors.LabelControl lbRevisionHistory;
    private DevExpress.XtraEditors.LabelControl lbTrial;
    private System.Windows.Forms.PictureBox pbImage;

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public UpdateForm(UpdateFormViewModel viewModel)
    {
      // Order matters: the ViewModel setter writes to controls, so InitializeComponent must run
      // first, and InitLocalization runs before binding so bound Text values are not overwritten.
      this.InitializeComponent();
      this.InitLocalization();
      this.ViewModel = viewModel;
      this.ViewModel.View = this;
      // Owned by the form and disposed in Dispose(bool); pbImage_Paint uses it on every paint.
      this._lightFont = new Font(VisualStyleConstants.FontUI.FontFamily, 11F);
    }

    /// <summary>
    /// The setter is private and runs once, from the constructor; calling it again would add
    /// duplicate bindings, which WinForms rejects for the same property.
    /// </summary>
    public UpdateFormViewModel ViewModel
    {
      [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
      get { return this._viewModel; }
      [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
      private set
      {
        this._viewModel = value;
        this.pbLogo.Image = this._viewModel.Logo;
        // Binding targets are property names given as strings and must match the view model's
        // properties exactly as written, "SubsctiptionVisible" included.
        this.lbSubscription.DataBindings.Add("Visible", (object) this._viewModel, "SubsctiptionVisible");
        this.lbTrial.DataBindings.Add("Text", (object) this._viewModel, "Trial");
        this.lbTrial.DataBindings.Add("Visible", (object) this._viewModel, "TrialVisible");
        this.btnActivate.DataBindings.Add("Visible", (object) this._viewModel, "BuyVisible");
        this.btnActivate.DataBindings.Add("Text", (object) this._viewModel, "BuyButtonText");
        this.btnUpdate.DataBindings.Add("Enabled", (object) this._viewModel, "CanUpdate");
        this.lbTrial.ForeColor = this.lbSubscription.ForeColor = ServiceManager.VisualStyle.GetColor(SkinColors.ControlTextColor);
        // Badge fill color read by pbImage_Paint.
        this._lightBackground = Color.FromArgb(90, 190, 90);
        this.pbImage.BackgroundImage = ServiceManager.Images.GetImage(72, 96, 96);
      }
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    internal void BeginWait()
    {
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    internal void EndWait()
    {
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private void lbRevisionHistory_HyperlinkClick(object sender, HyperlinkClickEventArgs e)
    {
      ViewModel.VersionChangesCommand.Execute(null);
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private void btnUpdate_Click(object sender, System.EventArgs e)
    {
      this._viewModel.UpdateCommand.Execute(null);
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private void btnActivate_Click(object sender, System.EventArgs e)
    {
      this._viewModel.BuyCommand.Execute(null);
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private void pbImage_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
    {
      e.Graphics.TextRenderingHint = System.Drawing.Text.TextRenderingHint.SystemDefault;
      e.Graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
      SolidBrush badgeBrush = new SolidBrush(this._lightBackground);
      SolidBrush backgroundBrush = new SolidBrush(this.BackColor);
      // The text wraps at 100 pixels; e.g. a measured 40 x 18 gives a badge 48 x 20 and, with
      // pbImage 368 wide, left = 368 / 2 + 4 = 188.
      SizeF textSize = e.Graphics.MeasureString(this._viewModel.NewVersion, this._lightFont, 100);
      int width = (int) textSize.Width + 8;
      int height = (int) textSize.Height + 2;
      int left = this.pbImage.Width / 2 + 4;
      int top = 7;
      int imageWidth = this.pbImage.BackgroundImage.Width;
      // Two rounded shapes of the same size: the badge at y = 4 and a form-colored one at y = 7;
      // the form-colored shape is filled first, so a 3-pixel strip of form background shows under
      // the green badge.
      System.Drawing.Drawing2D.GraphicsPath badgePath = GraphicsUtils.CreateRoundedPath(left, 4, width, height, height / 2);
      System.Drawing.Drawing2D.GraphicsPath backgroundPath = GraphicsUtils.CreateRoundedPath(left, top, width, height, height / 2);
      e.Graphics.FillPath((Brush) backgroundBrush, backgroundPath);
      e.Graphics.FillPath((Brush) badgeBrush, badgePath);
      // The text box starts at y = 7 and is 3 pixels shorter than the badge, so with height 20 it
      // spans y 7 to 24, ending at the badge's bottom edge.
      Rectangle layoutRectangle = new Rectangle(left, top, width, height - 3);
      StringFormat format = new StringFormat();
      format.LineAlignment = StringAlignment.Center;
      format.Alignment = StringAlignment.Center;
      format.Trimming = StringTrimming.None;
      e.Graphics.DrawString(this._viewModel.NewVersion, this._lightFont, Brushes.White, (RectangleF) layoutRectangle, format);
      // Brushes, paths and the StringFormat created per paint are disposed here.
      backgroundBrush.Dispose();
      badgeBrush.Dispose();
      backgroundPath.Dispose();
      badgePath.Dispose();
      format.Dispose();
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    protected override void Dispose(bool disposing)
    {
      if (disposing && this.components != null)
        this.components.Dispose();
      // The font was created in the constructor rather than by the designer, so components does
      // not dispose it.
      if (disposing && this._lightFont != null)
        this._lightFont.Dispose();
      base.Dispose(disposing);
    }

    /// <summary>
    /// tlpLayout stacks six rows: a fixed 72-pixel row, the badge image, the headline, the trial
    /// text, the subscription notice, and the "What's New?" link, whose row takes all remaining
    /// height. tlpButtons puts Update, then the auto-width Activate button, then Ask Later in a
    /// 100% column anchored right; Ask Later has DialogResult OK, so clicking it closes the dialog.
    /// The designer texts here are replaced by InitLocalization.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private void InitializeComponent()
    {
      this.pbLogo = new System.Windows.Forms.PictureBox();
      this.tlpButtons = new System.Windows.Forms.TableLayoutPanel();
      this.btnAskLater = new DevExpress.XtraEditors.SimpleButton();
      this.btnUpdate = new DevExpress.XtraEditors.SimpleButton();
      this.btnActivate = new Devart.Shell.Controls.AutoSizeSimpleButton();
      this.tlpLayout = new System.Windows.Forms.TableLayoutPanel();
      this.lbRevisionHistory = new DevExpress.XtraEditors.LabelControl();
      this.lbSubscription = new DevExpress.XtraEditors.LabelControl();
      this.lbDaysLabel = new DevExpress.XtraEditors.LabelControl();
      this.lbTrial = new DevExpress.XtraEditors.LabelControl();
      this.pbImage = new System.Windows.Forms.PictureBox();
      ((System.ComponentModel.ISupportInitialize)(this.pbLogo)).BeginInit();
      this.tlpButtons.SuspendLayout();
      this.tlpLayout.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.pbImage)).BeginInit();
      this.SuspendLayout();
      this.pbLogo.Dock = System.Windows.Forms.DockStyle.Top;
      this.pbLogo.Location = new System.Drawing.Point(24, 0);
      this.pbLogo.Margin = new System.Windows.Forms.Padding(0);
      this.pbLogo.Name = "pbLogo";
      this.pbLogo.Size = new System.Drawing.Size(368, 96);
      this.pbLogo.TabIndex = 7;
      this.pbLogo.TabStop = false;
      this.tlpButtons.AutoSize = true;
      this.tlpButtons.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
      this.tlpButtons.ColumnCount = 3;
      this.tlpButtons.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
      this.tlpButtons.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
      this.tlpButtons.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
      this.tlpButtons.Controls.Add((System.Windows.Forms.Control) this.btnAskLater, 2, 0);
      this.tlpButtons.Controls.Add((System.Windows.Forms.Control) this.btnUpdate, 0, 0);
      this.tlpButtons.Controls.Add((System.Windows.Forms.Control) this.btnActivate, 1, 0);
      this.tlpButtons.Dock = System.Windows.Forms.DockStyle.Bottom;
      this.tlpButtons.Location = new System.Drawing.Point(24, 475);
      this.tlpButtons.Name = "tlpButtons";
      this.tlpButtons.RowCount = 1;
      this.tlpButtons.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
      this.tlpButtons.Size = new System.Drawing.Size(368, 38);
      this.tlpButtons.TabIndex = 8;
      this.btnAskLater.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
      this.btnAskLater.Appearance.Font = new System.Drawing.Font("Tahoma", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
      this.btnAskLater.Appearance.Options.UseFont = true;
      this.btnAskLater.DialogResult = System.Windows.Forms.DialogResult.OK;
      this.btnAskLater.Location = new System.Drawing.Point(268, 0);
      this.btnAskLater.Margin = new System.Windows.Forms.Padding(0);
      this.btnAskLater.Name = "btnAskLater";
      this.btnAskLater.Size = new System.Drawing.Size(100, 38);
      this.btnAskLater.TabIndex = 3;
      this.btnAskLater.Text = "&Ask Later";
      this.btnUpdate.Appearance.Font = new System.Drawing.Font("Tahoma", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
      this.btnUpdate.Appearance.Options.UseFont = true;
      this.btnUpdate.Location = new System.Drawing.Point(0, 0);
      this.btnUpdate.Margin = new System.Windows.Forms.Padding(0, 0, 8, 0);
      this.btnUpdate.Name = "btnUpdate";
      this.btnUpdate.Size = new System.Drawing.Size(100, 38);
      this.btnUpdate.TabIndex = 1;
      this.btnUpdate.Text = "&Update";
      this.btnUpdate.Click += new System.EventHandler(this.btnUpdate_Click);
      this.btnActivate.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
      this.btnActivate.Appearance.Font = new System.Drawing.Font("Tahoma", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
      this.btnActivate.Appearance.Options.UseFont = true;
      this.btnActivate.AutoSizeType = Devart.Shell.Controls.AutoSizeType.Width;
      this.btnActivate.Location = new System.Drawing.Point(108, 0);
      this.btnActivate.Margin = new System.Windows.Forms.Padding(0);
      this.btnActivate.Name = "btnActivate";
      this.btnActivate.Size = new System.Drawing.Size(100, 38);
      this.btnActivate.TabIndex = 2;
      this.btnActivate.Click += new System.EventHandler(this.btnActivate_Click);
      this.tlpLayout.ColumnCount = 1;
      this.tlpLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
      this.tlpLayout.Controls.Add((System.Windows.Forms.Control) this.lbRevisionHistory, 0, 5);
      this.tlpLayout.Controls.Add((System.Windows.Forms.Control) this.lbSubscription, 0, 4);
      this.tlpLayout.Controls.Add((System.Windows.Forms.Control) this.lbDaysLabel, 0, 2);
      this.tlpLayout.Controls.Add((System.Windows.Forms.Control) this.lbTrial, 0, 3);
      this.tlpLayout.Controls.Add((System.Windows.Forms.Control) this.pbImage, 0, 1);
      this.tlpLayout.Dock = System.Windows.Forms.DockStyle.Fill;
      this.tlpLayout.Location = new System.Drawing.Point(24, 96);
      this.tlpLayout.Name = "tlpLayout";
      this.tlpLayout.RowCount = 6;
      this.tlpLayout.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 72F));
      this.tlpLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
      this.tlpLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
      this.tlpLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
      this.tlpLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
      this.tlpLayout.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
      this.tlpLayout.Size = new System.Drawing.Size(368, 379);
      this.tlpLayout.TabIndex = 9;
      this.lbRevisionHistory.AllowHtmlString = true;
      this.lbRevisionHistory.Anchor = System.Windows.Forms.AnchorStyles.Top;
      this.lbRevisionHistory.Appearance.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
      this.lbRevisionHistory.Cursor = System.Windows.Forms.Cursors.Hand;
      this.lbRevisionHistory.Location = new System.Drawing.Point(139, 271);
      this.lbRevisionHistory.Margin = new System.Windows.Forms.Padding(0, 8, 0, 0);
      this.lbRevisionHistory.Name = "lbRevisionHistory";
      this.lbRevisionHistory.Size = new System.Drawing.Size(90, 19);
      this.lbRevisionHistory.TabIndex = 10;
      this.lbRevisionHistory.Text = "<href>What\'s New?</href>";
      this.lbRevisionHistory.HyperlinkClick += new DevExpress.Utils.HyperlinkClickEventHandler(this.lbRevisionHistory_HyperlinkClick);
      this.lbSubscription.Anchor = System.Windows.Forms.AnchorStyles.Top;
      this.lbSubscription.Appearance.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
      this.lbSubscription.Location = new System.Drawing.Point(77, 244);
      this.lbSubscription.Margin = new System.Windows.Forms.Padding(0, 8, 0, 0);
      this.lbSubscription.Name = "lbSubscription";
      this.lbSubscription.Size = new System.Drawing.Size(214, 19);
      this.lbSubscription.TabIndex = 8;
      this.lbSubscription.Text = "Your subscription has expired!";
      this.lbDaysLabel.Anchor = System.Windows.Forms.AnchorStyles.Top;
      this.lbDaysLabel.Appearance.Font = new System.Drawing.Font("Tahoma", 15.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
      this.lbDaysLabel.Location = new System.Drawing.Point(69, 184);
      this.lbDaysLabel.Margin = new System.Windows.Forms.Padding(0, 16, 0, 0);
      this.lbDaysLabel.Name = "lbDaysLabel";
      this.lbDaysLabel.Size = new System.Drawing.Size(230, 25);
      this.lbDaysLabel.TabIndex = 5;
      this.lbDaysLabel.Text = "New version is available!";
      this.lbTrial.Anchor = System.Windows.Forms.AnchorStyles.Top;
      this.lbTrial.Appearance.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
      this.lbTrial.Location = new System.Drawing.Point(184, 217);
      this.lbTrial.Margin = new System.Windows.Forms.Padding(0, 8, 0, 0);
      this.lbTrial.Name = "lbTrial";
      this.lbTrial.Size = new System.Drawing.Size(0, 19);
      this.lbTrial.TabIndex = 8;
      this.pbImage.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
      this.pbImage.Dock = System.Windows.Forms.DockStyle.Fill;
      this.pbImage.Location = new System.Drawing.Point(0, 72);
      this.pbImage.Margin = new System.Windows.Forms.Padding(0);
      this.pbImage.Name = "pbImage";
      this.pbImage.Size = new System.Drawing.Size(368, 96);
      this.pbImage.TabIndex = 12;
      this.pbImage.TabStop = false;
      this.pbImage.Paint += new System.Windows.Forms.PaintEventHandler(this.pbImage_Paint);
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.ClientSize = new System.Drawing.Size(416, 537);
      this.Controls.Add((System.Windows.Forms.Control) this.tlpLayout);
      this.Controls.Add((System.Windows.Forms.Control) this.tlpButtons);
      this.Controls.Add((System.Windows.Forms.Control) this.pbLogo);
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = "UpdateForm";
      this.Padding = new System.Windows.Forms.Padding(24, 0, 24, 24);
      this.ShowIcon = false;
      this.ShowInTaskbar = false;
      this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
      ((System.ComponentModel.ISupportInitialize)(this.pbLogo)).EndInit();
      this.tlpButtons.ResumeLayout(false);
      this.tlpLayout.ResumeLayout(false);
      this.tlpLayout.PerformLayout();
      ((System.ComponentModel.ISupportInitialize)(this.pbImage)).EndInit();
      this.ResumeLayout(false);
      this.PerformLayout();
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private void InitLocalization()
    {
      // lbTrial and btnActivate get their Text from bindings, so only the fixed texts are
      // localized here.
      this.btnAskLater.Text = ShellRes.UpdateForm_btnAskLater_Text;
      this.btnUpdate.Text = ShellRes.UpdateForm_btnUpdate_Text;
      this.lbRevisionHistory.Text = ShellRes.UpdateForm_lbRevisionHistory_Text;
      this.lbDaysLabel.Text = ShellRes.UpdateForm_lbDaysLabel_Text;
      this.lbSubscription.Text = ShellRes.UpdateForm_lbSubscription_Text;
    }
  }
}
