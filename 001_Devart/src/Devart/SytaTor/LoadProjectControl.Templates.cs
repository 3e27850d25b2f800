/*
 * A user control for loading a saved project through a drop-down button and a read-only text box.
 * Pressing the button raises LoadTemplate with an empty path. The arrow opens a popup menu that is
 * rebuilt from Templates each time it opens and emptied when it closes; picking an entry raises
 * LoadTemplate with that entry's file path. SelectTemplate is raised only when a LoadTemplate
 * handler returns true.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using DevExpress.Data.Filtering;
using DevExpress.XtraBars;
using DevExpress.XtraEditors;
using Devart.SytaTor.Wizards;
using Devart.Shell.Resources;

namespace Devart.SytaTor
{
	public partial class LoadProjectControl : System.Windows.Forms.UserControl
	{
		public delegate bool LoadMethod(string filename);
		public event LoadMethod LoadTemplate;

		public delegate void SelectMethod(string filename);
		public event SelectMethod SelectTemplate;

		public LoadProjectControl()
		{
			//
			// Required for Windows.Forms Class Composition Designer support
			//
			InitializeComponent();

			InitializeControl();

			// The image list and icon are set only when the service provides an image repository.
			Devart.Shell.IImageRepository images = Devart.Shell.ServiceManager.Images;
			if (images != null)
			{
				btTemplate.ImageList = images.ImageList;
				btTemplate.ImageIndex = images.GetImageIndex(1);
			}

			CreateToolbar();

			Templates = new List<TemplateEntry>();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			// Unhooks the click handler and detaches the bar manager from this control before
			// disposing the popup menu and the manager.
			if (disposing)
			{
				if (barManager != null)
				{
					barManager.ItemClick -= OnItemClick;
					barManager.Form = null;
					if (popupMenu != null)
						popupMenu.Dispose();
					barManager.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		public List<TemplateEntry> Templates { get; private set; }

		public string TemplateText
		{
			get { return edTemplate.Text; }
			set
			{
				// A null or empty value shows the first template's text instead.
				if (!string.IsNullOrEmpty(value))
					edTemplate.Text = value;
				else
					edTemplate.Text = Templates[0].ToString();
			}
		}

		public void LoadTemplateList(StringCollection templates)
		{
			Templates.Clear();
			foreach (string t in templates)
				Templates.Add(new TemplateEntry(t));

			// The arrow that opens the popup appears only when there is at least one template.
			btTemplate.ShowArrowButton = Templates.Count > 0;
		}

		#region Component Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			tlpLoadProjectPanel = new System.Windows.Forms.TableLayoutPanel();
			btTemplate = new DevExpress.XtraEditors.DropDownButton();
			edTemplate = new DevExpress.XtraEditors.TextEdit();
			gbTemplate = new DevExpress.XtraEditors.GroupControl();
			tlpLoadProjectPanel.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.edTemplate)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.edTemplate.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.gbTemplate)).BeginInit();
			this.gbTemplate.SuspendLayout();
			this.SuspendLayout();
			// 
			// tlpLoadProjectPanel
			// 
			tlpLoadProjectPanel.AutoSize = true;
			tlpLoadProjectPanel.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			tlpLoadProjectPanel.ColumnCount = 2;
			tlpLoadProjectPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			tlpLoadProjectPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
			tlpLoadProjectPanel.Controls.Add(this.btTemplate, 0, 0);
			tlpLoadProjectPanel.Controls.Add(this.edTemplate, 1, 0);
			tlpLoadProjectPanel.Dock = System.Windows.Forms.DockStyle.Fill;
			tlpLoadProjectPanel.Location = new System.Drawing.Point(2, 21);
			tlpLoadProjectPanel.Name = "tlpLoadProjectPanel";
			tlpLoadProjectPanel.RowCount = 1;
			tlpLoadProjectPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
			tlpLoadProjectPanel.Size = new System.Drawing.Size(615, 67);
			tlpLoadProjectPanel.TabIndex = 0;
			// 
			// btTemplate
			// 
			this.btTemplate.Anchor = System.Windows.Forms.AnchorStyles.Left;
			this.btTemplate.ImageLocation = DevExpress.XtraEditors.ImageLocation.MiddleLeft;
			this.btTemplate.Location = new System.Drawing.Point(8, 21);
			this.btTemplate.Margin = new System.Windows.Forms.Padding(8, 8, 4, 8);
			this.btTemplate.Name = "btTemplate";
			this.btTemplate.Size = new System.Drawing.Size(100, 24);
			this.btTemplate.TabIndex = 1;
			this.btTemplate.Text = @"O&pen...";
			this.btTemplate.Click += new System.EventHandler(this.OnTemplateClick);
			// 
			// edTemplate
			// 
			this.edTemplate.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
			this.edTemplate.EditValue = @"No project loaded";
			this.edTemplate.Location = new System.Drawing.Point(112, 23);
			this.edTemplate.Margin = new System.Windows.Forms.Padding(0, 8, 8, 8);
			this.edTemplate.Name = "edTemplate";
			this.edTemplate.Properties.ReadOnly = true;
			this.edTemplate.Size = new System.Drawing.Size(495, 20);
			this.edTemplate.TabIndex = 2;
			// 
			// gbTemplate
			// 
			this.gbTemplate.AutoSize = true;
			this.gbTemplate.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.gbTemplate.Controls.Add(tlpLoadProjectPanel);
			this.gbTemplate.Dock = System.Windows.Forms.DockStyle.Fill;
			this.gbTemplate.Location = new System.Drawing.Point(0, 0);
			this.gbTemplate.Margin = new System.Windows.Forms.Padding(0);
			this.gbTemplate.Name = "gbTemplate";
			this.gbTemplate.Size = new System.Drawing.Size(619, 90);
			this.gbTemplate.TabIndex = 0;
			this.gbTemplate.Text = @"Load a previously saved project";
			// 
			// LoadProjectControl
			// 
			this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.Controls.Add(this.gbTemplate);
			this.Margin = new System.Windows.Forms.Padding(0);
			this.Name = "LoadProjectControl";
			this.Size = new System.Drawing.Size(619, 90);
			tlpLoadProjectPanel.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.edTemplate.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.edTemplate)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.gbTemplate)).EndInit();
			this.gbTemplate.ResumeLayout(false);
			this.gbTemplate.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		private void InitializeControl()
		{
			btTemplate.Text = ProviderRes.LoadProjectControl_btTemplate_Text;
			gbTemplate.Text = ProviderRes.LoadProjectControl_gbTemplate_Text;
		}

		private void CreateToolbar()
		{
			barManager = new BarManager();
			barManager.Form = this;
			barManager.ItemClick += OnItemClick;

			popupMenu = new PopupMenu(barManager);
			popupMenu.BeforePopup += OnPopupMenuPopup;
			popupMenu.CloseUp += OnPopupMenuCloseup;
			// Attaching the popup makes the button's arrow open it, which raises BeforePopup to
			// fill it.
			btTemplate.DropDownControl = popupMenu;
		}

		private void OnItemClick(object sender, ItemClickEventArgs e)
		{
			TemplateEntry t = e.Item.Tag as TemplateEntry;
			if (t != null)
			{
				// SelectTemplate gets the entry's display text only if a handler loaded the file
				// and returned true.
				if (LoadTemplate != null && LoadTemplate(t.TemplateFilePath))
					if (SelectTemplate != null)
						SelectTemplate(t.ToString());
			}
		}

		private void OnPopupMenuCloseup(object sender, EventArgs e)
		{
			// The links are copied first, so removing items from the manager does not change
			// ItemLinks while it is being enumerated.
			List<BarItemLink> links = new List<BarItemLink>(popupMenu.ItemLinks.Count);
			foreach (BarItemLink link in popupMenu.ItemLinks)
				links.Add(link);
			foreach (BarItemLink link in links)
				barManager.Items.Remove(link.Item);
		}

		private void OnPopupMenuPopup(object sender, CancelEventArgs e)
		{
			// Each opening adds one button per template, tagged with the entry that OnItemClick
			// reads back.
			foreach (TemplateEntry t in Templates)
			{
				BarButtonItem button = new BarButtonItem(barManager, t.ToString());
				button.Tag = t;
				button.Manager = barManager;
				popupMenu.AddItem(button);
			}
		}

		private void OnTemplateClick(object sender, EventArgs e)
		{
			// A plain button press passes an empty path to both events instead of a template file
			// path.
			if (LoadTemplate != null && LoadTemplate(string.Empty))
				if (SelectTemplate != null)
					SelectTemplate(string.Empty);
		}
		#endregion
	}
}
