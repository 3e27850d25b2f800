/*
 * Shows the options of an IOptionGroup as a checkbox grid, split into categories that are picked
 * from an owner-drawn list box on the left. LoadGroupOptions reads each option's attributes by
 * reflection and fills dtOptions with one row per browsable option; the grid is bound to that
 * table and filtered by the selected category. Toggling a checkbox, by mouse or space bar, commits
 * the row, and the table's RowChanged handler writes the value back into the option group unless a
 * load is running. Options linked to a sub property get an ellipsis button that opens a value
 * editor dialog, and options with dependents cause a full reload so that enabled states and texts
 * refresh.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Windows.Forms;
using System.Drawing;

using DevExpress.Data;
using DevExpress.LookAndFeel;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid;
using DevExpress.Utils;

using Devart.Shell;
using Devart.Shell.Controls;
using Devart.Shell.Utils;
using Devart.Shell.Common.OptionGroup;
namespace Devart.SytaTor.Controls {
	public class DdlOptionsControl : UserControl {
		private Container components;
		private ListBox lbxCategory;
		private System.Data.DataTable dtOptions;
		private System.Data.DataColumn dcActive;
		private System.Data.DataColumn dcOption;
		private System.Data.DataColumn dcCategory;
		private System.Data.DataColumn dcPropertyName;
		private System.Data.DataColumn dcSubPropertyName;
		private Devart.Shell.Controls.CustomGridControl gridControl;
		private CustomGridView gridView;
		private GridColumn gcActive;
		private GridColumn gcOption;
		private GridColumn gcCategory;
		private GridColumn gcPropertyName;
		private GridColumn gcSubPropertyName;		
		private GridColumn gcHasDependent;
		private DdlOptionsCheckEdit riChecked;
		private RepositoryItemMemoEdit riText;
		private RepositoryItemButtonEdit riBtn;		
		private System.Data.DataColumn dcHasDependent;
		private Image[] images = new Image[6];
		private IOptionGroup editedOptionGroup;
		private bool loadingOptions = false;
		private bool StyleNow = false;
		private bool unCheck = false;

		private DdlCategory _Categories = DdlCategory.All;
		private int _lbxWidth;
		private int _rightGap;

		public DdlOptionsControl()
		{
			InitializeComponent();

			// The grid's original left edge (130 in the designer layout) and its right margin (400
			// - 390 = 10) are kept so ReNewControls can restore the two-pane layout after the list
			// box has been hidden.
			_lbxWidth = gridControl.Left;
			_rightGap = Width - gridControl.Right;

			if (!DesignMode && Devart.Shell.ServiceManager.Images != null)
			{
				// One image per list position; a position without an image is drawn as text only.
				// OnLbcDrawItem and OnLbxSelectedIndexChanged ignore indexes beyond the array.
				images[0] = ServiceManager.Images.GetImage(20);
				images[1] = ServiceManager.Images.GetImage(1211);
				images[2] = ServiceManager.Images.GetImage(1207);
				images[3] = ServiceManager.Images.GetImage(1600);
				images[4] = ServiceManager.Images.GetImage(1802);
			}

			gridView.Appearance.FocusedCell.Assign(gridView.Appearance.FocusedRow);
			gridView.Appearance.FocusedCell.Options.UseBackColor = true;
			gridView.Appearance.FocusedCell.Options.UseForeColor = true;
			gridView.Appearance.FocusedCell.Options.UseTextOptions = true;

			gridView.CustomRowCellEdit += new CustomRowCellEditEventHandler(OnCustomRowCellEdit);
			gridView.RowCellStyle += new RowCellStyleEventHandler(OnRowCellStyle);

			//DataTable
			dcOption.ColumnName = "Option";
			dcActive.ColumnName = "Active";
			dcCategory.ColumnName = "Category";
			dcPropertyName.ColumnName = "PropertyName";
			dcSubPropertyName.ColumnName = "SubPropertyName";
			dcHasDependent.ColumnName = "HasDependent";

			//Columns
			gcOption.Width = gridControl.Width - gcActive.Width - gcSubPropertyName.Width;
			gcOption.SortOrder = DevExpress.Data.ColumnSortOrder.Ascending;

			int width = riBtn.Buttons[0].Width;
			gcSubPropertyName.Width = width + 25;
			// Fills the list box from the default DdlCategory.All flags and selects the first
			// entry, which applies the category filter.
			ReNewCategories();
		}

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

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.lbxCategory = new System.Windows.Forms.ListBox();
			this.dtOptions = new System.Data.DataTable();
			this.dcActive = new System.Data.DataColumn();
			this.dcOption = new System.Data.DataColumn();
			this.dcCategory = new System.Data.DataColumn();
			this.dcPropertyName = new System.Data.DataColumn();
			this.dcSubPropertyName = new System.Data.DataColumn();
			this.dcHasDependent = new System.Data.DataColumn();
			this.gridControl = new Devart.Shell.Controls.CustomGridControl();
			this.gridView = new Devart.Shell.Controls.CustomGridView();
			this.gcActive = new DevExpress.XtraGrid.Columns.GridColumn();
			this.gcOption = new DevExpress.XtraGrid.Columns.GridColumn();
			this.gcCategory = new DevExpress.XtraGrid.Columns.GridColumn();
			this.gcPropertyName = new DevExpress.XtraGrid.Columns.GridColumn();
			this.gcSubPropertyName = new DevExpress.XtraGrid.Columns.GridColumn();
			this.gcHasDependent = new DevExpress.XtraGrid.Columns.GridColumn();
			this.riChecked = new DdlOptionsCheckEdit();
			this.riText = new DevExpress.XtraEditors.Repository.RepositoryItemMemoEdit();
			this.riBtn = new DevExpress.XtraEditors.Repository.RepositoryItemButtonEdit();
			((System.ComponentModel.ISupportInitialize)(this.dtOptions)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.gridControl)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.gridView)).BeginInit();
			this.SuspendLayout();
			// 
			// riChecked
			// 
			this.riChecked.Initialize(this);
			// 
			// lbxCategory
			// 
			this.lbxCategory.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
			this.lbxCategory.IntegralHeight = false;
			this.lbxCategory.ItemHeight = 40;
			this.lbxCategory.Location = new System.Drawing.Point(8, 8);
			this.lbxCategory.Name = "lbxCategory";
			this.lbxCategory.Size = new System.Drawing.Size(117, 236);
			this.lbxCategory.TabIndex = 0;
			this.lbxCategory.Anchor =System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;			
			this.lbxCategory.DrawItem += new DrawItemEventHandler(OnLbcDrawItem);
			this.lbxCategory.SelectedIndexChanged += new EventHandler(OnLbxSelectedIndexChanged);
			// 
			// dtOptions
			// 
			this.dtOptions.Columns.AddRange(new System.Data.DataColumn[] {
																			 this.dcActive,
																			 this.dcOption,
																			 this.dcCategory,
																			 this.dcPropertyName,
																			 this.dcSubPropertyName,
																			 this.dcHasDependent});
			this.dtOptions.TableName = "dtOptions";
			this.dtOptions.RowChanged += new DataRowChangeEventHandler(OnDtOptionsRowChanged);
			// 
			// dcActive
			// 
			this.dcActive.ColumnMapping = System.Data.MappingType.Attribute;
			this.dcActive.DataType = typeof(bool);
			// 
			// dcPropertyName
			// 
			this.dcPropertyName.ReadOnly = true;
			// 
			// dcSubPropertyName
			// 
			this.dcSubPropertyName.DataType = typeof(string);
			// 
			// dcHasDependent
			// 
			this.dcHasDependent.DataType = typeof(bool);
			// 
			// riText
			// 
			this.riText.Name = "riText";
			this.riText.ReadOnly = true;
			// 
			// riBtn
			// 
			this.riBtn.Name = "riBtn";
			this.riBtn.ReadOnly = true;
			this.riBtn.Buttons.Add(new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Ellipsis));
			this.riBtn.Buttons[0].ImageAlignment = HorzAlignment.Center;
		
			// 
			// gridControl
			// 
			this.gridControl.CurrentPageOffset = 0;
			this.gridControl.DataSource = this.dtOptions;
			this.gridControl.EditImmediatelly = false;
			this.gridControl.Anchor =System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left |System.Windows.Forms.AnchorStyles.Right;
			this.gridControl.RepositoryItems.Add(this.riText);			
			this.gridControl.RepositoryItems.Add(this.riChecked);
			// 
			// 
			// 
			this.gridControl.EmbeddedNavigator.Name = "";
			this.gridControl.Location = new System.Drawing.Point(130, 8);
			this.gridControl.LookAndFeel.Style = DevExpress.LookAndFeel.LookAndFeelStyle.Style3D;
			this.gridControl.LookAndFeel.UseDefaultLookAndFeel = false;
			this.gridControl.LookAndFeel.UseWindowsXPTheme = true;
			this.gridControl.MainView = this.gridView;
			this.gridControl.Name = "gridControl";
			this.gridControl.PopupMenu = null;
			this.gridControl.Size = new System.Drawing.Size(260, 236);
			this.gridControl.TabIndex = 1;
			this.gridControl.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
																									   this.gridView});
			// 
			// gridView
			// 
			this.gridView.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.Default;
			this.gridView.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] {
																						   this.gcActive,
																						   this.gcOption,
																						   this.gcCategory,
																						   this.gcPropertyName,
																						   this.gcSubPropertyName,
																						   this.gcHasDependent});
			this.gridView.GridControl = this.gridControl;
			this.gridView.KeepSelection=false;
			this.gridView.Name = "gridView";
			this.gridView.OptionsNavigation.UseTabKey=false;
			this.gridView.OptionsSelection.MultiSelect = false;
			this.gridView.OptionsSelection.UseIndicatorForSelection = false;
			this.gridView.OptionsView.ShowColumnHeaders = false;			
			this.gridView.OptionsView.ShowFilterPanelMode = DevExpress.XtraGrid.Views.Base.ShowFilterPanelMode.Never;
			this.gridView.OptionsView.ShowGroupPanel = false;
			this.gridView.OptionsView.ShowIndicator = false;
			this.gridView.OptionsView.ShowVertLines = false;
			this.gridView.OptionsView.RowAutoHeight=true;
			this.gridView.ShowButtonMode = DevExpress.XtraGrid.Views.Base.ShowButtonModeEnum.ShowAlways;

			this.gridView.MouseUp += new MouseEventHandler(OnGridViewMouseUp);
			this.gridView.MouseDown += new MouseEventHandler(OnGridViewMouseDown);
			this.gridView.KeyPress += new KeyPressEventHandler(OnKeyPress);
			this.gridView.KeyDown += new KeyEventHandler(OnKeyDown);			
			this.gridView.CustomRowCellEdit += new CustomRowCellEditEventHandler(OnCustomRowCellEdit);
			// 			
			// gcActive
			// 
			this.gcActive.FieldName = "Active";
			this.gcActive.Name = "gcActive";
			this.gcActive.OptionsColumn.AllowEdit = false;
			this.gcActive.OptionsColumn.FixedWidth = true;
			this.gcActive.Visible = true;
			this.gcActive.VisibleIndex = 0;
			this.gcActive.Width = 20;			
			this.gcActive.ColumnEdit = this.riChecked;	
			// 
			// gcOption
			// 
			this.gcOption.FieldName = "Option";
			this.gcOption.Name = "gcOption";
			this.gcOption.OptionsColumn.AllowEdit = false;
			this.gcOption.OptionsColumn.AllowFocus = false;
			this.gcOption.OptionsColumn.ReadOnly = true;
			this.gcOption.Visible = true;
			this.gcOption.VisibleIndex = 1;
			this.gcOption.ColumnEdit = this.riText;
			// 
			// gcCategory
			// 
			this.gcCategory.FieldName = "Category";
			this.gcCategory.Name = "gcCategory";
			// 
			// gcPropertyName
			// 
			this.gcPropertyName.FieldName = "FieldName";
			this.gcPropertyName.Name = "gcPropertyName";
			// 
			// gcSubPropertyName
			// 
			this.gcSubPropertyName.Name = "gcSubPropertyName";
			this.gcSubPropertyName.OptionsColumn.FixedWidth = true;
			this.gcSubPropertyName.Width = 22;
			this.gcSubPropertyName.VisibleIndex = 2;
			this.gcSubPropertyName.Visible = false;
			this.gcSubPropertyName.OptionsColumn.AllowFocus = false;
			this.gcSubPropertyName.AppearanceCell.Options.UseTextOptions=true;
			this.gcSubPropertyName.AppearanceCell.TextOptions.HAlignment=HorzAlignment.Center;
			// 
			// gcHasDependent
			// 
			this.gcHasDependent.FieldName = "HasDependent";
			this.gcHasDependent.Name = "gcHasDependent";
			this.gcHasDependent.Visible=false;
			
			// 
			// DdlOptionsControl
			// 
			this.Controls.Add(this.gridControl);
			this.Controls.Add(this.lbxCategory);
			this.Location = new System.Drawing.Point(0, 0);
			this.Name = "DdlOptionsControl";
			this.Size = new System.Drawing.Size(400, 246);
			((System.ComponentModel.ISupportInitialize)(this.dtOptions)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.gridControl)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.gridView)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Casts the list box selection back to the enum; the list box items are the DdlCategory
		/// values themselves, not their display names.
		/// </summary>
		public DdlCategory ActiveCategory
		{
			get
			{
				return (DdlCategory)lbxCategory.SelectedItem;
			}
			set
			{
				lbxCategory.SelectedItem = value;
			}
		}

		/// <summary>
		/// Setting the flags rebuilds the category list and then hides or shows the list box
		/// depending on whether only one category remains.
		/// </summary>
		public DdlCategory Categories {
			get
			{
				return _Categories;
			}
			set
			{
				if (_Categories!=value)
				{
					_Categories = value;
					ReNewCategories();
				}
				ReNewCategories();
				ReNewControls();
			}

		}

		public IOptionGroup EditedOptionGroup
		{
			get
			{
				return editedOptionGroup;
			}
		}

		/// <summary>
		/// Rebuilds every grid row from the option group's metadata; loadingOptions stays true
		/// throughout so the rows added here do not write back into the group through
		/// OnDtOptionsRowChanged.
		/// </summary>
		public void LoadGroupOptions(IOptionGroup optionGroup)
		{
			loadingOptions = true;
			editedOptionGroup = optionGroup;
			dtOptions.Clear();
			OptionGroupInfo optionGroupInfo = OptionGroupInfo.FromType(optionGroup.GetType());
			foreach (OptionInfo optionInfo in optionGroupInfo.Options)
			{
				// Attributes are matched by exact type, so a subclass of BrowsableAttribute or
				// HasDependentOptionsAttribute is not recognised; the first match of each is kept.
				object[] infoAttrs = Attribute.GetCustomAttributes(optionInfo.MemberInfo, true);
				Attribute browseAttr = null;
				Attribute depAttr = null;
				foreach (Attribute attr in infoAttrs)
				{
					Type type = attr.GetType();
					if ((browseAttr == null) &&
						(type == typeof(BrowsableAttribute)))
					{
						browseAttr = attr;
					}
					else if ((depAttr == null) &&
						(type == typeof(HasDependentOptionsAttribute)))
					{
						depAttr = attr;
					}
					if ((browseAttr != null) && (depAttr != null)) break;
				}
				// Options without a Browsable attribute are shown; only an attribute equal to
				// Browsable(false) hides them.
				if ((browseAttr == null) || (!BrowsableAttribute.No.Equals(browseAttr)))
				{
					string format;
					string category;
					string propertyName;
					bool inner;
					// The first out value is the option's resource text, used as a format string;
					// the third is the linked sub property name; the fourth is true when the
					// option has a value editor and no mergable attribute, and such options get no
					// row.
					GetOptionInfo(optionInfo, out format, out category, out propertyName, out inner);
					if (format == null)
						format = String.Empty;
					if (!inner)
					{
						if (!String.IsNullOrEmpty(propertyName))
						{
							// The sub property's current value fills the format placeholder, e.g.
							// a text with {0} and a value of 4 becomes the text with 4 in its
							// place.
							format = String.Format(format, optionGroup.GetValue(propertyName));
						}
						// Values follow the table's column order: Active, Option, Category,
						// PropertyName, SubPropertyName, HasDependent.
						dtOptions.Rows.Add(new object[]{optionGroup.GetValue(optionInfo.MemberInfo.Name),format,category,
														   optionInfo.MemberInfo.Name,
														   propertyName,
														   depAttr != null});
					}
				}
			}
			loadingOptions = false;
		}

		/// <summary>
		/// Adds one item per flag set in _Categories, in a fixed order; each item's list position
		/// also selects its image in OnLbcDrawItem.
		/// </summary>
		protected void ReNewCategories()
		{
			lbxCategory.Items.Clear();
			if ((_Categories & DdlCategory.General) > 0)
				lbxCategory.Items.Add(DdlCategory.General);
			if ((_Categories & DdlCategory.Tables) > 0)
				lbxCategory.Items.Add(DdlCategory.Tables);
			if ((_Categories & DdlCategory.Partitions) > 0)
				lbxCategory.Items.Add(DdlCategory.Partitions);
			if ((_Categories & DdlCategory.Users) > 0)
				lbxCategory.Items.Add(DdlCategory.Users);
			if ((_Categories & DdlCategory.Global) > 0)
				lbxCategory.Items.Add(DdlCategory.Global);
			if ((_Categories & DdlCategory.Data) > 0)
				lbxCategory.Items.Add(DdlCategory.Data);

			// Selecting index 0 assumes at least one flag matched, and raises
			// SelectedIndexChanged, which applies the category filter.
			lbxCategory.SelectedIndex = 0;
		}
		
		/// <summary>
		/// Jumps to the first category whose display name has an ampersand followed by the typed
		/// character, compared case-insensitively; names without an ampersand never match here.
		/// </summary>
		protected override bool ProcessMnemonic(char charCode)
		{
			for (int i = 0; i < lbxCategory.Items.Count; i++)
			{
				string category = GetCategoryName((DdlCategory)lbxCategory.Items[i]);
				int index = category.IndexOf('&');
				if ((index >= 0) && (category.Length > index + 1) && (Char.ToLower(category[index + 1]) == Char.ToLower(charCode)))
				{
					lbxCategory.SelectedIndex = i;
					lbxCategory.Focus();
					break;
				}
			}
			return base.ProcessMnemonic(charCode);
		}
		
		internal bool AreOptionsEnabled(int gridViewRowHandle)
		{
			// Reads the option's member name from the PropertyName cell and asks the option group
			// whether it is enabled.
			string inner = (string)gridView.GetRowCellValue(gridViewRowHandle, dcPropertyName.ColumnName);
			return AreOptionsEnabled(inner);
		}

		/// <summary>
		/// With a single category flag set the list box is hidden and the grid fills the control;
		/// otherwise the list box is shown and the grid goes back beside it, using the width and
		/// gap saved in the constructor.
		/// </summary>
		private void ReNewControls()
		{
			bool visible = MiscUtils.HasSingleEnumValue((Int32)_Categories);
			if (visible)
			{
				if (lbxCategory.Visible)
				{
					lbxCategory.Visible = false;
					gridControl.Location = new Point(8, 20);
					gridControl.Size = new Size(Width - 18, Height - 24);
				}
			}
			else
			{
				if (!lbxCategory.Visible)
				{
					lbxCategory.Visible = true;
					gridControl.Location = new Point(_lbxWidth, lbxCategory.Top);
					gridControl.Width = (int)(Width - gridControl.Left - _rightGap);
					gridControl.Height = lbxCategory.Height;
				}
			}
		}

		/// <summary>
		/// Writes the row's Active value into the option group under the option's member name.
		/// </summary>
		private void StoreToEditor(DataRow row)
		{
			this.editedOptionGroup.SetValue((string)row[dcPropertyName],row[dcActive]);
		}

		/// <summary>
		/// Opens the dialog for the row's sub property; that member needs both a
		/// ValueEditorAttribute, giving the dialog type, and a StringResourceAttribute, whose text
		/// is passed to the dialog with the current value.
		/// </summary>
		private void OpenValueEditor(DataRow row)
		{
			OptionGroupInfo optionGroupInfo = OptionGroupInfo.FromType(editedOptionGroup.GetType());
			string propertyName = (string)row[dcSubPropertyName];
			OptionInfo optionInfo = (OptionInfo)optionGroupInfo.MemberInfoTable[propertyName];
			Object[] attrs = Attribute.GetCustomAttributes(optionInfo.MemberInfo, typeof(ValueEditorAttribute), true);
			Type editorType = ((ValueEditorAttribute)attrs[0]).EditorType;
			attrs = Attribute.GetCustomAttributes(optionInfo.MemberInfo, typeof(StringResourceAttribute), true);
			StringResourceAttribute resAttr = (StringResourceAttribute)attrs[0];
			using (OptionValueEditor form = (OptionValueEditor)Activator.CreateInstance(editorType,new object[]{editedOptionGroup.GetValue(propertyName), resAttr.GetValue()}))
			if (form.ShowDialog(this) == DialogResult.OK)
			{
				// On OK the result goes to the sub property, and the row's text is rebuilt from
				// the owning option's resource string; assigning that cell raises RowChanged, so
				// the row's Active value is written back as well.
				editedOptionGroup.SetValue(propertyName,form.Result);
				string propertyOption = (string)row[dcPropertyName];
				optionInfo = (OptionInfo)optionGroupInfo.MemberInfoTable[propertyOption];
				attrs = Attribute.GetCustomAttributes(optionInfo.MemberInfo, typeof(StringResourceAttribute), true);
				resAttr = (StringResourceAttribute)attrs[0];
				row[dcOption] = String.Format(resAttr.GetValue(),form.Result);

				gridView.LayoutChanged();
			}
		}

		/// <summary>
		/// Scans the member's attributes once: the category, mergable and value editor attributes
		/// keep their first exact-type match, while the last StringResourceAttribute, subclasses
		/// included, wins.
		/// </summary>
		private void GetOptionInfo(OptionInfo optionInfo, out string propertyName, out string categoryName, out string subPropertyName, out bool openValueEditor)
		{
			propertyName = String.Empty;
			categoryName = String.Empty;
			subPropertyName = String.Empty;
			openValueEditor = false;

			Object[] attrs = Attribute.GetCustomAttributes(optionInfo.MemberInfo, true);
			CategoryAttribute category = null;
			Devart.Shell.MergablePropertyAttribute mergablePropertyAttr = null;
			ValueEditorAttribute valueEditorAttr = null;
			StringResourceAttribute stringResourceAttr = null;
			foreach (Attribute attr in attrs)
			{
				if ((category == null) && (attr.GetType() == typeof(CategoryAttribute)))
				{
					category = (CategoryAttribute)attr;
				}
				else if ((mergablePropertyAttr == null) && (attr.GetType() == typeof(Devart.Shell.MergablePropertyAttribute)))
				{
					mergablePropertyAttr = (Devart.Shell.MergablePropertyAttribute)attr;
				}
				else if ((valueEditorAttr == null) && (attr.GetType() == typeof(ValueEditorAttribute)))
				{
					valueEditorAttr = (ValueEditorAttribute)attr;
				}
				else if ((attr is StringResourceAttribute))
				{
					stringResourceAttr = (StringResourceAttribute)attr;
				}
			}
			if (category != null)
			{
				categoryName = category.Category;
			}
			// Every option member is expected to carry a StringResourceAttribute; it supplies the
			// display text.
			propertyName = stringResourceAttr.GetValue();
			// A mergable property link takes precedence, so openValueEditor is set only for
			// options without one.
			if (mergablePropertyAttr != null)
			{
				subPropertyName = mergablePropertyAttr.PropertyName;
			}
			else if (valueEditorAttr != null)
			{
				openValueEditor = true;
			}
		}

		
		private bool AreOptionsEnabled(string optionName)
		{
			// The edited option group must also implement IOptionGroupUI, which decides per option
			// whether it can be changed.
			return ((IOptionGroupUI)editedOptionGroup).IsOptionEnabled(optionName);
		}
		
		/// <summary>
		/// Items whose position has no slot in the images array are not drawn at all; a slot
		/// holding null is drawn with text only.
		/// </summary>
		private void OnLbcDrawItem(object sender, DrawItemEventArgs e)
		{
			
			if (e.Index < 0 || images == null || e.Index > images.Length - 1)
				return;
			Pen p;
			SolidBrush b;
			if ((e.State & DrawItemState.Selected) == DrawItemState.Selected)
			{
				p = new Pen(SystemColors.Highlight);
				b = new SolidBrush(SystemColors.ControlLight);
			}
			else
			{
				p = new Pen(lbxCategory.BackColor);
				b = new SolidBrush(SystemColors.ControlLightLight);
			}

			Image image = images[e.Index];
			

			Rectangle r = new Rectangle(e.Bounds.X+1,e.Bounds.Y+1,e.Bounds.Width-2,e.Bounds.Height-2);
			e.Graphics.FillRectangle(b,r);
			e.Graphics.DrawRectangle(p,r);
			if ((e.State & DrawItemState.Focus) == DrawItemState.Focus)
			{
				Rectangle rectangle = new Rectangle(r.Location,r.Size);
				rectangle.X+=2;rectangle.Y+=2;
				rectangle.Width-=3;rectangle.Height-=3;
				ControlPaint.DrawFocusRectangle(e.Graphics,rectangle,p.Color,b.Color);
			}

			int xleft = 6;
			// With r.X normally 1 this gives 12 - 1 = 11 pixels before the text, and the image
			// width is added when an image is drawn at x = 6.
			int textleft = xleft*2 - r.X;
			if (image != null)
			{
				Rectangle imageRect = new Rectangle(xleft,e.Bounds.Y+e.Bounds.Height/2-image.Height/2,image.Width,image.Height);
				e.Graphics.DrawImageUnscaled(image,imageRect);
				textleft+=imageRect.Width;
			}
			
			string	text = GetCategoryName((DdlCategory)lbxCategory.Items[e.Index]);
			// A leading ampersand makes the first letter appear underlined as a hotkey, since the
			// string format shows hotkey prefixes.
			if (text.IndexOf('&') < 0)
			{
				text = "&" + text;
			}
			b.Color = SystemColors.ControlText;
			r.X = textleft;r.Width-=textleft;
			StringFormat stringFormat = new StringFormat();
			stringFormat.Alignment = StringAlignment.Near;
			stringFormat.LineAlignment = StringAlignment.Center;
			stringFormat.HotkeyPrefix = System.Drawing.Text.HotkeyPrefix.Show;
			e.Graphics.DrawString(text, e.Font, b, r, stringFormat);
			stringFormat.Dispose();
			b.Dispose();
			p.Dispose();

		  
		
		}
		
		private void OnLbxSelectedIndexChanged(object sender, EventArgs e)
		{
			// The same image-count bound as in drawing applies, so a category beyond it leaves the
			// previous filter in place.
			if (lbxCategory.SelectedIndex < 0 || images == null || lbxCategory.SelectedIndex > images.Length - 1)
				return;
			string cat;
			DdlCategory selectedCat = (DdlCategory)lbxCategory.SelectedItem;
			switch (selectedCat)
			{
				case DdlCategory.Tables:
					cat = "Tables/Views";
					break;
				case DdlCategory.Partitions:
					cat = "Partitioning";
					break;
				case DdlCategory.Users:
					cat = "Users";
					break;
				case DdlCategory.Global:
					cat = "Global";
					break;
				case DdlCategory.Data:
					cat = "Data";
					break;
				default:
					cat = "General";
					break;
			}
			// These literals must equal the Category attribute texts stored in the Category
			// column, or the filter shows no rows.
			gcCategory.FilterInfo = new ColumnFilterInfo(String.Format("[Category] = '{0}'", cat));

			//hide gcSubPropertyName if no additional values
			bool hasAdditionalValues = false;
			GridView gridView = (GridView)gridControl.MainView;
			int i = -1;
			// Walks the rows left by the filter until GetNextVisibleRow returns an invalid handle,
			// stopping at the first row that has a sub property.
			do
			{
				i = gridView.GetNextVisibleRow(i);
				if (i == GridControl.InvalidRowHandle)
				{
					break;
				}
				if (!HasAdditionalValue(i))
				{
					continue;
				}
				hasAdditionalValues = true;
				break;
			}
			while (true);
			gcSubPropertyName.Visible= hasAdditionalValues;
		}

		private void OnKeyPress(object sender, KeyPressEventArgs e)
		{
			// The space bar toggles the focused option only when that option is enabled.
			if ((e.KeyChar == ' ') && AreOptionsEnabled(gridView.FocusedRowHandle))
			{
				ChangeActiveState();
			}
		}

		private void OnKeyDown(object sender, KeyEventArgs e)
		{
			if ((e.KeyCode == Keys.F2) && AreOptionsEnabled(gridView.FocusedRowHandle) && HasAdditionalValue(gridView.FocusedRowHandle))
			{
				OpenValueEditor(gridView.GetDataRow(gridView.FocusedRowHandle));
			}
		}

		private void OnGridViewMouseUp(object sender, MouseEventArgs e)
		{
			// Acts only on a plain click with no modifier keys and no editor open.
			if (gridView.IsDefaultState && Control.ModifierKeys == 0)
			{
				GridHitInfo hitInfo = gridView.CalcHitInfo(e.X, e.Y);
				if (hitInfo.InRow && AreOptionsEnabled(hitInfo.RowHandle))
				{
					if ((hitInfo.Column == this.gcSubPropertyName) && HasAdditionalValue(hitInfo.RowHandle))
					{
						OpenValueEditor(gridView.GetDataRow(hitInfo.RowHandle));
						return;
					}
					else if (unCheck)
					{
						ChangeActiveState();
					}
				}
			}
		}
		

		protected bool HasAdditionalValue(int gridViewRowHandle)
		{
			// Group and other non-data rows count as having no sub property.
			return (gridView.IsDataRow(gridViewRowHandle) && !String.IsNullOrEmpty((string)gridView.GetDataRow(gridViewRowHandle)[dcSubPropertyName]));
		}
		
		private void OnGridViewMouseDown(object sender, MouseEventArgs e)
		{
			if (gridView.IsDefaultState && Control.ModifierKeys == 0)
			{
				GridHitInfo hitInfo = gridView.CalcHitInfo(e.X, e.Y);
				if (hitInfo.InRow && AreOptionsEnabled(hitInfo.RowHandle))
				{
					// Records whether this click should toggle: the row was already selected or
					// the checkbox cell was hit.
					unCheck = (gridView.IsRowSelected(hitInfo.RowHandle) || (hitInfo.Column == this.gcActive));
				}
			}
		}

		/// <summary>
		/// Maps a category to its localized display name; any value not listed falls back to the
		/// General text.
		/// </summary>
		private static string GetCategoryName(DdlCategory cat)
		{
			switch (cat)
			{
				case DdlCategory.General:
					return DbStringsRes.DdlOptionsCategory_General;
				case DdlCategory.Tables:
					return DbStringsRes.DdlOptionsCategory_Tables;
				case DdlCategory.Partitions:
					return DbStringsRes.DdlOptionsCategory_Partitions;
				case DdlCategory.Users:
					return DbStringsRes.DdlOptionsCategory_Users;
				case DdlCategory.Global:
					return DbStringsRes.DdlOptionsCategory_Global;
				case DdlCategory.Data:
					return DbStringsRes.DdlOptionsCategory_Data;
				default:
					return DbStringsRes.DdlOptionsCategory_General;
			}
		}

		/// <summary>
		/// Fires for added rows too, so the loadingOptions flag keeps a reload from writing every
		/// value back; disabled options are never written.
		/// </summary>
		private void OnDtOptionsRowChanged(object sender, DataRowChangeEventArgs e)
		{
			if (!loadingOptions)
			{
				if (AreOptionsEnabled((string)e.Row[this.dcPropertyName.ColumnName]))
				{
					StoreToEditor(e.Row);
				}
			}
		}

		private void ChangeActiveState()
		{
			// The cell is flipped and UpdateCurrentRow commits it, which raises RowChanged and
			// stores the new value into the option group.
			gridView.SetFocusedRowCellValue(this.gcActive,!(bool)gridView.GetFocusedRowCellValue(this.gcActive));
			gridView.UpdateCurrentRow();
			// When the option has dependents, the whole table is reloaded so their enabled state
			// and texts are re-read; the focused row handle is saved and reapplied inside
			// BeginUpdate/EndUpdate to avoid intermediate repaints.
			if ((bool)gridView.GetFocusedRowCellValue(this.gcHasDependent))
			{
				gridView.BeginUpdate();
				try
				{
					int focusedRowHandle = gridView.FocusedRowHandle;
					LoadGroupOptions(editedOptionGroup);
					gridView.SelectRow(focusedRowHandle);
					gridView.FocusedRowHandle = focusedRowHandle;
				}
				finally
				{
					gridView.EndUpdate();
				}
			}
		}

		private void OnCustomRowCellEdit(object sender, CustomRowCellEditEventArgs e)
		{
			// Rows with a sub property get the ellipsis button editor in that column; other rows
			// keep the default.
			if ((e.Column == this.gcSubPropertyName) && HasAdditionalValue(e.RowHandle))
			{
				e.RepositoryItem = riBtn;
			}
		}
		
		private void OnRowCellStyle(object sender, RowCellStyleEventArgs e)
		{
			// StyleNow stops reentry while this handler is already running, since reading the
			// row's state can cause styling to be requested again.
			if (StyleNow) return;

			StyleNow = true;
			try
			{
				bool enabled = AreOptionsEnabled(e.RowHandle);
				if (e.Column != gcActive)
				{
					if (!enabled)
					{
						e.Appearance.ForeColor = gridView.IsRowSelected(e.RowHandle) ? SystemColors.InactiveCaptionText : SystemColors.GrayText;
					}
				}
				else
				{
					// riChecked is one shared editor, so its Enabled flag is set for each checkbox
					// cell just before that cell is painted.
					riChecked.Enabled = enabled;
				}
			}
			finally
			{
				StyleNow = false;
			}
		}
	}
}
