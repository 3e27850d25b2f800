/*
 * A tool-window control that shows the objects selected through ServiceManager.PropertyBrowser in
 * a CustomPropertyGrid. Above the grid sits a combo box listing the components that share the
 * first selected object's container. UpdateControls reads the service's selection, rebuilds
 * componentList and the combo items, and hands the selection to the grid. It runs directly when
 * visible, but while off screen, at start or after closing it is deferred to the next paint with a
 * non-empty visible clip. Combo entries and the closed box are owner-drawn as a bold name followed
 * by a regular-weight type name from GetItemTexts, and the popup is widened to fit them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Windows.Forms;

using Devart.Shell.Common;
using Devart.Shell.Controls;

using DevExpress.Utils;
using DevExpress.Utils.Drawing;
using DevExpress.XtraBars;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Drawing;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraEditors.ViewInfo;

namespace Devart.Shell.Studio
{
	internal class PropertyBrowserControl : ToolWindowControl
	{
		#region Nested types

		/// <summary>
		/// Combo box that carries the object-to-type-name map used for drawing and swaps in
		/// ComboBoxEditPainter, created once on first use, so the closed box draws its selected
		/// entry the same way the dropdown rows are drawn.
		/// </summary>
		private class CustomComboBoxEdit : ComboBoxEdit
		{
			private ComboBoxEditPainter painter;

			public IDictionary<object, string> ComponentList
			{
				get;
				set;
			}

			protected override DevExpress.XtraEditors.Drawing.BaseControlPainter Painter
			{
				get
				{
					if (painter == null)
					{
						painter = new ComboBoxEditPainter();
					}

					return painter;
				}
			}
		}

		/// <summary>
		/// Paints the closed combo box: the selected entry's name in bold, then its type name in
		/// the regular UI font placed right after it, on glass or through the normal graphics
		/// cache.
		/// </summary>
		private class ComboBoxEditPainter : ButtonEditPainter
		{
			protected override void DrawText(DevExpress.XtraEditors.Drawing.ControlGraphicsInfoArgs info)
			{
				ComboBoxViewInfo ci = info.ViewInfo as ComboBoxViewInfo;

				// No text is drawn when the view info disallows it, or when field bindings are
				// shown and a binding text exists.
				if (!ci.AllowDrawText)
					return;

				if (BaseEditViewInfo.ShowFieldBindings && ci.GetDataBindingText() != string.Empty)
					return;

				CustomComboBoxEdit owner = (CustomComboBoxEdit)ci.OwnerEdit;

				// Before the first UpdateControls or with nothing selected, the default
				// single-font text drawing is used.
				if (owner.SelectedItem == null || owner.ComponentList == null)
				{
					base.DrawText(info);
					return;
				}

				string itemText;
				string typeText = null;
				PropertyBrowserControl.GetItemTexts(owner.ComponentList, owner.SelectedItem, out itemText, out typeText, true);

				Rectangle textBounds = ci.MaskBoxRect;
				SizeF itemSize = info.Graphics.MeasureString(itemText, VisualStyleConstants.FontUIBold);
				SizeF typeSize = SizeF.Empty;

				if (!string.IsNullOrEmpty(typeText))
				{
					typeSize = info.Graphics.MeasureString(typeText, VisualStyleConstants.FontUI);
				}

				if (info.IsDrawOnGlass)
				{
					ObjectPainter.DrawTextOnGlass(info.Graphics, VisualStyleConstants.FontUIBold, itemText, textBounds, ci.PaintAppearance.GetStringFormat(), ci.PaintAppearance.ForeColor);
					if (!string.IsNullOrEmpty(typeText))
					{
						// The type text starts where the measured name ends, truncated to whole
						// pixels: a name 60.7 px wide puts the type text at textBounds.X + 60.
						ObjectPainter.DrawTextOnGlass(info.Graphics, VisualStyleConstants.FontUI, typeText, new Rectangle(textBounds.X + (int)itemSize.Width, textBounds.Y, (int)typeSize.Width, textBounds.Height), ci.PaintAppearance.GetStringFormat(), ci.PaintAppearance.ForeColor);
					}
				}
				else
				{
					info.Cache.DrawString(itemText, VisualStyleConstants.FontUIBold, ci.PaintAppearance.GetForeBrush(info.Cache), textBounds, ci.Appearance.GetStringFormat());
					if (!string.IsNullOrEmpty(typeText))
					{
						info.Cache.DrawString(typeText, VisualStyleConstants.FontUI, ci.PaintAppearance.GetForeBrush(info.Cache), new Rectangle(textBounds.X + (int)itemSize.Width, textBounds.Y, (int)typeSize.Width, textBounds.Height), ci.Appearance.GetStringFormat());
					}
				}
			}
		}

		#endregion

		#region Fields

		private IContainer components;

		private CustomPropertyGrid propertyGrid;
		private CustomComboBoxEdit cbComponents;
		private ToolTip toolTip;
		private SplitContainer splitter;

		/// <summary>
		/// Maps each listed object to the type name shown after its name; null until the first
		/// UpdateControls, then cleared and refilled on every rebuild. Entries built from a bare
		/// selection hold null, so GetItemTexts derives the type text itself. The same instance is
		/// handed to cbComponents for its painter and read by DrawItem and MeasureItem.
		/// </summary>
		private IDictionary<object, string> componentList;

		/// <summary>
		/// True while the grid may be stale (initially, after the window closes, or after a change
		/// arrived off screen); the next paint with a non-empty visible clip consumes it.
		/// </summary>
		private bool updateWhenShown = true;

		private BarCheckItem btDescription;

		#endregion Fields

		#region Constructors

		public PropertyBrowserControl()
		{
			InitializeComponent();
			InitializeStrings();

			HelpKeyword = CommonHelpKeywords.Properties;

			// The container owns the tooltip so that Dispose releases it.
			components = new Container();
			toolTip = new ToolTip(components);
			// Starts inactive; DrawItem turns it on only when a highlighted entry's text does not
			// fit the box.
			toolTip.Active = false;

			// The description toggle joins the grid toolbar only when the service allows it;
			// either way the lower description panel starts hidden and collapsed.
			if (ServiceManager.PropertyBrowser.AllowShowDescription)
			{
				btDescription.ImageIndex = ServiceManager.Images.GetImageIndex(StudioImages.Properties_Description);
				btDescription.Manager = propertyGrid.Toolbar.Manager;
				propertyGrid.Toolbar.LinksPersistInfo.Add(new LinkPersistInfo(btDescription, true));
			}
			splitter.Panel2.Visible = false;
			splitter.Panel2Collapsed = true;
		}

		#endregion Constructors

		#region Methods

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
				components.Dispose();
			base.Dispose(disposing);
		}

		public override void OnToolWindowClosed()
		{
			base.OnToolWindowClosed();
			// Reopening the window must rebuild the list, because selection changes made while
			// closed were not shown.
			updateWhenShown = true;
		}

		protected override void OnHandleCreated(EventArgs e)
		{
			base.OnHandleCreated(e);
			// A null list means no update has run yet, so the service is asked for a non-forced
			// refresh, which it queues rather than running now.
			if (componentList == null)
			{
				ServiceManager.PropertyBrowser.UpdateSelectedObject(false);
			}
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			// Painting is the trigger for deferred updates; an empty visible clip means nothing is
			// really on screen, so the update waits.
			UpdateOnShown(e.Graphics.IsVisibleClipEmpty);
			base.OnPaint(e);
		}

		protected override void OnDefaultStyleChanged(IVisualStyleService visualStyleService)
		{
			propertyGrid.ForeColor = visualStyleService.GetColor(SkinColors.WindowText);
			propertyGrid.BackColor = visualStyleService.GetColor(SkinColors.Window);
			base.OnDefaultStyleChanged(visualStyleService);
		}

		internal void UpdateControls()
		{
			if (IsDisposed)
			{
				return;
			}

			// Off screen the work is only recorded and done on the next visible paint.
			if (!this.IsOnScreen)
			{
				updateWhenShown = true;
				return;
			}

			updateWhenShown = false;
			ICollection selectedObjects = ServiceManager.PropertyBrowser.SelectedObjects;

			// An identical selection (same objects, same order) keeps the grid and list as they
			// are, so expanded rows are not reset.
			if (IsSameSelection((IList)selectedObjects, propertyGrid.SelectedObjects))
				return;
			// BeginUpdate is paired with EndUpdate in finally so the list repaints once and is
			// unlocked even if a step throws.
			cbComponents.Properties.Items.BeginUpdate();
			ISite firstObjectSite = null;

			// The grid is emptied first; it is refilled only at the end, and stays empty when the
			// selection is empty.
			propertyGrid.SelectedObjects = null;
			try
			{
				cbComponents.Properties.Items.Clear();
				cbComponents.SelectedItem = null;
				if (componentList == null)
				{
					componentList = new Dictionary<object, string>();
				}
				else
				{
					componentList.Clear();
				}
				object[] newSel = null;
				if ((selectedObjects != null) && (selectedObjects.Count > 0))
				{
					newSel = new object[selectedObjects.Count];
					selectedObjects.CopyTo(newSel, 0);
					IComponent firstObject = newSel[0] as IComponent;
					if (firstObject != null)
					{
						firstObjectSite = firstObject.Site;
					}
					// A sited first object fills the list with every component in its container
					// that the service's filter accepts, keyed to the filter's type name.
					if (firstObjectSite != null)
					{
						List<IComponent> components = new List<IComponent>();

						string typeName;
						foreach (IComponent item in firstObjectSite.Container.Components)
						{
							if (((PropertyBrowserService)ServiceManager.PropertyBrowser).OnComponentListFilter(item, out typeName))
							{
								componentList.Add(item, typeName);
								components.Add(item);
							}
						}

						// Sorting uses names only, case-insensitively, so " button1" comes before
						// " Form1".
						components.Sort(delegate(IComponent component1, IComponent component2)
						                	{
						                		string itemText1;
												string itemText2;
						                		string typeText1;
						                		string typeText2;

						                		PropertyBrowserControl.GetItemTexts(componentList, component1, out itemText1, out typeText1, false);
						                		PropertyBrowserControl.GetItemTexts(componentList, component2, out itemText2, out typeText2, false);

						                		return string.Compare(itemText1, itemText2, StringComparison.OrdinalIgnoreCase);
						                	});

						IComponent[] comps = new IComponent[components.Count];
						components.CopyTo(comps);
						cbComponents.Properties.Items.AddRange(comps);
						cbComponents.ComponentList = componentList;
					}
					// Without a site, or with an empty container, the list is the selection itself
					// with null type names.
					if ((firstObjectSite == null) || (firstObjectSite.Container.Components.Count == 0))
					{
						foreach (object item in newSel)
						{
							componentList.Add(item, null);
						}
						cbComponents.ComponentList = componentList;
						cbComponents.Properties.Items.AddRange(newSel);
					}
					// Only a single selection preselects its own list entry; a multi-selection
					// leaves the box empty while the grid still shows all objects.
					if (newSel.Length == 1)
					{
						int selIndex = cbComponents.Properties.Items.IndexOf(newSel[0]);
						if (selIndex >= 0)
						{
							cbComponents.SelectedItem = cbComponents.Properties.Items[selIndex];
						}
					}
				}
				if (newSel != null)
				{
					propertyGrid.SelectedObjects = newSel;
				}
			}
			finally
			{
				cbComponents.Properties.Items.EndUpdate();
			}
		}

		/// <summary>
		/// Builds display texts, each prefixed with a space. The name comes from an
		/// ICustomTypeDescriptor (the object's own or its provider's), else from a named site, else
		/// from the short type name. Type text is built only when returnFullText is set: the map
		/// value if non-empty, else the descriptor's class name, or the full type name for a sited
		/// component whose site offers an IDesignerHost. For example, a descriptor named "button1"
		/// whose map value is "Button" yields " button1" and " Button".
		/// </summary>
		public static void GetItemTexts(IDictionary<object, string> componentList, object item, out string itemText, out string typeText, bool returnFullText)
		{
			itemText = typeText = null;

			if (returnFullText)
			{
				componentList.TryGetValue(item, out typeText);
			}
			ICustomTypeDescriptor customDescriptor = item as ICustomTypeDescriptor;
			if (customDescriptor == null)
			{
				TypeDescriptionProvider provider = TypeDescriptor.GetProvider(item);
				if (provider != null)
				{
					customDescriptor = provider.GetTypeDescriptor(item);
				}
			}
			if (customDescriptor != null)
			{
				itemText = " " + customDescriptor.GetComponentName();
				if (returnFullText)
				{
					if (string.IsNullOrEmpty(typeText))
					{
						typeText = customDescriptor.GetClassName();
					}
					typeText = " " + typeText;
				}
			}
			else
			{
				IComponent component = item as IComponent;
				ISite site = (component != null) ? component.Site : null;
				if ((site != null) && !string.IsNullOrEmpty(site.Name))
				{
					itemText = " " + site.Name;

					IServiceProvider serviceProvider = component.Site;
					IDesignerHost host = null;
					if (serviceProvider != null)
					{
						host = (IDesignerHost)serviceProvider.GetService(typeof(IDesignerHost));
					}
					if (returnFullText && (host != null))
					{
						if (string.IsNullOrEmpty(typeText))
						{
							typeText = item.GetType().FullName;
						}
						typeText = " " + typeText;
					}
				}
				else
				{
					itemText = " " + item.GetType().Name;
				}
			}
		}

		/// <summary>
		/// The flag is cleared before updating so a failing update is not retried on every paint,
		/// and exceptions go to HandleException instead of escaping OnPaint.
		/// </summary>
		private void UpdateOnShown(bool isVisibleClipEmpty)
		{
			try
			{
				if (updateWhenShown && !isVisibleClipEmpty)
				{
					updateWhenShown = false;
					UpdateControls();
				}
			}
			catch (Exception e)
			{
				ServiceManager.HandleException(this, e);
			}
		}

		/// <summary>
		/// Compares by reference, position by position, so [a, b] and [b, a] count as different
		/// selections.
		/// </summary>
		private bool IsSameSelection(IList list1, object[] list2)
		{
			if (list1.Count != list2.Length)
			{
				return false;
			}
			for (int i = 0; i < list1.Count; i++)
			{
				if (list1[i] != list2[i])
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Returns the width of the bold name plus the regular type text, never less than the
		/// combo's client width; for example 80 + 70 = 150 against a 120 px box gives 150.
		/// </summary>
		private int MeasureItem(Graphics g, object item)
		{
			string itemText;
			string typeText = null;
			
			GetItemTexts(componentList, item, out itemText, out typeText, true);

			SizeF itemSize = g.MeasureString(itemText, VisualStyleConstants.FontUIBold);
			SizeF typeSize = SizeF.Empty;

			if (!string.IsNullOrEmpty(typeText))
			{
				typeSize = g.MeasureString(typeText, VisualStyleConstants.FontUI);
			}
			int size = (int)(itemSize.Width + typeSize.Width);

			return Math.Max(cbComponents.ClientRectangle.Width, size);
		}

		/// <summary>
		/// Stacks the combo box, docked top, over the filling grid in the splitter's upper panel
		/// and wires the combo and visibility events; the description toggle's hint set here is
		/// replaced by InitializeStrings.
		/// </summary>
		private void InitializeComponent()
		{
			propertyGrid = new CustomPropertyGrid();
			cbComponents = new CustomComboBoxEdit();
			splitter = new SplitContainer();
			btDescription = new BarCheckItem();
			SuspendLayout();
			this.btDescription.Id = -3;
			this.btDescription.Name = "btDescription";
			this.btDescription.ButtonStyle = BarButtonStyle.Check;
			this.btDescription.PaintStyle = BarItemPaintStyle.Standard;
			this.btDescription.ItemClick += new ItemClickEventHandler(this.btDescription_Click);
			this.btDescription.Hint = "Show Property Description";
			// 
			// propertyGrid
			// 
			propertyGrid.Dock = DockStyle.Fill;
			propertyGrid.BorderStyle = BorderStyle.None;
			propertyGrid.Name = "propertyGrid";
			propertyGrid.TabIndex = 1;
			// 
			// cbComponents
			// 
			cbComponents.Properties.TextEditStyle = TextEditStyles.HideTextEditor;
			cbComponents.Dock = DockStyle.Top;
			cbComponents.Name = "lbName";
			cbComponents.Size = new Size(100, 21);
			cbComponents.TabIndex = 0;
			cbComponents.DrawItem += new ListBoxDrawItemEventHandler(cbComponents_DrawItem);
			cbComponents.QueryPopUp += new System.ComponentModel.CancelEventHandler(cbComponents_QueryPopUp);
			cbComponents.SelectedValueChanged += new EventHandler(cbName_SelectedValueChanged);
			// 
			// splitter
			// 
			splitter.Dock = DockStyle.Fill;
			splitter.Orientation = Orientation.Horizontal;
			splitter.Name = "splitter";
			splitter.SplitterWidth = 5;
			splitter.TabIndex = 0;
			splitter.TabStop = false;
			splitter.Panel2.Size = new System.Drawing.Size(100, 30);
			splitter.SplitterDistance = 70;
			splitter.Panel1.Controls.Add(propertyGrid);
			splitter.Panel1.Controls.Add(cbComponents);
			// 
			// PropertyBrowserControl
			// 
			Controls.Add(splitter);
			Name = "PropertyBrowserControl";
			VisibleChanged += new EventHandler(PropertyBrowserControl_VisibleChanged);
			ResumeLayout(false);
		}

		private void InitializeStrings()
		{
			btDescription.Hint = ShellRes.PropertyBrowserControl_btDescription_Hint;
		}

		/// <summary>
		/// Before the popup opens, its width grows to the widest measured entry while its height is
		/// kept; the graphics object exists only for measuring and is disposed afterwards.
		/// </summary>
		private void cbComponents_QueryPopUp(object sender, System.ComponentModel.CancelEventArgs e)
		{
			int width = cbComponents.ClientRectangle.Width;

			Graphics g = CreateGraphics();
			foreach (object item in cbComponents.Properties.Items)
			{
				width = Math.Max(width, MeasureItem(g, item));
			}
			g.Dispose();
			
			cbComponents.Properties.PopupFormSize = new Size(width, cbComponents.Properties.PopupFormSize.Height);
		}

		/// <summary>
		/// Draws each dropdown row like the closed box; index -1 is skipped, and Handled stops the
		/// default drawing.
		/// </summary>
		private void cbComponents_DrawItem(object sender, ListBoxDrawItemEventArgs e)
		{
			if (e.Index == -1)
				return;

			e.Appearance.DrawBackground(e.Cache, e.Bounds);
			Brush brush = e.Appearance.GetForeBrush(e.Cache);

			string itemText;
			string typeText = null;
			GetItemTexts(componentList, e.Item, out itemText, out typeText, true);

			SizeF itemSize = e.Graphics.MeasureString(itemText, VisualStyleConstants.FontUIBold);
			SizeF typeSize = SizeF.Empty;

			if (!string.IsNullOrEmpty(typeText))
			{
				typeSize = e.Graphics.MeasureString(typeText, VisualStyleConstants.FontUI);
			}

			if ((e.State & DrawItemState.Selected) != 0)
			{
				toolTip.SetToolTip(cbComponents, itemText + typeText);
				// The tooltip holds the highlighted row's full text and is active only when the
				// text plus a 20 px margin is wider than the box.
				toolTip.Active = itemSize.Width + typeSize.Width + 20 > cbComponents.Width;
			}

			e.Cache.DrawString(itemText, VisualStyleConstants.FontUIBold, brush, e.Bounds, e.Appearance.GetStringFormat());

			if (!string.IsNullOrEmpty(typeText))
			{
				e.Cache.DrawString(typeText, VisualStyleConstants.FontUI, brush, new Rectangle(e.Bounds.X + (int)itemSize.Width, e.Bounds.Y, (int)typeSize.Width, e.Bounds.Height), e.Appearance.GetStringFormat());
			}

			e.Handled = true;
		}

		/// <summary>
		/// Picking an entry shows only that object in the grid, replacing any multi-selection.
		/// </summary>
		private void cbName_SelectedValueChanged(object sender, EventArgs e)
		{
			propertyGrid.SelectedObject = cbComponents.SelectedItem;
		}

		private void PropertyBrowserControl_VisibleChanged(object sender, EventArgs e)
		{
			UpdateControls();
		}

		private void btDescription_Click(object sender, ItemClickEventArgs e)
		{
			// Unchecking collapses the description panel; OnResize is called so the layout follows
			// the new panel size.
			splitter.Panel2Collapsed = !btDescription.Checked;
			OnResize(e);
		}

		#endregion Methods
	}
}
