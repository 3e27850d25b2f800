/*
 * Shows a combo box of the categories that one provider's category service offers, sorted by name
 * and preceded by a "None" entry, and exposes the selection as a category Guid through CategoryId.
 * Category add, change and remove events from the service restart a one-shot two-second timer, and
 * when it fires the items and images are rebuilt with the earlier selection restored. The ellipsis
 * button opens the options editor at EditOprionsPath, owned by the topmost parent control. Dispose
 * detaches the service handlers that the constructor attaches.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using Devart.Shell;
using Devart.Shell.Utils;
using DevExpress.XtraEditors.Controls;

namespace Devart.SytaTor
{
	#region CategorySelectorControl

	public class CategorySelectorControl : Devart.Shell.Controls.ScalableControl
	{
		#region Fields

		/// <summary>
		/// Selects which category provider and image provider LoadCategories reads from.
		/// </summary>
		Guid providerId;
		System.Timers.Timer updateTimer;
		string editOprionsPath;
		private System.ComponentModel.IContainer components;
		private DevExpress.XtraEditors.LabelControl lbCategory;
		private Devart.Shell.Controls.ComboBoxWithActiveItem cbCategories;
		private System.Windows.Forms.ImageList imageList;

		#endregion

		#region Constructors

		public CategorySelectorControl(Guid provider)
		{
			this.providerId = provider;
			InitializeComponent();
			Translate();
			LoadCategories();

			// The one-shot timer merges bursts of category events, because each event restarts the
			// 2000 ms countdown and only the last one leads to a rebuild. SynchronizingObject
			// raises Elapsed on this control's UI thread, so the rebuild can touch the combo box.
			updateTimer = new System.Timers.Timer(2000);
			updateTimer.AutoReset = false;
			updateTimer.Enabled = false;
			updateTimer.SynchronizingObject = this;
			updateTimer.Elapsed += delegate
				{
					updateTimer.Enabled = false;
					UpdateControlContent();
				};

			// These handlers are detached again in Dispose.
			ICategoryService service = ServiceManager.GetService<ICategoryService>();
			service.CategoryAdded += OnCategoriesChanged;
			service.CategoryChanged += OnCategoriesChanged;
			service.CategoryRemoved += OnCategoriesChanged;
		}

		public string EditOprionsPath
		{
			get
			{
				return editOprionsPath;
			}
			set
			{
				editOprionsPath = value;
			}
		}

		#endregion

		#region Properties

		public Guid CategoryId
		{
			get
			{
				// Choosing the "None" entry, matched by its text, and having no selection both
				// give Guid.Empty.
				if (cbCategories.SelectedItem != null && cbCategories.SelectedItem.ToString() != CommonServicesSR.None)
					return ((ICategory)((ImageComboBoxItem)cbCategories.SelectedItem).Value).Id;
				return Guid.Empty;
			}
			set
			{
				// When no item carries a category with this id, which includes Guid.Empty because
				// "None" has no ICategory value, the current selection is left as it was.
				foreach (object item in cbCategories.Properties.Items)
				{
					ICategory category = ((ImageComboBoxItem)item).Value as ICategory;
					if (category != null && category.Id == value)
					{
						cbCategories.SelectedItem = item;
						return;
					}
				}
			}
		}

		#endregion

		#region Misc

		private void LoadCategories()
		{
			ICategoryService service = ServiceManager.GetService<ICategoryService>();
			ICategoryProvider cp = service.GetCategoryProvider(providerId);
			ICategoryImageProvider cip = service.GetCategoryImageProvider(providerId);

			var repositoryItemImageComboBox = ((DevExpress.XtraEditors.Repository.RepositoryItemImageComboBox)cbCategories.Properties);
			// UpdateControlContent sets SmallImages to null before reloading, so this attaches
			// imageList again.
			if (repositoryItemImageComboBox.SmallImages == null)
				repositoryItemImageComboBox.SmallImages = imageList;

			System.Collections.Generic.List<ICategory> items = new System.Collections.Generic.List<ICategory>(cp.GetCategories());
			items.Sort((x1, x2) => x1.Name.CompareTo(x2.Name));

			cbCategories.Properties.Items.Add(new ImageComboBoxItem(CommonServicesSR.None));
			
			foreach (ICategory item in items)
			{
				// Each image is appended and its index is Count - 1, so the first category gets
				// image 0 and the second gets image 1. The "None" entry adds no image, and
				// imageList must be empty on entry for these indexes to match.
				imageList.Images.Add(cip.GetImage(item));
				cbCategories.Properties.Items.Add(new ImageComboBoxItem(item.Name, item, imageList.Images.Count - 1));
			}
			// Index 0 is "None", so a freshly loaded list starts with no category selected.
			cbCategories.SelectedIndex = 0;
		}

		/// <summary>
		/// Follows Parent links up to the topmost control, which then owns the options dialog.
		/// </summary>
		private System.Windows.Forms.IWin32Window GetParent(System.Windows.Forms.Control ctl)
		{
			if (ctl.Parent == null)
				return ctl;
			return GetParent(ctl.Parent);
		}

		private void OnCategoriesChanged(object sender, EventArgs<ICategory> e)
		{
			// Disabling before starting resets the countdown to its full two seconds.
			updateTimer.Enabled = false;
			updateTimer.Start();
		}

		void cbCategories_ButtonClick(object sender, ButtonPressedEventArgs e)
		{
			if (e.Button.Kind == ButtonPredefines.Ellipsis)
			{
				ServiceManager.Options.EditOptions(GetParent(this), editOprionsPath, null, false);
			}
		}

		private void UpdateControlContent()
		{
			// The id is read before the items are cleared, because clearing drops the selection.
			// Only a non-empty id is restored, so the list stays on "None" otherwise or when that
			// category no longer exists.
			Guid val = CategoryId;
			((DevExpress.XtraEditors.Repository.RepositoryItemImageComboBox)cbCategories.Properties).SmallImages = null;
			// Images are cleared together with the items so that the image indexes assigned in
			// LoadCategories start again at 0.
			imageList.Images.Clear();
			cbCategories.Properties.Items.Clear();
			LoadCategories();
			if (val != Guid.Empty)
				CategoryId = val;
		}

		#endregion

		#region Dispose

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
				components.Dispose();
			if (disposing && updateTimer != null)
				updateTimer.Dispose();
			// The service handlers are detached whether or not disposing is true.
			ICategoryService service = ServiceManager.GetService<ICategoryService>();
			if (service != null)
			{
				service.CategoryAdded -= OnCategoriesChanged;
				service.CategoryChanged -= OnCategoriesChanged;
				service.CategoryRemoved -= OnCategoriesChanged;
			}
			base.Dispose(disposing);
		}


		#endregion

		#region Windows Form Designer generated code

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.lbCategory = new DevExpress.XtraEditors.LabelControl();
			this.cbCategories = new Devart.Shell.Controls.ImageComboBoxWithActiveItem();
			this.imageList = new System.Windows.Forms.ImageList();
			this.SuspendLayout();
			// 
			// imageList
			// 
			this.imageList.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
			this.imageList.ImageSize = new System.Drawing.Size(16, 16);
			this.components.Add(imageList);
			// 
			// lbCategory
			// 
			this.lbCategory.Name = "lbCategory";
			this.lbCategory.TabIndex = 1;
			this.lbCategory.Location = new System.Drawing.Point(0, 0);
			this.lbCategory.Text = "Document Categor&y:";
			this.lbCategory.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Horizontal;
			// 
			// cbCategories
			// 
			this.cbCategories.Name = "cbCategories";
			this.cbCategories.TabIndex = 2;

			this.cbCategories.Properties.Buttons.Add(new EditorButton(ButtonPredefines.Ellipsis));
			this.cbCategories.Location = new System.Drawing.Point(0, 17);
			this.cbCategories.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			this.cbCategories.ButtonClick += new DevExpress.XtraEditors.Controls.ButtonPressedEventHandler(this.cbCategories_ButtonClick);
			// 
			// CategorySelectorControl
			// 
			this.Controls.Add(cbCategories);
			this.Controls.Add(lbCategory);
			this.Size = new System.Drawing.Size(100, 40);
			this.Name = "CategorySelectorControl";
			this.ResumeLayout(false);
		}

		#endregion

		#region Translate

		private void Translate()
		{
			lbCategory.Text = CommonServicesRes.CategorySelectorControl_lbCategory_Text;
		}

		#endregion
	}

	#endregion
}
