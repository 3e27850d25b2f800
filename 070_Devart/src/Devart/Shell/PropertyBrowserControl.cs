/*
 * Shows a property grid for the objects held by ServiceManager.PropertyBrowser, with a combo box
 * above it that lists the components of the first selected object's site container.
 * RefreshProperties reads the service's selection and returns early when the grid already holds
 * the same objects in the same order. Otherwise it rebuilds the combo list, filtered through the
 * service's FilterComponent and sorted by name, fills cfNames with each item's type text, and
 * hands the items to the grid. While the control is off screen the refresh is only recorded in
 * refreshChanged and is carried out on the next paint that draws something. GetComponentNames is
 * shared by sorting, popup width measurement, list item drawing and the combo's own painter.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraVerticalGrid;
using System.Collections.Generic;
using Devart.Shell.Common;
using Devart.Shell.Controls;
using DevExpress.XtraVerticalGrid.Rows;
using DevExpress.Utils.Drawing;
using DevExpress.XtraBars;
using DevExpress.XtraEditors.Drawing;
using DevExpress.XtraEditors.ViewInfo;
using System.Collections;

namespace Devart.Shell
{
	[ToolWindow(Id = "EEFA5220-E298-11D0-8F78-00A0C9110057", ImageId = 19, Name = "PropertyBrowserCaption", Resource = typeof(ShellSR), Feature = "PropertyBrowser")]
	internal class PropertyBrowserControl : ToolWindowControl
	{
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		private PropertyGridEx propertyGrid;
		private NameComboBox lbName;
		private ToolTip toolTip;
		private SplitContainer splitter;
		private BarCheckItem btDescription;
		/// <summary>
		/// Maps each listed object to the type text drawn after its name. It stays null until the
		/// first RefreshProperties builds the list, and OnHandleCreated uses that null as a sign.
		/// Values are the FilterComponent names, or null for objects listed without a container.
		/// </summary>
		private IDictionary<object, string> cfNames;
		/// <summary>
		/// True while a refresh is owed. It starts true so that the first visible paint loads the
		/// selection, and it is set again when the window closes or when a refresh is attempted off
		/// screen.
		/// </summary>
		private bool refreshChanged = true;

		public PropertyBrowserControl()
		{
			InitializeComponent();
			LocalizeComponent();
			HelpKeyword = CommonHelpKeywords.Properties;
			toolTip = new ToolTip();
			toolTip.Active = false;
			// The description toggle is attached to the grid's toolbar only when the service
			// allows it; otherwise the button is created but never shown.
			if (ServiceManager.PropertyBrowser.AllowShowDescription)
			{
				btDescription.ImageIndex = ServiceManager.Images.GetImageIndex(102);
				btDescription.Manager = propertyGrid.Toolbar.Manager;
				propertyGrid.Toolbar.LinksPersistInfo.Add(new DevExpress.XtraBars.LinkPersistInfo(btDescription, true));
			}
			// The description panel starts collapsed; btDescription_ItemClick toggles it.
			splitter.Panel2.Visible = false;
			splitter.Panel2Collapsed = true;
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if( components != null )
					components.Dispose();
			}
			base.Dispose( disposing );
		}

		public override void OnToolWindowClosed()
		{
			base.OnToolWindowClosed();
			// Makes the next visible paint run RefreshProperties again after the window is
			// reopened.
			refreshChanged = true;
		}

		protected override void OnHandleCreated(EventArgs e)
		{
			base.OnHandleCreated(e);
			// A null map means the list has never been built, so the service is asked to recompute
			// the selection from the active window. Passing false queues that work instead of
			// running it here.
			if (cfNames == null)
				ServiceManager.PropertyBrowser.UpdateSelectedObject(false);
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			// An empty visible clip means nothing of the control is being drawn, so the owed
			// refresh waits for a paint that actually shows the control.
			RefreshProperties(e.Graphics.IsVisibleClipEmpty);
			base.OnPaint(e);
		}

		protected override void OnDefaultStyleChanged(IVisualStyleService style)
		{
			propertyGrid.ForeColor = style.GetColor(SkinColors.Text);
			propertyGrid.BackColor = style.GetColor(SkinColors.Window);
			base.OnDefaultStyleChanged(style);
		}

		/// <summary>
		/// Rebuilds the combo list and the grid from the service's current selection. This is the
		/// single place where cfNames and the list contents are replaced.
		/// </summary>
		internal void RefreshProperties()
		{
			if (IsDisposed)
				return;
			// Off screen, only record that a refresh is owed; OnPaint or VisibleChanged will call
			// back here later.
			if (!IsOnScreen)
			{
				refreshChanged = true;
				return;
			}
			refreshChanged = false;

			ICollection selectedObjects = ServiceManager.PropertyBrowser.SelectedObjects;
			// Compared by reference, item by item. When the same objects appear in the same order,
			// the list and the grid are left untouched.
			if (IsSameSelection((IList)selectedObjects, propertyGrid.SelectedObjects))
			{
				return;
			}
			// BeginUpdate is paired with the EndUpdate in finally, so the list is released even if
			// a filter handler throws.
			lbName.Properties.Items.BeginUpdate();
			ISite site = null;
			// The grid is emptied before rebuilding, so it shows nothing if an exception stops the
			// method before the items are assigned.
			propertyGrid.SelectedObjects = null;
			try
			{
				lbName.Properties.Items.Clear();
				lbName.SelectedItem = null;
				if (cfNames == null)
					cfNames = new Dictionary<object, string>();
				else
					cfNames.Clear();
				object[] items = null;
				if (selectedObjects != null && selectedObjects.Count > 0)
				{
					items = new object[selectedObjects.Count];
					selectedObjects.CopyTo(items, 0);
					// Only the first selected object's site decides which container's components
					// are listed.
					IComponent current = items[0] as IComponent;
					if (current != null)
						site = current.Site;
					if (site != null)
					{
						List<IComponent> collectionEx = new List<IComponent>();
						string fullName; 
						// Components that FilterComponent rejects are neither listed nor added to
						// cfNames.
						foreach (IComponent item in site.Container.Components)
							if ((ServiceManager.PropertyBrowser as PropertyBrowserService).FilterComponent(item, out fullName))
							{
								cfNames.Add(item, fullName);
								collectionEx.Add(item);
							}
						// Sorted by component name, ordinal and case-insensitive.
						collectionEx.Sort(OnCollectionExSortComparison);
						IComponent[] array = new IComponent[collectionEx.Count];
						collectionEx.CopyTo(array);
						lbName.Properties.Items.AddRange(array);
						lbName.SetFullNames(cfNames);
					}
					// With no site or an empty container, the selected objects themselves are
					// listed unsorted with null type text. If a container has components but the
					// filter rejects all of them, the list stays empty.
					if (site == null || site.Container.Components.Count == 0)
					{
						foreach (object item in items)
							cfNames.Add(item, null);
						lbName.SetFullNames(cfNames);
						lbName.Properties.Items.AddRange(items);
					}
					// An entry is preselected only for a single selection that appears in the
					// list. With several objects selected the combo shows nothing, while the grid
					// still shows all of them.
					if (items.Length == 1 && lbName.Properties.Items.IndexOf(items[0]) >= 0)
						lbName.SelectedItem = items[0];
				}
				// items stays null only for an empty selection, and in that case the grid remains
				// cleared.
				if (items != null)
				{
					propertyGrid.SelectedObjects = items;
				}
			}
			finally
			{
				lbName.Properties.Items.EndUpdate();
			}
		}

		/// <summary>
		/// Produces the name and type text for one object, each prefixed with one space. The name
		/// comes from the type descriptor's component name; without a descriptor it comes from the
		/// site name, or else the short type name. Type text is filled only when allNames is true,
		/// and it then needs a non-null map: the map's entry is used, or the descriptor's class
		/// name when the entry is empty. For example, a described component named button1 whose
		/// entry is MyLib.Button yields " button1" and " MyLib.Button".
		/// </summary>
		public static void GetComponentNames(IDictionary<object, string> cfNames, object component, out string nameText, out string typeText, bool allNames)
		{
			nameText = typeText = null;
			if (allNames)
				cfNames.TryGetValue(component, out typeText);
			// The object's own descriptor wins; otherwise the one from its TypeDescriptor provider
			// is used.
			ICustomTypeDescriptor descr = component as ICustomTypeDescriptor;
			if (descr == null)
			{
				TypeDescriptionProvider provider = TypeDescriptor.GetProvider(component);
				if (provider != null)
					descr = provider.GetTypeDescriptor(component);
			}
			if (descr != null)
			{
				nameText = " " + descr.GetComponentName();
				if (allNames)
				{
					if (String.IsNullOrEmpty(typeText))
						typeText = descr.GetClassName();
					typeText = " " + typeText;
				}
			}
			else
			{
				IComponent iComponent = component as IComponent;
				ISite iSite = iComponent != null ? iComponent.Site : null;
				if (iSite != null && !string.IsNullOrEmpty(iSite.Name))
				{
					nameText = " " + iSite.Name;
					IDesignerHost designerHost = null;
					System.IServiceProvider provider = iComponent.Site;
					if (provider != null) designerHost = provider.GetService(typeof (IDesignerHost)) as IDesignerHost;
					// In the site-name branch, a full type name is added only when the site offers
					// a designer host.
					if (allNames && designerHost != null)
					{
						if (String.IsNullOrEmpty(typeText))
							typeText = component.GetType().FullName;
						typeText = " " + typeText;
					}
				}
				else nameText = " " + component.GetType().Name;
			}
		}

		/// <summary>
		/// Clears the flag before refreshing, so a failing refresh is not retried on every paint.
		/// The exception goes to ServiceManager.HandleException instead of escaping the paint.
		/// </summary>
		private void RefreshProperties(bool clipped)
		{
			try
			{
				if (refreshChanged && !clipped)
				{
					refreshChanged = false;
					RefreshProperties();
				}
			}
			catch (Exception e)
			{
				ServiceManager.HandleException(this, e);
			}
		}

		/// <summary>
		/// Both arguments must be non-null, and items are compared by reference.
		/// </summary>
		private bool IsSameSelection(IList selectedObjects, object[] objectses)
		{
			if (selectedObjects.Count != objectses.Length)
				return false;
			for (int i = 0; i < selectedObjects.Count; i++)
				if (selectedObjects[i] != objectses[i])
					return false;
			return true;
		}

		/// <summary>
		/// Returns the width of the bold name plus the regular type text, but never less than the
		/// combo's client width. For example, 60 plus 90 against a 120 wide combo gives 150.
		/// </summary>
		private int GetItemWidth(Graphics g, object item)
		{
			string nameText;
			string typeText = null;
			GetComponentNames(cfNames, item, out nameText, out typeText, true);
			SizeF nameSize = g.MeasureString(nameText, VisualStyleConstants.FontUIBold);
			SizeF typeSize = SizeF.Empty;
			if (!String.IsNullOrEmpty(typeText))
				typeSize = g.MeasureString(typeText, VisualStyleConstants.FontUI);
			int width = (int)(nameSize.Width + typeSize.Width);
			return Math.Max(lbName.ClientRectangle.Width, width);
		}		
		
		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.propertyGrid = new PropertyGridEx();
			this.lbName = new NameComboBox();
			this.splitter = new System.Windows.Forms.SplitContainer();
			this.btDescription = new DevExpress.XtraBars.BarCheckItem();
			this.SuspendLayout();
			// 
			// btDescription
			// 
			this.btDescription.Id = -3;
			this.btDescription.Name = "btDescription";
			this.btDescription.ButtonStyle = DevExpress.XtraBars.BarButtonStyle.Check;
			this.btDescription.PaintStyle = DevExpress.XtraBars.BarItemPaintStyle.Standard;
			this.btDescription.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.btDescription_ItemClick);
			this.btDescription.Hint = "Show Property Description";
			// 
			// propertyGrid
			// 
			this.propertyGrid.Dock = DockStyle.Fill;
			this.propertyGrid.BorderStyle = BorderStyle.None;
			this.propertyGrid.Name = "propertyGrid";
			this.propertyGrid.TabIndex = 1;
			// 
			// NameListBox
			// 
			this.lbName.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.HideTextEditor;
			this.lbName.Dock = DockStyle.Top;
			this.lbName.Name = "lbName";
			this.lbName.Size = new Size(100, 21);
			this.lbName.TabIndex = 0;
			this.lbName.DrawItem += new DevExpress.XtraEditors.ListBoxDrawItemEventHandler(this.lbName_DrawItem);
			this.lbName.QueryPopUp += new CancelEventHandler(this.lbName_QueryPopUp);
			this.lbName.SelectedValueChanged += new System.EventHandler(this.lbName_SelectedValueChanged);
			// 
			// splitter
			// 
			this.splitter.Dock = DockStyle.Fill;
			this.splitter.Orientation = System.Windows.Forms.Orientation.Horizontal;
			this.splitter.Name = "splitter";
			this.splitter.SplitterWidth = 5;
			this.splitter.TabIndex = 0;
			this.splitter.TabStop = false;
			this.splitter.Panel2.Size = new Size(100, 30);
			this.splitter.SplitterDistance = 70;
			this.splitter.Panel1.Controls.Add(this.propertyGrid);
			this.splitter.Panel1.Controls.Add(this.lbName);
			// 
			// PropertyBrowserControl
			// 
			this.Controls.Add(this.splitter);
			this.Name = "PropertyBrowserControl";
			this.VisibleChanged += new EventHandler(this.PropertyBrowserControl_VisibleChanged);
			this.ResumeLayout(false);
		}

		private void LocalizeComponent()
		{
			btDescription.Hint = ShellRes.PropertyBrowserControl_btDescription_Hint;
		}
		#endregion

		/// <summary>
		/// Widens the popup to fit the widest entry so names are not cut off; the height is kept.
		/// </summary>
		private void lbName_QueryPopUp(object sender, CancelEventArgs e)
		{
			int maxWidth = lbName.ClientRectangle.Width;
			Graphics graph = CreateGraphics();
			foreach (object item in lbName.Properties.Items)
				maxWidth = Math.Max(maxWidth, GetItemWidth(graph, item));
			graph.Dispose();
			lbName.Properties.PopupFormSize = new Size(maxWidth, lbName.Properties.PopupFormSize.Height);
		}

		private void lbName_DrawItem(object sender, DevExpress.XtraEditors.ListBoxDrawItemEventArgs e)
		{
			// Index -1 has no item, so drawing is left to the default.
			if (e.Index == -1)
				return;
			e.Appearance.DrawBackground(e.Cache, e.Bounds);
			Brush textBrush = e.Appearance.GetForeBrush(e.Cache);
			string nameText;
			string typeText = null;
			GetComponentNames(cfNames, e.Item, out nameText, out typeText, true);
			SizeF nameSize = e.Graphics.MeasureString(nameText, VisualStyleConstants.FontUIBold);
			SizeF typeSize = SizeF.Empty;
			if (!String.IsNullOrEmpty(typeText))
				typeSize = e.Graphics.MeasureString(typeText, VisualStyleConstants.FontUI);
			toolTip.SetToolTip(lbName, nameText + typeText);
			// The tooltip holds the full text but is active only when that text plus 20 pixels of
			// margin is wider than the combo. Each drawn item overwrites it.
			toolTip.Active = nameSize.Width + typeSize.Width + 20 > lbName.Width;
			e.Cache.DrawString(nameText, VisualStyleConstants.FontUIBold, textBrush, e.Bounds, e.Appearance.GetStringFormat());
			if (!String.IsNullOrEmpty(typeText))
			{

				// The type text starts right where the measured bold name ends.
				e.Cache.DrawString(typeText, VisualStyleConstants.FontUI, textBrush,
					new Rectangle(e.Bounds.X + (int)nameSize.Width, e.Bounds.Y,
					(int)typeSize.Width, e.Bounds.Height), e.Appearance.GetStringFormat());
			}
			// Marks the item as drawn so that default drawing is skipped.
			e.Handled = true;
		}
		
		private void lbName_SelectedValueChanged(object sender, System.EventArgs e)
		{
			// Choosing an entry shows just that component in the grid; an entry that is not an
			// IComponent clears the grid.
			propertyGrid.SelectedObject = lbName.SelectedItem as IComponent;
		}

		private void PropertyBrowserControl_VisibleChanged(object sender, EventArgs e)
		{
			RefreshProperties();
		}

		private void btDescription_ItemClick(object sender, ItemClickEventArgs e)
		{
			// Checked shows the description panel; the resize handling then runs so the layout
			// follows.
			splitter.Panel2Collapsed = !btDescription.Checked;
			base.OnResize(e);
		}
		/// <summary>
		/// Sort comparison on the names only. Type text is not requested, so cfNames is not read.
		/// </summary>
		private int OnCollectionExSortComparison(IComponent left, IComponent right)
		{
			string leftName, rightName;
			string leftType;
			GetComponentNames(cfNames, left, out leftName, out leftType, false);
			string rightType;
			GetComponentNames(cfNames, right, out rightName, out rightType, false);
			return string.Compare(leftName, rightName, StringComparison.OrdinalIgnoreCase);
		}

		/// <summary>
		/// Combo box that carries the name map its painter needs. The painter is created once, on
		/// first use.
		/// </summary>
		private class NameComboBox : ComboBoxEdit
		{
			private NameComboBoxPainter painter;
			private IDictionary<object, string> fullNames;

			public IDictionary<object, string> GetFullNames()
			{
				return fullNames;
			}

			public void SetFullNames(IDictionary<object, string> value)
			{
				fullNames = value;
			}

			protected override BaseControlPainter Painter
			{
				get
				{
					if (painter == null)
						painter = new NameComboBoxPainter();
					return painter;
				}
			}
		}

		/// <summary>
		/// Draws the selected entry in the edit area as a bold name followed by regular type text,
		/// matching the list items.
		/// </summary>
		private class NameComboBoxPainter : ButtonEditPainter
		{
			protected override void DrawText(ControlGraphicsInfoArgs info)
			{
				ComboBoxViewInfo viewInfo = info.ViewInfo as ComboBoxViewInfo;
				if (!viewInfo.AllowDrawText)
					return;
				// When field binding text is being shown, nothing is drawn here.
				if (BaseEditViewInfo.ShowFieldBindings && viewInfo.GetDataBindingText() != string.Empty)
					return;
				NameComboBox edit = (NameComboBox)viewInfo.OwnerEdit;
				// With no selection or no map, the standard text drawing is used.
				if (edit.SelectedItem == null || edit.GetFullNames() == null)
				{
					base.DrawText(info);
					return;
				}
				string nameText;
				string typeText = null;
				GetComponentNames(edit.GetFullNames(), edit.SelectedItem, out nameText, out typeText, true);
				Rectangle textBounds = viewInfo.MaskBoxRect;
				SizeF nameSize = info.Graphics.MeasureString(nameText, VisualStyleConstants.FontUIBold);
				SizeF typeSize = SizeF.Empty;
				if (!String.IsNullOrEmpty(typeText))
					typeSize = info.Graphics.MeasureString(typeText, VisualStyleConstants.FontUI);
				Rectangle typeBounds = new Rectangle(textBounds.X + (int)nameSize.Width, textBounds.Y,
					(int)typeSize.Width, textBounds.Height);
				// Glass drawing needs the dedicated text routine; otherwise the graphics cache
				// draws both parts.
				if (info.IsDrawOnGlass)
				{
					DevExpress.Utils.Drawing.ObjectPainter.DrawTextOnGlass(info.Graphics, VisualStyleConstants.FontUIBold, nameText, textBounds,
						viewInfo.PaintAppearance.GetStringFormat(), viewInfo.PaintAppearance.ForeColor);
					if (!String.IsNullOrEmpty(typeText))
						DevExpress.Utils.Drawing.ObjectPainter.DrawTextOnGlass(info.Graphics, VisualStyleConstants.FontUI, typeText, typeBounds,
							viewInfo.PaintAppearance.GetStringFormat(), viewInfo.PaintAppearance.ForeColor);
				}
				else
				{
					info.Cache.DrawString(nameText, VisualStyleConstants.FontUIBold, viewInfo.PaintAppearance.GetForeBrush(info.Cache),
						textBounds, viewInfo.Appearance.GetStringFormat());
					if (!String.IsNullOrEmpty(typeText))
						info.Cache.DrawString(typeText, VisualStyleConstants.FontUI, viewInfo.PaintAppearance.GetForeBrush(info.Cache),
							typeBounds, viewInfo.Appearance.GetStringFormat());
				}
			}
		}
	}
}
