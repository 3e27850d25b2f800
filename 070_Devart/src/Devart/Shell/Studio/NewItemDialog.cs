/*
 * A modal dialog lists item templates by group, proposes a unique file name for the chosen
 * template and, on confirmation, opens a new document for it, optionally adding the file to a
 * project. Execute builds the dialog from the init parameters and shows it; after an OK result it
 * reads FileName and selectedItem to create the document. The nested provider turns the service's
 * registrations into sorted groups and resolves each entry's images through a static cache that
 * every dialog instance shares. Names are checked against open documents and project items,
 * silently while a name is generated and with warnings when Add is pressed.
 */
namespace Devart.Shell.Studio {
    using System;
    using System.Linq;
    using Devart.Shell;
    using Devart.Shell.Common;
    using Devart.Shell.Common.Utils;
    using Devart.Shell.Controls;
    using DevExpress.Utils;
    using DevExpress.XtraBars;
    using DevExpress.XtraEditors;
    using System.IO;
    
    
    internal sealed class NewItemDialog : SizeableDialog {

        private LabelControl lbName;

        private TextEdit edName;

        private SimpleButton btAdd;

        private SimpleButton btCancel;
                
        private CategoryListView lvNewItems;

        private Devart.Shell.NewItemForm.NewItemFormInitParams initParams;

        private System.Windows.Forms.TableLayoutPanel tlpLayout;
               
        /// <summary>
        /// Template picked in the list. Clearing the selection leaves it unchanged; only Cancel
        /// resets it to null.
        /// </summary>
        private NewItemInfo selectedItem;

        private NewItemProvider itemProvider;
        /// <summary>
        /// Returns true only when a document was created and its window activated. The dialog is
        /// disposed on both the OK and the cancel path.
        /// </summary>
        internal static bool Execute(ref Devart.Shell.NewItemForm.NewItemFormInitParams a) {
            NewItemDialog b = new NewItemDialog(ref a);
            // btAdd_Click sets OK only after the name passes the character and uniqueness checks.
            // The selectedItem test also guards FileName, which dereferences it.
            if ((b.ShowDialog(ServiceManager.Windows.DialogOwner) == System.Windows.Forms.DialogResult.OK && b.selectedItem != null)) {
                // FileName reads the text box, so it is captured before the dialog is disposed.
                string c = b.FileName;
                IDocument e = ServiceManager.Documents.CreateDocument(c, b.selectedItem.DocumentType, b.selectedItem.EditorId, true, null, a.Project, null);
                b.Dispose();
                if ((e == null)) {
                    return false;
                }
                if ((e.Window == null)) {
                    ServiceManager.Windows.CreateDocumentWindow(e);
                }
                // With a project, the file is added under the init node using the document's
                // image, the returned item is stored on the document, and its node status is then
                // refreshed.
                if ((a.Project != null)) {
                    e.Item = a.Project.AddFileItem(a.Node, c, false, true, e.ImageId);
                }
                if ((a.Project != null)) {
                    a.Project.UpdateNodeStatus(e.Item);
                }
                e.Window.Activate();
                return true;
            }
            else {
                b.Dispose();
                return false;
            }
        }

        /// <summary>
        /// The groups are fetched once. With ShowCategories they fill the category pane after a
        /// leading unnamed category tied to no group; otherwise only the groups named in a.Groups
        /// are shown. Any non-empty caption, label, button or help text from the init parameters
        /// then replaces the localized default.
        /// </summary>
        public NewItemDialog(ref Devart.Shell.NewItemForm.NewItemFormInitParams a) {
            this.initParams = a;
            this.useRegistrySaving = true;
            this.InitializeComponent();
            this.LocalizeComponent();
            this.itemProvider = new NewItemProvider();
            System.Collections.Generic.IEnumerable<GroupInfo> b = itemProvider.GetGroups();
            if (initParams.HideDescription) {
                lvNewItems.ShowDescription = false;
            }
            if (initParams.ShowCategories) {
                lvNewItems.ShowCategories = true;
                lvNewItems.AddCategory(string.Empty, null);
                foreach (GroupInfo e in b) {
                    lvNewItems.AddCategory(e.DisplayName, e);
                }
            }
            else {
                InitCategoriesList(a.Groups, b);
            }
            if (!string.IsNullOrEmpty(initParams.DialogCaption)) {
                this.Text = initParams.DialogCaption;
            }
            if (!string.IsNullOrEmpty(initParams.LabelCategoriesText)) {
                lvNewItems.CategoryHeader = initParams.LabelCategoriesText;
            }
            if (!string.IsNullOrEmpty(initParams.LabelNameText)) {
                lbName.Text = initParams.LabelNameText;
            }
            if (!string.IsNullOrEmpty(initParams.ButtonNewText)) {
                btAdd.Text = initParams.ButtonNewText;
            }
            if (!string.IsNullOrEmpty(initParams.ButtonCancelText)) {
                btCancel.Text = initParams.ButtonCancelText;
            }
            if (!string.IsNullOrEmpty(initParams.HelpKeyword)) {
                this.HelpKeyword = initParams.HelpKeyword;
            }
        }

        /// <summary>
        /// Appends the template's extension unless the typed name already ends with it, compared
        /// case-insensitively. For Query{0}.sql, Report gives Report.sql, Report.SQL stays as typed
        /// and Report.txt becomes Report.txt.sql. selectedItem must be set.
        /// </summary>
        internal string FileName {
            get {
                string a = edName.Text;
                string b = System.IO.Path.GetExtension(selectedItem.FileNameFormat);
                if ((string.Compare(System.IO.Path.GetExtension(a), b, System.StringComparison.InvariantCultureIgnoreCase) != 0)) {
                    a = (a + b);
                }
                return a;
            }
        }

        /// <summary>
        /// With a null name array every group is shown in the provider's sorted order. Otherwise
        /// groups follow the array's order: null or unmatched names are skipped, and a repeated
        /// name adds its group again. Matching is an exact, case-sensitive comparison of Name.
        /// </summary>
        internal void InitCategoriesList(string[] a, System.Collections.Generic.IEnumerable<GroupInfo> b) {
            System.Collections.Generic.List<GroupInfo> c = new System.Collections.Generic.List<GroupInfo>();
            if ((a == null)) {
                c.AddRange(b);
            }
            else {
                foreach (string d in a) {
                    string e = d;
                    if ((e != null)) {
                        GroupInfo f = b.FirstOrDefault(g => (g.Name == e));
                        if ((f != null)) {
                            c.Add(f);
                        }
                    }
                }
            }
            lvNewItems.ShowGroups(c);
        }

        protected override void OnLoad(System.EventArgs a) {
            base.OnLoad(a);
            lvNewItems.Select();
        }

        protected override void LoadRegistryAdditionalInfo(Microsoft.Win32.RegistryKey a) {
            lvNewItems.LoadRegistryInfo(a);
        }

        protected override void SaveRegistryAdditionalInfo(Microsoft.Win32.RegistryKey a) {
            lvNewItems.SaveRegistryInfo(a, false);
        }

        /// <summary>
        /// Formats the pattern with 1, 2, 3 and so on until CheckNameUnique accepts a candidate,
        /// with warnings suppressed. For Query{0}.sql, if Query1.sql is open the result is
        /// Query2.sql. Every format built by GetGroups contains {0}, so each pass tries a new name;
        /// the loop has no upper bound.
        /// </summary>
        private string GenerateUniqueName(NewItemInfo a) {
            string b = string.Empty;
            int c = 1;
            System.Globalization.CultureInfo d = System.Globalization.CultureInfo.CurrentCulture;
            bool e;
            do {
                b = string.Format(d, a.FileNameFormat, c);
                e = CheckNameUnique(b, true);
                c = (c + 1);
            }
            while (!e);
            return b;
        }

        /// <summary>
        /// The flag b suppresses warnings: name generation passes true and the Add button passes
        /// false. Open documents are checked before project items, so a name that clashes with both
        /// reports only the document warning.
        /// </summary>
        private bool CheckNameUnique(string a, bool b) {
            if ((ServiceManager.Documents.FindDocument(a) != null)) {
                if ((b == false)) {
                    ServiceManager.Messages.ShowWarning(this, ShellSR.DocumentNameUsed, a);
                }
                return false;
            }
            else if (((initParams.Project != null) && (initParams.Project.GetItemByMoniker(a, true) != null))) {
                if ((b == false)) {
                    System.Globalization.CultureInfo c = System.Globalization.CultureInfo.CurrentCulture;
                    ServiceManager.Messages.ShowWarning(this, string.Format(c, ShellSR.FileItemAlreadyExists, a, initParams.Project.Name));
                }
                return false;
            }
            return true;
        }

        private void UpdateButtons() {
            btAdd.Enabled = (edName.Enabled && (edName.Text != ""));
        }

        private void InitializeComponent() {
            this.btAdd = new SimpleButton();
            this.btCancel = new SimpleButton();
            this.lbName = new LabelControl();
            this.edName = new TextEdit();
            this.lvNewItems = new CategoryListView();
            this.tlpLayout = new System.Windows.Forms.TableLayoutPanel();
            ((System.ComponentModel.ISupportInitialize)(this.edName)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.edName.Properties)).BeginInit();
            this.tlpLayout.SuspendLayout();
            this.SuspendLayout();
            // 
            // btAdd
            // 
            this.btAdd.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btAdd.Location = new System.Drawing.Point(410, 390);
            this.btAdd.Margin = new System.Windows.Forms.Padding(0, 8, 8, 0);
            this.btAdd.Name = "btAdd";
            this.btAdd.Size = new System.Drawing.Size(75, 25);
            this.btAdd.TabIndex = 6;
            this.btAdd.Click += new System.EventHandler(this.btAdd_Click);
            // 
            // btCancel
            // 
            this.btCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btCancel.Location = new System.Drawing.Point(493, 390);
            this.btCancel.Margin = new System.Windows.Forms.Padding(0, 8, 0, 0);
            this.btCancel.Name = "btCancel";
            this.btCancel.Size = new System.Drawing.Size(75, 25);
            this.btCancel.TabIndex = 7;
            this.btCancel.Text = "Cancel";
            this.btCancel.Click += new System.EventHandler(this.btCancel_Click);
            // 
            // lbName
            // 
            this.lbName.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.lbName.Location = new System.Drawing.Point(3, 365);
            this.lbName.Margin = new System.Windows.Forms.Padding(3, 0, 4, 0);
            this.lbName.Name = "lbName";
            this.lbName.Size = new System.Drawing.Size(31, 13);
            this.lbName.TabIndex = 4;
            this.lbName.Text = "&Name:";
            // 
            // edName
            // 
            this.edName.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | (System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right))));
            this.tlpLayout.SetColumnSpan(this.edName, 2);
            this.edName.EditValue = "";
            this.edName.Location = new System.Drawing.Point(38, 362);
            this.edName.Margin = new System.Windows.Forms.Padding(0);
            this.edName.Name = "edName";
            this.edName.Size = new System.Drawing.Size(530, 20);
            this.edName.TabIndex = 5;
            this.edName.TextChanged += new System.EventHandler(this.edName_TextChanged);
            // 
            // lvNewItems
            // 
            this.lvNewItems.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lvNewItems.CategoryHeader = "&Categories:";
            this.tlpLayout.SetColumnSpan(this.lvNewItems, 3);
            this.lvNewItems.LargeImageSize = new System.Drawing.Size(32, 32);
            this.lvNewItems.Location = new System.Drawing.Point(0, 0);
            this.lvNewItems.Margin = new System.Windows.Forms.Padding(0, 0, 0, 8);
            this.lvNewItems.Name = "lvNewItems";
            this.lvNewItems.ShowCategories = false;
            this.lvNewItems.ShowDescription = true;
            this.lvNewItems.Size = new System.Drawing.Size(568, 354);
            this.lvNewItems.SmallImageSize = new System.Drawing.Size(16, 16);
            this.lvNewItems.TabIndex = 1;
            this.lvNewItems.SelectedIndexChanged += new System.EventHandler<CategoryListEventArgs>(this.lvNewItems_SelectedIndexChanged);
            this.lvNewItems.ItemDoubleClick += new System.EventHandler<CategoryListEventArgs>(this.lvNewItems_ItemDoubleClick);
            // 
            // tlpLayout
            // 
            this.tlpLayout.ColumnCount = 3;
            this.tlpLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tlpLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tlpLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tlpLayout.Controls.Add(this.edName, 1, 1);
            this.tlpLayout.Controls.Add(this.btCancel, 2, 2);
            this.tlpLayout.Controls.Add(this.lbName, 0, 1);
            this.tlpLayout.Controls.Add(this.btAdd, 1, 2);
            this.tlpLayout.Controls.Add(this.lvNewItems, 0, 0);
            this.tlpLayout.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tlpLayout.Location = new System.Drawing.Point(8, 8);
            this.tlpLayout.Name = "tlpLayout";
            this.tlpLayout.RowCount = 3;
            this.tlpLayout.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tlpLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tlpLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tlpLayout.Size = new System.Drawing.Size(568, 415);
            this.tlpLayout.TabIndex = 8;
            // 
            // NewItemForm
            // 
            this.AcceptButton = this.btAdd;
            this.CancelButton = this.btCancel;
            this.ClientSize = new System.Drawing.Size(584, 431);
            this.Controls.Add(this.tlpLayout);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Name = "NewItemForm";
            this.Padding = new System.Windows.Forms.Padding(8);
            ((System.ComponentModel.ISupportInitialize)(this.edName.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.edName)).EndInit();
            this.tlpLayout.ResumeLayout(false);
            this.tlpLayout.PerformLayout();
            this.ResumeLayout(false);
        }

        private void LocalizeComponent() {
            btCancel.Text = Devart.Shell.ShellRes.NewItemFormDialog_btCancel_Text;
            lbName.Text = Devart.Shell.ShellRes.NewItemFormDialog_lbName_Text;
        }

        /// <summary>
        /// Selecting a template replaces whatever was typed with a fresh unique name. Clearing the
        /// selection disables the name controls but leaves selectedItem as it was.
        /// </summary>
        private void lvNewItems_SelectedIndexChanged(object a, CategoryListEventArgs b) {
            if ((b.SelectedItem != null)) {
                lbName.Enabled = edName.Enabled = true;
                selectedItem = ((NewItemInfo)(b.SelectedItem));
                edName.Text = GenerateUniqueName(selectedItem);
            }
            else {
                lbName.Enabled = edName.Enabled = false;
            }
            UpdateButtons();
        }

        private void btAdd_Click(object a, System.EventArgs b) {
            // The character check runs on the text as typed, while the uniqueness check uses
            // FileName with the extension added. The dialog stays open after a warning because
            // btAdd has no DialogResult of its own.
            if ((edName.Text.IndexOfAny(Devart.Shell.ShellConstants.InvalidCharacters) >= 0)) {
                System.Globalization.CultureInfo c = System.Globalization.CultureInfo.CurrentCulture;
                ServiceManager.Messages.ShowWarning(this, string.Format(c, ErrorsRes.FileNameHasInvalidCharacters, FileUtils.GetInvalidCharsString(false)));
            }
            else if ((this.CheckNameUnique(FileName, false) == true)) {
                this.DialogResult = System.Windows.Forms.DialogResult.OK;
            }
        }

        private void btCancel_Click(object a, System.EventArgs b) {
            this.selectedItem = null;
        }

        private void btHelp_Click(object a, System.EventArgs b) {
            ShowHelp();
        }

        private void edName_TextChanged(object a, System.EventArgs b) {
            this.UpdateButtons();
        }

        private void lvNewItems_ItemDoubleClick(object a, CategoryListEventArgs b) {
            // A double-click acts as Add only when a template is selected and a name is present.
            if ((btAdd.Enabled == true)) {
                btAdd.PerformClick();
            }
        }

        /// <summary>
        /// Template entry for the list. FileNameFormat is a composite format with a {0} slot for
        /// the sequence number, and ImageKey selects the entry in the shared image cache.
        /// </summary>
        private class NewItemInfo : ItemInfo {

            public System.Guid EditorId;

            public int ImageKey;

            public string DocumentType;

            public string FileNameFormat = string.Empty;

            public string SmallImageResource = string.Empty;

            public string LargeImageResource = string.Empty;

            public string ResourceAssembly = string.Empty;
            public void SetImages(ImagePair a) {
                this.images = a;
            }
        }

        private class NewItemProvider {

            private static Devart.Shell.VisualStyle lastStyle;

            /// <summary>
            /// The cache and lastStyle are static, so images are kept between dialog openings and
            /// dropped when the visual style changes. Keys are GetHashCode values of resource or
            /// extension strings.
            /// </summary>
            private static System.Collections.Generic.Dictionary<int, ImagePair> imageCache = new System.Collections.Generic.Dictionary<int, ImagePair>(10);

            /// <summary>
            /// Each group from the CQhz enumeration becomes a GroupInfo whose display name equals
            /// its name, and each of its entries with a non-empty mQhN becomes a NewItemInfo.
            /// Entries are sorted within each group, and the groups are sorted before returning.
            /// </summary>
            public System.Collections.Generic.IEnumerable<GroupInfo> GetGroups() {
                System.Collections.Generic.List<GroupInfo> a = new System.Collections.Generic.List<GroupInfo>(4);
                foreach (OQhQ c in ServiceManager.GetService<LQhw>().CQhz()) {
                    GroupInfo e = new GroupInfo();
                    e.Name = c.Name;
                    e.DisplayName = c.Name;
                    e.Description = c.Description;
                    e.DisplayOrder = c.Order;
                    a.Add(e);
                    foreach (IQhA g in c.cQhT()) {
                        if (!string.IsNullOrEmpty(g.mQhN())) {
                            string hash = g.mQhN();
                            // With an empty PQha, {0} is inserted before the last dot unless one
                            // is already present, so Query.sql gives Query{0}.sql and Script gives
                            // Script{0}. Otherwise {0} and PQha are appended, so Query with .sql
                            // gives Query{0}.sql.
                            if (string.IsNullOrEmpty(g.PQha())) {
                                if ((hash.IndexOf("{0}", System.StringComparison.InvariantCulture) < 0)) {
                                    int i = hash.LastIndexOf('.');
                                    if ((i < 0)) {
                                        i = g.mQhN().Length;
                                    }
                                    hash = g.mQhN().Insert(i, "{0}");
                                }
                            }
                            else {
                                hash = (hash + ("{0}" + g.PQha()));
                            }
                            NewItemInfo k = new NewItemInfo();
                            k.Name = g.Name;
                            k.DisplayName = g.Name;
                            k.Description = g.Description;
                            k.DisplayOrder = g.Order;
                            k.FileNameFormat = hash;
                            k.EditorId = g.AQhF();
                            k.DocumentType = g.oQhe();
                            k.SmallImageResource = g.cQhH();
                            k.LargeImageResource = g.dQhC();
                            k.ResourceAssembly = g.eQhX();
                            // Entries with the same assembly and small resource share a key.
                            // Without both, ImageKey stays at its default of zero until GetImages
                            // may reassign it.
                            if ((!string.IsNullOrEmpty(k.SmallImageResource) 
                                        && !string.IsNullOrEmpty(k.ResourceAssembly))) {
                                k.ImageKey = ((k.ResourceAssembly + ("." + k.SmallImageResource)).GetHashCode());
                            }
                            k.SetImages(GetImages(k));
                            e.Items.Add(k);
                        }
                    }
                    e.Items.Sort(new ItemInfoComparer());
                }
                a.Sort(new GroupInfoComparer());
                return a;
            }

            /// <summary>
            /// Returns a cached pair by ImageKey if present. On a miss it tries the assembly
            /// resources, then the shell icons associated with the template's extension, and caches
            /// the result. The fallback rewrites ImageKey to the extension's hash, so templates
            /// with one extension share a pair. It returns null, uncached, when neither icon size
            /// is found.
            /// </summary>
            public ImagePair GetImages(NewItemInfo a) {
                if ((lastStyle != ServiceManager.VisualStyle.Style)) {
                    imageCache.Clear();
                }
                ImagePair b;
                bool c = imageCache.TryGetValue(a.ImageKey, out b);
                if ((c == true)) {
                    return b;
                }
                lastStyle = ServiceManager.VisualStyle.Style;
                ImagePair e = new ImagePair();
                if ((!string.IsNullOrEmpty(a.ResourceAssembly) 
                            && !string.IsNullOrEmpty(a.SmallImageResource))) {
                    System.Reflection.Assembly f = null;
                    // LoadImage reports bad resource names with ArgumentException. That is logged
                    // below along with load failures, leaving the pair empty so the icon fallback
                    // runs.
                    try {
                        f = System.Reflection.Assembly.Load(a.ResourceAssembly);
                        if ((f != null)) {
                            e.SmallImage = LoadImage(f, a.SmallImageResource, 16);
                            e.LargeImage = LoadImage(f, a.LargeImageResource, 32);
                        }
                    }
                    catch (System.ArgumentNullException ex) {
                        Tracer.WriteException(ex);
                    }
                    catch (System.ArgumentException ex) {
                        Tracer.WriteException(ex);
                    }
                    catch (System.IO.FileNotFoundException ex) {
                        Tracer.WriteException(ex);
                    }
                    catch (System.IO.FileLoadException ex) {
                        Tracer.WriteException(ex);
                    }
                    catch (System.BadImageFormatException ex) {
                        Tracer.WriteException(ex);
                    }
                }
                if (((e.SmallImage == null) 
                            && (e.LargeImage == null))) {
                    string g = Path.GetExtension(a.FileNameFormat);
                    int hash = g.GetHashCode();
                    a.ImageKey = hash;
                    if (imageCache.TryGetValue(hash, out b) && (b != null)) {
                        return b;
                    }
                    else {
                        System.Drawing.Icon h = MiscUtils.ExtractAssociatedIcon(g, true);
                        System.Drawing.Icon i = MiscUtils.ExtractAssociatedIcon(g, false);
                        if (h == null && i == null) {
                            return null;
                        }
                        // When only one size exists, the other is made by constructing an icon of
                        // the needed size from it.
                        if (h == null) {
                            h = new System.Drawing.Icon(i, 16, 16);
                        }
                        else if (i == null) {
                            i = new System.Drawing.Icon(h, 32, 32);
                        }
                        e.SmallImage = h.ToBitmap();
                        e.LargeImage = i.ToBitmap();
                        h.Dispose();
                        i.Dispose();
                    }
                }
                imageCache[a.ImageKey] = e;
                return e;
            }

            /// <summary>
            /// The resource name needs at least two dot-separated parts; any after the second are
            /// ignored. The first is matched against the end of type names, and the second names a
            /// static property whose getter is invoked. Its value, as a string, goes to
            /// XamlImage.Load at c by c with the pressed-item skin color.
            /// </summary>
            private static System.Drawing.Image LoadImage(System.Reflection.Assembly a, string b, int c) {
                string[] d = b.Split('.');
                if ((d.Length < 2)) {
                    throw new System.ArgumentException("Invalid item registation: " + b);
                }
                string e = d[0];
                string f = d[1];
                System.Type[] g = a.GetTypes();
                for (int i = 0; (i < g.Length); i = (i + 1)) {
                    System.Type j = g[i];
                    // The search stops at the first type whose name ends with the prefix, and it
                    // throws if that type lacks the property, even when a later type has it. It
                    // returns null when no type matches.
                    if (j.Name.EndsWith(e) == true) {
                        System.Reflection.MethodInfo h = j.GetMethod(("get_" + f), (System.Reflection.BindingFlags.NonPublic | (System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Static)));
                        if ((h == null)) {
                            throw new System.ArgumentException("Cannot find resource: " + f);
                        }
                        return Devart.Shell.Common.XamlImage.Load(h.Invoke(null, null).ToString(), c, c, ServiceManager.VisualStyle.GetColor(SkinColors.ItemPressed), true);
                    }
                }
                return null;
            }
        }
    }
}
