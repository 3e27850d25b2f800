/*
 * Binds the TitleOptions group to the page's check boxes and template editors. LoadToControls
 * opens an edit session on the group and copies its values into the controls. ApplyChanges writes
 * the controls back and commits that session, while DiscardChanges closes it unsaved, so
 * LoadToControls must run before either of them. Two popup menus, built in the constructor, insert
 * expressions into a template editor at the caret. Each title check box enables or disables its
 * own template editor and expression button.
 */
using DevExpress.XtraBars;
using DevExpress.XtraEditors;
using System.Collections.Generic;
using System.Windows.Forms;
using Devart.Shell;
using Devart.Shell.Controls;
using Devart.SytaTor.Integration;
using Devart.Shell.Common.OptionGroup;
using System.ComponentModel;
using System;
using System.Drawing;
using System.Text;

namespace Devart.SytaTor.ZalbeLia.Integration
{
    [LicenseProvider(typeof(AddinLicenseProvider))]
    [OptionPage(Id = "Titles", Name = "SSMSCaption", Resource = typeof(Devart.SytaTor.SqlServer.ZalbeLiaAddinSR), Feature = "ChangeSSMSCaptionOptionsPage", Order = 70)]
    public partial class TitleOptionsPage : BaseOptionsControl
    {
        /// <summary>
        /// Must equal the Name in TitleOptionGroup's OptionGroup attribute; the edit-session calls
        /// below repeat the same literal instead of using this constant.
        /// </summary>
        private const string OptionGroupName = "TitleOptions";
        /// <summary>
        /// Assigned only in LoadToControls; ApplyChanges dereferences it, so it is null until the
        /// page has been loaded.
        /// </summary>
        private IOptionGroup _internalGroup;
        private PopupMenu _windowTitlePopup = null;
        private PopupMenu _documentTitlePopup = null;
        private IEnumerable<string> _pageOptions = null;

        static TitleOptionsPage()
        {
            LicenseManager.Validate(typeof(TitleOptionsPage));
        }

        public TitleOptionsPage()
        {
            InitializeComponent();
            InitializeRegionResources();
            InitializeAdditionalControls();

            // The cast expects the shell's init parameters to be AddInInitParameters; any other
            // type throws InvalidCastException here.
            var param = (Devart.SytaTor.SqlServer.Addin.Shell.AddInInitParameters)ServiceManager.Shell.InitParameters;
            // The inner assignment enables the whole layout only when the host is Management
            // Studio, and the restriction note is shown exactly when that layout is disabled.
            lbRestrinctionNote.Visible = !(tlpOptions.Enabled = param.AddInIde == Devart.SytaTor.SqlServer.Addin.Shell.AddInIde.ManagementStudio);
        }

        public override bool CanResetPageDefaults
        {
            get { return true; }
        }
        public override string HelpKeyword
        {
            get { return Devart.SytaTor.HelpKeywords.fast_code_shortcuts_ssms_titlesandtabs; }
        }
        public override string OptionGroupId
        {
            get { return OptionGroupName; }
        }

        public override bool IsPageAvailable
        {
            get { return ServiceManager.Features.IsAvailable("ChangeSSMSCaption"); }
        }
        public override string NotificationText
        {
            get { return ServiceManager.Shell.ProductInfo.GetString(ProductInfoString.FullName); }
        }
        public override IEnumerable<string> PageOptions
        {
            get
            {
                // The key list is built on the first read and then reused.
                if (_pageOptions != null)
                    return _pageOptions;

                return _pageOptions = GetOptions();
            }
        }

        public override void UpdateFromGroup(IOptionGroup group)
        {
            base.UpdateFromGroup(group);

            // These keys must match the names registered in TitleOptionGroup, or GetValue will not
            // find them.
            cbChangeWindowTitle.Checked = group.GetValue<bool>("ChangeWindowTitle");
            teMainWindowTemplate.Text = group.GetValue<string>("WindowTitleTemplate");

            cbChangeDocumentTitle.Checked = group.GetValue<bool>("ChangeDocumentTitle");
            teDocumentTabTemplate.Text = group.GetValue<string>("DocumentTitleTemplate");

            chkAutoAdjustTabsWidth.Checked = group.GetValue<bool>("AutoAdjustTabsWidth");

            // Setting Checked raises CheckedChanged only when the value differs, so this explicit
            // call keeps the editors' enabled state correct even when nothing changed.
            ActualizePageState();
        }
        public override void LoadToControls()
        {
            _internalGroup = ServiceManager.Options.StartEditGroup("TitleOptions");
            base.LoadToControls();
            UpdateFromGroup(_internalGroup);

            // When the feature is unavailable, all three check boxes are cleared on screen but the
            // templates are kept; a later ApplyChanges would then save false for all three
            // switches.
            if (!ServiceManager.Features.IsAvailable("ChangeSSMSCaption"))
            {
                chkAutoAdjustTabsWidth.Checked = cbChangeWindowTitle.Checked = cbChangeDocumentTitle.Checked = false;
            }
        }
        public override void ApplyChanges()
        {
            base.ApplyChanges();
            _internalGroup.SetValue("ChangeWindowTitle", cbChangeWindowTitle.Checked);
            _internalGroup.SetValue("WindowTitleTemplate", teMainWindowTemplate.Text);
            _internalGroup.SetValue("ChangeDocumentTitle", cbChangeDocumentTitle.Checked);
            _internalGroup.SetValue("DocumentTitleTemplate", teDocumentTabTemplate.Text);
            _internalGroup.SetValue("AutoAdjustTabsWidth", chkAutoAdjustTabsWidth.Checked);

            // Passing true commits the values just written to the edited group.
            ServiceManager.Options.FinishEditGroup("TitleOptions", true);
        }
        public override void DiscardChanges()
        {
            base.DiscardChanges();
            // Passing false closes the edit session without saving anything.
            ServiceManager.Options.FinishEditGroup("TitleOptions", false);
        }

        private IEnumerable<string> GetOptions()
        {
            return new List<string>
                {
                    "ChangeWindowTitle",
                    "WindowTitleTemplate",
                    "ChangeDocumentTitle",
                    "DocumentTitleTemplate",
                    "AutoAdjustTabsWidth",
                };
        }

        private void AddMenuItem(DevExpress.XtraBars.PopupMenu menu, BarManager manager, RecordInfo item)
        {
            // The item's Name is what later gets inserted; the Tag keeps the whole RecordInfo so
            // the click handler can read it back.
            BarItem menuItem = new ExpressionBarItem(manager, new string[] { item.Name, item.Caption });
            menuItem.Tag = item;
            menuItem.ItemClick += item_ItemClick;
            menu.AddItem(menuItem);
        }

        private void InitializeAdditionalControls()
        {
            // One bar manager serves both popups and ties them to this control.
            var manager = new OptionsBarManager();
            manager.Form = this;
            manager.Images = ServiceManager.Images.ImageList;

            _windowTitlePopup = new DevExpress.XtraBars.PopupMenu(manager);
            foreach (RecordInfo item in TitleExpressions.GetWindowTitleExpressions())
            {
                AddMenuItem(_windowTitlePopup, manager, item);
            }

            _documentTitlePopup = new DevExpress.XtraBars.PopupMenu(manager);
            foreach (RecordInfo item in TitleExpressions.GetDocumentTitleExpressions())
            {
                AddMenuItem(_documentTitlePopup, manager, item);
            }
        }
        private void btnWindowTitlePattern_Click(object sender, EventArgs e)
        {
            // Right and Top are in the parent's client coordinates, so the point is converted
            // through the parent to place the popup at the button's top-right corner on screen.
            Point menuPoint = new Point(btnWindowTitlePattern.Right, btnWindowTitlePattern.Top);
            Point screenPoint = btnWindowTitlePattern.Parent.PointToScreen(menuPoint);

            _windowTitlePopup.ShowPopup(screenPoint);
        }
        private void btnDocumentTitlePattern_Click(object sender, EventArgs e)
        {
            Point menuPoint = new Point(btnDocumentTitlePattern.Right, btnDocumentTitlePattern.Top);
            Point screenPoint = btnDocumentTitlePattern.Parent.PointToScreen(menuPoint);

            _documentTitlePopup.ShowPopup(screenPoint);
        }
        private void cbChange_CheckedChanged(object sender, EventArgs e)
        {
            ActualizePageState();
        }
        private void cbChangeQuery_CheckedChanged(object sender, EventArgs e)
        {
            ActualizePageState();
        }
        private void ActualizePageState()
        {
            // Each chained assignment makes a template editor and its expression button follow
            // their check box.
            btnWindowTitlePattern.Enabled = teMainWindowTemplate.Enabled = cbChangeWindowTitle.Checked;
            btnDocumentTitlePattern.Enabled = teDocumentTabTemplate.Enabled = cbChangeDocumentTitle.Checked;
        }
        private void item_ItemClick(object sender, ItemClickEventArgs e)
        {
            RecordInfo item = e.Item.Tag as RecordInfo;
            // A tag that is not a RecordInfo falls back to its ToString() text.
            string value = item != null ? item.Name : e.Item.Tag.ToString();

            // LinkedObject tells which popup owns the clicked link, so one handler serves both
            // menus.
            if (e.Link.LinkedObject == _windowTitlePopup)
            {
                InsertExpression(teMainWindowTemplate, value);
                return;
            }

            if (e.Link.LinkedObject == _documentTitlePopup)
            {
                InsertExpression(teDocumentTabTemplate, value);
            }
        }
        /// <summary>
        /// Replaces the current selection with the expression and puts the caret after it. For
        /// example, with text "ABCD", start 1 and length 2, "BC" is removed, "$File$" is inserted
        /// to give "A$File$D", and the caret lands at 1 + 6 = 7.
        /// </summary>
        private void InsertExpression(TextEdit editor, string expression)
        {
            StringBuilder sb = new StringBuilder(editor.Text);

            // The start is saved first because assigning Text can move the caret.
            int pos = editor.SelectionStart;

            sb.Remove(editor.SelectionStart, editor.SelectionLength);

            sb.Insert(editor.SelectionStart, expression);

            editor.Text = sb.ToString();
            editor.SelectionStart = pos + expression.Length;
        }
    }
}
