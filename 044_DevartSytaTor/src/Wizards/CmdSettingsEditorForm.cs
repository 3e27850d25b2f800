/*
 * A resizable dialog that hosts a WPF command-line settings editor inside a Windows Forms element
 * host, under a banner and above a row of Validate, Save parameters, Save and Cancel buttons. The
 * constructor builds the controls, applies resource texts and sets the header. Initialize must
 * then receive a builder, whose view model becomes the hosted view's data context and sets the
 * minimum height from the attribute count. Save records in a flag whether the close caused by its
 * OK dialog result should be blocked, and OnClosing uses that flag once and resets it. Template
 * binding and category selection pass straight through to the hosted view.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Controls.Primitives;
using System.Windows.Forms.Integration;
using DevExpress.Utils;
using DevExpress.XtraEditors;
using DevExpress.Xpf.Core;
using Devart.SytaTor.UI.CommadLineSettingsEditor;
using Devart.SytaTor.UI.CommadLineSettingsEditor.View;
using Devart.SytaTor.UI.CommadLineSettingsEditor.ViewModels;
using Devart.Shell;
using Devart.SytaTor.UI.ViewModel;
using Devart.Shell.Controls;
using DControls =DevExpress.XtraEditors;
using DTable = System.Windows.Forms.TableLayoutPanel;

namespace Devart.SytaTor.Wizards
{
    /// <summary>
    /// Represents the form for editor.
    /// </summary>
    public class CmdSettingsEditorForm: SizeableDialog
    {
        private System.Windows.Forms.Panel pnBanner;
        private BorderControl upLine;
        private DControls.LabelControl lbStep;
        private DControls.LabelControl lbDescription;
        private System.Windows.Forms.PictureBox pbHeaderImage;
        private BorderControl bottomLine;
        /// <summary>
        /// Null until Initialize runs; the Save, Save parameters and Validate handlers all
        /// dereference it, so Initialize must come before the user can click.
        /// </summary>
        private CmdSettingsEditorViewModel viewModel;
        private DControls.SimpleButton btValidate;
        private DControls.SimpleButton btSaveParameters;
        private DControls.SimpleButton btSave;
        private DControls.SimpleButton btCancel;
        private System.Windows.Forms.Panel pnMappingControl;
        private DTable pnButtons;
        private ResizebleElementHost elementHost1;
        private CmdSettingsEditorView cmdSettingsEditorView;
        /// <summary>
        /// Set by the Save click handler and read, then cleared, by OnClosing.
        /// </summary>
        private bool cancelClosing;
        private string customHelpKeyword;
        private Shell.IIocContainer iocContainer;

        /// <summary>
        ///  Initializes a new instance of the <see cref="CmdSettingsEditorForm"/> class.
        /// </summary>
        /// <param name="container">The container.</param>
        /// <param name="imageIndex"></param>
        /// <param name="lbStep_Text"></param>
        public CmdSettingsEditorForm(Shell.IIocContainer container, int imageIndex, string lbStep_Text)
        {
            iocContainer = container;
            InitializeComponent();
            // Must follow InitializeComponent because it writes to the controls created there,
            // replacing their designer texts.
            ApplyUiRes();

            // Assigned after ApplyUiRes so the caller's step text overrides the resource text.
            lbStep.Text = lbStep_Text;
            HeaderImage = Shell.ServiceManager.Images.GetImage(imageIndex, 48, 48);
            SizeChanged += Form_SizeChanged;
            // The Save parameters button is shown only when the "Autotest" feature is available.
            btSaveParameters.Visible = Shell.ServiceManager.Features.IsAvailable("Autotest");


        }
        /// <summary>
        /// Gets or sets the header image.
        /// </summary>
        /// <value>The header image.</value>
        public Image HeaderImage
        {
            get { return pbHeaderImage.Image; }
            set { pbHeaderImage.Image = value; }
        }
        /// <summary>
        /// Gets the help keyword that is used for the help button.
        /// </summary>
        /// <value></value>
        /// <returns>The help keyword that is used for the help button.</returns>
        protected override string HelpKeyword
        {
            get
            {
                // A null or empty custom keyword falls back to the base dialog's keyword.
                if (string.IsNullOrEmpty(customHelpKeyword))
                    return base.HelpKeyword;

                return customHelpKeyword;
            }
        }


        private void Form_SizeChanged(object a, System.EventArgs d)
        {
            // Refreshes the hosted WPF content on every resize of the form.
            elementHost1.Refresh();
        }

        /// <summary>
        /// Initializes the specified editor builder.
        /// </summary>
        /// <param name="editorBuilder">The editor builder.</param>
        public void Initialize(CmdEditorBuilder editorBuilder)
        {
            viewModel = editorBuilder.ViewModel;
            cmdSettingsEditorView.DataContext = editorBuilder.ViewModel;
            var attributesCount = editorBuilder.ViewModel.AttributesCount;

            // 32 per attribute, plus 16 when there are fewer than six: 3 attributes give 112, and
            // 6 give 192.
            var recommendedHeight = attributesCount * 32 + (attributesCount < 6 ? 16 : 0);

            // The total wanted height minus the host's current height. 112 becomes (int)(112 +
            // 39.2 + 76) = 227 before the subtraction. The result can be negative, which lowers
            // the minimum.
            var recommendedHeaderHeight = (int)(recommendedHeight + recommendedHeight * 0.35 + 76)
                                                - elementHost1.Height;
            // Upper bound is the virtual screen height less 20, so the dialog never demands more
            // height than the screens offer.
            var maximumHeight = (int)(System.Windows.SystemParameters.VirtualScreenHeight - 20);

            // The width is pinned at 600 in both branches. Only the height depends on the
            // attribute count.
            if (MinimumSize.Height + recommendedHeaderHeight > maximumHeight)
            {
                MinimumSize = new Size(600, maximumHeight);
            }
            else
            {
                MinimumSize = new Size(600, MinimumSize.Height + recommendedHeaderHeight);
            }
        }

        /// <summary>
        /// Sets the help keyword.
        /// </summary>
        /// <param name="helpKeyword">The help keyword.</param>
        public void SetHelpKeyword(string helpKeyword)
        {
            customHelpKeyword = helpKeyword;
        }

        /// <summary>
        /// Releases the unmanaged resources used by the <see cref="M:Devart.Shell.Controls.ShellDialog.Dispose"> Control</see> and optionally releases the managed resources.
        /// </summary>
        /// <param name="disposing">True to release both managed and unmanaged resources; false to release only unmanaged resources.</param>
        protected override void Dispose(bool disposing)
        {
            // Runs whether disposing is true or false, before the base dialog releases its own
            // resources.
            cmdSettingsEditorView.TryDispose();
            base.Dispose(disposing);
        }
        /// <summary>
        /// Adjusts the size of the dialog based on controls size
        /// </summary>
        protected override void AdjustControls()
        {
            SuspendLayout();
            // Collapses the client height to 40 while keeping the width. The form's MinimumSize
            // then holds the real height, so the size computed in Initialize decides it.
            ClientSize = new Size(ClientSize.Width, 40);
            ResumeLayout();
        }

        #region Designer

        #region Designer

        /// <summary>
        /// Docking is applied from the last control added to the first, so the banner takes the
        /// top, then the buttons take the bottom, then the two lines sit inside them, and the
        /// mapping panel fills what is left. In the button table, the 100% middle column pushes
        /// Validate and Save parameters to the left and Save and Cancel to the right.
        /// </summary>
        private void InitializeComponent()
        {
            btValidate = new DControls.SimpleButton();
            btSave = new DControls.SimpleButton();
            btSaveParameters = new DControls.SimpleButton();
            btCancel = new DControls.SimpleButton();
            pnMappingControl = new System.Windows.Forms.Panel();
            pnButtons = new DTable();
            elementHost1 = new ResizebleElementHost();
            upLine = new BorderControl();
            lbStep = new DControls.LabelControl();
            lbDescription = new DControls.LabelControl();
            pbHeaderImage = new System.Windows.Forms.PictureBox();
            bottomLine = new BorderControl();
            pnBanner = new System.Windows.Forms.Panel();
            cmdSettingsEditorView = new CmdSettingsEditorView();
            pnMappingControl.SuspendLayout();
            pnButtons.SuspendLayout();
            SuspendLayout();
            // 
            // upLine
            // 
            upLine.Dock = System.Windows.Forms.DockStyle.Top;
            upLine.Location = new System.Drawing.Point(0, 70);
            upLine.Margin = new System.Windows.Forms.Padding(0);
            upLine.Name = "upLine";
            upLine.Size = new System.Drawing.Size(600, 1);
            upLine.TabIndex = 8;
            // 
            // lbStep
            // 
            lbStep.Location = new System.Drawing.Point(16, 8);
            lbStep.Name = "lbStep";
            lbStep.Size = new System.Drawing.Size(51, 13);
            lbStep.Font = Shell.VisualStyleConstants.FontUIBold;
            lbStep.TabIndex = 0;
            lbStep.Text = "Command line execution file settings";
            lbStep.UseMnemonic = false;
            // 
            // pbHeaderImage
            // 
            pbHeaderImage.Dock = System.Windows.Forms.DockStyle.Right;
            pbHeaderImage.Location = new System.Drawing.Point(474, 0);
            pbHeaderImage.Margin = new System.Windows.Forms.Padding(0);
            pbHeaderImage.Name = "pbHeaderImage";
            pbHeaderImage.Size = new System.Drawing.Size(70, 70);
            pbHeaderImage.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
            pbHeaderImage.TabIndex = 1;
            pbHeaderImage.TabStop = false;
            // 
            // lbDescription
            // 
            lbDescription.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left;
            lbDescription.AutoSizeMode = LabelAutoSizeMode.Vertical;
            lbDescription.Location = new System.Drawing.Point(24, 34);
            lbDescription.Name = "lbDescription";
            lbDescription.Size = new System.Drawing.Size(397, 13);
            lbDescription.TabIndex = 0;
            lbDescription.Text = "Select command line file settings to manage *.bat file text";
            // 
            // bottomLine
            // 
            bottomLine.Dock = System.Windows.Forms.DockStyle.Bottom;
            bottomLine.Location = new System.Drawing.Point(0, 379);
            bottomLine.Margin = new System.Windows.Forms.Padding(0);
            bottomLine.Name = "bottomLine";
            bottomLine.Size = new System.Drawing.Size(600, 1);
            bottomLine.TabIndex = 9;
            // 
            // pnBanner
            // 
            pnBanner.Controls.Add(lbDescription);
            pnBanner.Controls.Add(lbStep);
            pnBanner.Controls.Add(pbHeaderImage);
            pnBanner.Dock = System.Windows.Forms.DockStyle.Top;
            pnBanner.Location = new System.Drawing.Point(0, 0);
            pnBanner.Margin = new System.Windows.Forms.Padding(0);
            pnBanner.Name = "pnBanner";
            pnBanner.Size = new System.Drawing.Size(600, 70);
            pnBanner.TabIndex = 0;
            // 
            // btSave
            // 
            btSave.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
            btSave.DialogResult = System.Windows.Forms.DialogResult.OK;
            btSave.Location = new System.Drawing.Point(434, 0);
            btSave.Margin = new System.Windows.Forms.Padding(0, 8, 4, 0);
            btSave.Name = "btSave";
            btSave.Text = "&Save";
            btSave.Size = new System.Drawing.Size(75, 25);
            btSave.TabIndex = 2;
            btSave.Click += btSave_Click;
            // 
            // btCancel
            // 
            btCancel.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
            btCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            btCancel.Location = new System.Drawing.Point(517, 0);
            btCancel.Margin = new System.Windows.Forms.Padding(0, 8, 8, 0);
            btCancel.Name = "btCancel";
            btCancel.Text = "&Cancel";
            btCancel.Size = new System.Drawing.Size(75, 25);
            btCancel.TabIndex = 3;
            // 
            // pnMappingControl
            // 
            pnMappingControl.Controls.Add(elementHost1);
            pnMappingControl.Dock = System.Windows.Forms.DockStyle.Fill;
            pnMappingControl.Name = "pnMappingControl";
            pnMappingControl.Padding = new System.Windows.Forms.Padding(8);
            pnMappingControl.Size = new System.Drawing.Size(600, 390);
            pnMappingControl.TabIndex = 4;
            // 
            // btSaveParameters
            // 
            btSaveParameters.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
            btSaveParameters.Location = new System.Drawing.Point(0, 8);
            btSaveParameters.Margin = new System.Windows.Forms.Padding(4, 8, 4, 0);
            btSaveParameters.Name = "btSaveParameters";
            btSaveParameters.Size = new System.Drawing.Size(115, 25);
            btSaveParameters.TabIndex = 3;
            btSaveParameters.Text = "Save &parameters";
            btSaveParameters.Click += BtSaveParameters_Click;
            // 
            // btValidate
            // 
            btValidate.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
            btValidate.Location = new System.Drawing.Point(0, 8);
            btValidate.Margin = new System.Windows.Forms.Padding(8, 8, 0, 0);
            btValidate.Name = "btValidate";
            btValidate.Size = new System.Drawing.Size(75, 25);
            btValidate.TabIndex = 3;
            btValidate.Text = "&Validate";
            btValidate.Click += BtValidate_Click;
            // 
            // pnButtons
            // 
            pnButtons.AutoSize = true;
            pnButtons.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            pnButtons.ColumnCount = 5;
            pnButtons.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            pnButtons.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            pnButtons.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            pnButtons.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            pnButtons.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            pnButtons.Controls.Add(btValidate, 0, 0);
            pnButtons.Controls.Add(btSaveParameters, 1, 0);
            pnButtons.Controls.Add(btSave, 3, 0);
            pnButtons.Controls.Add(btCancel, 4, 0);
            pnButtons.Dock = System.Windows.Forms.DockStyle.Bottom;
            pnButtons.Location = new System.Drawing.Point(0, 380);
            pnButtons.Margin = new System.Windows.Forms.Padding(0);
            pnButtons.Name = "pnButtons";
            pnButtons.RowCount = 1;
            pnButtons.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            pnButtons.Size = new System.Drawing.Size(544, 33);
            pnButtons.TabIndex = 0;
            // 
            // elementHost1
            // 
            elementHost1.Child = cmdSettingsEditorView;
            elementHost1.Location = new System.Drawing.Point(0, 0);
            elementHost1.Dock = System.Windows.Forms.DockStyle.Fill;
            elementHost1.AutoSize = true;
            elementHost1.Name = "elementHost1";
            elementHost1.Size = new System.Drawing.Size(600, 409);
            elementHost1.TabIndex = 0;
            // 
            // CommandLineSettingsEditorForm
            // 
            AcceptButton = btSave;
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            CancelButton = btCancel;
            ClientSize = new System.Drawing.Size(600, 400);
            Controls.Add(pnMappingControl);
            Controls.Add(bottomLine);
            Controls.Add(upLine);
            Controls.Add(pnButtons);
            Controls.Add(pnBanner);
            MinimumSize = new System.Drawing.Size(600, 400);
            Name = "CommandLineSettingsEditorForm";
            Padding = new System.Windows.Forms.Padding(0, 8, 0, 8);
            Text = "Command line execution file settings";
            pnMappingControl.ResumeLayout(false);
            pnButtons.ResumeLayout(false);
            ResumeLayout(false);
            PerformLayout();
        }

        /// <summary>
        /// Replaces every designer text with its localized resource string.
        /// </summary>
        private void ApplyUiRes()
        {
            lbStep.Text = UIRes.CmdSettingsEditorForm_lbStep_Text;
            lbDescription.Text = UIRes.CmdSettingsEditorForm_lbDescription_Text;
            Text = UIRes.CmdSettingsEditorForm_this_Text;
            btSave.Text = UIRes.CmdSettingsEditorForm_btSave_Text;
            btCancel.Text = UIRes.CmdSettingsEditorForm_btCancel_Text;
            btValidate.Text = UIRes.CmdSettingsEditorForm_btValidate_Text;
            btSaveParameters.Text = UIRes.CmdSettingsEditorForm_btSaveParameters_Text;
        }

        #endregion
        #endregion

        internal void SetCategoryIndex(string categoryName)
        {
            cmdSettingsEditorView.SetCategoryIndex(categoryName);
        }

        /// <summary>
        /// Binds the specified WPF control with the specified template.
        /// </summary>
        /// <param name="type">The WPF control with which want to bind a template. It must be Control.</param>
        /// <param name="templateKey">The key on which the template is defined in CmdSettingEditor resources file.</param>
        public void BindindTemplateWithAttributeValueViewModel(Type type, string templateKey)
        {
            cmdSettingsEditorView.BindindTemplateWithAttributeValueViewModel(type, templateKey);
        }

        /// <summary>
        /// Binds the specified WPF control with the specified template.
        /// </summary>
        /// <param name="type">The WPF control with which want to bind a template. It must be Control.</param>
        /// <param name="templateKey">The key on which the template is defined in CmdSettingEditor resources file.</param>
        public void BindindTemplateWithAttributeViewModel(Type type, string templateKey)
        {
            cmdSettingsEditorView.BindindTemplateWithAttributeViewModel(type, templateKey);
        }

        private void btValidate_Enabled(object a, System.EventArgs d)
        {
            btValidate.Enabled = true;
        }

        private void txtCommand_Disabled(object a, System.EventArgs d)
        {
            btValidate.Enabled = false;
        }

        private void btSave_Click(object a, System.EventArgs d)
        {
            // Save carries DialogResult.OK, so the form will try to close after this handler. The
            // handler blocks that close when the command line is invalid and the user declines to
            // save it anyway. The validation error text is discarded here.
            if (!viewModel.Validate(out _) && !Shell.ServiceManager.Messages.AskQuestion(this, UISR.CmdSettingsEditorForm_CommandLineSaveIsNotValid))
            {
                cancelClosing = true;
                return;
            }

            // Even a valid, or confirmed, command line keeps the dialog open when Save reports
            // failure.
            if (viewModel.Save())
            {
                cancelClosing = false;
            }
            else
            {
                cancelClosing = true;
            }
        }

        private void BtSaveParameters_Click(object a, System.EventArgs d)
        {
            viewModel.SaveParameters();
        }

        private void BtValidate_Click(object a, System.EventArgs d)
        {
            // The error text is shown only on failure. Success shows a fixed message with an
            // information icon.
            var isValid = viewModel.Validate(out var errorText);

            Shell.ServiceManager.Messages.ShowMessage(this, isValid ? UISR.CmdSettingsEditorForm_CommandLineIsValid : errorText,
                isValid ? Shell.MessageIcon.Information : Shell.MessageIcon.Error);
        }

        /// <inheritdoc/>
        protected override void OnClosing(CancelEventArgs e)
        {
            // The flag is consumed by one close attempt only, so a later Cancel or window close
            // after a blocked save still goes through.
            e.Cancel = cancelClosing;
            cancelClosing = false;
            base.OnClosing(e);
        }
    }
}
