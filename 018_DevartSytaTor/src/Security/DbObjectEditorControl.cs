/*
 * Base user control that hosts a tab control whose pages are filled lazily from a DbSecurityEditor
 * created by the subclass. The constructor tags the General tab and subscribes to visual-style
 * changes. A tab switch goes through tabControl_SelectedPageChanging to OnTabPageChanged, which
 * builds the page's editor control on its first visit and then makes it active. Initialize loads
 * the General page, which is already selected. Most public members and both events forward to
 * DbObjectEditor, which is created on first access.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using Devart.Shell;
using Devart.Shell.UI.Tree;
using Devart.Shell.UI.Tree.Events;

using Devart.Windows.Forms;

using Devart.SytaTor;
using Devart.SytaTor.Utils;
using Devart.SytaTor.DbObjects;
using Devart.Windows.Forms.XtraTab;

namespace Devart.SytaTor.Security
{
	/// <summary>
	/// Contains all common code for controls embedded into Database Editor.
	/// </summary>
	public abstract class DbObjectEditorControl : UserControl, IHelpContextProvider, INavigable, IDbObjectEditor
	{
		private System.ComponentModel.IContainer components = null;

		protected DXtraTabControl tabControl;
		protected DevExpress.XtraTab.XtraTabPage tpGeneral;
		protected DbSecurityEditor dbObjectEditor;
		private IDisposable skinServiceRegistration;
		protected abstract DbSecurityEditor CreateObjectEditor();

		#region Constructor

		public DbObjectEditorControl()
		{
			Visible = false;
			InitializeComponent();

			InitStrings();

			Font = VisualStyleConstants.FontUI;
			tabControl.Images = ServiceManager.Images.ImageList;
			// The first delegate runs once the style service exists, subscribing to StyleChanged
			// and applying the current colors at once. The second delegate removes that handler,
			// and the returned handle is kept so Dispose can release it.
			this.skinServiceRegistration = ServiceManager.DoWhenServiceCreated<IVisualStyleService>(
				service =>
				{
					service.StyleChanged += OnSkinsChanged;
					SetupVisualStyles(service);
				},
				service => service.StyleChanged -= OnSkinsChanged);

			// The "General" key stored here is what OnTabPageChanged reads back to find the
			// matching editor page.
			RegisterTabPage("General", -1, tpGeneral);
		}

		#endregion

		#region Dispose

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				skinServiceRegistration?.Dispose();
				if (components != null)
				{
					components.Dispose();
				}
			}

			base.Dispose(disposing);
		}

		#endregion

		#region IHelpContextProvider Members

		public IHelpContext HelpContext
		{
			get
			{
				// Returns null until OnTabPageChanged has made an editor page active.
				if (DbObjectEditor.ActiveEditorPage == null)
					return null;
				return DbObjectEditor.ActiveEditorPage.HelpContext;
			}
		}

		#endregion

		#region Public Properties

		/// <summary>
		/// Returns the database object editor, creating it on first access.
		/// </summary>
		public DbSecurityEditor DbObjectEditor
		{
			get
			{
				// The tab-changing handler reads the field rather than this property, so switching
				// tabs never creates the editor.
				if (dbObjectEditor == null)
					dbObjectEditor = CreateObjectEditor();
				return dbObjectEditor;
			}
		}

		public void ActivateGeneralPage()
		{
			tabControl.SelectedTabPage = tpGeneral;
		}

		#endregion

		#region Other Methods

		/// <summary>
		/// Registers a different page of a database object editor.
		/// </summary>
		/// <param name="key">Page key.</param>
		/// <param name="imageId">Page image in ServiceManager.Images collection.</param>
		/// <param name="tabPage">Tab page.</param>
		protected void RegisterTabPage(string key, int imageId, DevExpress.XtraTab.XtraTabPage tabPage)
		{
			// OnTabPageChanged reads this key back and ignores a page whose key is null or empty.
			tabPage.Tag = key;
			tabPage.ImageIndex = ServiceManager.Images.GetImageIndex(imageId);
		}

		/// <summary>
		/// Called whenever the skins change.
		/// </summary>
		/// <param name="visualStyle">The visual style service instance.</param>
		protected virtual void SetupVisualStyles(IVisualStyleService visualStyle)
		{
			foreach (DevExpress.XtraTab.XtraTabPage tabPage in tabControl.TabPages)
			{
				tabPage.ForeColor = visualStyle.GetColor(SkinColors.ItemText); 
				tabPage.BackColor = visualStyle.GetColor(SkinColors.WindowColor); 
			}
		}

		/// <summary>
		/// If the removed page is selected, selection moves to the first other page and the saved
		/// focus is dropped. Otherwise the previously active control is restored after removal. A
		/// page not in the control is ignored.
		/// </summary>
		protected void RemoveTab(DevExpress.XtraTab.XtraTabPage page)
		{
			if (!tabControl.TabPages.Contains(page))
				return;
			Control oldFocus = ActiveControl;
			if (tabControl.SelectedTabPage == page)
			{
				foreach (DevExpress.XtraTab.XtraTabPage tabPage in tabControl.TabPages)
				{
					if (tabPage != page)
					{
						tabControl.SelectedTabPage = tabPage;
						oldFocus = null;
						break;
					}
				}
			}
			tabControl.TabPages.Remove(page);
			if (oldFocus != null) ActiveControl = oldFocus;
		}

		/// <summary>
		/// Saves control states.
		/// </summary>
		public virtual void SaveControlsState()
		{
			Control activeControl = ActiveControl;

			// Descends through nested container controls to the innermost active control, stopping
			// at one that is focused or that is not a container.
			while (activeControl != null && !activeControl.Focused)
			{
				ContainerControl cctrl = activeControl as ContainerControl;
				if (cctrl == null) break;
				activeControl = cctrl.ActiveControl;
			}

			// Clearing ActiveControl and then reassigning it forces focus to be set again, even
			// when the same control was already active.
			ActiveControl = null;
			ActiveControl = activeControl;

			if (ActiveControl != null)
				ActiveControl.Focus();
		}

		protected override bool ProcessMnemonic(char charCode)
		{
			IDocumentWindow aw = ServiceManager.Windows.ActiveWindow
				as IDocumentWindow;
			// Mnemonics are processed only when this control is the view of the active document
			// window.
			return aw != null && aw.ActiveView.Control == this
				&& base.ProcessMnemonic(charCode);
		}

		protected void OnTabPageChanged(DevExpress.XtraTab.XtraTabPage newPage)
		{
			string key = (string)newPage.Tag;
			if (String.IsNullOrEmpty(key))
				return;

			// On the first visit the editor page is loaded and docked to fill the tab page. Later
			// visits reuse the control already added.
			var pageInfo = DbObjectEditor.EditorPages[key];
			if (pageInfo.EditorPage == null)
			{
				DbObjectEditor.LoadEditorPage(key);
				var page = (Control)pageInfo.EditorPage;
				newPage.Controls.Add(page);
				page.Dock = DockStyle.Fill;
			}
			// Called on every switch, including revisits, with a null first argument and the page
			// name.
			DbObjectEditor.LoadEditorPage(null, pageInfo.Name);
			DbObjectEditor.ActiveEditorPage = pageInfo.EditorPage;
		}

		#region INavigable Members

		public bool IsPathSupported(Devart.Shell.NavigationPath path)
		{
			// Only the "General" path is supported, and a null PathValue yields false.
			return path.PathValue != null && path.PathValue.ToString() == "General";
		}

		public NavigationResult Navigate(NavigationPath path, EventHandler<NavigationResultEventArgs> navigationCompletedAsyncCallback)
		{
			NavigationStatus res = NavigationStatus.Failure;
			
			// Any other path leaves the selection unchanged and reports Failure.
			if(path.PathValue.ToString() == "General")
			{
				tabControl.SelectedTabPage = tpGeneral;
				res = NavigationStatus.Success;
			}

			return new NavigationResult(res);
		}

		public string ContextName
		{
			get { throw new NotSupportedException(); }
		}

		#endregion

		#endregion

		#region Events
		
		/// <summary>
		/// Handlers are attached to the inner editor, so subscribing creates it if it does not
		/// exist yet.
		/// </summary>
		public event EventHandler DbObjectChanged
		{
			add { DbObjectEditor.DbObjectChanged += value; }
			remove { DbObjectEditor.DbObjectChanged -= value; }
		}

		public event EventHandler ActiveEditorPageChanged
		{
			add { DbObjectEditor.ActiveEditorPageChanged += value; }
			remove { DbObjectEditor.ActiveEditorPageChanged -= value; }
		}

		#endregion

		#region Public methods

		public virtual void Initialize(IDbObject dbObject, IDbObjectDocument document)
		{
			DbObjectEditor.Initialize(dbObject, document);
            // General is already selected, so no page-changing event fires for it; this call loads
            // and activates its editor page.
            OnTabPageChanged(tpGeneral);
        }

		public bool ConfirmApplyChanges()
		{
			return DbObjectEditor.ConfirmApplyChanges();
		}
		
		public ApplyChangesResult ApplyChanges()
		{
			return DbObjectEditor.ApplyChanges();
		}

		public string GetCurrentDdlText(bool toUpdateDatabase)
		{
			return DbObjectEditor.GetCurrentDdlText(toUpdateDatabase);
		}

		public string GetCurrentAlterText(bool toUpdateDatabase)
		{
			return DbObjectEditor.GetCurrentAlterText(toUpdateDatabase);
		}

		public void Reload(IDbObject dbObject, bool reDescribe)
		{
			DbObjectEditor.Reload(dbObject, reDescribe);
		}
		
		#endregion

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
		    this.components = new System.ComponentModel.Container();
		    this.tabControl = new Devart.Windows.Forms.XtraTab.DXtraTabControl();
		    this.tpGeneral = new DevExpress.XtraTab.XtraTabPage();
		    this.tabControl.SuspendLayout();
		    this.tpGeneral.SuspendLayout();
		    this.SuspendLayout();
		    // 
		    // tabControl
		    // 
		    this.tabControl.Dock = System.Windows.Forms.DockStyle.Fill;
		    this.tabControl.ShowTabHeader = DevExpress.Utils.DefaultBoolean.True;
		    this.tabControl.Name = "tabControl";
		    this.tabControl.SelectedTabPageIndex = 0;
		    this.tabControl.Size = new System.Drawing.Size(400, 300);
		    this.tabControl.SelectedPageChanging +=
			    new DevExpress.XtraTab.TabPageChangingEventHandler(this.tabControl_SelectedPageChanging);
		    this.tabControl.TabPages.AddRange(new DevExpress.XtraTab.XtraTabPage[] {this.tpGeneral});
		    // 
		    // tpGeneral
		    // 
		    this.tpGeneral.AutoScroll = true;
		    this.tpGeneral.ImageIndex = 0;
		    this.tpGeneral.Name = "tpGeneral";
		    this.tpGeneral.Size = new System.Drawing.Size(400, 300);
		    this.tpGeneral.Text = "General";
		    // 
		    // DbObjectEditorControl
		    // 
		    this.Controls.AddRange(new System.Windows.Forms.Control[] {this.tabControl});
		    this.Name = "DbObjectEditorControl";
		    this.Size = new System.Drawing.Size(300, 300);
		    this.tabControl.ResumeLayout(false);
		    this.tpGeneral.ResumeLayout(false);
		    this.ResumeLayout(false);
		}

		#endregion

		private void InitStrings()
		{
			tpGeneral.Text = SecurityManagerRes.DbObjectEditorControl_tpGeneral_Text;
		}

		private void tabControl_SelectedPageChanging(object sender, DevExpress.XtraTab.TabPageChangingEventArgs e)
		{
			// Disabled pages cannot be selected.
			if (!e.Page.Enabled)
			{
				e.Cancel = true;
				return;
			}
			// Nothing is loaded while the editor is uncreated or Loading. If loading the page
			// throws, the exception is reported and the tab switch is cancelled.
			if (dbObjectEditor != null && !DbObjectEditor.Loading)
			{
				try
				{
					OnTabPageChanged(e.Page);
				}
				catch (Exception ex)
				{
					ServiceManager.HandleException(this, ex);
					e.Cancel = true;
				}
			}
		}

		private void OnSkinsChanged(object sender, EventArgs e)
		{
			// The sender is cast to IVisualStyleService, matching the subscription made in the
			// constructor.
			this.SetupVisualStyles((IVisualStyleService) sender);
		}
	}
}
