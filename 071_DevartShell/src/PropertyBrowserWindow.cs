/*
 * A tool window that places a dropdown of candidate targets above a PropertyBrowserControl and
 * keeps both in step with a TargetTracker. On each TargetChanged, UpdateAll refills the dropdown.
 * With more than one target the grid shows them all; otherwise it shows whatever the dropdown has
 * selected. When the visual style service is created, the disabled-text skin color is applied to
 * read-only values and reapplied on each style change. The handler is removed when the service is
 * disposed.
 */
using System;
using System.Collections.Generic;
using Devart.Shell.Common;
using Devart.Shell.Controls;
using DevExpress.Utils;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;

namespace Devart.Shell
{
	[ToolWindow(Id = "EEFA5220-E298-11D0-8F78-00A0C9110057", Name = "PropertyBrowserCaption", ImageId = 19, Resource = typeof(ShellSR), Feature = "PropertyBrowser")]
	internal class PropertyBrowserWindow : ToolWindowControl
	{
		private readonly System.ComponentModel.Container components;
		private PropertyBrowserControl propertyGrid;
		private ComboBoxEdit lbName;
		private readonly TargetTracker _targetTracker;
		private readonly IDisposable _visualStyleWatcher;

		public PropertyBrowserWindow()
		{
			InitializeComponent();
			HelpKeyword = CommonHelpKeywords.Properties;

			_targetTracker = new TargetTracker(this);
			_targetTracker.TargetChanged += TargetTracker_TargetChanged;
			_visualStyleWatcher = ServiceManager.DoWhenServiceCreated<IVisualStyleService>(VisualStyleService_Created, VisualStyleService_Disposing);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				_targetTracker.Dispose();
				components?.Dispose();
				_visualStyleWatcher?.Dispose();
			}

			base.Dispose(disposing);
		}

		private void UpdateAll()
		{
			// Tracker events can still arrive after the window is disposed; returning early avoids
			// touching its disposed controls.
			if (IsDisposed)
				return;

			// The dropdown is refilled first because the single-target path reads
			// lbName.SelectedItem.
			UpdateDropdowndItems(_targetTracker.TargetItems, _targetTracker.Anchor);
			UpdatePropertyGridTargets(_targetTracker.Targets.ToArray());
		}

		private void UpdatePropertyGridTargets(object[] targets)
		{
			// With zero or one target, the grid falls back to the dropdown's current selection.
			if (targets != null && targets.Length > 1)
				propertyGrid.SelectedObjects = targets;
			else
				lbName_SelectedValueChanged(lbName, EventArgs.Empty);
		}

		private void UpdateDropdowndItems(List<PropertyBrowserTarget> targets, PropertyBrowserTarget anchor)
		{
			// BeginUpdate and EndUpdate are paired in finally, so the editor leaves update mode
			// even if AddRange throws.
			lbName.Properties.BeginUpdate();
			try
			{
				lbName.Properties.Items.Clear();
				lbName.Properties.Items.AddRange(targets);
				// A null anchor leaves nothing selected, so the grid is then given a null
				// SelectedObject.
				lbName.SelectedItem = anchor;
			}
			finally
			{
				lbName.Properties.EndUpdate();
			}
		}

		private void InitializeComponent()
		{
			propertyGrid = new PropertyBrowserControl();
			lbName = new ComboBoxEdit();
			SuspendLayout();
			// 
			// propertyGrid
			// 
			propertyGrid.Dock = System.Windows.Forms.DockStyle.Fill;
			propertyGrid.BorderStyle = System.Windows.Forms.BorderStyle.None;
			propertyGrid.Name = "propertyGrid";
			propertyGrid.TabIndex = 1;
			// 
			// lbName
			// 
			lbName.Properties.TextEditStyle = TextEditStyles.HideTextEditor;
			lbName.Dock = System.Windows.Forms.DockStyle.Top;
			lbName.Name = "lbName";
			lbName.Size = new System.Drawing.Size(100, 21);
			lbName.TabIndex = 0;
			lbName.Properties.AllowHtmlDraw = DefaultBoolean.True;
			lbName.Properties.Sorted = true;
			lbName.MenuManager = propertyGrid.BarManager;
			lbName.SelectedValueChanged += lbName_SelectedValueChanged;
			// 
			// ---
			// 
			Controls.Add(propertyGrid);
			Controls.Add(lbName);
			Name = "PropertyBrowserControl";
			ResumeLayout(false);
		}

		private void VisualStyleService_StyleChanged(object sender, EventArgs e)
		{
			propertyGrid.EntityFont = ((IVisualStyleService)sender).GetColor(SkinColors.DisabledText);
		}

		private void TargetTracker_TargetChanged(object sender, EventArgs e)
		{
			UpdateAll();
		}

		private void lbName_SelectedValueChanged(object sender, EventArgs e)
		{
			// Clearing SelectedObjects first drops any earlier multi-object selection before a
			// single box is shown.
			propertyGrid.SelectedObjects = null;
			propertyGrid.SelectedObject = (lbName.SelectedItem as PropertyBrowserTarget)?.GetBox();
		}

		private void VisualStyleService_Created(IVisualStyleService service)
		{
			// Applies the current colors at once, because StyleChanged reports only later changes.
			VisualStyleService_StyleChanged(service, EventArgs.Empty);
			service.StyleChanged += VisualStyleService_StyleChanged;
		}

		private void VisualStyleService_Disposing(IVisualStyleService service)
		{
			service.StyleChanged -= VisualStyleService_StyleChanged;
		}
	}
}
