/*
 * Shows the outline of the active document window inside a tool window. It keeps one tree list per
 * document window and swaps the matching tree into a host panel. Window-service events and
 * debugger termination all lead to UpdateView, which sets CurrentDocumentWindow. That setter picks
 * or creates the tree for the window, and the CurrentOutline setter moves the OutlineChanged
 * subscription and fills the tree. An auto-refresh flag for each outline name is read from the
 * current user's registry in the constructor and written back in Dispose.
 */
using System.Collections.Generic;
using DevExpress.Utils;
using DevExpress.XtraBars;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraTreeList;
using Devart.SytaTor.UI.Properties;
using Devart.Shell;
using Devart.Shell.Common;
using Devart.Shell.Controls;
using Microsoft.Win32;

namespace Devart.SytaTor.DocumentOutline
{
	public sealed class OutlineWindowControl : ToolWindowControl
	{
		public OutlineWindowControl()
		{
			// Designer setup must run first, because the localization and image steps below assign
			// to the controls it creates.
			this.InitializeComponent();
			this.InitializeLocalization();
			// Every handler checks this tool window's Visible flag, so it is looked up before any
			// window event is subscribed.
			toolWindow = ServiceManager.Windows.FindToolWindow(ShellToolWindows.Outline);
			HelpKeyword = CommonHelpKeywords.DocumentOutline;
			LoadOutlineToolWindowSettings();

			ServiceManager.Windows.WindowActivated += WindowsWindowActivated;
			ServiceManager.Windows.WindowDeactivated += WindowsWindowDeactivated;
			ServiceManager.Windows.WindowActiveViewChanged += WindowsWindowActiveViewChanged;
			ServiceManager.Windows.WindowClosed += WindowsWindowClosed;
			ServiceManager.Windows.WindowReady += WindowsWindowReady;

			if (ServiceManager.Debugger != null)
				ServiceManager.Debugger.AfterTerminate += DebuggerAfterTerminate;

			if (ServiceManager.Images != null)
			{
				barManager.Images = ServiceManager.Images.ImageList;
				btRefresh.ImageIndex = ServiceManager.Images.GetImageIndex(AppImage.Refresh);
				btAutoRefresh.ImageIndex = ServiceManager.Images.GetImageIndex(AppImage.ObjectExplorerRefresh);
                // The collapse glyph button and its click handler are added only when the image
                // service is present.
                this.btCollapse = new EditorButton();
                this.btCollapse.Kind = ButtonPredefines.Glyph;
                this.btCollapse.Image = ServiceManager.Images.GetImage(AppImage.Collapse);
                this.btCollapse.ToolTip = ControlsSR.CollapseAll;
                this.filterControl.AddButton(this.btCollapse);
				filterControl.ButtonClick += FilterButtonClick;
			}

			// The designer has already attached Load and CustomDrawNodeCell to the default tree.
			// Detaching them here, and then letting the CurrentOutlineControl setter attach them
			// again, leaves exactly one subscription.
			UnSubscribePanelEvents(defaultOutlineControl, false);
			CurrentOutlineControl = defaultOutlineControl;
		}

		protected override void Dispose(bool disposing)
		{
			// The settings are saved whether or not disposing is true.
			this.SaveOutlineToolWindowSettings();
			if (disposing)
			{
				ServiceManager.Windows.WindowActivated -= WindowsWindowActivated;
				ServiceManager.Windows.WindowDeactivated -= WindowsWindowDeactivated;
				ServiceManager.Windows.WindowActiveViewChanged -= WindowsWindowActiveViewChanged;
				ServiceManager.Windows.WindowClosed -= WindowsWindowClosed;
				ServiceManager.Windows.WindowReady -= WindowsWindowReady;
				if (ServiceManager.Debugger != null)
					ServiceManager.Debugger.AfterTerminate -= DebuggerAfterTerminate;
				if (outline != null)
					outline.OutlineChanged -= OutlineOutlineChanged;
				if (outlineControlHost != null)
				{
					// This disposes only the cached trees that are not currently placed in the
					// host panel. The displayed tree is left to be disposed along with its parent.
					foreach (OutlineTreeList treeList in outlineControlHost.Values)
					{
						if (treeList.Parent == null)
							treeList.Dispose();
					}
				}
				if (defaultOutlineControl != null && defaultOutlineControl.Parent == null)
					defaultOutlineControl.Dispose();
				if (components != null)
					components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Event handlers

		private void WindowsWindowActivated(IWindow window)
		{
			UpdateView(window);
		}

		private void WindowsWindowReady(IWindow window)
		{
			UpdateView(window);
		}

		private void WindowsWindowDeactivated(IWindow window)
		{
			// Deactivation matters only when it is this tool window and it has become hidden.
			if (ReferenceEquals(window, toolWindow) && !toolWindow.Visible)
				UpdateView(null);
		}

		private void WindowsWindowClosed(IWindow window)
		{
			// The cast selects the IWindow overload, which falls back to the active document
			// window. The closed window's cached tree is then released.
			UpdateView((IWindow)null);
			FreeOutlineControl(window);
		}

		private void WindowsWindowActiveViewChanged(IDocumentWindow window, IDocumentView prevView, IDocumentView activeView)
		{
			if (toolWindow.Visible)
				UpdateView(window);
		}

		/// <summary>
		/// This handles CheckedChanged of the auto-refresh item and records the state under the
		/// outline's name, starting unseen names at false. The tree is repopulated only on a change
		/// from off to on for that outline. For example, if the stored value is false and the user
		/// checks the item, true differs from false, so Populate runs and true is stored. When
		/// UpdateView restores Checked from the stored value, the two already match, so nothing is
		/// repopulated.
		/// </summary>
		private void RefreshClick(object sender, System.EventArgs e)
		{
			var outline = CurrentOutline;
			if (outline != null)
			{
				if (autoRefreshState == null)
					autoRefreshState = new SortedList<string, bool>(1);

				if (!autoRefreshState.ContainsKey(outline.Name))
					autoRefreshState[outline.Name] = false;

				if (btAutoRefresh.Checked && autoRefreshState[outline.Name] != btAutoRefresh.Checked)
					CurrentOutlineControl?.Populate();
			    autoRefreshState[outline.Name] = btAutoRefresh.Checked;
			}
		}

		private void OutlineOutlineChanged(object sender, System.EventArgs e)
		{
			// A hidden tool window hands null to UpdateView, so no tree is refreshed while it
			// cannot be seen.
			if (!toolWindow.Visible)
				UpdateView(null);

			if (btAutoRefresh.Checked)
			    CurrentOutlineControl?.Populate();
		}

		private void ToolBarRefreshClick(object sender, System.EventArgs e)
		{
		    CurrentOutlineControl?.Populate();
		}

		private void CustomDrawNodeCell(object sender, CustomDrawNodeCellEventArgs e)
		{
			// Only columns whose editor draws HTML get the filter's highlighted text.
			if (e.Column.ColumnEdit != null && e.Column.ColumnEdit.AllowHtmlDraw == DefaultBoolean.True)
				e.CellText = filterControl.GetFilteredText((CustomTreeListNode)e.Node);
		}

		private void DebuggerAfterTerminate(object sender, System.EventArgs e)
		{
			var activeDocumentWindow = ServiceManager.Windows.ActiveDocumentWindow as IDocumentWindow;
            // After the debugger ends, the outline is rebuilt for the active document window, but
            // only if that window is visible.
            UpdateView(activeDocumentWindow != null && activeDocumentWindow.Visible ? activeDocumentWindow : null);
		}

		#endregion

		#region Private methods

		private IDocumentWindow CurrentDocumentWindow
		{
			get { return documentWindow; }

            set
            {
                // The setter does work when either the window or that window's active view differs
                // from the last one seen. This catches a view switch inside the same window.
                if (!ReferenceEquals(documentWindow, value) || !ReferenceEquals(activeDocumentView, value != null ? value.ActiveView : null))
                {
                    var outline = (value != null ? value.Document : null) as IOutlinedDocument;
                    var outlineControl = outline != null ? outline.GetOutline() : null;

                    // A window is kept only if its document implements IOutlinedDocument and
                    // returns a non-null outline. Otherwise everything is cleared to null.
                    documentWindow = outlineControl != null ? value : null;
                    activeDocumentView = documentWindow != null ? documentWindow.ActiveView : null;

                    OutlineTreeList candidate = null;

                    if (documentWindow != null)
                    {
                        if (outlineControlHost == null)
                            outlineControlHost = new Dictionary<IWindow, OutlineTreeList>();

                        // Trees are cached per window. A new tree copies its appearance, view
                        // options, border, dock, tab index and line style from the default tree.
                        if (!outlineControlHost.TryGetValue(documentWindow, out candidate))
                        {
                            outlineControlHost[documentWindow] = candidate = new OutlineTreeList();
                            candidate.Appearance.Assign(defaultOutlineControl.Appearance);
                            candidate.OptionsView.Assign(defaultOutlineControl.OptionsView);
                            candidate.BorderStyle = defaultOutlineControl.BorderStyle;
                            candidate.Dock = defaultOutlineControl.Dock;
                            candidate.TabIndex = defaultOutlineControl.TabIndex;
                            candidate.TreeLineStyle = defaultOutlineControl.TreeLineStyle;
                        }
                    }

                    // The control is set before the outline, so the Populate call in the
                    // CurrentOutline setter fills the new tree.
                    CurrentOutlineControl = candidate;
                    CurrentOutline = outlineControl;
                }
            }
		}

		private OutlineTreeList CurrentOutlineControl
		{
			get { return current_outlineControl; }
			set
			{
				// The drawing and load handlers move from the old tree to the new one, so only the
				// displayed tree drives filter highlighting.
				UnSubscribePanelEvents(current_outlineControl, false);

				// A null value falls back to the default tree, so after the constructor this is
				// never null.
				current_outlineControl = value ?? defaultOutlineControl;
				UnSubscribePanelEvents(current_outlineControl, true);

                pnOutlineHost.SuspendLayout();

				try 
				{
                    pnOutlineHost.Controls.Clear();
                    pnOutlineHost.Controls.Add(current_outlineControl);
                }
                finally
                {
                    pnOutlineHost.ResumeLayout();
                }

				// The filter box is retargeted to whichever tree is now displayed.
				filterControl.TreeList = (CustomTreeList)current_outlineControl;
			}
		}

		private IOutline CurrentOutline
		{
			get { return outline; }
			set
			{
				// When the outline changes, the OutlineChanged subscription moves to the new
				// outline and the tree is refilled. A null outline leaves the subscription empty.
				if (outline != value)
				{
					if (outline != null)
						outline.OutlineChanged -= OutlineOutlineChanged;

					outline = value;

					if (outline != null)
						outline.OutlineChanged += OutlineOutlineChanged;

					CurrentOutlineControl?.Populate(outline);
				}
			}
		}

		/// <summary>
		/// Passing true attaches both handlers and passing false detaches them. A null panel is
		/// ignored.
		/// </summary>
		private void UnSubscribePanelEvents(OutlineTreeList panel, bool subscribe)
		{
			if (panel != null)
			{
				if (subscribe)
				{
					panel.CustomDrawNodeCell += CustomDrawNodeCell;
					panel.Load += OnPanelLoad;
				}
				else
				{
					panel.CustomDrawNodeCell -= CustomDrawNodeCell;
					panel.Load -= OnPanelLoad;
				}
			}
		}

		private void LoadOutlineToolWindowSettings()
		{
			RegistryKey regKey = null;

			try
			{
				// The key is the shell's current-user registry root plus "Tool
				// Windows\DocumentOutline". Each value name is an outline name. Failures are
				// traced, and the key is closed in finally.
				regKey = Registry.CurrentUser.OpenSubKey(ServiceManager.Shell.GetRegistryRoot(RegistryHive.CurrentUser) +
				                                              "Tool Windows\\DocumentOutline");
				if (regKey != null && regKey.ValueCount > 0)
				{
					autoRefreshState = new SortedList<string, bool>(regKey.ValueCount);

					foreach (var regValue in regKey.GetValueNames())
					{
						if (regValue == "AutoRefresh")
							continue;

						var value = false;
						// Bools are saved through their string form, so "True" reads back as true.
						// A value that cannot be parsed becomes false.
						autoRefreshState.Add(regValue, bool.TryParse(regKey.GetValue(regValue).ToString(), out value) && value);
					}
				}
			}
			catch (System.Exception ex)
			{
				Tracer.WriteException(ex);
			}
			finally
			{
				if (regKey != null)
					regKey.Close();
			}
		}

		private void SaveOutlineToolWindowSettings()
		{
			// Nothing is written when no flag has been recorded.
			if (autoRefreshState == null || autoRefreshState.Count == 0)
				return;

			RegistryKey regKey = null;
			try
			{
				regKey = Registry.CurrentUser.CreateSubKey(ServiceManager.Shell.GetRegistryRoot(RegistryHive.CurrentUser) +
				                                           "Tool Windows\\DocumentOutline");
				if (regKey != null)
				{
					foreach (var kvp in autoRefreshState)
						regKey.SetValue(kvp.Key, kvp.Value);

					// Any value named AutoRefresh is deleted after the flags are written, and the
					// load step skips that name, so it never becomes an outline entry.
					if (System.Array.IndexOf(regKey.GetValueNames(), "AutoRefresh") > -1)
						regKey.DeleteValue("AutoRefresh");
				}
			}
			catch (System.Exception ex)
			{
				Tracer.WriteException(ex);
			}
			finally
			{
				if (regKey != null)
					regKey.Close();
			}
		}

		private void UpdateView(IWindow window)
		{
			// While the tool window is hidden this does nothing. Otherwise it uses the given
			// window if it is a document window, else the active one, and passes it on only if it
			// is visible.
			if (!toolWindow.Visible) return;

			IDocumentWindow docWindow = window as IDocumentWindow ?? ServiceManager.Windows.ActiveDocumentWindow as IDocumentWindow;
			UpdateView(docWindow != null && docWindow.Visible ? docWindow : null);
		}

		private void UpdateView(IDocumentWindow window)
		{
			// A non-null window arriving while the tool window is hidden is turned into a clear.
			if (window != null && !toolWindow.Visible)
			{
				UpdateView(null);
				return;
			}

			SuspendLayout();

			try
			{
				CurrentDocumentWindow = window;
				EditorButton collapseButton = btCollapse;
				BarButtonItem refreshButton = btRefresh;
				bool enabled;
				// One flag, true when an outline exists, enables or disables the filter,
				// auto-refresh, refresh and collapse controls together.
				btAutoRefresh.Enabled = enabled = filterControl.Enabled = CurrentOutline != null;
				refreshButton.Enabled = enabled;
				collapseButton.Enabled = enabled;
				// The tree is refilled on every update, even when the outline itself has not
				// changed.
				CurrentOutlineControl?.Populate(CurrentOutline);
				if (btAutoRefresh.Enabled)
				{
					var value = false;
					// The checked state is restored from the stored flag for this outline name,
					// and unseen names start unchecked. Setting Checked raises RefreshClick.
					btAutoRefresh.Checked = autoRefreshState != null &&
					                            autoRefreshState.TryGetValue(CurrentOutline.Name, out value) && value;
				}
			}
			finally
			{
				ResumeLayout(true);
			}
		}

		private void FreeOutlineControl(IWindow window)
		{
			OutlineTreeList treeList = null;
			if (outlineControlHost != null && outlineControlHost.TryGetValue(window, out treeList))
			{
				// If the freed tree is the one on display, the window is cleared first so the host
				// switches to the default tree before disposal.
				if (ReferenceEquals(treeList, current_outlineControl))
					CurrentDocumentWindow = null;
				UnSubscribePanelEvents(treeList, false);
				outlineControlHost.Remove(window);
				pnOutlineHost.Controls.Remove(treeList);
				treeList.Dispose();
			}
		}

		private void FilterButtonClick(object sender, ButtonPressedEventArgs e)
		{
			// The only glyph button added to the filter box is the collapse button.
			if (e.Button.Kind == ButtonPredefines.Glyph)
			    CurrentOutlineControl?.CollapseAll();
		}

		private void OnPanelLoad(object sender, System.EventArgs e)
		{
			// The filter is reapplied whenever a tree finishes loading.
			filterControl.UpdateFilter();
		}

        #endregion

        #region Windows Form Designer generated code

        private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.filterControl = new TreeListFilterControl();
			this.defaultOutlineControl = new OutlineTreeList();
			this.barManager = new DevExpress.XtraBars.BarManager(this.components);
			this.bar = new DevExpress.XtraBars.Bar();
			this.btRefresh = new DevExpress.XtraBars.BarButtonItem();
			this.btAutoRefresh = new DevExpress.XtraBars.BarCheckItem();
			this.barDockControlTop = new DevExpress.XtraBars.BarDockControl();
			this.barDockControlBottom = new DevExpress.XtraBars.BarDockControl();
			this.barDockControlLeft = new DevExpress.XtraBars.BarDockControl();
			this.barDockControlRight = new DevExpress.XtraBars.BarDockControl();
			this.borderTop = new BorderControl();
			this.borderBottom = new BorderControl();
			this.pnOutlineHost = new DevExpress.XtraEditors.PanelControl();
			((System.ComponentModel.ISupportInitialize)(this.defaultOutlineControl)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.barManager)).BeginInit();
			this.SuspendLayout();
			this.filterControl.Dock = System.Windows.Forms.DockStyle.Top;
			this.filterControl.DoubleBuffered = true;
            this.filterControl.EditorBorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
			this.filterControl.Location = new System.Drawing.Point(0, 30);
			this.filterControl.MatchColor = "#FFC90E";
			this.filterControl.Name = "filterControl";
            this.filterControl.ShowCount = false;
			this.filterControl.Size = new System.Drawing.Size(190, 18);
			this.filterControl.TabIndex = 1;
			this.defaultOutlineControl.Appearance.FocusedCell.Options.UseBackColor = true;
			this.defaultOutlineControl.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
			this.defaultOutlineControl.Dock = System.Windows.Forms.DockStyle.Fill;
			this.defaultOutlineControl.Location = new System.Drawing.Point(0, 49);
			this.defaultOutlineControl.Name = "defaultOutlineControl";
			this.defaultOutlineControl.OptionsView.ShowColumns = false;
			this.defaultOutlineControl.OptionsView.ShowHorzLines = false;
			this.defaultOutlineControl.OptionsView.ShowIndicator = false;
			this.defaultOutlineControl.OptionsView.ShowVertLines = false;
			this.defaultOutlineControl.Size = new System.Drawing.Size(190, 170);
			this.defaultOutlineControl.TabIndex = 0;
			this.defaultOutlineControl.TreeLineStyle = DevExpress.XtraTreeList.LineStyle.Percent50;
			this.defaultOutlineControl.Load += new System.EventHandler(this.OnPanelLoad);
			this.defaultOutlineControl.CustomDrawNodeCell += new DevExpress.XtraTreeList.CustomDrawNodeCellEventHandler(this.CustomDrawNodeCell);
			this.pnOutlineHost.Name = "pnOutlineHost";
			this.pnOutlineHost.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnOutlineHost.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
			this.pnOutlineHost.Controls.Add(this.defaultOutlineControl);
			this.barManager.Bars.AddRange(new DevExpress.XtraBars.Bar[] {
            this.bar});
			this.barManager.DockControls.Add(this.barDockControlTop);
			this.barManager.DockControls.Add(this.barDockControlBottom);
			this.barManager.DockControls.Add(this.barDockControlLeft);
			this.barManager.DockControls.Add(this.barDockControlRight);
			this.barManager.Form = this;
			this.barManager.Items.AddRange(new DevExpress.XtraBars.BarItem[] {
            this.btRefresh,
            this.btAutoRefresh});
			this.barManager.MaxItemId = 2;
			this.bar.BarName = "Tools";
			this.bar.DockCol = 0;
			this.bar.DockRow = 0;
			this.bar.DockStyle = DevExpress.XtraBars.BarDockStyle.Top;
			this.bar.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
            new DevExpress.XtraBars.LinkPersistInfo(this.btRefresh),
            new DevExpress.XtraBars.LinkPersistInfo(this.btAutoRefresh)});
			this.bar.OptionsBar.DrawBorder = false;
			this.bar.OptionsBar.DrawDragBorder = false;
			this.bar.OptionsBar.UseWholeRow = true;
			this.bar.Text = "Tools";
			this.btRefresh.Hint = "Refresh";
			this.btRefresh.Id = 0;
			this.btRefresh.Name = "btRefresh";
			this.btRefresh.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.ToolBarRefreshClick);
			this.btAutoRefresh.Hint = "Toggle automatic refresh";
			this.btAutoRefresh.Id = 1;
			this.btAutoRefresh.Name = "btAutoRefresh";
			this.btAutoRefresh.CheckedChanged += new DevExpress.XtraBars.ItemClickEventHandler(this.RefreshClick);
			this.barDockControlTop.CausesValidation = false;
			this.barDockControlTop.Dock = System.Windows.Forms.DockStyle.Top;
			this.barDockControlTop.Location = new System.Drawing.Point(0, 0);
			this.barDockControlTop.Size = new System.Drawing.Size(190, 29);
			this.barDockControlBottom.CausesValidation = false;
			this.barDockControlBottom.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.barDockControlBottom.Location = new System.Drawing.Point(0, 219);
			this.barDockControlBottom.Size = new System.Drawing.Size(190, 0);
			this.barDockControlLeft.CausesValidation = false;
			this.barDockControlLeft.Dock = System.Windows.Forms.DockStyle.Left;
			this.barDockControlLeft.Location = new System.Drawing.Point(0, 29);
			this.barDockControlLeft.Size = new System.Drawing.Size(0, 190);
			this.barDockControlRight.CausesValidation = false;
			this.barDockControlRight.Dock = System.Windows.Forms.DockStyle.Right;
			this.barDockControlRight.Location = new System.Drawing.Point(190, 29);
			this.barDockControlRight.Size = new System.Drawing.Size(0, 190);
			this.borderTop.Dock = System.Windows.Forms.DockStyle.Top;
			this.borderTop.Location = new System.Drawing.Point(0, 29);
			this.borderTop.Name = "borderTop";
			this.borderTop.Size = new System.Drawing.Size(190, 1);
			this.borderTop.TabIndex = 6;
			this.borderBottom.Dock = System.Windows.Forms.DockStyle.Top;
			this.borderBottom.Location = new System.Drawing.Point(0, 48);
			this.borderBottom.Name = "borderBottom";
			this.borderBottom.Size = new System.Drawing.Size(190, 1);
			this.borderBottom.TabIndex = 7;
			this.Controls.Add(this.pnOutlineHost);
			this.Controls.Add(this.borderBottom);
			this.Controls.Add(this.filterControl);
			this.Controls.Add(this.borderTop);
			this.Controls.Add(this.barDockControlLeft);
			this.Controls.Add(this.barDockControlRight);
			this.Controls.Add(this.barDockControlBottom);
			this.Controls.Add(this.barDockControlTop);
			this.Name = "OutlineWindowControl";
			this.Size = new System.Drawing.Size(190, 219);
			((System.ComponentModel.ISupportInitialize)(this.defaultOutlineControl)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.barManager)).EndInit();
			this.ResumeLayout(false);
		}

		#endregion

		/// <summary>
		/// Localized resources replace the fixed English hints and bar text set by the designer.
		/// </summary>
		private void InitializeLocalization()
		{
			btRefresh.Hint = UIRes.OutlineWindowControl_btRefresh_Hint;
			btAutoRefresh.Hint = UIRes.OutlineWindowControl_btAutoRefresh_Hint;
			bar.Text = UIRes.OutlineWindowControl_bar_Text;
		}

		private System.ComponentModel.IContainer components;
        private DevExpress.XtraBars.BarManager barManager;
        private DevExpress.XtraBars.Bar bar;
        private DevExpress.XtraBars.BarDockControl barDockControlTop;
        private DevExpress.XtraBars.BarDockControl barDockControlBottom;
        private DevExpress.XtraBars.BarDockControl barDockControlLeft;
        private DevExpress.XtraBars.BarDockControl barDockControlRight;
        private DevExpress.XtraBars.BarButtonItem btRefresh;
        private DevExpress.XtraBars.BarCheckItem btAutoRefresh;
        private BorderControl borderTop;
        private BorderControl borderBottom;
		private EditorButton btCollapse;

		private TreeListFilterControl filterControl;
		private DevExpress.XtraEditors.PanelControl pnOutlineHost;
        private OutlineTreeList defaultOutlineControl;

        // Outline related props

        private Dictionary<IWindow, OutlineTreeList> outlineControlHost; 

        private IToolWindow toolWindow;

        /// <summary>
        /// This maps each outline name to its auto-refresh flag. It is created on load, or on the
        /// first toggle if no flags were loaded.
        /// </summary>
        private SortedList<string, bool> autoRefreshState;

        private IDocumentWindow documentWindow;

        /// <summary>
        /// The active view is remembered so that a view switch within the same window can be
        /// detected.
        /// </summary>
        private IDocumentView activeDocumentView; 

        /// <summary>
        /// This backing field is written only through the CurrentOutlineControl setter.
        /// </summary>
        private OutlineTreeList current_outlineControl;

        /// <summary>
        /// This is the outline whose OutlineChanged event is currently subscribed.
        /// </summary>
        private IOutline outline;

	}
}
