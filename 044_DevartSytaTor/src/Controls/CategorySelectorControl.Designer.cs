using Devart.Shell.Controls;
using DevExpress.XtraEditors;
namespace Devart.SytaTor.Controls {
    public class CategorySelectorControl : Devart.Shell.Controls.ScalableControl {
        System.Guid provider;
        private System.ComponentModel.IContainer components;
        private DevExpress.XtraEditors.LabelControl lbCategory;
        private DevExpress.XtraEditors.ComboBoxEdit cbCategories;
        private System.Windows.Forms.ImageList images;

        public CategorySelectorControl(System.Guid provider) {
            this.provider = provider;
            InitializeComponent();
            InitializeStrings();
            LoadCategories();
        }

        public string EditOprionsPath { get; set; }

        public System.Guid CategoryId {
            get {
                if (cbCategories.SelectedItem != null && cbCategories.SelectedItem.ToString() != CommonServicesSR.None) {
                    return ((Devart.Shell.ICategory)((DevExpress.XtraEditors.Controls.ImageComboBoxItem)cbCategories.SelectedItem).Value).Id;
                }
                return System.Guid.Empty;
            }
            set {
                foreach (DevExpress.XtraEditors.Controls.ImageComboBoxItem item in cbCategories.Properties.Items) {
                    Devart.Shell.ICategory category = item.Value as Devart.Shell.ICategory;
                    if (category != null && category.Id == value) {
                        cbCategories.SelectedItem = item;
                        break;
                    }
                }
            }
        }

        void LoadCategories() {
            DevExpress.XtraEditors.Repository.RepositoryItemImageComboBox items = (DevExpress.XtraEditors.Repository.RepositoryItemImageComboBox)cbCategories.Properties;
            if(items.SmallImages == null)
                items.SmallImages = images;
            items.Items.Add(new DevExpress.XtraEditors.Controls.ImageComboBoxItem(CommonServicesSR.None));
            Devart.Shell.ICategoryService service = Devart.Shell.ServiceManager.IsServiceRegistered<Devart.Shell.ICategoryService>()
                ? Devart.Shell.ServiceManager.GetService<Devart.Shell.ICategoryService>()
                : null;
            if (service != null) {
                Devart.Shell.ICategoryProvider categoryProvider = service.GetCategoryProvider(provider);
                Devart.Shell.ICategoryImageProvider categoryImageProvider = service.GetCategoryImageProvider(provider);
                System.Collections.Generic.List<Devart.Shell.ICategory> categoryList = new System.Collections.Generic.List<Devart.Shell.ICategory>(categoryProvider.GetCategories());
                categoryList.Sort(delegate(Devart.Shell.ICategory c1, Devart.Shell.ICategory c2) { return c1.Name.CompareTo(c2.Name); });

                foreach (Devart.Shell.ICategory category in categoryList) {
                    images.Images.Add(categoryImageProvider.GetImage(category));
                    cbCategories.Properties.Items.Add(new DevExpress.XtraEditors.Controls.ImageComboBoxItem(category.Name, category, images.Images.Count - 1));
                }
            }
            cbCategories.SelectedIndex = 0;
        }

        System.Windows.Forms.IWin32Window GetOwner(System.Windows.Forms.Control control) {
            return control.Parent == null ? control : GetOwner(control.Parent);
        }

        void UpdateCategories() {
            System.Guid current = CategoryId;
            ((DevExpress.XtraEditors.Repository.RepositoryItemImageComboBox)cbCategories.Properties).SmallImages = null;
            images.Images.Clear();
            cbCategories.Properties.Items.Clear();
            LoadCategories();
            if (current != System.Guid.Empty)
                CategoryId = current;
        }

        void cbCategories_ButtonClick(object sender, DevExpress.XtraEditors.Controls.ButtonPressedEventArgs e) {
            if (e.Button.Kind == DevExpress.XtraEditors.Controls.ButtonPredefines.Close) {
                if ( 
                    !Devart.Shell.ServiceManager.Options.EditOptions(GetOwner(this), EditOprionsPath, null, false)
                ) {
                    return;
                }
                UpdateCategories();
            }
        }

        void comboBox_ResetPopupSize(object sender, System.EventArgs e) {
            DevExpress.Utils.Win.IPopupControl popupControl = (DevExpress.Utils.Win.IPopupControl)sender;
            popupControl.PopupWindow.Size = System.Drawing.Size.Empty;
        }

        protected override void Dispose(bool disposing) {
            if (disposing && components != null) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
              #region Component Designer generated code
        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
            this.lbCategory = new DevExpress.XtraEditors.LabelControl();
            this.cbCategories = new ImageComboBoxWithActiveItem();
            this.images = new System.Windows.Forms.ImageList(this.components);
            this.SuspendLayout();
            // 
            // images
            // 
            this.images.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
            this.images.ImageSize = new System.Drawing.Size(16, 16);
            // 
            // lbCategory
            // 
            this.lbCategory.Name = "lbCategory";
            this.lbCategory.TabIndex = 1;
            this.lbCategory.Location = new System.Drawing.Point(0, 0);
            this.lbCategory.Text = "Document Categor&y:";
            this.lbCategory.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Vertical;
            // 
            // cbCategories
            // 
            this.cbCategories.Name = "cbCategories";
            this.cbCategories.TabIndex = 2;
            this.cbCategories.Properties.Buttons.Add(new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Close));
            this.cbCategories.Location = new System.Drawing.Point(0, 17);
            this.cbCategories.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.cbCategories.Properties.CloseUp += new DevExpress.XtraEditors.Controls.CloseUpEventHandler(this.comboBox_ResetPopupSize);
            this.cbCategories.ButtonClick += new DevExpress.XtraEditors.Controls.ButtonPressedEventHandler(this.cbCategories_ButtonClick);

            // 
            // CategorySelectorControl
            // 
            this.Controls.Add(this.cbCategories);
            this.Controls.Add(this.lbCategory);
            this.Size = new System.Drawing.Size(100, 40);
            this.Name = "CategorySelectorControl";
            this.ResumeLayout(false);
        }
        #endregion
        void InitializeStrings() {
            lbCategory.Text = Devart.SytaTor.UIRes.CategorySelectorControl_lbCategory_Text;
        }
    }
}
