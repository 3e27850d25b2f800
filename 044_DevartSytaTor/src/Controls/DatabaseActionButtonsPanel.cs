/*
 * A bottom strip with a separator line and three buttons: OK, Cancel and a drop-down button that
 * scripts changes. Clicks on the buttons and on the two popup items are forwarded to the panel's
 * public events, and the owner does the actual work. Clicking the main part of the drop-down
 * button behaves like picking its first popup item. The constructor order matters:
 * InitializeComponent creates the buttons, InitializeBarManager creates the manager that hosts the
 * popup, and InitScriptChangesButton then needs both to exist.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using DevExpress.Utils.Menu;
using DevExpress.XtraBars;
using Devart.Shell;
using Devart.Shell.Controls;
using DevExpress.XtraEditors;

namespace Devart.SytaTor.Controls
{
	/// <summary>
	/// Represents a panel with apply and cancel buttons. 
	/// Is used for database action conrols.
	/// </summary>
	public class DatabaseActionButtonsPanel : DevExpress.XtraEditors.XtraUserControl
	{
		#region Fields

		private LineControl line;
		private DevExpress.XtraBars.BarManager barManager;
		/// <summary>
		/// Stays null when no command service is available; btnScriptChanges_Click checks for that
		/// and does nothing.
		/// </summary>
		private PopupMenu subCommandPopup;
		private SimpleButton btnOk;
		private SimpleButton btnCancel;
		private DropDownButton btnScriptChanges;
		/// <summary>
		/// Flows right to left, so Cancel (added first) sits at the right edge, then OK, then the
		/// script button on the left.
		/// </summary>
		private FlowLayoutPanel pnButtons;

		#endregion

		#region Events

		/// <summary>
		/// Raised both by the popup item and by a plain click on the script button;
		/// ToQuery_ItemClick disables OK and the script button while handlers run.
		/// </summary>
		public event DevExpress.XtraBars.ItemClickEventHandler ScriptChangesToQuery;
		
		public event DevExpress.XtraBars.ItemClickEventHandler ScriptChangesToClipboard;

		public event EventHandler ButtonOkClicked;

		public event EventHandler ButtonCancelClicked;

		#endregion

		#region Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="DatabaseActionButtonsPanel"/> class.
		/// </summary>
		public DatabaseActionButtonsPanel()
		{
			InitializeComponent();
			InitializeStrings();
			InitializeBarManager();
			InitScriptChangesButton();
		}

		#endregion

		#region Properties

		public DropDownButton ButtonScriptChanges
		{
			get { return btnScriptChanges; }
		}

		public SimpleButton ButtonOk
		{
            get { return btnOk; }
		}

		public SimpleButton ButtonCancel
		{
            get { return btnCancel; }
		}

		#endregion

		#region Methods

		private void InitializeBarManager()
		{
			// The bar manager exists only to host the popup menu, so toolbar customization is
			// switched off. The Disposed hook releases it together with its controller.
			barManager = new DevExpress.XtraBars.BarManager();
			barManager.Form = this;
			barManager.AllowCustomization = false;
			barManager.AllowShowToolbarsPopup = false;
			barManager.AllowQuickCustomization = false;
			// The null-conditional leaves the manager without images when no image service is
			// registered.
			barManager.Images = ServiceManager.Images?.ImageList;
			barManager.Controller = new StyledBarAndDockingController();
			Disposed += delegate
			{
				barManager.Controller.Dispose();
				barManager.Dispose();
			};
		}

		private void InitScriptChangesButton()
		{
			// Without a command service no popup is built, and the script button keeps its
			// designer state with no text or image.
			if (ServiceManager.Commands == null)
				return;

			subCommandPopup = new PopupMenu(barManager);

			// Each FindCommand result is used without a null check, so all three command ids must
			// resolve in the "Document" context.
			ICommand command = ServiceManager.Commands.FindCommand(
				"ScriptChangesToQuery", "Document");
			DevExpress.XtraBars.BarButtonItem item = new DevExpress.XtraBars.BarButtonItem();
			item.Caption = command.Text;
			item.Hint = command.ToolTip;
			item.ImageIndex = ServiceManager.Images.GetImageIndex(command.ImageId);
			item.ItemClick += ToQuery_ItemClick;
			// The query item is added first because btnScriptChanges_Click replays ItemLinks[0] as
			// its own click.
			subCommandPopup.AddItem(item);

			command = ServiceManager.Commands.FindCommand(
				"ScriptChangesToClipboard", "Document");
			item = new DevExpress.XtraBars.BarButtonItem();
			item.Caption = command.Text;
			item.Hint = command.ToolTip;
			item.ImageIndex = ServiceManager.Images.GetImageIndex(command.ImageId);
			item.ItemClick += ToClipboard_ItemClick;
			subCommandPopup.AddItem(item);

			btnScriptChanges.DropDownControl = subCommandPopup;

			command = ServiceManager.Commands.FindCommand(
				"ScriptChanges", "Document");
			btnScriptChanges.Text = command.Text;
			btnScriptChanges.ToolTip = command.ToolTip;
			btnScriptChanges.ImageList = ServiceManager.Images.ImageList;
			btnScriptChanges.ImageIndex = ServiceManager.Images.GetImageIndex(command.ImageId);
			btnScriptChanges.Tag = command;

			// Matches the 24-pixel height of OK and Cancel; the designer sets this button to 23.
			btnScriptChanges.Height = 24;

			// With a tooltip "X" and shortcut "Y", the tooltip becomes "X (Y)"; an empty shortcut
			// leaves the plain tooltip.
			string shortCut = SytaTorUtils.GetShortcut("Global", command);

			if (!String.IsNullOrEmpty(shortCut))
			{
				btnScriptChanges.ToolTip = String.Format(
					CultureInfo.CurrentCulture, "{0} ({1})",
					command.ToolTip, shortCut);
			}

			btnScriptChanges.Enabled = true;
		}

		/// <summary>
		/// Resolves the context by name, then that context's table in the active scheme, and
		/// returns null if either lookup finds nothing.
		/// </summary>
		private IShortcutTableEntry FindShortcut(IShortcutManager shortCutManager, 
			string shortcutContext, ICommand command)
		{
			IShortcutContext context = shortCutManager.Contexts[shortcutContext];
			if (context == null)
				return null;

			IShortcutTable table = shortCutManager.ActiveScheme.ShortcutTables[context.Name];
			if (table == null)
				return null;

			return table.FindEntry(command);
		}
		#endregion

		#region Component designer

		private void InitializeComponent()
		{
			btnOk = new DevExpress.XtraEditors.SimpleButton();
			btnCancel = new DevExpress.XtraEditors.SimpleButton();
			btnScriptChanges = new DevExpress.XtraEditors.DropDownButton();
			line = new LineControl();
			pnButtons = new FlowLayoutPanel();
			pnButtons.SuspendLayout();
			SuspendLayout();
			// 
			// btnOk
			// 
			btnOk.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			btnOk.DialogResult = DialogResult.OK;
			btnOk.Location = new Point(150, 8);
			btnOk.Margin = new Padding(0, 8, 8, 8);
			btnOk.Name = "btnOk";
			btnOk.Size = new Size(75, 24);
			btnOk.TabIndex = 101;
			btnOk.Text = "&OK";
			btnOk.Click += btnOk_Click;
			// 
			// btnCancel
			// 
			btnCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			btnCancel.DialogResult = DialogResult.Cancel;
			btnCancel.Location = new Point(233, 8);
			btnCancel.Margin = new Padding(0, 8, 8, 8);
			btnCancel.Name = "btnCancel";
			btnCancel.Size = new Size(75, 24);
			btnCancel.TabIndex = 102;
			btnCancel.Text = "&Cancel";
			btnCancel.Click += btnCancel_Click;
			// 
			// btnScriptChanges
			// 
			btnScriptChanges.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			btnScriptChanges.ImageLocation = DevExpress.XtraEditors.ImageLocation.MiddleLeft;
			btnScriptChanges.Location = new Point(7, 9);
			btnScriptChanges.Margin = new Padding(8);
			btnScriptChanges.Name = "btnScriptChanges";
			btnScriptChanges.Size = new Size(135, 23);
			btnScriptChanges.TabIndex = 100;
			btnScriptChanges.Click += btnScriptChanges_Click;
			// 
			// line
			// 
			line.AutoSizeMode = LabelAutoSizeMode.Horizontal;
			line.Dock = DockStyle.Top;
			line.LineLocation = LineLocation.Top;
			line.LineVisible = true;
			line.Location = new Point(0, 0);
			line.Margin = new Padding(0);
			line.Name = "line";
			line.Size = new Size(316, 10);
			line.TabIndex = 1;
			// 
			// pnButtons
			// 
			pnButtons.AutoSize = true;
			pnButtons.AutoSizeMode = AutoSizeMode.GrowAndShrink;
			pnButtons.Controls.Add(btnCancel);
			pnButtons.Controls.Add(btnOk);
			pnButtons.Controls.Add(btnScriptChanges);
			pnButtons.Dock = DockStyle.Bottom;
			pnButtons.FlowDirection = FlowDirection.RightToLeft;
			pnButtons.Location = new Point(0, 12);
			pnButtons.Margin = new Padding(0);
			pnButtons.Name = "pnButtons";
			pnButtons.Size = new Size(316, 40);
			pnButtons.TabIndex = 2;
			pnButtons.WrapContents = false;
			// 
			// DatabaseActionButtonsPanel
			// 

			Controls.Add(line);
			Controls.Add(pnButtons);
			Name = "DatabaseActionButtonsPanel";
			Size = new Size(316, 52);
			pnButtons.ResumeLayout(false);
			ResumeLayout(false);
			PerformLayout();
		}

		#endregion

		#region Events

		private void InitializeStrings()
		{
			// Replaces the designer's literal captions with localized resources; this must run
			// after InitializeComponent has created the buttons.
			btnOk.Text = UIRes.DatabaseActionButtonsPanel_btnOk_Text;
			btnCancel.Text = UIRes.DatabaseActionButtonsPanel_btnCancel_Text;
		}

		private void btnOk_Click(object sender, EventArgs e)
		{
			if (ButtonOkClicked != null)
				ButtonOkClicked(sender, e);
		}

		private void btnCancel_Click(object sender, EventArgs e)
		{
			if (ButtonCancelClicked != null)
				ButtonCancelClicked(sender, e);
		}

		private void ToQuery_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
		{
            if (ScriptChangesToQuery != null)
            {
                // Saves OK's enabled state so it can be restored after the handlers run; the
                // script button is re-enabled unconditionally.
                var enebled = btnOk.Enabled;
                btnOk.Enabled = btnScriptChanges.Enabled = false;         
                ScriptChangesToQuery(sender, e);
                if (btnOk != null)
                {
                    btnOk.Enabled = enebled;
                    btnScriptChanges.Enabled = true;
                }
            }
		}

		private void ToClipboard_ItemClick(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
		{
			if (ScriptChangesToClipboard != null)
				ScriptChangesToClipboard(sender, e);
		}

		private void btnScriptChanges_Click(object sender, System.EventArgs e)
		{
			if (subCommandPopup == null)
				return;
			// Builds event args from the first popup link, which is the "to query" item, so a
			// plain click scripts to a query.
			ToQuery_ItemClick(sender, new DevExpress.XtraBars.ItemClickEventArgs(
				subCommandPopup.ItemLinks[0].Item, 
				subCommandPopup.ItemLinks[0]));
		}

		#endregion
	}
}
