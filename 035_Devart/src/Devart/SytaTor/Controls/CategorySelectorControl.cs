/*
 * Lets the user pick a document category, by Guid, from a name-sorted image combo whose first
 * entry is None. The categories and their icons come from the category service for the provider id
 * given at construction; when no such service is registered, only None is listed. The combo's
 * Close-kind button opens the options editor at EditOprionsPath. If that returns true, the list is
 * rebuilt and the chosen category is kept.
 */
namespace Devart.SytaTor.Controls
{
	public class CategorySelectorControl : Devart.Shell.Controls.ScalableControl
	{
		/// <summary>
		/// Fixed at construction; it keys both the category provider lookup and the image provider
		/// lookup.
		/// </summary>
		private System.Guid providerId;

		private System.ComponentModel.IContainer components;

		private DevExpress.XtraEditors.LabelControl lbCategory;

		private DevExpress.XtraEditors.ComboBoxEdit cbCategories;

		private System.Windows.Forms.ImageList imageList;

		private string editOptionsPath;

		/// <summary>
		/// Static, so one delegate to CompareByName is shared by all instances; it is created on
		/// the first load.
		/// </summary>
		private static System.Comparison<Devart.Shell.ICategory> categoryComparison;

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public CategorySelectorControl(System.Guid provider)
		{
			providerId = provider;
			InitializeComponent();
			InitializeLocalization();
			LoadCategories();
		}

		public string EditOprionsPath
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				return editOptionsPath;
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set
			{
				editOptionsPath = value;
			}
		}

		public System.Guid CategoryId
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				// Nothing selected, or the None entry (matched by its text), reads as Guid.Empty.
				if (cbCategories.SelectedItem != null && cbCategories.SelectedItem.ToString() != Devart.SytaTor.CommonServicesSR.None)
				{
					return ((Devart.Shell.ICategory)((DevExpress.XtraEditors.Controls.ImageComboBoxItem)cbCategories.SelectedItem).Value).Id;
				}
				return System.Guid.Empty;
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set
			{
				// Linear scan that selects the first item whose category id matches. The None item
				// is built from a string, not an ICategory, so the as cast skips it; setting
				// Guid.Empty or an unknown id therefore leaves the selection as it was.
				foreach (object item in cbCategories.Properties.Items)
				{
					Devart.Shell.ICategory category = ((DevExpress.XtraEditors.Controls.ImageComboBoxItem)item).Value as Devart.Shell.ICategory;
					if (category != null && category.Id == value)
					{
						cbCategories.SelectedItem = item;
						break;
					}
				}
			}
		}
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void LoadCategories()
		{
			DevExpress.XtraEditors.Repository.RepositoryItemImageComboBox properties = (DevExpress.XtraEditors.Repository.RepositoryItemImageComboBox)cbCategories.Properties;
			// ReloadCategories clears SmallImages first, so this re-attaches the image list on
			// every rebuild.
			if (properties.SmallImages == null)
			{
				properties.SmallImages = imageList;
			}
			properties.Items.Add(new DevExpress.XtraEditors.Controls.ImageComboBoxItem(Devart.SytaTor.CommonServicesSR.None));
			// The category service is optional; without it the combo holds only None.
			Devart.Shell.ICategoryService service = Devart.Shell.ServiceManager.IsServiceRegistered<Devart.Shell.ICategoryService>() ? Devart.Shell.ServiceManager.GetService<Devart.Shell.ICategoryService>() : null;
			if (service != null)
			{
				Devart.Shell.ICategoryProvider categoryProvider = service.GetCategoryProvider(providerId);
				Devart.Shell.ICategoryImageProvider categoryImageProvider = service.GetCategoryImageProvider(providerId);
				// Copied into a list so it can be sorted by name before any items are added.
				System.Collections.Generic.List<Devart.Shell.ICategory> list = new System.Collections.Generic.List<Devart.Shell.ICategory>(categoryProvider.GetCategories());
				if (categoryComparison == null)
				{
					categoryComparison = CompareByName;
				}
				list.Sort(categoryComparison);
				foreach (Devart.Shell.ICategory item in list)
				{
					imageList.Images.Add(categoryImageProvider.GetImage(item));
					// Each image is appended just before its item, so Count − 1 is that item's
					// image index: the third category gets index 2, because None adds no image.
					cbCategories.Properties.Items.Add(new DevExpress.XtraEditors.Controls.ImageComboBoxItem(item.Name, item, imageList.Images.Count - 1));
				}
			}
			// Always ends with None selected; a caller restores an earlier choice afterwards
			// through CategoryId.
			cbCategories.SelectedIndex = 0;
		}
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private System.Windows.Forms.IWin32Window GetTopLevelWindow(System.Windows.Forms.Control control)
		{
			// Walks Parent links up to the root control, which becomes the owner of the options
			// dialog.
			if (control.Parent == null)
			{
				return control;
			}
			return GetTopLevelWindow(control.Parent);
		}
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void ReloadCategories()
		{
			// The selection is captured before the items are cleared; if that category no longer
			// exists after the reload, None stays selected.
			System.Guid categoryId = CategoryId;
			((DevExpress.XtraEditors.Repository.RepositoryItemImageComboBox)(object)cbCategories.Properties).SmallImages = null;
			imageList.Images.Clear();
			cbCategories.Properties.Items.Clear();
			LoadCategories();
			if (categoryId != System.Guid.Empty)
			{
				CategoryId = categoryId;
			}
		}
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void cbCategories_ButtonClick(object sender, DevExpress.XtraEditors.Controls.ButtonPressedEventArgs e)
		{
			// Only the Close-kind button added in InitializeComponent reacts, and the list is
			// rebuilt only when EditOptions returns true.
			if (e.Button.Kind == DevExpress.XtraEditors.Controls.ButtonPredefines.Close && Devart.Shell.ServiceManager.Options.EditOptions(GetTopLevelWindow(this), EditOprionsPath, null, false))
			{
				ReloadCategories();
			}
		}
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void comboBox_ResetPopupSize(object sender, System.EventArgs e)
		{
			((DevExpress.Utils.Win.IPopupControl)sender).PopupWindow.Size = System.Drawing.Size.Empty;
		}
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}
		/// <summary>
		/// imageList is added to components, so Dispose releases it together with the control.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void InitializeComponent()
		{
			components = new System.ComponentModel.Container();
			lbCategory = new DevExpress.XtraEditors.LabelControl();
			cbCategories = new Devart.Shell.Controls.ImageComboBoxWithActiveItem();
			imageList = new System.Windows.Forms.ImageList();
			((System.Windows.Forms.Control)this).SuspendLayout();
			imageList.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
			imageList.ImageSize = new System.Drawing.Size(16, 16);
			components.Add(imageList);
			((System.Windows.Forms.Control)lbCategory).Name = "lbCategory";
			((System.Windows.Forms.Control)lbCategory).TabIndex = 1;
			((System.Windows.Forms.Control)lbCategory).Location = new System.Drawing.Point(0, 0);
			((System.Windows.Forms.Control)lbCategory).Text = "Document Categor&y:";
			((DevExpress.XtraEditors.LabelControl)(object)lbCategory).AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Vertical;
			((System.Windows.Forms.Control)cbCategories).Name = "cbCategories";
			((System.Windows.Forms.Control)cbCategories).TabIndex = 2;
			((DevExpress.XtraEditors.Repository.RepositoryItemButtonEdit)(object)cbCategories.Properties).Buttons.Add(new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Close));
			((System.Windows.Forms.Control)cbCategories).Location = new System.Drawing.Point(0, 17);
			((System.Windows.Forms.Control)cbCategories).Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
			((DevExpress.XtraEditors.Repository.RepositoryItemPopupBase)(object)cbCategories.Properties).CloseUp += comboBox_ResetPopupSize;
			((DevExpress.XtraEditors.ButtonEdit)cbCategories).ButtonClick += cbCategories_ButtonClick;
			((System.Windows.Forms.Control)this).Controls.Add((System.Windows.Forms.Control)(object)cbCategories);
			((System.Windows.Forms.Control)this).Controls.Add((System.Windows.Forms.Control)lbCategory);
			((System.Windows.Forms.Control)this).Size = new System.Drawing.Size(100, 40);
			((System.Windows.Forms.Control)this).Name = "CategorySelectorControl";
			((System.Windows.Forms.Control)this).ResumeLayout(performLayout: false);
		}
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void InitializeLocalization()
		{
			((System.Windows.Forms.Control)lbCategory).Text = Devart.SytaTor.UIRes.CategorySelectorControl_lbCategory_Text;
		}
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private static int CompareByName(Devart.Shell.ICategory first, Devart.Shell.ICategory second)
		{
			// Culture-sensitive comparison of the names, giving ascending order.
			return first.Name.CompareTo(second.Name);
		}
	}
}
