/*
 * Docks a summary panel under each query result grid and shows or hides it based on the selection
 * size and two option flags. Initialize must run before any event arrives: it stores the
 * container, hooks grid add and remove, loads the option group and listens for option changes.
 * SelectionChanging decides visibility and creates panels lazily through EnsurePanel, and
 * SelectionChanged passes the selection to a panel that already exists. An options change replays
 * both handlers on every grid, so new settings apply at once.
 */
namespace QueryResultGrid {
    using System;
    using System.Collections.Generic;
    using System.Runtime.CompilerServices;
    using System.Windows.Forms;
    using Devart.SytaTor.Integration;
    using Devart.SytaTor.Integration.Interfaces;
    using Devart.SytaTor.ZalbeLia.Integration;
    using Devart.Shell;

    internal class QueryResultGridPlugin : IQueryResultGridPlugin, IDisposable {
        IQueryResultGridContainer container;
        QueryResultGridOptionGroup options;
        /// <summary>
        /// Holds one panel per grid. An entry is added in EnsurePanel only when a panel is created,
        /// and removed in OnGridsRemoved.
        /// </summary>
        readonly Dictionary <IQueryResultGrid, SummaryPanel> panels;
        [MethodImpl(MethodImplOptions.NoInlining)]
        public QueryResultGridPlugin() {
            panels = new Dictionary <IQueryResultGrid, SummaryPanel>();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Initialize(IQueryResultGridContainer gridContainer) {
            container = gridContainer;
            gridContainer.GridsAdded += new EventHandler <GridsCollectionChangedEventArgs>(OnGridsAdded);
            gridContainer.GridsRemoved += new EventHandler <GridsCollectionChangedEventArgs>(OnGridsRemoved);
            // The same string-table id filters OnOptionsChanged, so the two lookups must stay in
            // step.
            options = (QueryResultGridOptionGroup) ServiceManager.Options.GetOptionGroup(yGn9YsdwiKIxiFqfnSF.StringTable.i3yQAh4PHy(8936));
            ServiceManager.Options.OptionsChanged += new EventHandler<OptionsChangedEventArgs>(OnOptionsChanged);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Dispose() {
            // Grid selection handlers are detached only in OnGridsRemoved, not here.
            ServiceManager.Options.OptionsChanged -= new EventHandler<OptionsChangedEventArgs>(OnOptionsChanged);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnOptionsChanged(object sender, OptionsChangedEventArgs e) {
            // An ordinal match means only changes to this plugin's option group trigger a refresh.
            if (string.Equals(e.OptionGroupId, yGn9YsdwiKIxiFqfnSF.StringTable.i3yQAh4PHy(8936), StringComparison.Ordinal)) {
                foreach (IQueryResultGrid grid in container.Grids) {
                    // Replays a selection change with the grid's current cell count, so
                    // ShouldShowPanel reapplies the new options before the panel content
                    // refreshes.
                    OnSelectionChanging(grid, new SelectionEventArgs(grid.Selection.Cells.Length));
                    OnSelectionChanged(grid, EventArgs.Empty);
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnGridsAdded(object sender, GridsCollectionChangedEventArgs e) {
            foreach (IQueryResultGrid grid in e.Grids) {
                grid.Selection.SelectionChanging += new EventHandler <SelectionEventArgs>(OnSelectionChanging);
                grid.Selection.SelectionChanged += new EventHandler(OnSelectionChanged);
                // Passing 0 means a new grid gets a panel at once only when AlwaysShowSummaryPanel
                // is set. Otherwise the panel appears on the first selection of two or more cells.
                if (ShouldShowPanel(0)) {
                    ShowPanel(grid);
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnGridsRemoved(object sender, GridsCollectionChangedEventArgs e) {
            foreach (IQueryResultGrid grid in e.Grids) {
                grid.Selection.SelectionChanging -= new EventHandler <SelectionEventArgs>(OnSelectionChanging);
                grid.Selection.SelectionChanged -= new EventHandler(OnSelectionChanged);
                panels.Remove(grid);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ShowPanel(IQueryResultGrid grid) {
            // Starting from null makes EnsurePanel always create and register a panel. A grid that
            // already has an entry would make Dictionary.Add throw ArgumentException.
            SummaryPanel panel = null;
            EnsurePanel(grid, ref panel);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void EnsurePanel(IQueryResultGrid grid, ref SummaryPanel panel) {
            // Suspending layout keeps docking and padding changes together. The finally block
            // resumes layout even if creating the panel throws.
            grid.GridControl.SuspendLayout();
            try {
                if (panel == null) {
                    panel = new SummaryPanel {
                        Dock = DockStyle.Bottom, Parent = grid.GridControl
                    };
                    panels.Add(grid, panel);
                }
                // Reserves space at the grid's bottom equal to the panel height so the docked
                // panel does not cover rows. The hide branch resets it to 0.
                grid.BottomPadding = panel.Height;
                panel.qUw5RJ6lkO(true);
            } finally {
                grid.GridControl.ResumeLayout();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnSelectionChanging(object sender, SelectionEventArgs e) {
            IQueryResultGrid grid = (IQueryResultGrid) sender;
            SummaryPanel panel;
            // TryGetValue leaves panel null for a grid without one, which lets EnsurePanel create
            // it.
            panels.TryGetValue(grid, out panel);
            if (ShouldShowPanel(e.SelectedCellsCount)) {
                EnsurePanel(grid, ref panel);
                // After EnsurePanel, panel is non-null whether it was found or just created.
                panel.Jn95BYsiKI().mqLXZZuyTV();
            } else if (panel != null) {
                grid.GridControl.SuspendLayout();
                try {
                    grid.BottomPadding = 0;
                    panel.qUw5RJ6lkO(false);
                } finally {
                    grid.GridControl.ResumeLayout();
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnSelectionChanged(object sender, EventArgs e) {
            IQueryResultGrid grid = (IQueryResultGrid) sender;
            SummaryPanel panel;
            // Content is updated only when the grid has a panel and kQj5Jeg3LV() returns true.
            if (panels.TryGetValue(grid, out panel) && panel.kQj5Jeg3LV()) {
                panel.Jn95BYsiKI().Y5KXpsCR29(grid.Selection);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool ShouldShowPanel(long selectedCells) {
            // Always takes precedence over Never when both are set. With neither set, 1 selected
            // cell returns false and 2 return true.
            if (options.AlwaysShowSummaryPanel) {
                return true;
            }
            if (options.NeverShowSummaryPanel) {
                return false;
            }
            return selectedCells > 1;
        }
    }
}
