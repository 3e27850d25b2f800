/*
 * A property browser tool window: a combo box listing components sits above a PropertyGrid, fed by
 * the PropertyBrowserService selection. On SelectionChanged, SetComponents fills the combo, hands
 * the selection to the grid and marks it current in the combo. If there is a site, the combo lists
 * the filtered, name-sorted components of the first item's site container; otherwise it lists the
 * selected objects. While the control is off screen, the refresh is deferred through
 * hintRefreshNeeded and run on the next paint with a non-empty clip. GetDisplayText builds the
 * name and type strings used for sorting, for popup width, for list items and by the nested
 * painter.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Windows.Forms;
using Devart.Shell.Common;
using DevExpress.Utils.Drawing;
using DevExpress.XtraBars;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.ViewInfo;
using DevExpress.XtraEditors.Drawing;

namespace Devart.Shell.Controls
{
	/// <summary>
	/// PropertyBrowser UI component.
	/// </summary>
	[ToolWindow(Id = "EEFA5220-E298-11D0-8F78-00A0C9110057",
		Name = "PropertyBrowserCaption",
		Resource = typeof(ShellSR), ImageId = 19,
		Feature = "PropertyBrowser")]
	class PropertyBrowserControl : ToolWindowControl
	{
		private System.ComponentModel.Container components = null;
		private PropertyGrid propertyGrid;
		private ComboBoxEditEx lbName;
		private ToolTip lbNameToolTip;
		private SplitContainer splitter;
		private DevExpress.XtraBars.BarCheckItem btDescription;
		private PropertyBrowserService service;
		/// <summary>
		/// Maps listed items to the type names returned by the service filter; cleared and refilled
		/// on each rebuild, never replaced once created.
		/// </summary>
		private IDictionary<object, string> typeNameLookup;
		/// <summary>
		/// True when a rebuild was skipped or the window was closed, so the next visible paint
		/// reloads the selection.
		/// </summary>
		private bool hintRefreshNeeded = true;

		#region Constructor, dispose
		/// <summary>
		/// Initializes new instance of PropertyBrowser.
		/// </summary>
		public PropertyBrowserControl()
		{
			InitializeComponent();
			LocalizeControl();
			this.HelpKeyword = CommonHelpKeywords.Properties;

			// Cast to the concrete service because SetComponents needs its internal
			// FilterComponent.
			service = (PropertyBrowserService)ServiceManager.GetService<IPropertyBrowserService>();
			service.SelectionChanged += new EventHandler(OnPropertyBrowserSelectionChanged);
			lbNameToolTip = new ToolTip();
			lbNameToolTip.Active = false;

			// The description toggle button is added to the grid's own toolbar only while the
			// service is enabled.
			if (service.Enabled)
			{
				btDescription.ImageIndex = ServiceManager.Images.GetImageIndex(102);
				btDescription.Manager = propertyGrid.Toolbar.Manager;
				propertyGrid.Toolbar.LinksPersistInfo.Add(new LinkPersistInfo(btDescription, true));
			}
			// The description panel starts hidden; OnBreakGroupButtonClick opens it.
			splitter.Panel2.Visible = false;
			splitter.Panel2Collapsed = true;
		}

		private void OnPropertyBrowserSelectionChanged(object sender, EventArgs e)
		{
			IPropertyBrowserService toolWindow = (IPropertyBrowserService)sender;
			SetComponents(toolWindow.SelectedObjects);
		}

		/// <summary>
		/// Frees used resources.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && service != null)
			{
				// A new delegate with the same target and method removes the earlier subscription,
				// so the disposed control stops receiving selection changes.
				service.SelectionChanged -= new EventHandler(OnPropertyBrowserSelectionChanged);
			}
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		public override void OnToolWindowClosed()
		{
			base.OnToolWindowClosed();
			hintRefreshNeeded = true;
		}

		#endregion

		#region Event handling
		protected override void OnPaint(PaintEventArgs e)
		{
			// The pending refresh runs before painting, and only if some part of the control
			// actually needs drawing.
			UpdateHintIfNeeded(e.Graphics.IsVisibleClipEmpty);
			base.OnPaint(e);
		}

		#endregion

		internal void SetComponents(ICollection items)
		{
			if (IsDisposed)
				return;

			// Off screen the work is postponed, not dropped; the flag makes the next paint or
			// visibility change catch up.
			if (!IsOnScreen)
			{
				hintRefreshNeeded = true;
				return;
			}
			hintRefreshNeeded = false;

			// The early-return branch below is outside the try, so it closes the update itself;
			// every other path closes it in finally.
			lbName.Properties.Items.BeginUpdate();
			// An unchanged selection (same objects, same order) leaves the list and grid
			// untouched.
			if (items != null && AreTheSame((IList)items, propertyGrid.SelectedObjects))
			{
				lbName.Properties.Items.EndUpdate();
				return;
			}
			ISite site = null;
			// The grid is emptied first and refilled only at the end when there are objects, so a
			// null or empty selection leaves it blank.
			propertyGrid.SelectedObjects = null;
			try
			{
				lbName.Properties.Items.Clear();
				lbName.SelectedItem = null;

				if (typeNameLookup == null)
					typeNameLookup = new Dictionary<object, string>();
				else
					typeNameLookup.Clear();

				object[] objects = null;
				if (items != null && items.Count > 0)
				{
					objects = new object[items.Count];
					items.CopyTo(objects, 0);
					// Only the first object's site decides whether the list shows its whole
					// container.
					IComponent firstComponent = objects[0] as IComponent;
					if (firstComponent != null)
					{
						site = firstComponent.Site;
					}

					if (site != null)
					{
						List<IComponent> listItems = new List<IComponent>();
						string typeName;
						foreach (IComponent component in site.Container.Components)
						{
							if (service.FilterComponent(component, out typeName))
							{
								typeNameLookup.Add(component, typeName);
								listItems.Add(component);
							}
						}

						listItems.Sort(CompareComponents);

						IComponent[] sortedItems = new IComponent[listItems.Count];
						listItems.CopyTo(sortedItems);
						lbName.Properties.Items.AddRange(sortedItems);
					}
					// Also covers a site whose container is empty: the selected objects themselves
					// are listed, with no filtered type names.
					if (site == null || site.Container.Components.Count == 0)
					{
						foreach (object item in objects)
						{
							typeNameLookup.Add(item, null);
						}
						// The same dictionary instance is kept on later calls, because they clear
						// it rather than replace it, so the painter sees the current entries.
						lbName.TypeNamesLookup = typeNameLookup;
						lbName.Properties.Items.AddRange(objects);
					}

					// Changing SelectedItem raises SelectedValueChanged, which puts a single
					// component in the grid; the assignment of the full array below must come
					// after it so the grid ends up showing the whole selection.
					if (lbName.Properties.Items.Count == 1)
					{
						lbName.SelectedItem = lbName.Properties.Items[0];
					}
					else if (objects.Length != 0)
					{
						lbName.SelectedItem = objects[0];
					}
				}
				if (objects != null)
				{
					propertyGrid.SelectedObjects = objects;
				}
			}
			finally
			{
				lbName.Properties.Items.EndUpdate();
			}
		}

		/// <summary>
		/// Item display name.
		/// </summary>
		public static void GetDisplayText(IDictionary<object, string> typeNamesLookup, object item,
			out string itemName, out string itemType, bool typesRequested)
		{
			// Both outputs start as null; with typesRequested false, itemType stays null.
			itemName = itemType = null;
			if (typesRequested)
				typeNamesLookup.TryGetValue(item, out itemType);
			ICustomTypeDescriptor typeDescriptor = item as ICustomTypeDescriptor;
			if (typeDescriptor == null)
			{
				// Objects that do not describe themselves are asked through their TypeDescriptor
				// provider instead.
				TypeDescriptionProvider provider = TypeDescriptor.GetProvider(item);
				if (provider != null)
					typeDescriptor = provider.GetTypeDescriptor(item);
			}
			if (typeDescriptor != null)
			{
				// Names and types get a leading space; e.g. name "button1" with lookup type
				// "Button" gives " button1" and " Button". Without a lookup entry, the
				// descriptor's class name is used.
				itemName = " " + typeDescriptor.GetComponentName();
				if (typesRequested)
				{
					if (string.IsNullOrEmpty(itemType))
						itemType = typeDescriptor.GetClassName();
					itemType = " " + itemType;
				}
			}
			else
			{
				IComponent component = item as IComponent;
				ISite siteCandidate = component != null ? component.Site : null;
				// A sited component with a name is shown by that name. A type is added only when
				// its site offers an IDesignerHost; the fallback type here is the full type name.
				if (siteCandidate != null && !string.IsNullOrEmpty(siteCandidate.Name))
				{
					itemName = " " + siteCandidate.Name;
					IServiceProvider provider = component.Site;
					IDesignerHost host = null;
					if (provider != null)
						host = provider.GetService(typeof(IDesignerHost)) as IDesignerHost;
					if (typesRequested && host != null)
					{
						if (string.IsNullOrEmpty(itemType))
							itemType = item.GetType().FullName;
						itemType = " " + itemType;
					}
				}
				else
					itemName = " " + item.GetType().Name;
			}
		}

		private void UpdateHintIfNeeded(bool isClipEmpty)
		{
			try
			{
				if (hintRefreshNeeded && !isClipEmpty)
				{
					// Cleared before the reload, so a failing reload is handed to HandleException
					// once instead of being retried and thrown on every paint.
					hintRefreshNeeded = false;
					SetComponents(service.SelectedObjects);
				}
			}
			catch (Exception ex)
			{
				ServiceManager.HandleException(this, ex);
			}
		}

		private bool AreTheSame(IList listSrc, object[] propGridSelObjects)
		{
			// Compares by reference and position: [a, b] against [b, a] is not the same.
			if (listSrc.Count != propGridSelObjects.Length)
			{
				return false;
			}
			for (int i = 0; i < listSrc.Count; i++)
			{
				if (listSrc[i] != propGridSelObjects[i])
				{
					return false;
				}
			}
			return true;
		}

		private int ComputeTextWidth(Graphics graphics, object item)
		{
			string itemName;
			string itemType = null;
			GetDisplayText(typeNameLookup, item, out itemName, out itemType, true);
			SizeF itemNameSize = graphics.MeasureString(itemName, VisualStyleConstants.FontUIBold);
			SizeF itemTypeSize = SizeF.Empty;
			if (!string.IsNullOrEmpty(itemType))
			{
				itemTypeSize = graphics.MeasureString(itemType, VisualStyleConstants.FontUI);
			}
			// Bold name width plus regular type width, truncated; e.g. 82.6 + 40.3 gives 122. The
			// result is never narrower than the combo's client area.
			int textWidth = (int)(itemNameSize.Width + itemTypeSize.Width);
			return Math.Max(lbName.ClientRectangle.Width, textWidth);
		}

		private void InitializeComponent()
		{
			this.propertyGrid = new PropertyGrid();
			this.lbName = new ComboBoxEditEx();
			this.splitter = new SplitContainer();
			this.btDescription = new BarCheckItem();

			this.SuspendLayout();

			// 
			// btDescription
			// 
			this.btDescription.Id = -3;
			this.btDescription.Name = "btDescription";
			this.btDescription.ButtonStyle = BarButtonStyle.Check;
			this.btDescription.PaintStyle = BarItemPaintStyle.Standard;
			this.btDescription.ItemClick += new ItemClickEventHandler(OnBreakGroupButtonClick);
			this.btDescription.Hint = "Show Property Description";
			//
			// propertyGrid
			//
			this.propertyGrid.Dock = DockStyle.Fill;
			this.propertyGrid.BorderStyle = BorderStyle.None;
			this.propertyGrid.Name = "propertyGrid";
			this.propertyGrid.TabIndex = 1;
			//
			// lbName
			//
			this.lbName.Properties.TextEditStyle = TextEditStyles.DisableTextEditor;

			this.lbName.Dock = DockStyle.Top;
			this.lbName.Name = "lbName";
			this.lbName.Size = new Size(100, 21);
			this.lbName.TabIndex = 0;
			lbName.DrawItem += OnLbNameDrawItem;
			lbName.QueryPopUp += OnPopulate;
			this.lbName.SelectedValueChanged += new EventHandler(OnLbName_SelectedValueChanged);

			//
			// splitter
			//
			splitter.Dock = DockStyle.Fill;
			splitter.Orientation = Orientation.Horizontal;
			splitter.Name = "splitter";
			splitter.SplitterWidth = 5;
			splitter.TabIndex = 0;
			splitter.TabStop = false;
			splitter.Panel2.Size = new Size(100, 30);
			splitter.SplitterDistance = 70;
			splitter.Panel1.Controls.Add(propertyGrid);
			splitter.Panel1.Controls.Add(lbName);

			//
			// PropertyBrowserControl
			// 
			this.Controls.Add(this.splitter);
			this.Name = "PropertyBrowserControl";
			this.VisibleChanged += new EventHandler(OnControlVisibleChanged);
			this.ResumeLayout(false);
		}
		#region Localization
		/// <summary>
		/// Localizes the control.
		/// </summary>
		private void LocalizeControl()
		{
			// Replaces the fixed English hint set in InitializeComponent.
			this.btDescription.Hint = ShellRes.PropertyBrowserControl_btDescription_Hint;
		}
		#endregion

		private void OnPopulate(object sender, System.ComponentModel.CancelEventArgs e)
		{
			// The popup becomes as wide as the widest item's name plus type; it never narrows
			// below the combo, and its height is kept.
			int width = lbName.ClientRectangle.Width;
			Graphics graphics = CreateGraphics();
			foreach (object item in lbName.Properties.Items)
			{
				width = Math.Max(width, ComputeTextWidth(graphics, item));
			}
			graphics.Dispose();
			lbName.Properties.PopupFormSize = new Size(width, lbName.Properties.PopupFormSize.Height);
		}

		internal class ComboBoxEditExPainter : DevExpress.XtraEditors.Drawing.ButtonEditPainter
		{
			protected override void DrawText(ControlGraphicsInfoArgs info)
			{
				ComboBoxViewInfo viewInfo = info.ViewInfo as ComboBoxViewInfo;
				// Text is skipped when the view forbids it, or when a field binding caption is
				// shown instead.
				if (!viewInfo.AllowDrawText)
				{
					return;
				}
				if (BaseEditViewInfo.ShowFieldBindings)
				{
					if (viewInfo.GetDataBindingText() != string.Empty)
						return;
				}
				ComboBoxEditEx edit = (ComboBoxEditEx)viewInfo.OwnerEdit;
				// Without a selection or a type lookup, the editor's standard text drawing is
				// used.
				if (edit.SelectedItem == null || edit.TypeNamesLookup == null)
				{
					base.DrawText(info);
					return;
				}
				string itemName;
				string itemType = null;
				PropertyBrowserControl.GetDisplayText(edit.TypeNamesLookup, edit.SelectedItem, out itemName, out itemType, true);
				Rectangle maskBoxRect = viewInfo.MaskBoxRect;
				SizeF itemNameSize = info.Graphics.MeasureString(itemName, VisualStyleConstants.FontUIBold);
				SizeF itemTypeSize = SizeF.Empty;
				if (!string.IsNullOrEmpty(itemType))
				{
					itemTypeSize = info.Graphics.MeasureString(itemType, VisualStyleConstants.FontUI);
				}
				if (info.IsDrawOnGlass)
				{
					ObjectPainter.DrawTextOnGlass(info.Graphics, VisualStyleConstants.FontUIBold, itemName, maskBoxRect,
						viewInfo.PaintAppearance.GetStringFormat(), viewInfo.PaintAppearance.ForeColor);
					// The type is drawn just right of the name, offset by the measured bold name
					// width, so the two read as one line.
					if (!string.IsNullOrEmpty(itemType))
						ObjectPainter.DrawTextOnGlass(info.Graphics, VisualStyleConstants.FontUI, itemType,
							new Rectangle(maskBoxRect.X + (int)itemNameSize.Width, maskBoxRect.Y, (int)itemTypeSize.Width, maskBoxRect.Height),
							viewInfo.PaintAppearance.GetStringFormat(),
							viewInfo.PaintAppearance.ForeColor);
				}
				else
				{
					info.Cache.DrawString(itemName, VisualStyleConstants.FontUIBold, viewInfo
						.PaintAppearance.GetForeBrush(info.Cache), maskBoxRect,
						viewInfo.Appearance.GetStringFormat());
					if (!string.IsNullOrEmpty(itemType))
						info.Cache.DrawString(itemType, VisualStyleConstants.FontUI, viewInfo.PaintAppearance
							.GetForeBrush(info.Cache),
							new Rectangle(maskBoxRect.X + (int)itemNameSize.Width, maskBoxRect.Y, (int)itemTypeSize.Width, maskBoxRect.Height)
							, viewInfo.Appearance.GetStringFormat());
				}
			}
		}

		private void OnLbNameDrawItem(object sender, DevExpress.XtraEditors.ListBoxDrawItemEventArgs e)
		{
			// Index -1 is skipped; it has no list item to draw.
			if (e.Index == -1) return;
			e.Appearance.DrawBackground(e.Cache, e.Bounds);
			System.Drawing.Brush foreBrush = e.Appearance.GetForeBrush(e.Cache);
			string itemName;
			string itemType = null;
			GetDisplayText(typeNameLookup, e.Item, out itemName, out itemType, true);
			SizeF itemNameSize = e.Graphics.MeasureString(itemName, VisualStyleConstants.FontUIBold);
			SizeF itemTypeSize = SizeF.Empty;
			if (!string.IsNullOrEmpty(itemType))
			{
				itemTypeSize = e.Graphics.MeasureString(itemType, VisualStyleConstants.FontUI);
			}
			// Each drawn item overwrites the tooltip, so it carries the most recently drawn item's
			// full text. It is active only when the text plus 20 pixels is wider than the combo;
			// e.g. 90 + 60 + 20 = 170 against a width of 150 turns it on.
			lbNameToolTip.SetToolTip(lbName, itemName + itemType);
			lbNameToolTip.Active = (itemNameSize.Width + itemTypeSize.Width + 20 > lbName.Width);
			e.Cache.DrawString(itemName, VisualStyleConstants.FontUIBold, foreBrush, e.Bounds, e.Appearance.GetStringFormat());
			if (!string.IsNullOrEmpty(itemType))
			{
				e.Cache.DrawString(itemType, VisualStyleConstants.FontUI, foreBrush, new Rectangle(e.Bounds.X + (int)itemNameSize.Width, e.Bounds.Y, (int)itemTypeSize.Width, e.Bounds.Height), e.Appearance.GetStringFormat());
			}
			// Marks the item as drawn so the default item text is not painted over it.
			e.Handled = true;
		}

		private void OnLbName_SelectedValueChanged(object sender, EventArgs e)
		{
			// Non-component items give null here, which empties the grid.
			propertyGrid.SelectedObject = lbName.SelectedItem as IComponent;
		}

		private void OnControlVisibleChanged(object sender, EventArgs e)
		{
			// Becoming visible reloads the selection; SetComponents still defers this while the
			// control is not on screen.
			SetComponents(service.SelectedObjects);
		}

		private void OnBreakGroupButtonClick(object sender, ItemClickEventArgs e)
		{
			// The checked button shows the description panel; unchecking collapses it again.
			splitter.Panel2Collapsed = !btDescription.Checked;
			this.OnResize(e);
		}

		private int CompareComponents(IComponent x, IComponent y)
		{
			string xItemName, xItemType;
			GetDisplayText(typeNameLookup, x, out xItemName, out xItemType, false);
			string yItemName, yItemType;
			GetDisplayText(typeNameLookup, y, out yItemName, out yItemType, false);
			// Only display names are compared, ordinal and case-insensitive; the shared leading
			// space does not affect the order. List.Sort is unstable, so equal names may come out
			// in either order.
			return string.Compare(xItemName, yItemName, StringComparison.OrdinalIgnoreCase);
		}
	}
}
