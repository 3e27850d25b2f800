/*
 * Hosts a step-by-step wizard in a resizable dialog. StartExecution binds a Wizard object, fits
 * the buttons, captions, size and optional page list to it, and then moves to the first page.
 * Next, Back, Finish, the page list and wizard requests all go through the wizard's NextPage,
 * PrevPage or SetPage. After each move, ShowCurrentPage swaps the page control into the page
 * panel, and the accept button, finish text and step list are refreshed. Execution runs through
 * the wizard's DoExecute, and its ExecutionDone event decides whether to close, restart or
 * advance. Any close goes through OnClosing, which may abort the wizard, and CloseWithResult sets
 * DialogResult for modal use or posts Close otherwise.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using DevExpress.LookAndFeel;
using DevExpress.Utils.Taskbar17;
using DevExpress.Utils.Taskbar17.Core;
using Devart.Shell.Common;
using Devart.Shell.Common.Utils;
using Devart.Shell.Controls;
using Devart.Shell.Events;
using Devart.Shell.Interfaces;
using Devart.Shell.Resources;

namespace Devart.Shell.Wizards {

    public class WizardForm : SizeableDialog {

        private System.Windows.Forms.Panel pnBanner;

        private Devart.Shell.Controls.BorderControl upLine;

        private DevExpress.XtraEditors.LabelControl lbStep;

        private DevExpress.XtraEditors.LabelControl lbDescription;

        private System.Windows.Forms.PictureBox pbHeaderImage;

        private Devart.Shell.Controls.BorderControl bottomLine;

        private DevExpress.XtraEditors.SimpleButton btBack;

        private DevExpress.XtraEditors.SimpleButton btNext;

        private DevExpress.XtraEditors.SimpleButton btCancel;

        private DevExpress.XtraEditors.SimpleButton btFinish;

        protected System.Windows.Forms.TableLayoutPanel tlButtonsLayoutPanel;

        private System.Windows.Forms.Panel pnPage;

        private System.Windows.Forms.ToolTip toolTip;

        private IVisualStyleService visualStyleService;

        protected Wizard wizard;

        /// <summary>
        /// Guards OnNextClick against re-entry while a GoNext is still running, for example when a
        /// click arrives during the Application.DoEvents pump before DoExecute.
        /// </summary>
        private bool nextInProgress;

        /// <summary>
        /// Set only for sizable wizards in InternalStartExecution, and applied as MinimumSize in
        /// OnShown; it stays null for fixed-size wizards.
        /// </summary>
        private Nullable<Size> minimalSize;

        /// <summary>
        /// True after ExecutionDone reports the UpdateExError step. While it is set,
        /// GetNavigationFlags returns None; NavigateNext clears it when a new page is shown.
        /// </summary>
        private bool executionFailed;

        /// <summary>
        /// Flags computed by the last NavigateNext from the page being left; OnWizardExecutionDone
        /// reads them later to learn whether that move was a finishing one.
        /// </summary>
        private WizardNavigationFlags navigationFlags;

        /// <summary>
        /// Result requested through CloseWithResult. OnClosing aborts the wizard only when this is
        /// Cancel or None, then resets it to None.
        /// </summary>
        private DialogResult closeResult;

        private System.ComponentModel.IContainer components;

        private System.Windows.Forms.TableLayoutPanel tlpLayout;

        private WizardPageListBox lbxPages;

        /// <summary>
        /// Maps each text-bearing button, whether a form control or a popup menu item, to its
        /// WizardButtons kind, so wizard texts and hints can be applied per kind.
        /// </summary>
        protected Dictionary<WizardForm.IWizardButton, WizardButtons> buttons;

        private DevExpress.XtraEditors.DropDownButton btnSave;

        private DevExpress.XtraBars.BarManager barManager;

        private DevExpress.XtraBars.BarButtonItem btnSaveTemplate;

        private DevExpress.XtraBars.BarButtonItem btnSaveCommandLine;

        private DevExpress.XtraBars.PopupMenu popupMenu;

        /// <summary>
        /// Mirrors wizard progress on the taskbar button: Normal while progress is reported, Error
        /// on a pending error, and cleared when execution is done.
        /// </summary>
        private TaskbarAssistant taskbarAssistant;

        /// <summary>
        /// Finish button caption for every step except the finish step; InternalStartExecution
        /// replaces it with the caller's text.
        /// </summary>
        private string actionText = WizardSR.WizardExecuteBtnText;

        /// <summary>
        /// Index of the current page in the page list, as returned by GetSteps; -1 until
        /// UpdateSteps first runs.
        /// </summary>
        private int currentStepIndex = -1;

        /// <summary>
        /// Builds the designer layout, applies localized texts and fonts, and registers all six
        /// text-bearing buttons under their kinds. The StyleChanged subscription made here is
        /// removed again in Dispose.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public WizardForm() {
            this.InitializeComponent();
            this.ApplyResources();
            this.Font = VisualStyleConstants.FontUI;
            this.lbStep.Font = VisualStyleConstants.FontUIBold;
            this.StartPosition = FormStartPosition.CenterParent;
            this.NeedCenterOnStart = true;
            this.buttons = new Dictionary<WizardForm.IWizardButton, WizardButtons>(6);
            this.buttons.Add(new ControlButtonAdapter(this.btBack), WizardButtons.Prev);
            this.buttons.Add(new ControlButtonAdapter(this.btNext), WizardButtons.Next);
            this.buttons.Add(new ControlButtonAdapter(this.btCancel), WizardButtons.Cancel);
            this.buttons.Add(new ControlButtonAdapter(this.btFinish), WizardButtons.Finish);
            this.buttons.Add(new BarItemButtonAdapter(this.btnSaveTemplate), WizardButtons.SaveTemplate);
            this.buttons.Add(new BarItemButtonAdapter(this.btnSaveCommandLine), WizardButtons.SaveCommandLine);
            this.visualStyleService = ServiceManager.TryGetService<IVisualStyleService>();
            this.visualStyleService.StyleChanged += new EventHandler(this.OnVisualStyleChanged);
            this.ApplyVisualStyle(this.visualStyleService);
            this.taskbarAssistant = new TaskbarAssistant();
            this.taskbarAssistant.ParentControl = this;
            this.btnSave.Image = ServiceManager.Images.GetImage(1);
        }

        /// <summary>
        /// Image at the right end of the banner; InternalStartExecution fits the description
        /// label's width to its left edge.
        /// </summary>
        public Image HeaderImage {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get {
                return this.pbHeaderImage.Image;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set {
                this.pbHeaderImage.Image = value;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal bool GetPageListEnabled() {
            return this.lbxPages.Enabled;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void SetPageListEnabled(bool value) {
            this.lbxPages.Enabled = value;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private Devart.Shell.Utils.HslColor GetScaledColor(IVisualStyleService styleService, SkinColors skinColor, float luminosityFactor) {
            Color color = styleService.GetColor(skinColor);
            Devart.Shell.Utils.HslColor hslColor = new Devart.Shell.Utils.HslColor(color);
            hslColor.Luminosity = (hslColor.Luminosity * luminosityFactor);
            return hslColor;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ApplyVisualStyle(IVisualStyleService styleService) {
            if ((UserLookAndFeel.Default.Style == LookAndFeelStyle.Skin)) {
                Devart.Shell.Utils.HslColor backColor = this.GetScaledColor(styleService, SkinColors.CommonSkins_Window_Background_Color, 0.95f);
                Devart.Shell.Utils.HslColor disabledColor;
                if (styleService.IsDark) {
                    disabledColor = new Devart.Shell.Utils.HslColor(styleService.GetColor(SkinColors.CommonSkins_Window_Text_Color));
                    disabledColor.Luminosity = (disabledColor.Luminosity / 2f);
                }
                else {
                    disabledColor = new Devart.Shell.Utils.HslColor(styleService.GetColor(SkinColors.CommonSkins_Window_Text_Color));
                    disabledColor.Luminosity = 0.6f;
                    disabledColor.Saturation = (disabledColor.Saturation / 2f);
                }
                this.lbxPages.BackColor = backColor.ToColor();
                this.lbxPages.SelectionBackColor = styleService.GetColor(SkinColors.TabForm_Tab_ColumnTab_Header_Area_ForeColor);
                this.lbxPages.TextColor = styleService.GetColor(SkinColors.CommonSkins_Window_Text_Color);
                this.lbxPages.SelectionTextColor = styleService.GetColor(SkinColors.LayoutControl_Window_ItemGame);
                this.lbxPages.DisabledTextColor = disabledColor.ToColor();
                this.pnBanner.BackColor = styleService.GetColor(SkinColors.CommonSkins_Window_Background_Color);
                this.pnBanner.ForeColor = styleService.GetColor(SkinColors.CommonSkins_Window_Text_Color);
            }
            else {
                this.lbxPages.BackColor = SystemColors.ControlDarkDark;
                this.lbxPages.SelectionBackColor = SystemColors.Control;
                this.lbxPages.SelectionTextColor = Color.Black;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void Dispose(bool disposing) {
            if (disposing) {
                this.SubscribeWizardEvents(false);
                Control pageControl = this.GetPageControl();
                if ((pageControl != null)) {
                    this.pnPage.Controls.Remove(pageControl);
                }
                this.visualStyleService.StyleChanged -= new EventHandler(this.OnVisualStyleChanged);
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Returns the current page's keyword so that help follows the visible step, and falls back
        /// to the dialog's own keyword before any page is shown.
        /// </summary>
        protected override string HelpKeyword {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get {
                if ((this.CurrentPage != null)) {
                    return this.CurrentPage.HelpKeyword;
                }
                return base.HelpKeyword;
            }
        }

        /// <summary>
        /// Names the base dialog's registry branch after the wizard, so each wizard gets its own
        /// branch.
        /// </summary>
        protected override string RegistryBranch {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get {
                return this.wizard.Name;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool IsFinished() {
            return (this.wizard.Steps == UISequenceSteps.Finish);
        }

        protected IWizardPage CurrentPage {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get {
                return this.wizard.CurrentPage;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected virtual void InternalStartExecution(IWizard wizardToExecute, bool showNavigationButtons, string actionText) {
            Wizard executedWizard = ((Wizard)(wizardToExecute));
            this.wizard = executedWizard;
            this.wizard.Progress += new EventHandler<WizardProgressEventArgs>(this.OnWizardProgress);
            this.wizard.PendingError += new EventHandler(this.OnWizardPendingError);
            this.wizard.ExecutionDone += new EventHandler<WizardExecutionDoneEventArgs>(this.OnTaskbarExecutionDone);
            bool sizable = this.wizard.Sizable;
            bool navigationSupported = this.wizard.IsNavigationSupported;
            bool allowSaveTemplate = this.wizard.AllowSaveTemplate;
            bool allowSaveCommandLine = this.wizard.AllowSaveToCommandLine;
            this.Text = this.wizard.Caption;
            this.actionText = actionText;
            this.btFinish.Text = actionText;
            if ((!string.IsNullOrEmpty(this.wizard.SaveTemplateCaption) == true)) {
                this.btnSaveTemplate.Caption = this.wizard.SaveTemplateCaption;
            }
            if ((allowSaveTemplate == true)) {
                this.btnSaveTemplate.Visibility = DevExpress.XtraBars.BarItemVisibility.Always;
            }
            else {
                this.btnSaveTemplate.Visibility = DevExpress.XtraBars.BarItemVisibility.Never;
            }
            if ((allowSaveCommandLine == true)) {
                this.btnSaveCommandLine.Visibility = DevExpress.XtraBars.BarItemVisibility.Always;
            }
            else {
                this.btnSaveCommandLine.Visibility = DevExpress.XtraBars.BarItemVisibility.Never;
            }
            // The save drop-down shows when at least one save action is allowed. When exactly one
            // is allowed, the blocks below turn it into a plain button that carries that action's
            // caption and is sized to fit. When both are allowed, it keeps the popup menu.
            this.btnSave.Visible = ((allowSaveTemplate | allowSaveCommandLine) 
                        == true);
            if ((allowSaveTemplate == true)) {
                if ((allowSaveCommandLine == false)) {
                    this.btnSave.Text = this.btnSaveTemplate.Caption;
                    this.btnSave.DropDownControl = null;
                    this.btnSave.DropDownArrowStyle = DevExpress.XtraEditors.DropDownArrowStyle.Hide;
                    this.btnSave.Width = this.btnSave.CalcBestSize().Width;
                }
            }
            if ((allowSaveCommandLine == true)) {
                if ((allowSaveTemplate == false)) {
                    this.btnSave.Text = this.btnSaveCommandLine.Caption;
                    this.btnSave.DropDownControl = null;
                    this.btnSave.DropDownArrowStyle = DevExpress.XtraEditors.DropDownArrowStyle.Hide;
                    this.btnSave.Width = this.btnSave.CalcBestSize().Width;
                }
            }
            // Back and Next share one visibility; Finish and Cancel are left as they are.
            this.btBack.Visible = (this.btNext.Visible = showNavigationButtons);
            this.SubscribeWizardEvents(true);
            // Wizard-supplied texts and hints override the localized defaults, and empty values
            // keep the defaults. Save menu items get texts but no tooltips, since GetButtonControl
            // has no control for them.
            foreach (KeyValuePair<WizardForm.IWizardButton, WizardButtons> pair in this.buttons) {
                this.ApplyButtonText(pair.Key, pair.Value);
                this.ApplyButtonHint(pair.Key, pair.Value);
            }
            if ((navigationSupported == false
                        && allowSaveTemplate == true)) {
                throw new NotImplementedException();
            }
            // With navigation, the form widens by the page list's width, and its height changes so
            // the page panel approaches a 1.37:1 width-to-height ratio. For a 548 by 300 panel,
            // 548 / 1.37 = 400, so the height grows by 100; a lower quotient gives a negative
            // value and shrinks the form.
            if ((navigationSupported == true)) {
                this.Width += this.lbxPages.Width;
                int heightIncrease = ((int)((this.pnPage.Width / 1.37)) - this.pnPage.Height);
                this.Height += heightIncrease;
                this.lbxPages.Visible = true;
                this.wizard.SequenceChanged += new EventHandler(this.OnSequenceChanged);
            }
            // For a sizable wizard, the current size adjusted by MinimalSizeCorrection becomes the
            // minimum applied in OnShown; a 760 by 480 form with correction (-100, -50) gets a
            // minimum of 660 by 430. A fixed-size wizard instead applies the correction to its
            // size directly.
            if ((sizable == true)) {
                this.FormBorderStyle = FormBorderStyle.Sizable;
                this.LayoutInfo |= Devart.Shell.Common.Utils.LayoutInfo.ScalableMinSize;
                this.MaximizeBox = true;
                if ((this.wizard.MinimalSizeCorrection == Point.Empty)) {
                    this.minimalSize = new Nullable<Size>(this.Size);
                }
                else {
                    this.minimalSize = new Nullable<Size>(new Size((this.Size.Width + this.wizard.MinimalSizeCorrection.X), (this.Size.Height + this.wizard.MinimalSizeCorrection.Y)));
                }
            }
            else {
                if ((this.wizard.MinimalSizeCorrection != Point.Empty)) {
                    this.Size = new Size((this.Size.Width + this.wizard.MinimalSizeCorrection.X), (this.Size.Height + this.wizard.MinimalSizeCorrection.Y));
                }
            }
            // Keeps the description clear of the header image, with an 8-pixel gap.
            this.lbDescription.Width = (this.pbHeaderImage.Left - this.lbDescription.Left 
                        - 8);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnWizardPendingError(object sender, EventArgs e) {
            this.taskbarAssistant.ProgressMode = TaskbarButtonProgressMode.Error;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnTaskbarExecutionDone(object sender, WizardExecutionDoneEventArgs e) {
            this.taskbarAssistant.ProgressMode = TaskbarButtonProgressMode.NoProgress;
        }

        /// <summary>
        /// The taskbar maximum is fixed at 100, so MainPosition is shown as a percentage.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnWizardProgress(object sender, WizardProgressEventArgs e) {
            this.taskbarAssistant.ProgressMode = TaskbarButtonProgressMode.Normal;
            this.taskbarAssistant.ProgressCurrentValue = e.MainPosition;
            this.taskbarAssistant.ProgressMaximumValue = 100;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void StartExecution(IWizard wizardToExecute, bool showNavigationButtons, string actionText) {
            this.InternalStartExecution(wizardToExecute, showNavigationButtons, actionText);
            if ((this.wizard.IsModal == false)) {
                if ((this.Icon == null)) {
                    this.Icon = ServiceManager.Shell.ProductInfo.Icon;
                }
                if ((this.wizard.Sizable == true)) {
                    this.FormBorderStyle = FormBorderStyle.Sizable;
                }
                else {
                    this.FormBorderStyle = FormBorderStyle.FixedSingle;
                }
                this.ShowInTaskbar = true;
                this.MinimizeBox = true;
                this.registerAsModal = false;
                this.dialogBorder = false;
            }
            if ((this.IsHandleCreated == false)) {
                // Reading Handle creates the window handle; the value itself is not used.
                IntPtr handle = this.Handle;
            }
            this.GoNext();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override bool ProcessKeyPreview(ref Message msg) {
            if ((msg.Msg == 257
                        && ((int)(msg.WParam) == (int)(Keys.Escape))
                        && (this.IsFinished() == true))) {
                this.CloseWithResult(DialogResult.OK);
            }
            return base.ProcessKeyPreview(ref msg);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void OnClosing(CancelEventArgs e) {
            try {
                if ((this.closeResult == DialogResult.Cancel
                            || this.closeResult == DialogResult.None)) {
                    this.TryAbort(e);
                }
                base.OnClosing(e);
            }
            finally {
                this.closeResult = DialogResult.None;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void OnClosed(EventArgs e) {
            this.SubscribeWizardEvents(false);
            base.OnClosed(e);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void OnShown(EventArgs e) {
            base.OnShown(e);
            if ((this.wizard.Sizable == true)) {
                this.MinimumSize = this.minimalSize.Value;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected virtual void UpdateButtons(WizardButtons buttons, bool enabled) {
            if (((buttons & WizardButtons.Next) != 0)) {
                this.btNext.Enabled = enabled;
            }
            if (((buttons & WizardButtons.Prev) != 0)) {
                this.btBack.Enabled = enabled;
            }
            if (((buttons & WizardButtons.Finish) != 0)) {
                this.btFinish.Enabled = enabled;
            }
            if (((buttons & WizardButtons.Cancel) != 0)) {
                this.btCancel.Enabled = enabled;
            }
            if (((buttons & WizardButtons.SaveTemplate) != 0)) {
                this.btnSaveTemplate.Enabled = enabled;
            }
            if (((buttons & WizardButtons.SaveCommandLine) != 0)) {
                this.btnSaveCommandLine.Enabled = enabled;
            }
            this.btnSave.Enabled = ((this.btnSaveCommandLine.Enabled == true
                        && this.btnSaveCommandLine.Visibility == DevExpress.XtraBars.BarItemVisibility.Always) 
                        || (this.btnSaveTemplate.Enabled == true
                        && this.btnSaveTemplate.Visibility == DevExpress.XtraBars.BarItemVisibility.Always));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void GoNext() {
            this.NavigateNext(WizardNavigationFlags.None);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void NavigateNext(WizardNavigationFlags extraFlags) {
            this.navigationFlags = (this.GetNavigationFlags() | extraFlags);
            bool finished = ((this.navigationFlags & WizardNavigationFlags.WizardFinished) 
                        == WizardNavigationFlags.WizardFinished);
            bool finishedWithErrors = ((this.navigationFlags & WizardNavigationFlags.WizardFinishedWithErrors) 
                        == WizardNavigationFlags.WizardFinishedWithErrors);
            try {
                this.wizard.NextPage();
            }
            catch (OperationCanceledException) {
                return;
            }
            bool callExecute = ((this.navigationFlags & WizardNavigationFlags.CallExecute) 
                        == WizardNavigationFlags.CallExecute);
            if ((this.CurrentPage != null)) {
                this.executionFailed = false;
                this.ShowCurrentPage();
                if ((this.wizard.IsNavigationSupported == true)) {
                    this.UpdateSteps();
                }
                this.UpdateAcceptButton();
                this.UpdateFinishButtonText();
            }
            else {
                if ((finished == true
                            && finishedWithErrors == false)) {
                    this.CloseWithResult(DialogResult.OK);
                    this.UpdateButtons(WizardButtons.All, false);
                }
                if ((callExecute == true)) {
                    Control pageControl = this.GetPageControl();
                    if ((pageControl != null)) {
                        pageControl.Enabled = false;
                    }
                }
            }
            if ((callExecute == true)) {
                // Pumps pending messages so the new page or the disabled page paints before
                // DoExecute runs; nextInProgress blocks a second Next click processed during this
                // pump.
                Application.DoEvents();
                this.wizard.DoExecute();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void GoBack() {
            bool canceled = false;
            try {
                this.wizard.PrevPage();
            }
            catch (OperationCanceledException) {
                canceled = true;
            }
            if ((canceled == true)) {
                this.CloseWithResult(DialogResult.Abort);
                return;
            }
            this.ShowCurrentPage();
            this.UpdateAcceptButton();
            this.UpdateFinishButtonText();
            if ((this.wizard.IsNavigationSupported == true)) {
                this.UpdateSteps();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void Finish() {
            if ((this.IsFinished() == true)) {
                this.CloseWithResult(DialogResult.OK);
                return;
            }
            if (((this.wizard.Steps & UISequenceSteps.Execute) 
                        == UISequenceSteps.Execute)) {
                this.GoNext();
                return;
            }
            if ((this.wizard.PrepareToExecute() == true)) {
                this.NavigateNext(WizardNavigationFlags.CallExecute);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private Devart.Shell.Controls.ScalableControl GetPageControl() {
            if ((this.pnPage.Controls.Count == 1)) {
                return (this.pnPage.Controls[0] as Devart.Shell.Controls.ScalableControl);
            }
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ApplyButtonText(WizardForm.IWizardButton button, WizardButtons buttonKind) {
            string text = this.wizard.GetButtonText(buttonKind);
            if ((string.IsNullOrEmpty(text) == false)) {
                button.Text = text;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ApplyButtonHint(WizardForm.IWizardButton button, WizardButtons buttonKind) {
            Control control = this.GetButtonControl(buttonKind);
            if ((control == null)) {
                return;
            }
            string hint = this.wizard.GetButtonHint(buttonKind);
            if ((string.IsNullOrEmpty(hint) == false)) {
                this.toolTip.SetToolTip(control, hint);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private Control GetButtonControl(WizardButtons buttonKind) {
            switch (buttonKind) {
                case WizardButtons.Prev:
                    return this.btBack;
                case WizardButtons.Next:
                    return this.btNext;
                case WizardButtons.Cancel:
                    return this.btCancel;
                case WizardButtons.Finish:
                    return this.btFinish;
            }
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ShowCurrentPage() {
            if ((this.CurrentPage == null)) {
                return;
            }
            Devart.Shell.Controls.ScalableControl pageControl = this.GetPageControl();
            if ((pageControl == this.CurrentPage)) {
                pageControl.Enabled = true;
                return;
            }
            this.lbStep.Text = this.CurrentPage.Caption;
            this.lbDescription.Text = this.CurrentPage.Description;
            this.SuspendLayout();
            if ((pageControl != null)) {
                this.pnPage.Controls.Remove(pageControl);
            }
            // Each page must be a ScalableControl, because the following lines use the cast result
            // directly.
            pageControl = (this.CurrentPage as Devart.Shell.Controls.ScalableControl);
            this.pnPage.Controls.Add(pageControl);
            pageControl.Visible = false;
            pageControl.Enabled = true;
            pageControl.TabIndex = 0;
            pageControl.TabStop = true;
            pageControl.Location = new Point(0, 0);
            pageControl.Anchor = AnchorStyles.None;
            // Font scaling needs a window handle, and StartExecution creates one before the first
            // page is shown.
            if ((this.IsHandleCreated == true)) {
                pageControl.PerformFontScaling();
            }
            pageControl.Size = this.pnPage.ClientSize;
            pageControl.Dock = DockStyle.Fill;
            pageControl.Visible = true;
            this.ResumeLayout(true);
            this.ActiveControl = pageControl;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private WizardNavigationFlags GetNavigationFlags() {
            if ((this.CurrentPage == null
                        || this.executionFailed == true)) {
                return WizardNavigationFlags.None;
            }
            WizardNavigationFlags flags = WizardNavigationFlags.None;
            UISequenceSteps steps = this.wizard.Steps;
            if (((steps & UISequenceSteps.Execute) 
                        == UISequenceSteps.Execute)) {
                flags |= WizardNavigationFlags.CallExecute;
            }
            if (((steps & UISequenceSteps.UpdateExError) 
                        == UISequenceSteps.UpdateExError)) {
                flags |= WizardNavigationFlags.WizardFinishedWithErrors;
            }
            else {
                if (((steps & UISequenceSteps.Finish) 
                            == UISequenceSteps.Finish)) {
                    flags |= WizardNavigationFlags.WizardFinished;
                }
            }
            return flags;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void TryAbort(CancelEventArgs closingArgs) {
            if ((this.IsFinished() == true
                        || this.wizard.Aborted == true)) {
                return;
            }
            // Resetting to None keeps a modal form open until the abort outcome decides its
            // result.
            this.DialogResult = DialogResult.None;
            try {
                this.wizard.Abort((closingArgs != null));
            }
            catch (Exception ex) {
                if ((closingArgs != null)) {
                    ServiceManager.HandleException(this, ex);
                }
                else {
                    throw;
                }
            }
            finally {
                if ((this.wizard.Aborted == true)) {
                    if ((closingArgs != null)) {
                        this.DialogResult = DialogResult.Cancel;
                    }
                    else {
                        if ((this.wizard.Steps != UISequenceSteps.Update)) {
                            this.CloseWithResult(DialogResult.Cancel);
                        }
                        else {
                            this.btCancel.Enabled = false;
                        }
                    }
                }
                else {
                    if ((closingArgs != null)) {
                        closingArgs.Cancel = true;
                    }
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void UpdateSteps() {
            List<WizardPageInfo> steps = new List<WizardPageInfo>();
            this.currentStepIndex = this.wizard.GetSteps(steps);
            if ((this.lbxPages.PagesDiffer(steps) == true)) {
                this.lbxPages.SetPages(steps);
            }
            this.lbxPages.SelectedIndex = this.currentStepIndex;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void NavigateToPage(string pageId) {
            this.wizard.SetPage(pageId);
            this.ShowCurrentPage();
            this.UpdateSteps();
            this.UpdateFinishButtonText();
            this.UpdateAcceptButton();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SubscribeWizardEvents(bool subscribe) {
            if (subscribe) {
                this.wizard.ButtonsChange += new EventHandler<WizardButtonsChangeEventArgs>(this.OnWizardButtonsChange);
                this.wizard.ExecutionDone += new EventHandler<WizardExecutionDoneEventArgs>(this.OnWizardExecutionDone);
                this.wizard.StepsChanged += new EventHandler(this.OnWizardStepsChanged);
                this.wizard.NavigationRequested += new EventHandler<WizardNavigationEventArgs>(this.OnWizardNavigationRequested);
            }
            else {
                this.wizard.ButtonsChange -= new EventHandler<WizardButtonsChangeEventArgs>(this.OnWizardButtonsChange);
                this.wizard.ExecutionDone -= new EventHandler<WizardExecutionDoneEventArgs>(this.OnWizardExecutionDone);
                this.wizard.StepsChanged -= new EventHandler(this.OnWizardStepsChanged);
                this.wizard.NavigationRequested -= new EventHandler<WizardNavigationEventArgs>(this.OnWizardNavigationRequested);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void UpdateFinishButtonText() {
            if ((this.IsFinished() == true)) {
                this.btFinish.Text = GlossaryRes.FinishBtnText;
            }
            else {
                this.btFinish.Text = this.actionText;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void UpdateAcceptButton() {
            if ((this.IsFinished() == true
                        || (this.wizard.Steps & UISequenceSteps.Execute) 
                        == UISequenceSteps.Execute)) {
                this.AcceptButton = this.btFinish;
                this.btFinish.Focus();
            }
            else {
                this.AcceptButton = this.btNext;
                this.btNext.Focus();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void CloseWithResult(DialogResult result) {
            this.closeResult = result;
            if ((this.Modal == true)) {
                this.DialogResult = result;
                return;
            }
            this.BeginInvoke(new MethodInvoker(this.CloseForm));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
            this.upLine = new Devart.Shell.Controls.BorderControl();
            this.lbStep = new DevExpress.XtraEditors.LabelControl();
            this.lbDescription = new DevExpress.XtraEditors.LabelControl();
            this.pbHeaderImage = new System.Windows.Forms.PictureBox();
            this.bottomLine = new Devart.Shell.Controls.BorderControl();
            this.btBack = new DevExpress.XtraEditors.SimpleButton();
            this.btNext = new DevExpress.XtraEditors.SimpleButton();
            this.btCancel = new DevExpress.XtraEditors.SimpleButton();
            this.pnBanner = new System.Windows.Forms.Panel();
            this.btFinish = new DevExpress.XtraEditors.SimpleButton();
            this.tlButtonsLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
            this.btnSave = new DevExpress.XtraEditors.DropDownButton();
            this.popupMenu = new DevExpress.XtraBars.PopupMenu(this.components);
            this.btnSaveTemplate = new DevExpress.XtraBars.BarButtonItem();
            this.btnSaveCommandLine = new DevExpress.XtraBars.BarButtonItem();
            this.barManager = new DevExpress.XtraBars.BarManager(this.components);
            this.pnPage = new System.Windows.Forms.Panel();
            this.toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.tlpLayout = new System.Windows.Forms.TableLayoutPanel();
            this.lbxPages = new WizardPageListBox();
            ((System.ComponentModel.ISupportInitialize)(this.pbHeaderImage)).BeginInit();
            this.pnBanner.SuspendLayout();
            this.tlButtonsLayoutPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.popupMenu)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.barManager)).BeginInit();
            this.tlpLayout.SuspendLayout();
            this.SuspendLayout();
            this.upLine.Dock = System.Windows.Forms.DockStyle.Top;
            this.upLine.Location = new System.Drawing.Point(0, 70);
            this.upLine.Margin = new System.Windows.Forms.Padding(0);
            this.upLine.Name = "upLine";
            this.upLine.Size = new System.Drawing.Size(633, 1);
            this.upLine.TabIndex = 8;
            this.lbStep.Location = new System.Drawing.Point(16, 8);
            this.lbStep.Name = "lbStep";
            this.lbStep.Size = new System.Drawing.Size(51, 13);
            this.lbStep.TabIndex = 0;
            this.lbStep.Text = "Step name";
            this.lbStep.UseMnemonic = false;
            this.lbDescription.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.lbDescription.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Vertical;
            this.lbDescription.Location = new System.Drawing.Point(24, 34);
            this.lbDescription.Name = "lbDescription";
            this.lbDescription.Size = new System.Drawing.Size(471, 13);
            this.lbDescription.TabIndex = 0;
            this.lbDescription.Text = "Step description";
            this.pbHeaderImage.Dock = System.Windows.Forms.DockStyle.Right;
            this.pbHeaderImage.Location = new System.Drawing.Point(563, 0);
            this.pbHeaderImage.Margin = new System.Windows.Forms.Padding(0);
            this.pbHeaderImage.Name = "pbHeaderImage";
            this.pbHeaderImage.Size = new System.Drawing.Size(70, 70);
            this.pbHeaderImage.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
            this.pbHeaderImage.TabIndex = 1;
            this.pbHeaderImage.TabStop = false;
            this.bottomLine.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.bottomLine.Location = new System.Drawing.Point(0, 385);
            this.bottomLine.Margin = new System.Windows.Forms.Padding(0);
            this.bottomLine.Name = "bottomLine";
            this.bottomLine.Size = new System.Drawing.Size(633, 1);
            this.bottomLine.TabIndex = 9;
            this.btBack.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btBack.Location = new System.Drawing.Point(297, 8);
            this.btBack.Margin = new System.Windows.Forms.Padding(0, 8, 4, 0);
            this.btBack.Name = "btBack";
            this.btBack.Size = new System.Drawing.Size(75, 24);
            this.btBack.TabIndex = 55;
            this.btBack.Text = "< &Back";
            this.btBack.Click += new System.EventHandler(this.OnBackClick);
            this.btNext.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btNext.Location = new System.Drawing.Point(376, 8);
            this.btNext.Margin = new System.Windows.Forms.Padding(0, 8, 12, 0);
            this.btNext.Name = "btNext";
            this.btNext.Size = new System.Drawing.Size(75, 24);
            this.btNext.TabIndex = 56;
            this.btNext.Text = "&Next >";
            this.btNext.Click += new System.EventHandler(this.OnNextClick);
            this.btCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btCancel.Location = new System.Drawing.Point(550, 8);
            this.btCancel.Margin = new System.Windows.Forms.Padding(0, 8, 8, 0);
            this.btCancel.Name = "btCancel";
            this.btCancel.Size = new System.Drawing.Size(75, 24);
            this.btCancel.TabIndex = 58;
            this.btCancel.Text = "&Cancel";
            this.btCancel.Click += new System.EventHandler(this.OnCancelClick);
            this.pnBanner.Controls.Add(this.lbDescription);
            this.pnBanner.Controls.Add(this.lbStep);
            this.pnBanner.Controls.Add(this.pbHeaderImage);
            this.pnBanner.Dock = System.Windows.Forms.DockStyle.Top;
            this.pnBanner.Location = new System.Drawing.Point(0, 0);
            this.pnBanner.Margin = new System.Windows.Forms.Padding(0);
            this.pnBanner.Name = "pnBanner";
            this.pnBanner.Size = new System.Drawing.Size(633, 70);
            this.pnBanner.TabIndex = 0;
            this.btFinish.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btFinish.Location = new System.Drawing.Point(463, 8);
            this.btFinish.Margin = new System.Windows.Forms.Padding(0, 8, 12, 0);
            this.btFinish.Name = "btFinish";
            this.btFinish.Size = new System.Drawing.Size(75, 24);
            this.btFinish.TabIndex = 57;
            this.btFinish.Click += new System.EventHandler(this.OnFinishClick);
            this.tlButtonsLayoutPanel.AutoSize = true;
            this.tlButtonsLayoutPanel.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.tlButtonsLayoutPanel.ColumnCount = 7;
            this.tlButtonsLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tlButtonsLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tlButtonsLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tlButtonsLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tlButtonsLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tlButtonsLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tlButtonsLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tlButtonsLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.tlButtonsLayoutPanel.Controls.Add(this.btBack, 3, 0);
            this.tlButtonsLayoutPanel.Controls.Add(this.btNext, 4, 0);
            this.tlButtonsLayoutPanel.Controls.Add(this.btFinish, 5, 0);
            this.tlButtonsLayoutPanel.Controls.Add(this.btCancel, 6, 0);
            this.tlButtonsLayoutPanel.Controls.Add(this.btnSave, 2, 0);
            this.tlButtonsLayoutPanel.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.tlButtonsLayoutPanel.Location = new System.Drawing.Point(0, 386);
            this.tlButtonsLayoutPanel.Margin = new System.Windows.Forms.Padding(0);
            this.tlButtonsLayoutPanel.Name = "tlButtonsLayoutPanel";
            this.tlButtonsLayoutPanel.RowCount = 1;
            this.tlButtonsLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tlButtonsLayoutPanel.Size = new System.Drawing.Size(633, 32);
            this.tlButtonsLayoutPanel.TabIndex = 0;
            this.btnSave.DropDownControl = this.popupMenu;
            this.btnSave.Location = new System.Drawing.Point(8, 8);
            this.btnSave.Margin = new System.Windows.Forms.Padding(8, 8, 0, 0);
            this.btnSave.Name = "btnSave";
            this.barManager.SetPopupContextMenu(this.btnSave, this.popupMenu);
            this.btnSave.Size = new System.Drawing.Size(104, 24);
            this.btnSave.TabIndex = 100;
            this.btnSave.Text = "&Save";
            this.btnSave.Click += new System.EventHandler(this.OnSaveButtonClick);
            this.popupMenu.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
                        new DevExpress.XtraBars.LinkPersistInfo(this.btnSaveTemplate),
                        new DevExpress.XtraBars.LinkPersistInfo(this.btnSaveCommandLine)});
            this.popupMenu.Manager = this.barManager;
            this.popupMenu.Name = "popupMenu";
            this.btnSaveTemplate.Caption = "Save &Template...";
            this.btnSaveTemplate.Id = 0;
            this.btnSaveTemplate.Name = "btnSaveTemplate";
            this.btnSaveTemplate.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.OnSaveTemplateClick);
            this.btnSaveCommandLine.Caption = "Save Command &Line...";
            this.btnSaveCommandLine.Id = 1;
            this.btnSaveCommandLine.Name = "btnSaveCommandLine";
            this.btnSaveCommandLine.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.OnSaveCommandLineClick);
            this.barManager.Form = this;
            this.barManager.Items.AddRange(new DevExpress.XtraBars.BarItem[] {
                        this.btnSaveTemplate,
                        this.btnSaveCommandLine});
            this.barManager.MaxItemId = 2;
            this.pnPage.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
                        | System.Windows.Forms.AnchorStyles.Left) 
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.pnPage.Location = new System.Drawing.Point(120, 0);
            this.pnPage.Margin = new System.Windows.Forms.Padding(0);
            this.pnPage.Name = "pnPage";
            this.pnPage.Size = new System.Drawing.Size(513, 314);
            this.pnPage.TabIndex = 0;
            this.toolTip.AutoPopDelay = 5000;
            this.toolTip.InitialDelay = 500;
            this.toolTip.ReshowDelay = 100;
            this.toolTip.ShowAlways = true;
            this.tlpLayout.ColumnCount = 2;
            this.tlpLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tlpLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tlpLayout.Controls.Add(this.lbxPages, 0, 0);
            this.tlpLayout.Controls.Add(this.pnPage, 1, 0);
            this.tlpLayout.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tlpLayout.Location = new System.Drawing.Point(0, 71);
            this.tlpLayout.Name = "tlpLayout";
            this.tlpLayout.RowCount = 1;
            this.tlpLayout.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tlpLayout.Size = new System.Drawing.Size(633, 314);
            this.tlpLayout.TabIndex = 13;
            this.lbxPages.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.lbxPages.DisabledTextColor = System.Drawing.SystemColors.Control;
            this.lbxPages.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lbxPages.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
            this.lbxPages.HighlightSelected = true;
            this.lbxPages.IntegralHeight = false;
            this.lbxPages.ItemHeight = 28;
            this.lbxPages.Location = new System.Drawing.Point(0, 0);
            this.lbxPages.Margin = new System.Windows.Forms.Padding(0);
            this.lbxPages.HoverHighlight = false;
            this.lbxPages.Name = "lbxPages";
            this.lbxPages.SelectionBackColor = System.Drawing.Color.Black;
            this.lbxPages.SelectionTextColor = System.Drawing.Color.White;
            this.lbxPages.Size = new System.Drawing.Size(120, 314);
            this.lbxPages.TabIndex = 0;
            this.lbxPages.TabStop = false;
            this.lbxPages.TextColor = System.Drawing.Color.White;
            this.lbxPages.UnderlineHover = true;
            this.lbxPages.HandCursorEnabled = false;
            this.lbxPages.Visible = false;
            this.lbxPages.PageClicked += new PageClickedHandler(this.OnPageClicked);
            this.lbxPages.Enter += new System.EventHandler(this.OnPageListEnter);
            this.AcceptButton = this.btNext;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.CancelButton = this.btCancel;
            this.ClientSize = new System.Drawing.Size(633, 426);
            this.Controls.Add(this.tlpLayout);
            this.Controls.Add(this.bottomLine);
            this.Controls.Add(this.upLine);
            this.Controls.Add(this.tlButtonsLayoutPanel);
            this.Controls.Add(this.pnBanner);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Name = "WizardForm";
            this.Padding = new System.Windows.Forms.Padding(0, 0, 0, 8);
            this.Text = "WizardForm";
            ((System.ComponentModel.ISupportInitialize)(this.pbHeaderImage)).EndInit();
            this.pnBanner.ResumeLayout(false);
            this.pnBanner.PerformLayout();
            this.tlButtonsLayoutPanel.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.popupMenu)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.barManager)).EndInit();
            this.tlpLayout.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ApplyResources() {
            this.lbStep.Text = WizardFormRes.WizardForm_lbStep_Text;
            this.lbDescription.Text = WizardFormRes.WizardForm_lbDescription_Text;
            this.btBack.Text = WizardFormRes.WizardForm_btBack_Text;
            this.btNext.Text = WizardFormRes.WizardForm_btNext_Text;
            this.btCancel.Text = WizardFormRes.WizardForm_btCancel_Text;
            this.Text = WizardFormRes.WizardForm_this_Text;
            this.btnSave.Text = WizardFormRes.WizardForm_btnSave_Text;
            this.btnSaveTemplate.Caption = WizardFormRes.WizardForm_btnSaveTemplate_Caption;
            this.btnSaveCommandLine.Caption = WizardFormRes.WizardForm_btnSaveCommandLine_Caption;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnNextClick(object sender, EventArgs e) {
            if ((this.nextInProgress == false)) {
                this.nextInProgress = true;
                try {
                    this.GoNext();
                }
                finally {
                    this.nextInProgress = false;
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnBackClick(object sender, EventArgs e) {
            this.GoBack();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnCancelClick(object sender, EventArgs e) {
            this.TryAbort(null);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnFinishClick(object sender, EventArgs e) {
            this.Finish();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnWizardButtonsChange(object sender, WizardButtonsChangeEventArgs e) {
            this.UpdateButtons(e.Buttons, e.Enabled);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnSequenceChanged(object sender, EventArgs e) {
            this.UpdateSteps();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnPageClicked(WizardPageListBox sender, int index) {
            if ((index != this.currentStepIndex)) {
                this.NavigateToPage(((WizardPageInfo)(this.lbxPages.Items[index])).Id);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnPageListEnter(object sender, EventArgs e) {
            this.SelectNextControl(this.pnPage, true, true, true, false);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnWizardExecutionDone(object sender, WizardExecutionDoneEventArgs e) {
            if ((e.Close == true)) {
                this.CloseWithResult(DialogResult.OK);
            }
            UISequenceSteps steps = this.wizard.Steps;
            this.executionFailed = ((steps & UISequenceSteps.UpdateExError) 
                        == UISequenceSteps.UpdateExError);
            bool finishedWithErrors = ((this.navigationFlags & WizardNavigationFlags.WizardFinishedWithErrors) 
                        == WizardNavigationFlags.WizardFinishedWithErrors);
            bool finished = ((this.navigationFlags & WizardNavigationFlags.WizardFinished) 
                        == WizardNavigationFlags.WizardFinished);
            if ((finishedWithErrors == true
                        && this.executionFailed == false)) {
                this.CloseWithResult(DialogResult.OK);
            }
            if (((int)(steps) > 0)) {
                if (((steps & UISequenceSteps.Update) 
                            == UISequenceSteps.Update)) {
                    this.GoNext();
                    return;
                }
                if ((this.executionFailed == true)) {
                    this.wizard.Restart();
                    this.GoNext();
                    return;
                }
                if (((steps & UISequenceSteps.Finish) 
                            == UISequenceSteps.Finish)) {
                    if ((finished == false)) {
                        this.wizard.CurrentPage.LoadState();
                    }
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnWizardStepsChanged(object sender, EventArgs e) {
            if ((this.wizard.IsNavigationSupported == true)) {
                this.UpdateSteps();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnWizardNavigationRequested(object sender, WizardNavigationEventArgs e) {
            this.NavigateToPage(e.PageId);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnVisualStyleChanged(object sender, EventArgs e) {
            this.ApplyVisualStyle(((IVisualStyleService)(sender)));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnSaveTemplateClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e) {
            this.CurrentPage.SaveState();
            this.wizard.SaveTemplate();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnSaveCommandLineClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e) {
            this.wizard.SaveAndCheckPage();
            this.wizard.SaveAsCommandLine();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnSaveButtonClick(object sender, EventArgs e) {
            if (((this.btnSaveTemplate.Visibility == DevExpress.XtraBars.BarItemVisibility.Always
                        && this.btnSaveTemplate.Enabled == true))) {
                this.OnSaveTemplateClick(this.btnSaveTemplate, null);
            }
            else {
                if (((this.btnSaveCommandLine.Visibility == DevExpress.XtraBars.BarItemVisibility.Always
                            && this.btnSaveCommandLine.Enabled))) {
                    this.OnSaveCommandLineClick(this.btnSaveTemplate, null);
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void CloseForm() {
            this.Close();
        }

        /// <summary>
        /// Lets a form button's Text take part in the buttons map alongside the menu items.
        /// </summary>
        private sealed class ControlButtonAdapter : WizardForm.IWizardButton {

            private Control control;

            [MethodImpl(MethodImplOptions.NoInlining)]
            public ControlButtonAdapter(Control control) {
                this.control = control;
            }

            public string Text {
                [MethodImpl(MethodImplOptions.NoInlining)]
                get {
                    return this.control.Text;
                }
                [MethodImpl(MethodImplOptions.NoInlining)]
                set {
                    this.control.Text = value;
                }
            }
        }

        /// <summary>
        /// Maps the shared Text property onto a bar item's Caption.
        /// </summary>
        private sealed class BarItemButtonAdapter : WizardForm.IWizardButton {

            private DevExpress.XtraBars.BarButtonItem item;

            [MethodImpl(MethodImplOptions.NoInlining)]
            public BarItemButtonAdapter(DevExpress.XtraBars.BarButtonItem item) {
                this.item = item;
            }

            public string Text {
                [MethodImpl(MethodImplOptions.NoInlining)]
                get {
                    return this.item.Caption;
                }
                [MethodImpl(MethodImplOptions.NoInlining)]
                set {
                    this.item.Caption = value;
                }
            }
        }

        /// <summary>
        /// Common text access for both kinds of buttons that the form labels with wizard texts.
        /// </summary>
        protected interface IWizardButton {

            string Text {
                get;
                set;
            }
        }
    }
}
