/*
 * Shows several plan diagrams stacked vertically in one scrollable DevExpress layout, with a
 * splitter between each pair, so they can be compared. LayoutDiagrams keeps the layout group in
 * step with a set of ProfilerElements: it finds which elements have no view yet, then builds,
 * merges or removes items. It then lays the items out and gives each diagram its share of the
 * summed subtree cost. Every change is wrapped in a BeginLayoutDiagrams/EndLayoutDiagrams pair.
 * Views are matched to elements by comparing each view's ViewModel with the element's
 * ShowPlanXmlViewModel.RootModel.
 */
namespace Devart.SytaTor.SqlServer.Profiler
{
    using System;
    using System.Collections.Generic;
    using Devart.SytaTor.SqlServer.Profiler.Models;
    using DevExpress.XtraLayout;
    using DevExpress.XtraLayout.Utils;

    using System.Linq;
    using System.Drawing;
    using System.Windows.Forms;

    public partial class ProfilerDiagramCompareView : UserControl, IProfilerElementView, Devart.Shell.IClipboardUser
    {
        /// <summary>
        /// Passed to every ProfilerDiagramView created here; it stays null when the parameterless
        /// constructor is used.
        /// </summary>
        private MsSqlProfilerControl profilerControl = null;
        /// <summary>
        /// Pixel height given to each splitter, and the step ArrangeDiagrams moves down past a
        /// splitter.
        /// </summary>
        private const int splitterHeight = 6;
        /// <summary>
        /// Minimum height of a diagram item, and the unit ArrangeDiagrams rounds diagram heights to
        /// when they overflow the viewport.
        /// </summary>
        private const int minDiagramHeight = 133;

        /// <summary>
        /// 199 is 100 diagrams plus the 99 splitters between them, matching the 100-diagram limit
        /// on a first layout.
        /// </summary>
        private const int maxLayoutItemsToShow = 199;

        public ProfilerDiagramCompareView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Guard rejects a null profilerControl, so views built through this constructor always get
        /// a control.
        /// </summary>
        internal ProfilerDiagramCompareView(MsSqlProfilerControl profilerControl) : this()
        {
            Guard.ArgumentNotNull(profilerControl, "profilerControl");

            this.profilerControl = profilerControl;
        }

        /// <summary>
        /// Selection and the clipboard are not supported: every Can* property except CanPrint
        /// returns false, and the matching operations throw or do nothing.
        /// </summary>
        public bool CanSelectAll
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Mirrors the check in Print, which throws NotSupportedException when printing is
        /// unavailable, so callers should test this first.
        /// </summary>
        public bool CanPrint
        {
            get
            {
                return layoutControl.IsPrintingAvailable;
            }
        }

        public bool CanCopy
        {
            get
            {
                return false;
            }
        }

        public bool CanCut
        {
            get
            {
                return false;
            }
        }

        public bool CanPaste
        {
            get
            {
                return false;
            }
        }

        public void Print()
        {
            if (layoutControl.IsPrintingAvailable)
                layoutControl.ShowPrintPreview();
            else
                throw new NotSupportedException();
        }

        public void SelectAll()
        {
        }

        /// <summary>
        /// Content arrives through LayoutDiagrams and UpdateDiagrams instead, so this member always
        /// throws.
        /// </summary>
        public void ShowInfo(ProfilerHistoryElement profilerResult, ProfilerElement element, string headerText)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Walks the items in group order and returns the first hosted diagram that is in real-time
        /// mode; otherwise view is null and the result is false.
        /// </summary>
        internal bool TryGetRealTimeDiagramView(out ProfilerDiagramView view)
        {
            for (int i = 0; i < this.layoutControlGroup.Items.Count; ++i)
            {
                if (layoutControlGroup.Items[i] is LayoutControlItem item)
                {
                    if (item.Control is ProfilerDiagramView diagramView && diagramView.InRealTime)
                    {
                        view = diagramView;
                        return true;
                    }
                }
            }

            view = null;
            return false;
        }

        #region IProfilerElementView Members

        /// <summary>
        /// Disposes every hosted control and empties the group, so the next LayoutDiagrams call
        /// takes the first-layout path and its 100-diagram limit.
        /// </summary>
        public void OnDeactivate()
        {
            this.BeginLayoutDiagrams();

            for (int i = 0; i < layoutControlGroup.Items.Count; ++i)
            {
                if (layoutControlGroup.Items[i] is LayoutControlItem item && item.Control != null)
                {
                    item.Control.Dispose();
                }
            }

            layoutControlGroup.Clear();
            this.EndLayoutDiagrams();
        }

        #endregion

        #region IClipboardUser Members

        public void Copy()
        {
            throw new NotSupportedException();
        }

        public void Cut()
        {
            throw new NotSupportedException();
        }

        public void Paste()
        {
            throw new NotSupportedException();
        }

        #endregion

        /// <summary>
        /// Says whether LayoutDiagrams can take these elements: the list must be non-empty, every
        /// element must share the first one's Name, and the result must stay within the item
        /// limits.
        /// </summary>
        public bool CanLayoutDiagrams(IEnumerable<ProfilerElement> elements)
        {
            if (elements.Count() == 0)
            {
                return false;
            }
            ProfilerElement profilerResult = elements.ElementAt(0);
            // Casting to object makes this a reference comparison, not a comparison of string
            // contents; the loop below compares the same way.
            if ((object)profilerResult.Name != (object)"Diagram")
            {
                return false;
            }

            foreach (ProfilerElement element in elements)
            {
                if ((object)profilerResult.Name != (object)element.Name)
                {
                    return false;
                }
            }

            // A first layout allows at most 100 elements, the same limit at which LayoutDiagrams
            // throws.
            if (this.layoutControlGroup.Items.Count == 0)
            {
                int maxElementsToShow = 100;
                return elements.Count() <= maxElementsToShow;
            }

            IEnumerable<ProfilerElement> addedElements = this.GetAddedElements(elements);
            // When every element already has a view, the call can only remove items, which is
            // always allowed.
            if (addedElements.Count() == 0)
            {
                return true;
            }

            // 2 - new Lci and Splitter
            if (this.layoutControlGroup.Items.Count  + addedElements.Count() * 2 > maxLayoutItemsToShow)
            {
                // Each new element adds a diagram and a splitter. For example, 101 items plus 49
                // new elements gives 199 and passes, while 50 new elements gives 201 and fails.
                // Items the call would remove are not subtracted.
                return false;
            }

            return true;
        }

        /// <summary>
        /// Reloads existing views without adding or removing items. Elements are paired, in reverse
        /// order, with diagram views in item order, and a view is reloaded only when its model
        /// differs from its element's RootModel.
        /// </summary>
        public void UpdateDiagrams(IEnumerable<ProfilerElement> elements)
        {
            Guard.ArgumentNotNull(elements, "elements");

            elements = elements.Reverse();

            this.BeginLayoutDiagrams();
            try
            {
                var elementsEnumerator = elements.GetEnumerator();
                for (int i = 0; i < layoutControlGroup.Items.Count; ++i)
                {
                    if (layoutControlGroup.Items[i] is LayoutControlItem item)
                    {
                        if (item.Control is ProfilerDiagramView diagramView)
                        {
                            // The enumerator advances once for each diagram view whatever the
                            // element's Data is. Views or elements left over after one list runs
                            // out are not touched.
                            if (elementsEnumerator.MoveNext())
                            {
                                if (elementsEnumerator.Current.Data is ShowPlanXmlViewModel m)
                                {
                                    if (diagramView.ViewModel != m.RootModel)
                                    {
                                        diagramView.ShowInfo(null, elementsEnumerator.Current, string.Empty);
                                    }
                                }
                            }
                        }
                    }   
                }
            }
            finally
            {
                this.EndLayoutDiagrams();
            }
        }

        /// <summary>
        /// Makes the group show exactly the given elements when nothing is new. When something is
        /// new, it adds views for the new elements and leaves the others in place.
        /// </summary>
        public void LayoutDiagrams(IEnumerable<ProfilerElement> elements)
        {
            Guard.ArgumentNotNull(elements, "elements");

            if (this.layoutControlGroup.Items.Count == 0)
            {
                int maxElementsToShow = 100;
                if (elements.Count() > maxElementsToShow)
                {
                    throw new ArgumentException(string.Format("Cannot show more than {0} diagrams.", maxElementsToShow));
                }
            }

            // The last input element becomes the top diagram; GetAddedElements, MergeLayoutItems
            // and SetBatchCost all work on this reversed order.
            elements = elements.Reverse();

            // Kept hidden while items are rebuilt; Show runs only after the finally block
            // completes.
            this.layoutControl.Hide();

            this.BeginLayoutDiagrams();
            try
            {
                IEnumerable<ProfilerElement> addedElements = this.GetAddedElements(elements);
                // With nothing new, the only possible change is removal, and items are rearranged
                // only if something was actually removed.
                if (addedElements.Count() == 0)
                {
                    if (this.RemoveLayoutItems(elements))
                    {
                        this.ArrangeDiagrams();
                    }
                }
                else
                {
                    List<ProfilerDiagramView> diagramViews;
                    if (this.layoutControlGroup.Items.Count == 0)
                    {
                        diagramViews = this.AddLayoutItems(elements);
                    }
                    else
                    {
                        diagramViews = this.MergeLayoutItems(addedElements, elements);
                    }

                    // addedElements and diagramViews are in the same order, so InitialDiagrams
                    // loads each new view with its own element; existing views keep their content.
                    InitialDiagrams(addedElements, diagramViews);
                    this.ArrangeDiagrams();
                    this.SetBatchCost(elements);
                }
            }
            finally
            {
                this.EndLayoutDiagrams();
            }

            this.layoutControl.Show();
        }

        /// <summary>
        /// Gives each diagram its subtree cost as a percentage of the sum over all elements,
        /// skipping NaN costs and null root models. For example, costs 3 and 1 give 75 and 25.
        /// </summary>
        private void SetBatchCost(IEnumerable<ProfilerElement> elements)
        {
            double costSum = 0;
            foreach (var item in elements)
            {
                if (item.Data is ShowPlanXmlViewModel model)
                {
                    StmtInfoViewModel rootNode = model.RootModel;
                    if (rootNode != null)
                    {
                        if (!double.IsNaN(rootNode.SubtreeCost))
                            costSum += rootNode.SubtreeCost;
                    }
                }
            }

            // A zero sum, as with no elements or only NaN costs, leaves the percentages unchanged
            // and avoids dividing by zero.
            if (costSum > 0)
            {
                for (int i = 0; i < layoutControlGroup.Items.Count; ++i)
                {
                    if (layoutControlGroup.Items[i] is LayoutControlItem lc && lc.Control != null)
                    {
                        if (lc.Control is ProfilerDiagramView diagramView)
                        {
                            var subtreeCost = diagramView.ViewModel.SubtreeCost;
                            if (!double.IsNaN(subtreeCost))
                            {
                                diagramView.SetBatchCost(subtreeCost * 100.0 / costSum);
                            }
                        }
                    }

                }
            }
        }

        /// <summary>
        /// Diagram heights depend on the viewport height, so a resize re-runs the arrangement when
        /// the control is visible and has items.
        /// </summary>
        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            if (this.Visible && layoutControlGroup.Items.Count > 0)
            {
                this.BeginLayoutDiagrams();
                try
                {
                    this.ArrangeDiagrams();
                }
                finally
                {
                    this.EndLayoutDiagrams();
                }
            }
        }

        /// <summary>
        /// Removes each diagram whose ViewModel matches no element's RootModel, together with one
        /// adjacent splitter, and disposes its view. Returns whether anything was removed.
        /// </summary>
        private bool RemoveLayoutItems(IEnumerable<ProfilerElement> elements)
        {
            bool itemRemoved = false;
            for (int i = 0; i < layoutControlGroup.Items.Count; ++i)
            {
                if (layoutControlGroup.Items[i] is LayoutControlItem item && item.Control != null)
                {
                    if (item.Control is ProfilerDiagramView diagramView)
                    {
                        bool removeItem = true;

                        foreach (ProfilerElement element in elements)
                        {
                            var x = element.Data as ShowPlanXmlViewModel;
                            if (x != null && x.RootModel == diagramView.ViewModel)
                            {
                                removeItem = false;
                                break;
                            }
                        }

                        if (removeItem)
                        {
                            // remove item and splitter if any
                            layoutControlGroup.Items.RemoveAt(i);
                            // After the first RemoveAt, index i holds the following splitter; if
                            // the diagram was last, i is stepped back to the preceding one. For
                            // [D0,S,D1,S,D2], removing D2 at 4 leaves count 4, so the splitter at
                            // 3 goes and [D0,S,D1] remains.
                            if (i == layoutControlGroup.Items.Count)
                                --i;
                            layoutControlGroup.Items.RemoveAt(i);
                            diagramView.Dispose();
                            // Steps back so the loop's ++i revisits index i, which now holds the
                            // next diagram.
                            --i;
                            itemRemoved = true;
                        }
                    }
                }
            }

            return itemRemoved;
        }

        /// <summary>
        /// Undoes BeginLayoutDiagrams in reverse order. Each Begin must be matched by exactly one
        /// End, which the callers ensure with finally blocks.
        /// </summary>
        private void EndLayoutDiagrams()
        {
            layoutControlGroup.EndInit();
            this.layoutControl.EndInit();
            this.layoutControl.ResumeLayout();
            this.xtraScrollableControl.ResumeLayout();
            this.ResumeLayout();
        }

        private void BeginLayoutDiagrams()
        {
            this.SuspendLayout();
            xtraScrollableControl.SuspendLayout();
            this.layoutControl.SuspendLayout();
            layoutControl.BeginInit();
            layoutControlGroup.BeginInit();
        }

        /// <summary>
        /// Positions the items top to bottom in the scrollable area. When the total height fits the
        /// viewport, diagrams keep their natural heights. When it does not, the layout grows to
        /// scroll and each diagram is capped.
        /// </summary>
        private void ArrangeDiagrams()
        {
            int height = this.CalculateLayoutControlHeight();
            Size clientSize = xtraScrollableControl.ClientSize;
            Point location = Point.Empty;
            // count is the index of the last item: the loops position the items before it, and the
            // last item is stretched afterwards.
            int count = layoutControlGroup.Items.Count - 1;
            if (height > clientSize.Height)
            {
                this.layoutControl.Size = new Size(clientSize.Width, height);
                // The cap is half the viewport, rounded to the nearest multiple of 133: a 600 px
                // viewport gives 300, remainder 34, so 266; 500 gives 250, remainder 117, so 266.
                // A viewport of 133 or less is used whole.
                int diagramHost = clientSize.Height;
                if (diagramHost > minDiagramHeight)
                {
                    diagramHost /= 2;
                    int rem = diagramHost % minDiagramHeight;
                    if (rem < minDiagramHeight / 2)
                    {
                        diagramHost -= rem;
                    }
                    else
                    {
                        diagramHost = diagramHost - rem + minDiagramHeight;
                    }
                }

                for (int i = 0; i < count; ++i)
                {
                    if (layoutControlGroup.Items[i] is LayoutControlItem item)
                    {
                        if (item.Control is ProfilerDiagramView diagramView)
                        {
                            int itemHeight = diagramHost;
                            if (diagramView.DiagramHeight < diagramHost)
                                itemHeight = diagramView.DiagramHeight;
                            item.BeginInit();
                            item.Location = location;
                            item.Size = new Size(clientSize.Width, itemHeight);
                            item.EndInit();
                            location.Offset(0, itemHeight);
                        }
                        else // Splitter
                        {
                            item.Location = location;
                            location.Offset(0, splitterHeight);
                        }
                    }
                }
            }
            else
            {
                // Fits in the viewport: the layout control is made one pixel shorter than the
                // client area, which avoids a scrollbar.
                height = clientSize.Height;
                this.layoutControl.Size = new Size(clientSize.Width, height - 1);

                for (int i = 0; i < count; ++i)
                {
                    if (layoutControlGroup.Items[i] is LayoutControlItem item)
                    {
                        if (item.Control == null) // Splitter
                        {
                            item.Location = location;
                            location.Offset(0, splitterHeight);
                        }
                        else
                        {
                            if (item.Control is ProfilerDiagramView diagramView)
                            {
                                item.BeginInit();
                                item.Location = location;
                                item.Size = new Size(clientSize.Width, diagramView.DiagramHeight);
                                item.EndInit();
                                location.Offset(0, diagramView.DiagramHeight);
                            }
                        }
                    }
                }
            }

            // The builders put splitters only between diagrams, so the last item is a diagram
            // item. It takes all the height left below the others.
            LayoutControlItem lastItem = layoutControlGroup.Items[count] as LayoutControlItem;
            lastItem.BeginInit();
            lastItem.Location = location;
            lastItem.Size = new Size(clientSize.Width, this.layoutControl.Height - location.Y);
            lastItem.EndInit();
        }

        /// <summary>
        /// Loads views with elements pairwise, in order. Elements left over once the views run out
        /// are skipped.
        /// </summary>
        private static void InitialDiagrams(IEnumerable<ProfilerElement> elements, List<ProfilerDiagramView> views)
        {
            var elementsEnumerator = elements.GetEnumerator();
            var viewsEnumerator = views.GetEnumerator();

            while (elementsEnumerator.MoveNext())
            {
                if (viewsEnumerator.MoveNext())
                {
                    viewsEnumerator.Current.ShowInfo(null, elementsEnumerator.Current, string.Empty);
                }
            }

            elementsEnumerator.Dispose();
            viewsEnumerator.Dispose();
        }

        /// <summary>
        /// Sums diagram heights and the heights of the other items, plus one pixel per item: two
        /// 200 px diagrams and a 6 px splitter give 409.
        /// </summary>
        private int CalculateLayoutControlHeight()
        {
            int layoutControlHeight = 0;
            foreach (var item in layoutControlGroup.Items)
            {
                if (item is LayoutControlItem lc)
                {
                    if (lc.Control is ProfilerDiagramView diagramView)
                    {
                        layoutControlHeight += diagramView.DiagramHeight;
                    }
                    else // Splitter
                    {
                        layoutControlHeight += lc.Height;
                    }

                    ++layoutControlHeight; // 1 px for border
                }
            }
            return layoutControlHeight;
        }

        /// <summary>
        /// Returns, in input order, the elements whose RootModel matches no current view; an
        /// element whose Data is not a ShowPlanXmlViewModel always counts as added. With an empty
        /// group the input itself is returned.
        /// </summary>
        private IEnumerable<ProfilerElement> GetAddedElements(IEnumerable<ProfilerElement> elements)
        {
            if (layoutControlGroup.Items.Count == 0)
            {
                return elements;
            }

            var addedElements = new List<ProfilerElement>();
            foreach (ProfilerElement element in elements)
            {
                bool wasAdded = false;
                for (int i = 0; i < layoutControlGroup.Items.Count; ++i)
                {
                    if (layoutControlGroup.Items[i] is LayoutControlItem lc && lc.Control != null)
                    {
                        if (lc.Control is ProfilerDiagramView diagramView)
                        {
                            var model = element.Data as ShowPlanXmlViewModel;
                            if (model != null && model.RootModel == diagramView.ViewModel)
                            {
                                wasAdded = true;
                                break;
                            }
                        }
                    }
                }

                if (!wasAdded)
                {
                    addedElements.Add(element);
                }
            }

            return addedElements;
        }

        /// <summary>
        /// Rebuilds the group with new diagram/splitter pairs placed at their elements' positions,
        /// and returns the new views in addedElements order.
        /// </summary>
        private List<ProfilerDiagramView> MergeLayoutItems(IEnumerable<ProfilerElement> addedElements, IEnumerable<ProfilerElement> elements)
        {
            var profilerDiagramViews = new List<ProfilerDiagramView>();

            var baseItems = new List<BaseLayoutItem>();

            // remove empty spaces
            for (int i = 0; i < layoutControlGroup.Items.Count; ++i)
            {
                var item = layoutControlGroup.Items[i];
                // Resetting locations removes leftover gaps when the items are re-added;
                // ArrangeDiagrams sets the final positions later.
                item.Location = Point.Empty;
                baseItems.Add(item);
            }
            layoutControlGroup.Clear();

            foreach (ProfilerElement element in addedElements)
            {
                // An element at position p in elements maps to item index 2p, since each element
                // before it takes a diagram and a splitter. For elements a,b,c over [Da,S,Dc], b
                // gets index 2, giving [Da,S,Db,S,Dc].
                int index = -2;
                foreach (ProfilerElement el in elements)
                {
                    index += 2; // skip Splitter
                    if (el == element)
                    {
                        break;
                    }
                }

                if (index >= 0)
                {
                    ProfilerDiagramView diagramView;
                    // Indexes inside the list take the diagram and then a splitter; past the end,
                    // a splitter comes first so the new diagram is not left unseparated.
                    if (index < baseItems.Count)
                    {
                        baseItems.Insert(index, this.CreateLayoutControlItem(out diagramView));
                        baseItems.Insert(index + 1, this.CreateSplitter());
                    }
                    else
                    {
                        baseItems.Add(this.CreateSplitter());
                        baseItems.Add(this.CreateLayoutControlItem(out diagramView));
                    }

                    profilerDiagramViews.Add(diagramView);
                }
            }

            this.AddLayoutItemsToGroup(baseItems);

            return profilerDiagramViews;
        }

        /// <summary>
        /// Builds one diagram item per element, then puts splitters between them, and returns the
        /// views in element order.
        /// </summary>
        private List<ProfilerDiagramView> AddLayoutItems(IEnumerable<ProfilerElement> elements)
        {
            var baseItems = new List<BaseLayoutItem>();
            var profilerDiagramViews = new List<ProfilerDiagramView>();
            foreach (ProfilerElement profilerResult in elements)
            {
                ProfilerDiagramView diagramView;
                var item = this.CreateLayoutControlItem(out diagramView);
                baseItems.Add(item);
                profilerDiagramViews.Add(diagramView);
            }

            // Each insertion shifts later items, so stepping by 2 lands between diagrams: [D,D,D]
            // becomes [D,S,D,D], then [D,S,D,S,D].
            for (int i = 1; i < baseItems.Count; i += 2)
            {
                baseItems.Insert(i, this.CreateSplitter());
            }

            this.AddLayoutItemsToGroup(baseItems);

            return profilerDiagramViews;
        }

        private void AddLayoutItemsToGroup(List<BaseLayoutItem> items)
        {
            layoutControlGroup.Items.AddRange(items.ToArray());
        }

        /// <summary>
        /// Creates a zero-padding item as wide as the control, with a custom minimum of 100×133 and
        /// no caption, hosting a new bordered diagram view that is returned through diagramView.
        /// </summary>
        private LayoutControlItem CreateLayoutControlItem(out ProfilerDiagramView diagramView)
        {
            LayoutControlItem item = new LayoutControlItem();
            item.Spacing = new DevExpress.XtraLayout.Utils.Padding(0);
            item.Padding = new DevExpress.XtraLayout.Utils.Padding(0);
            item.BeginInit();
            item.MinSize = new Size(100, minDiagramHeight);
            item.Size = new Size(ClientSize.Width, minDiagramHeight);
            item.SizeConstraintsType = SizeConstraintsType.Custom;
            item.TextVisible = false;
            diagramView = new ProfilerDiagramView(profilerControl);
            diagramView.DrawBorder = true;
            item.Control = diagramView;
            item.EndInit();
            return item;
        }

        /// <summary>
        /// Creates a hot-tracking splitter as wide as the control and 6 px high. It resizes all
        /// sibling items when dragged.
        /// </summary>
        private SplitterItem CreateSplitter()
        {
            SplitterItem spitter = new SplitterItem();
            spitter.BeginInit();
            spitter.AllowHotTrack = true;
            spitter.ResizeMode = SplitterItemResizeMode.AllSiblings;
            spitter.Size = new Size(ClientSize.Width, splitterHeight);
            spitter.EndInit();
            return spitter;
        }
    }
}
