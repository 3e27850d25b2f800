/*
 * Arranges up to five host panels in a grid: left, center and right sit side by side inside a
 * middle host, and top, middle host and bottom are stacked in the container. Each row of three is
 * run by a nested SplitGroup with two splitters and one weight per panel. Showing or hiding a
 * panel re-docks its row, shows only the splitters needed between visible panels and raises the
 * container's minimum size, then queues a sizing pass with BeginInvoke that sets splitter
 * positions from the weights. A user drag turns the new panel sizes back into weights, and a
 * double-click resets them to equal; a nesting counter shared by both groups turns repainting off
 * during these passes and makes drag handlers ignore moves made by code.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;
using Devart.Common;

namespace Devart.Shell.Compare {
	public class MultiSplitContainer : FixedControl {
		/// <summary>
		/// Win32 message that turns a window's repainting off or on; sent by SetRedraw.
		/// </summary>
		private const int WM_SETREDRAW = 0x000B;

		private HostPanel leftPanel;
		private HostPanel centerPanel;
		private HostPanel rightPanel;
		private HostPanel topPanel;
		private HostPanel bottomPanel;
		private FixedPanel middleHostPanel;
		private DoubleBufferedSplitter verticalSplitter1;
		private DoubleBufferedSplitter verticalSplitter2;
		private DoubleBufferedSplitter horizontalSplitter1;
		private DoubleBufferedSplitter horizontalSplitter2;
		/// <summary>
		/// Depth of nested BeginSplitUpdate calls. Redraw is off while it is above zero, and
		/// splitter-moved events are ignored then, so positions set by code are not read back as
		/// user weights.
		/// </summary>
		private int splitUpdateCount;
		/// <summary>
		/// Set on the first Dispose call; UpdateSplitGroups and UpdatePanelsBySplitterWeights check
		/// it and return, which covers passes already queued.
		/// </summary>
		private bool disposed;
		private SplitGroup verticalSplitGroup;
		private SplitGroup horizontalSplitGroup;
		
		public MultiSplitContainer() {
			GraphInitialize();
			
			// The vertical group re-parents its splitters into the middle host, but it sizes
			// against the container's own width.
			verticalSplitGroup = new SplitGroup(this, middleHostPanel, true, leftPanel, centerPanel, rightPanel, verticalSplitter1, verticalSplitter2);
			verticalSplitGroup.SetMinPanelSize(70);
			verticalSplitGroup.SetSplitSize(40);
			
			// The horizontal group stacks the top panel, the middle host and the bottom panel
			// directly in the container, with 5-pixel splitters.
			horizontalSplitGroup = new SplitGroup(this, this, false, topPanel, middleHostPanel, bottomPanel, horizontalSplitter1, horizontalSplitter2);
			horizontalSplitGroup.SetMinPanelSize(70);
			horizontalSplitGroup.SetSplitSize(5);

			// Only left and right stay visible at first. VisibleChanged handlers are not attached
			// until the handle exists, so OnHandleCreated applies this state.
			this.TopPanel.Visible = false;
			this.CenterPanel.Visible = false;
			this.BottomPanel.Visible = false;
		}

		public HostPanel LeftPanel {
			get { return leftPanel; }
		}

		public HostPanel CenterPanel {
			get { return centerPanel; }
		}

		public HostPanel RightPanel {
			get { return rightPanel; }
		}

		public HostPanel TopPanel {
			get { return topPanel; }
		}

		public HostPanel BottomPanel {
			get { return bottomPanel; }
		}

		public Panel MiddleHostPanel {
			get { return middleHostPanel; }
		}

		public int SplitterWidth {
			get { return verticalSplitGroup.GetSplitSize(); }
			set { verticalSplitGroup.SetSplitSize(value); }
		}

		public int SplitterHeight {
			get { return horizontalSplitGroup.GetSplitSize(); }
			set { horizontalSplitGroup.SetSplitSize(value); }
		}

		public int MinimumPanelHeight {
			get { return horizontalSplitGroup.GetMinPanelSize(); }
			set { horizontalSplitGroup.SetMinPanelSize(value); }
		}

		public int MinimumPanelWidth {
			get { return verticalSplitGroup.GetMinPanelSize(); }
			set { verticalSplitGroup.SetMinPanelSize(value); }
		}

    /// <summary>
    /// Yields both vertical splitters whether or not they are currently shown.
    /// </summary>
    public IEnumerable<DoubleBufferedSplitter> VericalSplitters {
      get {
        yield return verticalSplitter1;
        yield return verticalSplitter2;
      }
    }

    /// <summary>
    /// Maps a vertical splitter to the two visible panels it sits between, or null for both. With
    /// exactly two panels visible only the first splitter is shown, so it alone pairs them. When
    /// left and right are the only visible panels, any splitter argument gives left and right; with
    /// fewer than two visible panels both results stay null.
    /// </summary>
    public void ObtainVerticalPanelsBySplitter(DoubleBufferedSplitter splitter, out HostPanel panel1, out HostPanel panel2) {
      panel1 = null;
      panel2 = null;
      if (LeftPanel.Visible && CenterPanel.Visible && RightPanel.Visible) {
        if (splitter == verticalSplitter1) {
          panel1 = LeftPanel;
          panel2 = CenterPanel;
        } else if (splitter == verticalSplitter2) {
          panel1 = CenterPanel;
          panel2 = RightPanel;
        }
      }
      else if (LeftPanel.Visible && CenterPanel.Visible) {
        if (splitter == verticalSplitter1) {
          panel1 = LeftPanel;
          panel2 = CenterPanel;
        } else if (splitter == verticalSplitter2) {
          panel1 = null;
          panel2 = null;
        }
      }
      else if (CenterPanel.Visible && RightPanel.Visible) {
        if (splitter == verticalSplitter1) {
          panel1 = CenterPanel;
          panel2 = RightPanel;
        } else if (splitter == verticalSplitter2) {
          panel1 = null;
          panel2 = null;
        }
      }
      else if (LeftPanel.Visible && RightPanel.Visible) {
        panel1 = LeftPanel;
        panel2 = RightPanel;
      }
    }

    /// <summary>
    /// Calls must be paired with EndSplitUpdate. Only the outermost pair turns redraw off and back
    /// on, so nested passes repaint once at the end.
    /// </summary>
    public void BeginSplitUpdate() {
			if (splitUpdateCount == 0)
				SetRedraw(false);
			splitUpdateCount++;
		}

		/// <summary>
		/// Redraw is restored, and the whole control invalidated, only when the last open update
		/// closes.
		/// </summary>
		public void EndSplitUpdate() {
			splitUpdateCount--;
			if (splitUpdateCount == 0)
				SetRedraw(true);
		}

		protected override void OnHandleCreated(EventArgs e) {
			base.OnHandleCreated(e);
			// Handlers are attached here and detached in OnHandleDestroyed, so a re-created handle
			// does not get duplicate subscriptions.
			verticalSplitter1.SplitterMoved += vSplitter_SplitterMoved;
			verticalSplitter1.DoubleClick += verticalSplitter_DoubleClick;
			verticalSplitter2.SplitterMoved += vSplitter_SplitterMoved;
			verticalSplitter2.DoubleClick += verticalSplitter_DoubleClick;
			horizontalSplitter1.SplitterMoved += hSplitter_SplitterMoved;
			horizontalSplitter1.DoubleClick += horizontalSplitter_DoubleClick;
			horizontalSplitter2.SplitterMoved += hSplitter_SplitterMoved;
			horizontalSplitter2.DoubleClick += horizontalSplitter_DoubleClick;
			leftPanel.VisibleChanged += PanelVisibleChanged;
			centerPanel.VisibleChanged += PanelVisibleChanged;
			rightPanel.VisibleChanged += PanelVisibleChanged;
			topPanel.VisibleChanged += PanelVisibleChanged;
			bottomPanel.VisibleChanged += PanelVisibleChanged;
			middleHostPanel.VisibleChanged += PanelVisibleChanged;
			// Applies docking and minimum sizes for the visibility set in the constructor, then
			// queues the weight-based sizing now that a handle exists.
			UpdateMinimumSizes();
			ScheduleUpdateSplitGroups();
		}

		protected override void OnHandleDestroyed(EventArgs e) {
			base.OnHandleDestroyed(e);
			verticalSplitter1.SplitterMoved -= vSplitter_SplitterMoved;
			verticalSplitter1.DoubleClick -= verticalSplitter_DoubleClick;
			verticalSplitter2.SplitterMoved -= vSplitter_SplitterMoved;
			verticalSplitter2.DoubleClick -= verticalSplitter_DoubleClick;
			horizontalSplitter1.SplitterMoved -= hSplitter_SplitterMoved;
			horizontalSplitter1.DoubleClick -= horizontalSplitter_DoubleClick;
			horizontalSplitter2.SplitterMoved -= hSplitter_SplitterMoved;
			horizontalSplitter2.DoubleClick -= horizontalSplitter_DoubleClick;
			leftPanel.VisibleChanged -= PanelVisibleChanged;
			centerPanel.VisibleChanged -= PanelVisibleChanged;
			rightPanel.VisibleChanged -= PanelVisibleChanged;
			topPanel.VisibleChanged -= PanelVisibleChanged;
			bottomPanel.VisibleChanged -= PanelVisibleChanged;
			middleHostPanel.VisibleChanged -= PanelVisibleChanged;
		}

		protected override void OnSizeChanged(EventArgs e) {
			base.OnSizeChanged(e);
			// Resizing keeps the stored weights and queues a pass that rescales splitter positions
			// to the new size.
			ScheduleUpdateSplitGroups();
		}

		/// <summary>
		/// Repeat calls return at once. Base disposal runs only when a handle has been created.
		/// </summary>
		protected override void Dispose(bool disposing) {
			if (disposed)
				return;

			disposed = true;

			if (this.IsHandleCreated)
				base.Dispose(disposing);
		}

		private void UpdateMinimumSizes() {
			verticalSplitGroup.UpdateMinimumSize();
			horizontalSplitGroup.UpdateMinimumSize();
		}

		/// <summary>
		/// Redraw is suspended here only when no update is already open, so this handler never
		/// turns painting back on inside an outer BeginSplitUpdate.
		/// </summary>
		private void PanelVisibleChanged(object sender, EventArgs e) {
			bool oldBeginSplitUpdate = splitUpdateCount > 0;

			if (!oldBeginSplitUpdate)
				SetRedraw(false);

			try {
				UpdateMinimumSizes();
				// Only the queueing happens here; the sizing pass runs later under its own update.
				ScheduleUpdateSplitGroups();
			}
			finally {
				if (!oldBeginSplitUpdate)
					SetRedraw(true);
			}
		}

		/// <summary>
		/// Double-clicking either splitter of a row gives all three panels of that row equal weight
		/// again and re-applies the positions.
		/// </summary>
		private void verticalSplitter_DoubleClick(object sender, EventArgs e) {
			verticalSplitGroup.UpdatePanelWeights();
		}

		private void horizontalSplitter_DoubleClick(object sender, EventArgs e) {
			horizontalSplitGroup.UpdatePanelWeights();
		}

		/// <summary>
		/// Moves made while an update is open come from code setting SplitPosition and are skipped;
		/// only user drags change weights.
		/// </summary>
		private void vSplitter_SplitterMoved(object sender, SplitterEventArgs e) {
			if (splitUpdateCount != 0)
				return;

			verticalSplitGroup.UpdateWeightsFromPanels();
		}

		private void hSplitter_SplitterMoved(object sender, SplitterEventArgs e) {
			if (splitUpdateCount != 0)
				return;

			horizontalSplitGroup.UpdateWeightsFromPanels();
		}

		/// <summary>
		/// BeginInvoke needs a window handle, so without one nothing is queued and OnHandleCreated
		/// queues the pass later. Deferring lets docking and layout from the current event settle
		/// before positions are computed.
		/// </summary>
		private void ScheduleUpdateSplitGroups() {
			if (this.IsHandleCreated)
				BeginInvoke(new MethodInvoker(UpdateSplitGroups));
		}

		private void UpdateSplitGroups() {
			if (disposed)
				return;

			// One outer update spans both groups, so the screen is redrawn once after both rows
			// are placed.
			BeginSplitUpdate();
			try {
				verticalSplitGroup.UpdatePanelsBySplitterWeights();
				horizontalSplitGroup.UpdatePanelsBySplitterWeights();
			}
			finally {
				EndSplitUpdate();
			}
		}

		private void SetRedraw(bool enabled) {
			// A wParam of 0 stops painting and 1 resumes it.
			UnsafeNativeMethods.SendMessage(Handle, WM_SETREDRAW, enabled ? 1 : 0, 0);

			// Changes made while redraw was off are not shown until repainted, so the control and
			// all its children are invalidated.
			if (enabled)
				Invalidate(true);
		}

		#region Designer

		/// <summary>
		/// Builds the child controls. Docking is applied from the back of the z-order forward, so
		/// the last control added docks first: in the middle host that gives left, splitter1,
		/// right, splitter2, and then center filling the rest. The top panel starts undocked;
		/// UpdateMinimumSize assigns its dock once it is visible.
		/// </summary>
		private void GraphInitialize() {
			this.middleHostPanel = new FixedPanel();
			this.centerPanel = new HostPanel(false);
			this.horizontalSplitter2 = new DoubleBufferedSplitter();
			this.rightPanel = new HostPanel(false);
			this.verticalSplitter1 = new DoubleBufferedSplitter();
			this.leftPanel = new HostPanel(true);
			this.topPanel = new HostPanel(false);
			this.bottomPanel = new HostPanel(false);
			this.horizontalSplitter1 = new DoubleBufferedSplitter();
			this.verticalSplitter2 = new DoubleBufferedSplitter();
			this.middleHostPanel.SuspendLayout();
			this.SuspendLayout();
			// 
			// middleHostPanel
			// 
			this.AutoScrollOffset = new System.Drawing.Point(10, 10);
			this.Dock = DockStyle.Fill;
			this.middleHostPanel.Controls.Add(this.centerPanel);
			this.middleHostPanel.Controls.Add(this.verticalSplitter2);
			this.middleHostPanel.Controls.Add(this.rightPanel);
			this.middleHostPanel.Controls.Add(this.verticalSplitter1);
			this.middleHostPanel.Controls.Add(this.leftPanel);
			this.middleHostPanel.Dock = DockStyle.Fill;
			this.middleHostPanel.Location = new System.Drawing.Point(0, 172);
			this.middleHostPanel.Name = "topHost";
			this.middleHostPanel.Size = new System.Drawing.Size(853, 205);
			this.middleHostPanel.TabIndex = 0;
			// 
			// centerPanel
			// 
			this.centerPanel.Dock = DockStyle.Fill;
			this.centerPanel.Location = new System.Drawing.Point(282, 0);
			this.centerPanel.Name = "centerPanel";
			this.centerPanel.Size = new System.Drawing.Size(232, 205);
			this.centerPanel.TabIndex = 0;
			// 
			// verticalSplitter2
			// 
			this.verticalSplitter2.Dock = DockStyle.Right;
			this.verticalSplitter2.Location = new System.Drawing.Point(514, 0);
			this.verticalSplitter2.Name = "verticalSplitter2";
			this.verticalSplitter2.Size = new System.Drawing.Size(40, 205);
			this.verticalSplitter2.TabIndex = 1;
			this.verticalSplitter2.TabStop = false;
			// 
			// rightPanel
			// 
			this.rightPanel.Dock = DockStyle.Right;
			this.rightPanel.Location = new System.Drawing.Point(554, 0);
			this.rightPanel.Name = "rightPanel";
			this.rightPanel.Size = new System.Drawing.Size(299, 205);
			this.rightPanel.TabIndex = 2;
			// 
			// verticalSplitter1
			// 
			this.verticalSplitter1.Location = new System.Drawing.Point(242, 0);
			this.verticalSplitter1.Name = "verticalSplitter1";
			this.verticalSplitter1.Size = new System.Drawing.Size(40, 205);
			this.verticalSplitter1.TabIndex = 3;
			this.verticalSplitter1.TabStop = false;
			// 
			// leftPanel
			// 
			this.leftPanel.Dock = DockStyle.Left;
			this.leftPanel.Location = new System.Drawing.Point(0, 0);
			this.leftPanel.Name = "leftPanel";
			this.leftPanel.Size = new System.Drawing.Size(242, 205);
			this.leftPanel.TabIndex = 4;
			// 
			// topPanel
			// 
			this.topPanel.Location = new System.Drawing.Point(0, 0);
			this.topPanel.Name = "topPanel";
			this.topPanel.Size = new System.Drawing.Size(200, 100);
			this.topPanel.TabIndex = 4;
			// 
			// bottomPanel
			// 
			this.bottomPanel.Dock = DockStyle.Bottom;
			this.bottomPanel.Location = new System.Drawing.Point(0, 417);
			this.bottomPanel.Name = "bottomPanel";
			this.bottomPanel.Size = new System.Drawing.Size(853, 164);
			this.bottomPanel.TabIndex = 2;
			// 
			// horizontalSplitter1
			// 
			this.horizontalSplitter1.Dock = DockStyle.Top;
			this.horizontalSplitter1.Location = new System.Drawing.Point(0, 0);
			this.horizontalSplitter1.Name = "horizontalSplitter1";
			this.horizontalSplitter1.Size = new System.Drawing.Size(853, 172);
			this.horizontalSplitter1.TabIndex = 3;
			this.horizontalSplitter1.TabStop = false;
			// 
			// horizontalSplitter2
			// 
			this.horizontalSplitter2.Dock = DockStyle.Bottom;
			this.horizontalSplitter2.Location = new System.Drawing.Point(0, 377);
			this.horizontalSplitter2.Name = "horizontalSplitter2";
			this.horizontalSplitter2.Size = new System.Drawing.Size(853, 40);
			this.horizontalSplitter2.TabIndex = 1;
			this.horizontalSplitter2.TabStop = false;
			// 
			// MultiSplitContainer
			// 
			this.Controls.Add(this.middleHostPanel);
			this.Controls.Add(this.horizontalSplitter2);
			this.Controls.Add(this.bottomPanel);
			this.Controls.Add(this.horizontalSplitter1);
			this.Controls.Add(this.topPanel);
			this.Name = "MultiSplitContainer";
			this.Size = new System.Drawing.Size(853, 581);
			this.middleHostPanel.ResumeLayout(false);
			this.ResumeLayout(false);
		}
		#endregion
    
    /// <summary>
    /// Keeps the three panels of one row or column in order, the two splitters between them, and a
    /// weight per panel. Each splitter position is a panel's weight share of the room left after
    /// visible splitters. The vertical flag picks width and left/right docking; otherwise height
    /// and top/bottom docking are used.
    /// </summary>
    private class SplitGroup {
      private MultiSplitContainer owner;
      private Control controlWithDock;
			private bool vertical;
			private Panel panel1;
			private Panel panel2;
			private Panel panel3;
			/// <summary>
			/// Weights are relative: only their ratio among visible panels counts. All start at
			/// 1.0, and UpdateWeightsFromPanels scales them so the visible ones average 1.
			/// </summary>
			public Dictionary<Panel, double> panelWeights = new Dictionary<Panel, double>();
			public readonly DoubleBufferedSplitter Splitter1;
			public readonly DoubleBufferedSplitter Splitter2;

			public SplitGroup(MultiSplitContainer owner, Control controlWithDock, bool vertical, Panel panel1, Panel panel2, Panel panel3, DoubleBufferedSplitter splitter1, DoubleBufferedSplitter splitter2) {
				this.owner = owner;
				this.controlWithDock = controlWithDock;
				this.vertical = vertical;
				this.panel1 = panel1;
				this.panel2 = panel2;
				this.panel3 = panel3;
				panelWeights.Add(panel1, 1.0);
				panelWeights.Add(panel2, 1.0);
				panelWeights.Add(panel3, 1.0);
				Splitter1 = splitter1;
				Splitter2 = splitter2;
			}

			/// <summary>
			/// Both groups measure the owner container, not controlWithDock.
			/// </summary>
			private int GetTotalSize() {
				return vertical ? owner.Width : owner.Height;
			}

			/// <summary>
			/// Both splitters share one thickness, so the first is read as the group value.
			/// </summary>
			public int GetSplitSize() {
				return vertical ? Splitter1.Width : Splitter1.Height;
			}

			public void SetSplitSize(int value) {
				if (vertical) {
					Splitter1.Width = value;
					Splitter2.Width = value;
				}
				else {
					Splitter1.Height = value;
					Splitter2.Height = value;
				}
				// Thicker splitters raise the space the row needs, so the owner's minimum size is
				// recomputed.
				UpdateOwnerMinimumSize();
			}

			public int GetMinPanelSize() {
				return Splitter1.MinSize;
			}

			/// <summary>
			/// MinSize guards the panel a splitter resizes and MinExtra the space left over; both
			/// get the same value, so neither side of a splitter shrinks below it.
			/// </summary>
			public void SetMinPanelSize(int value) {
				Splitter1.MinSize = value;
				Splitter1.MinExtra = value;
				Splitter2.MinSize = value;
				Splitter2.MinExtra = value;
				UpdateOwnerMinimumSize();
			}

			/// <summary>
			/// Only visible panels count toward weights, minimum sizes and docking.
			/// </summary>
			public List<Panel> GetPanels() {
				List<Panel> panels = new List<Panel>();
				foreach (Panel panel in panelWeights.Keys)
					if (panel.Visible)
						panels.Add(panel);
				return panels;
			}

			/// <summary>
			/// Example: three visible panels with a 70-pixel minimum and 40-pixel splitters need
			/// 3*70 + 2*40 = 290 pixels; one panel needs 70 and no splitter.
			/// </summary>
			public int GetMinimumTotalSize() {
				int panelCount = GetPanels().Count;
				int panelSplitterCount = Math.Max(0, panelCount - 1);
				return panelCount * GetMinPanelSize() + panelSplitterCount * GetSplitSize();
			}

			/// <summary>
			/// Only this group's axis is written, so the vertical group sets the width and the
			/// horizontal group the height of the same MinimumSize.
			/// </summary>
			public void UpdateOwnerMinimumSize() {
				Size size = owner.MinimumSize;
				if (vertical)
					size.Width = GetMinimumTotalSize();
				else
					size.Height = GetMinimumTotalSize();
				owner.MinimumSize = size;
			}

			/// <summary>
			/// Re-docks the row for the current visible set, collapsing hidden panels to zero size.
			/// The second splitter is shown only for three panels, the first for two or more. With
			/// all three, panel1 docks to the near edge, panel2 fills and panel3 docks to the far
			/// edge; with two, the first docks to the near edge and the second fills; a lone panel
			/// fills.
			/// </summary>
			public void UpdateMinimumSize() {
				foreach (Panel panel in panelWeights.Keys)
					if (!panel.Visible)
						panel.Size = Size.Empty;

				List<Panel> panels = GetPanels();
				int panelCount = panels.Count;

				UpdateSplitterVisibility(Splitter2, panelCount > 2);
				UpdateSplitterVisibility(Splitter1, panelCount > 1);

				DockStyle dockFill = vertical ? DockStyle.Left : DockStyle.Top;
				DockStyle dockBottomRight = vertical ? DockStyle.Right : DockStyle.Bottom;
				if (panel1.Visible)
					panel1.Dock = panelCount > 1 ? dockFill : DockStyle.Fill;
				if (panel2.Visible)
					panel2.Dock = (panelCount == 2) && panel3.Visible ? dockFill : DockStyle.Fill;
				if (panel3.Visible)
					panel3.Dock = panelCount == 3 ? dockBottomRight : DockStyle.Fill;

				// Bringing the fill panel to the front makes it dock last, after the edge panels
				// and splitters, so it takes only the space they leave.
				foreach (Panel panel in panels) {
					if (panel.Dock == DockStyle.Fill)
						panel.BringToFront();
				}

				UpdateOwnerMinimumSize();
			}

			/// <summary>
			/// Example: width 853, three panels of weight 1, 40-pixel splitters and a 70 minimum.
			/// The room is 853 - 80 = 773, so each position is round(773 / 3) = 258. That is capped
			/// by 853 - 2 * (70 + 40) = 633, which leaves the other panels and splitters their
			/// minimum room.
			/// </summary>
			public void UpdatePanelsBySplitterWeights() {
				if (owner.disposed)
					return;

				owner.BeginSplitUpdate();
				try {
					bool hasSplitter = Splitter1.Visible || Splitter2.Visible;
					// With one visible panel no splitter is shown, and the fill panel already
					// takes all the space.
					if (!hasSplitter)
						return;

					// A position is set only while the owner's size still matches this value.
					int oldTotalSize = GetTotalSize();
					int containerSize = GetTotalSize();
					if (Splitter1.Visible)
						containerSize -= GetSplitSize();
					if (Splitter2.Visible)
						containerSize -= GetSplitSize();

					double weightSum = 0;
					List<Panel> panels = GetPanels();
					foreach (Panel panel in panels)
						weightSum += panelWeights[panel];

					int resultSize = GetTotalSize() - (panels.Count - 1) * (GetMinPanelSize() + GetSplitSize());
					// A splitter may clamp a position to its MinSize and MinExtra, and setting one
					// splitter can shift room for the other. The read-back is compared, and the
					// pair is applied once more if either differs.
					for (int i = 0; i < 2; i++) {
						bool settingsApplied = true;
						if (Splitter1.Visible && GetTotalSize() == oldTotalSize) {
							// With panel1 hidden, panel2 is the near-edge panel that the first
							// splitter sizes.
							Panel panel = panel1.Visible ? panel1 : panel2;
							int pos = Math.Min(resultSize, (int)Math.Round(panelWeights[panel] * containerSize / weightSum));
							Splitter1.SplitPosition = pos;
							settingsApplied &= Splitter1.SplitPosition == pos;
						}
						if (Splitter2.Visible && GetTotalSize() == oldTotalSize) {
							Panel panel = panel3.Visible ? panel3 : panel2;
							int dockPos = Math.Min(resultSize, (int)Math.Round(panelWeights[panel] * containerSize / weightSum));
							Splitter2.SplitPosition = dockPos;
							settingsApplied &= Splitter2.SplitPosition == dockPos;
						}
						if (settingsApplied)
							break;
					}
				}
				finally {
					owner.EndSplitUpdate();
				}
			}

			/// <summary>
			/// Turns current panel sizes into weights scaled so the visible ones average 1.
			/// Example: width 853, three panels and 40-pixel splitters give a room of 853 - 80 =
			/// 773, and a 300-pixel panel gets 300 * 3 / 773 ≈ 1.164. With two panels the count is
			/// 2 and only one splitter is subtracted.
			/// </summary>
			public void UpdateWeightsFromPanels() {
				int panelSplitCount = 2;
				int rootPanelSize = GetTotalSize() - GetSplitSize();
				if (Splitter1.Visible && Splitter2.Visible) {
					panelSplitCount = 3;
					rootPanelSize -= GetSplitSize();
				}
				foreach (Panel panel in GetPanels())
					panelWeights[panel] = (double)(vertical ? panel.Width : panel.Height) * panelSplitCount / rootPanelSize;
			}

			public void UpdatePanelWeights() {
				// The keys are copied first so values can be written while looping; hidden panels
				// are reset too.
				foreach (Panel panel in new List<Panel>(panelWeights.Keys))
					panelWeights[panel] = 1.0;
				UpdatePanelsBySplitterWeights();
			}

			/// <summary>
			/// A shown splitter is placed into controlWithDock and brought to the front, so it
			/// docks after the edge panel and lands against it. A hidden splitter is removed from
			/// its parent.
			/// </summary>
			private void UpdateSplitterVisibility(DoubleBufferedSplitter splitter, bool visible) {
				splitter.Visible = visible;
				if (visible) {
					splitter.Parent = controlWithDock;
					splitter.BringToFront();
				}
				else
					splitter.Parent = null;
			}
    }
  }
}
