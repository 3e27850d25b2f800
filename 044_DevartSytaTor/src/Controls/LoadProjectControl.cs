/*
 * A user control for picking a previously saved project: an Open... drop-down button beside a
 * read-only text box. LoadTemplateList fills Templates, and the drop-down menu is rebuilt from
 * that list each time it opens. Choosing a menu entry raises LoadTemplate with the entry's file
 * path. Clicking the button itself raises LoadTemplate with an empty string. SelectTemplate
 * follows only when a LoadTemplate handler returns true. The menu's items live in a bar manager
 * owned by this control: they are created in BeforePopup, removed in CloseUp, and the manager and
 * menu are torn down in Dispose.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using Devart.SytaTor.Wizards;
using DevExpress.XtraBars;
using DevExpress.XtraEditors;

namespace Devart.SytaTor.Controls {
    /// <summary>
    /// Represents control for loading(reading) template files
    /// </summary>
    public class LoadProjectControl : UserControl {

        #region Nested classes

        /// <summary>
        ///  Represents the method for loading template
        /// </summary>
        public delegate bool LoadMethod(string filename);

        /// <summary>
        /// Represents the method for selecting template
        /// </summary>
        public delegate void SelectMethod(string filename);

        #endregion //Nested classes

        #region Fields

        private TableLayoutPanel tlpLoadProjectPanel;
        private GroupControl gbTemplate;
        private DropDownButton btTemplate;
        private TextEdit edTemplate;
        /// <summary>
        /// Created in InitializeBarManager and bound to this control; it holds the temporary menu
        /// items and handles every item click through one handler.
        /// </summary>
        private BarManager barManager;
        /// <summary>
        /// Serves as the drop-down of btTemplate; it has no items between openings.
        /// </summary>
        private PopupMenu popupMenu;

        #endregion //Fields

        #region Events


        /// <summary>
        /// Occurs when choosing the template
        /// </summary>
        public event LoadMethod LoadTemplate;

        /// <summary>
        /// Raised only after a LoadTemplate handler returned true. It receives the entry's ToString
        /// text, or an empty string when the button itself was clicked.
        /// </summary>
        public event SelectMethod SelectTemplate;

        #endregion //Events

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="LoadProjectControl"/> class.
        /// </summary>
        public LoadProjectControl() {
            InitializeComponent();
            // Runs after InitializeComponent so the resource strings overwrite the designer texts.
            InitializeStrings();
            Shell.IImageRepository images = Shell.ServiceManager.Images;
            // If no image repository is available, the button is left without an image.
            if(images != null) {
                btTemplate.ImageList = images.ImageList;
                btTemplate.ImageIndex = images.GetImageIndex(0);
            }
            InitializeBarManager();
            // Templates is only assigned here, so it is non-null after construction, and
            // TemplateText and LoadTemplateList rely on that.
            this.Templates = new System.Collections.Generic.List<TemplateEntry>();
        }
        #endregion //Constructors

        #region BaseClass Overrides

        /// <summary>
        /// Unhooks the click handler, detaches the bar manager from this control and disposes it and
        /// its popup menu before the base disposes the children.
        /// </summary>
        protected override void Dispose(bool disposing) {
            if(disposing && barManager != null) {
                barManager.ItemClick -= new DevExpress.XtraBars.ItemClickEventHandler(barManager_ItemClick);
                barManager.Form = null;
                // The menu was created on this bar manager, so it is disposed before the manager.
                if(popupMenu != null)
                    popupMenu.Dispose();
                barManager.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion

        #region Properties

        /// <summary>
        /// Contents are replaced by LoadTemplateList and read by the TemplateText setter and by
        /// popupMenu_BeforePopup.
        /// </summary>
        public System.Collections.Generic.List<TemplateEntry> Templates {
            get;
            private set;
        }
        /// <summary>
        /// Gets or sets the text of the the template
        /// </summary>
        /// <value>The template text.</value>
        public string TemplateText {
            [System.Diagnostics.DebuggerStepThrough()]
            get { return edTemplate.Text; }
            set {
                // With a null or empty value the box shows the first template, e.g. entries [a, b]
                // give a.ToString(). With no entries the text is left as it was, such as the
                // designer's "No project loaded".
                if(string.IsNullOrEmpty(value)) {
                    if(Templates.Count > 0) edTemplate.Text = Templates[0].ToString();
                }
                else edTemplate.Text = value;
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Each item must be a string, or the foreach cast throws InvalidCastException; a null
        /// argument throws NullReferenceException. The arrow is hidden for an empty list, so the
        /// drop-down offers nothing to open.
        /// </summary>
        public void LoadTemplateList(System.Collections.IEnumerable templates) {
            Templates.Clear();
            foreach(string s in templates)
                Templates.Add(new TemplateEntry(s));
            if(Templates.Count > 0) btTemplate.DropDownArrowStyle = DevExpress.XtraEditors.DropDownArrowStyle.Default;
            else btTemplate.DropDownArrowStyle = DevExpress.XtraEditors.DropDownArrowStyle.Hide;
        }

        #region Component Designer generated code
        private void InitializeComponent() {
            this.tlpLoadProjectPanel = new System.Windows.Forms.TableLayoutPanel();
            this.btTemplate = new DevExpress.XtraEditors.DropDownButton();
            this.edTemplate = new DevExpress.XtraEditors.TextEdit();
            this.gbTemplate = new DevExpress.XtraEditors.GroupControl();
            this.tlpLoadProjectPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.edTemplate)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.edTemplate.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gbTemplate)).BeginInit();
            this.gbTemplate.SuspendLayout();
            this.SuspendLayout();
            // 
            // tlpLoadProjectPanel
            // 
            this.tlpLoadProjectPanel.AutoSize = true;
            this.tlpLoadProjectPanel.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.tlpLoadProjectPanel.ColumnCount = 2;
            this.tlpLoadProjectPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.AutoSize));
            this.tlpLoadProjectPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tlpLoadProjectPanel.Controls.Add(this.btTemplate, 0, 0);
            this.tlpLoadProjectPanel.Controls.Add(this.edTemplate, 1, 0);
            this.tlpLoadProjectPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tlpLoadProjectPanel.Location = new System.Drawing.Point(2, 21);
            this.tlpLoadProjectPanel.Name = "tlpLoadProjectPanel";
            this.tlpLoadProjectPanel.RowCount = 1;
            this.tlpLoadProjectPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tlpLoadProjectPanel.Size = new System.Drawing.Size(615, 67);
            this.tlpLoadProjectPanel.TabIndex = 0;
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
            this.btTemplate.Text = "O&pen...";
            this.btTemplate.Click += new System.EventHandler(this.btTemplate_Click);
            // 
            // edTemplate
            // 
            this.edTemplate.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.edTemplate.EditValue = "No project loaded";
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
            this.gbTemplate.Controls.Add(this.tlpLoadProjectPanel);
            this.gbTemplate.Dock = System.Windows.Forms.DockStyle.Fill;
            this.gbTemplate.Location = new System.Drawing.Point(0, 0);
            this.gbTemplate.Margin = new System.Windows.Forms.Padding(0);
            this.gbTemplate.Name = "gbTemplate";
            this.gbTemplate.Size = new System.Drawing.Size(619, 90);
            this.gbTemplate.TabIndex = 0;
            this.gbTemplate.Text = "Load a previously saved project";
            // 
            // LoadProjectControl
            // 
            this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.Controls.Add(this.gbTemplate);
            this.Margin = new System.Windows.Forms.Padding(0);
            this.Name = "LoadProjectControl";
            this.Size = new System.Drawing.Size(619, 90);
            this.tlpLoadProjectPanel.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.edTemplate.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.edTemplate)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.gbTemplate)).EndInit();
            this.gbTemplate.ResumeLayout(false);
            this.gbTemplate.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

        private void InitializeStrings() {
            btTemplate.Text = Devart.SytaTor.UIRes.LoadProjectControl_btTemplate_Text;
            gbTemplate.Text = Devart.SytaTor.UIRes.LoadProjectControl_gbTemplate_Text;
        }

        private void InitializeBarManager() {
            barManager = new BarManager();
            barManager.Form = this;
            barManager.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(barManager_ItemClick);

            popupMenu = new PopupMenu(barManager);
            popupMenu.BeforePopup += new CancelEventHandler(popupMenu_BeforePopup);
            popupMenu.CloseUp += new EventHandler(popupMenu_CloseUp);
            btTemplate.DropDownControl = popupMenu;
        }

        /// <summary>
        /// Items without a TemplateEntry tag are ignored. The &amp;&amp; chain skips SelectTemplate
        /// when no LoadTemplate handler exists or it returns false.
        /// </summary>
        private void barManager_ItemClick(object sender, ItemClickEventArgs e) {
            TemplateEntry entry = e.Item.Tag as TemplateEntry;
            if(entry != null && LoadTemplate != null && LoadTemplate(entry.TemplateFilePath) && SelectTemplate != null)
                SelectTemplate(entry.ToString());
        }

        private void popupMenu_CloseUp(object sender, EventArgs e) {
            // The links are copied first because removing an item from the manager can also drop
            // its links from ItemLinks, which would change the collection being enumerated.
            // Removing the items keeps BeforePopup's new items from piling up across openings.
            System.Collections.Generic.List<BarItemLink> links = new System.Collections.Generic.List<BarItemLink>(popupMenu.ItemLinks.Count);
            foreach(BarItemLink link in popupMenu.ItemLinks) links.Add(link);
            foreach(BarItemLink link in links) barManager.Items.Remove(link.Item);
        }

        private void popupMenu_BeforePopup(object sender, CancelEventArgs e) {
            // One button per template, tagged with its entry so barManager_ItemClick can find the
            // file path; an empty list gives an empty menu.
            foreach(TemplateEntry entry in Templates) {
                var b = new BarButtonItem(barManager, entry.ToString());
                b.Tag = entry;
                b.Manager = barManager;
                popupMenu.AddItem(b);
            }
        }

        private void btTemplate_Click(object sender, EventArgs e) {
            if(LoadTemplate != null && LoadTemplate(string.Empty) && SelectTemplate != null)
                SelectTemplate(string.Empty);

        }

        #endregion // Methods
    }
}
