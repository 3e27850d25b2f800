/*
 * Two WinForms editors for picking settings. CategorySelectorControl, outside design mode, asks
 * the registered ICategoryService for the category provider and image provider matching the
 * constructor's Guid. It fills an image combo box with an empty category followed by the
 * provider's categories sorted by name. Its ellipsis button opens the options editor at
 * EditOptionsPath, and when that returns true it rebuilds the list and restores the previous
 * selection by Id. CheckDatabasesComboBox hosts a DatabasesOptionsPopupControl in a popup. When
 * the popup's OK is pressed with a changed set of checked databases, it stores them, refreshes its
 * text and raises SelectedDatabasesChanged.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraEditors.Controls;
using Devart.SytaTor;
using Devart.SytaTor.Resources;
using Devart.Shell;
using Devart.Shell.Controls;
using Devart.Shell.Resources;
using UIRes = Devart.SytaTor.UIRes;


namespace Devart.SytaTor.Controls
{
	/// <summary>
	/// Represents environemnt category selector control.
	/// </summary>
	public class CategorySelectorControl : ScalableControl
	{
		/// <summary>
		/// Fixed at construction; FillControl uses it as the key for both the category provider and
		/// the image provider.
		/// </summary>
		private Guid providerId;
		/// <summary>
		/// Handed to the options editor as the page to open; stays null unless the host sets
		/// EditOptionsPath.
		/// </summary>
		private string editOptionsPath;

		/// <summary>
		/// Initializes a new instance of the <see cref="CategorySelectorControl"/> class.
		/// </summary>
		/// <param name="provider">The category provider id to display categories list.</param>
		public CategorySelectorControl(Guid provider)
		{
			providerId = provider;

			// This call is required by the Windows.NET Designer
			InitializeComponent();
			// Must run after InitializeComponent, which creates lbCategory and assigns its
			// designer text; this replaces that text with the resource string.
			UpdateLocalizable();

			// Add any constructor code after InitializeComponent call
			if (!DesignMode)
				FillControl();
		}

		/// <summary>
		/// Gets or sets the edit options path.
		/// </summary>
		/// <value>The edit options path.</value>
		public string EditOptionsPath
		{
			get { return editOptionsPath; }
			set { editOptionsPath = value; }
		}

		/// <summary>
		/// Hidden from designer serialization because the items only exist once FillControl has
		/// loaded them from the service at runtime.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public Guid CategoryId
		{
			get
			{
				// Items are ImageComboBoxItem wrappers whose Value holds the ICategory; Guid.Empty is
				// returned for None or when nothing is selected.
				var item = cbCategories.SelectedItem as ImageComboBoxItem;
				var category = item == null ? null : item.Value as ICategory;
				return category == null ? Guid.Empty : category.Id;
			}
			set
			{
				// The first item whose category Id equals the value is selected. If none matches,
				// the current selection is left unchanged.
				foreach (var item in cbCategories.Properties.Items)
				{
					var category = ((ImageComboBoxItem)item).Value as ICategory;
					if (category.Id == value)
					{
						cbCategories.SelectedItem = item;
						break;
					}
				}
			}
		}

		/// <summary>
		/// Sizing follows the docked table layout, so the preferred size is the label row plus the
		/// combo row.
		/// </summary>
		public override Size GetPreferredSize(Size proposedSize)
		{
			return tlPanel.GetPreferredSize(proposedSize);
		}

		private void FillControl()
		{
			// The cast is needed to set SmallImages, which the base ComboBoxEdit properties do not
			// expose. It relies on cbCategories being created as ImageComboBoxWithActiveItem.
			var combobox = (DevExpress.XtraEditors.Repository.RepositoryItemImageComboBox)cbCategories.Properties;
			// If the service is not registered or resolves to null, no items are added at all.
			if (ServiceManager.IsServiceRegistered<ICategoryService>())
			{
				var service = ServiceManager.GetService<ICategoryService>();
				if (service != null)
				{
					var provider = service.GetCategoryProvider(providerId);
					var imageProvider = service.GetCategoryImageProvider(providerId);
					combobox.SmallImages = imageProvider.GetImageList().Images;
					var list = provider.GetCategories().OrderBy(c => c.Name);
					// The empty category is prepended so that index 0 means no category. For
					// example, if the provider returns "Prod" and "Dev", the items are empty,
					// "Dev", "Prod".
					foreach (var category in Enumerable.Repeat<ICategory>(Devart.Shell.Core.Category.Category.Empty, 1).Concat(list))
					{
						cbCategories.Properties.Items.Add(
							new ImageComboBoxItem(
								category.Name,
								category,
								imageProvider.GetImageIndex(category.Id)));
					}
				}
			}
			// Resets the selection to the first item, which is the empty category whenever the
			// list was filled.
			cbCategories.SelectedIndex = 0;
		}

		private void UpdateCategories()
		{
			// The Id is read before Clear because the CategoryId getter reads the current
			// selection, which is lost when the items are removed.
			var categoryId = CategoryId;
			cbCategories.Properties.Items.Clear();
			FillControl();
			CategoryId = categoryId;
		}

		private void cbCategories_ButtonClick(object sender, DevExpress.XtraEditors.Controls.ButtonPressedEventArgs e)
		{
			if (e.Button.Kind == DevExpress.XtraEditors.Controls.ButtonPredefines.Ellipsis)
			{
				// A false result leaves the list and the selection untouched; only an accepted
				// edit reloads the categories.
				if (!ServiceManager.Options.EditOptions(FindForm(), this.EditOptionsPath, null, false))
					return;

				UpdateCategories();
			}
		}

		private void cbCategories_CloseUp(object sender, EventArgs e)
		{
			((DevExpress.Utils.Win.IPopupControl)sender).PopupWindow.Size = Size.Empty;
		}

		/// <summary>
		/// Clean up any resources being used
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		#region Designer generated code

		private System.Windows.Forms.TableLayoutPanel tlPanel;
		private DevExpress.XtraEditors.LabelControl lbCategory;
		private DevExpress.XtraEditors.ComboBoxEdit cbCategories;
		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.tlPanel = new System.Windows.Forms.TableLayoutPanel();
			this.lbCategory = new DevExpress.XtraEditors.LabelControl();
			this.cbCategories = new ImageComboBoxWithActiveItem();
			this.SuspendLayout();
			this.tlPanel.ColumnCount = 1;
			this.tlPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.tlPanel.Controls.Add(this.lbCategory, 0, 0);
			this.tlPanel.Controls.Add(this.cbCategories, 0, 1);
			this.tlPanel.Dock = System.Windows.Forms.DockStyle.Top;
			this.tlPanel.Name = "tlPanel";
			this.tlPanel.RowCount = 2;
			this.tlPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tlPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.lbCategory.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Vertical;
			this.lbCategory.Margin = new System.Windows.Forms.Padding(0);
			this.lbCategory.Name = "lbCategory";
			this.lbCategory.TabIndex = 1;
			this.lbCategory.Text = "Environment Categor&y:";
			this.cbCategories.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left) | AnchorStyles.Right)));
			this.cbCategories.Margin = new System.Windows.Forms.Padding(0, 4, 0, 0);
			this.cbCategories.Name = "cbCategories";
			this.cbCategories.Properties.Buttons.Add(new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Ellipsis));
			this.cbCategories.TabIndex = 2;
			this.cbCategories.ButtonClick += new DevExpress.XtraEditors.Controls.ButtonPressedEventHandler(this.cbCategories_ButtonClick);
			this.cbCategories.Properties.CloseUp += new DevExpress.XtraEditors.Controls.CloseUpEventHandler(this.cbCategories_CloseUp);
			this.Controls.Add(this.tlPanel);
			this.Size = new System.Drawing.Size(100, 40);
			this.Name = "CategorySelectorControl";
			this.ResumeLayout(false);
		}
		#endregion

		#region Localization

		private void UpdateLocalizable()
		{
			this.lbCategory.Text = UIRes.CategorySelectorControl_lbCategory_Text;
		}

		#endregion Localization
	}

	/// <summary>
	/// Popup editor whose text lists the databases checked in its popup control.
	/// </summary>
	public class CheckDatabasesComboBox : DevExpress.XtraEditors.PopupContainerEdit
	{
		public CheckDatabasesComboBox()
		{
			this.databasesOptionsControl = new DatabasesOptionsPopupControl();
			this.databasesOptionsControl.Dock =
				System.Windows.Forms.DockStyle.Fill;
			this.databasesOptionsControl.Padding =
				new System.Windows.Forms.Padding(8, 8, 8, 0);
			this.databasesOptionsControl.Cancel +=
				new System.EventHandler(this.databasesOptionsControl_Cancel);
			this.databasesOptionsControl.OK +=
				new System.EventHandler(this.databasesOptionsControl_OK);

			// OK and Cancel inside the hosted control close the popup, so the built-in close
			// button is hidden. The prompt shows while no value is set.
			this.Properties.PopupControl = new DevExpress.XtraEditors.PopupContainerControl();
			this.Properties.PopupFormMinSize = new System.Drawing.Size(400, 400);
			this.Properties.PopupControl.Controls.Add(this.databasesOptionsControl);
			this.Properties.ShowPopupCloseButton = false;
			this.Properties.NullValuePrompt = UISR.SelectDatabases;
			this.Properties.NullValuePromptShowForEmptyValue = true;
			this.AllItemsCheckedText = UISR.AllDatabasesChecked;
			QueryPopUp +=
				new System.ComponentModel.CancelEventHandler(this.CheckDatabasesComboBox_QueryPopUp);
		}

		#region Public Properties

		public IDataConnectionSupport ConnectionSupport
		{
			get { return this.databasesOptionsControl.ConnectionSupport; }
			set
			{
				// Assigning the same connection again does nothing, so the checked databases are
				// kept.
				if (this.ConnectionSupport == value)
					return;

				bool hasCheckedDatabases =
					this.InitialDatabases != null &&
					this.InitialDatabases.Count() > 0;

				this.databasesOptionsControl.ConnectionSupport = value;
				this.InitialDatabases = null;

				if (hasCheckedDatabases)
					this.OnSelectedDatabasesChanged();
			}
		}

		/// <summary>
		/// Databases that are checked by default.
		/// </summary>
		public string[] InitialDatabases
		{
			get
			{
				return this.databasesOptionsControl.GetInitialDatabases();
			}
			set
			{
				this.databasesOptionsControl.SetInitialDatabases(value);
				UpdateText();
			}
		}

		public string[] CheckedDatabases
		{
			get { return this.databasesOptionsControl.GetCheckedDatabases(); }
		}

		public string AllItemsCheckedText
		{
			get { return this.checkBoxAllDatabases; }
			set { this.checkBoxAllDatabases = value; }
		}

		#endregion

		#region Privates

		private void UpdateText()
		{
			// For example, initial databases "Sales" and "HR" give the tooltip "Sales, HR". The
			// text is also "Sales, HR" unless every database is checked, in which case it shows
			// AllItemsCheckedText.
			string databases = this.InitialDatabases == null
				? String.Empty
				: String.Join(", ", this.InitialDatabases);
			this.Text = this.databasesOptionsControl.IsAllDatabasesChecked()
				? this.AllItemsCheckedText
				: databases;
			this.ToolTip = databases;
		}

		private void OnSelectedDatabasesChanged()
		{
			if (SelectedDatabasesChanged != null)
				SelectedDatabasesChanged(this, EventArgs.Empty);
		}

		private void CheckDatabasesComboBox_QueryPopUp(object sender, System.ComponentModel.CancelEventArgs e)
		{
			// The |= keeps a cancel already set by another handler. The popup is also refused
			// while there is no ConnectionSupport, since there is no list to load.
			e.Cancel |= this.ConnectionSupport == null;

			if (e.Cancel)
				return;

			this.databasesOptionsControl.UpdateList(false);
		}

		private void databasesOptionsControl_OK(object sender, EventArgs e)
		{
			this.ClosePopup();

			// The comparison ignores order, so initial "A","B" and checked "B","A" count as
			// unchanged and raise no event. Null initial databases are treated as an empty set.
			if (Wintellect.PowerCollections.Algorithms.EqualSets(
				this.InitialDatabases ?? new string[0], this.CheckedDatabases))
				return;

			this.InitialDatabases = this.CheckedDatabases;
			UpdateText();
			OnSelectedDatabasesChanged();
		}

		private void databasesOptionsControl_Cancel(object sender, EventArgs e)
		{
			this.ClosePopup();
		}

		#endregion

		private DatabasesOptionsPopupControl databasesOptionsControl;

		/// <summary>
		/// Occurs when the <see cref="CheckedDatabases"/> collection has been changed.
		/// </summary>
		[System.ComponentModel.Browsable(true)]
		public event EventHandler SelectedDatabasesChanged;

		/// <summary>
		/// Backing field for AllItemsCheckedText, set in the constructor from the resource string.
		/// </summary>
		private string checkBoxAllDatabases;
	}
}
