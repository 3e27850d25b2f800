/*
 * Shows several query-plan diagrams stacked vertically for comparison. Each PlanDiagramView sits
 * in a layout item inside a scrollable layout control, with a splitter item between neighbours, so
 * the group runs diagram, splitter, diagram and so on. Callers check CanLayoutDiagrams first.
 * LayoutDiagrams then adds views for history elements not yet shown, or removes views whose plan
 * is gone when nothing is new, and UpdateDiagrams re-points existing views at changed plan models;
 * both reverse the incoming order first. Every rebuild runs between LockUpdate and UnLockUpdate
 * and ends with Repaint, which positions and sizes the items.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Devart.ComponentModel;
using Devart.SytaTor.QueryProfiler.Diagram;
using Devart.SytaTor.QueryProfiler.Utils;
using Devart.Shell;
using Devart.Shell.Controls;
using DevExpress.Utils;
using DevExpress.XtraEditors;
using DevExpress.XtraLayout;
using DevExpress.XtraLayout.Utils;
using DevExpress.XtraPrinting;
using DevExpress.XtraTreeList.Nodes;
using Devart.Shell.UI.Controls;

namespace Devart.SytaTor.QueryProfiler
{
  public class PlanDiagramCompareView : ScalableControl, IProfilerElementView, IClipboardUser
  {
    /// <summary>
    /// Upper limit on shown diagrams; because diagrams alternate with splitters, the group holds at
    /// most 2 × 100 − 1 = 199 items.
    /// </summary>
    private const int C_MaxDiagramCount = 100;
    /// <summary>
    /// Minimum height of a diagram item, and also the step to which Repaint rounds the per-diagram
    /// height cap.
    /// </summary>
    private const int C_MinDiagramHeight = 133;
    private const int C_MinDiagramWidth = 100;
    /// <summary>
    /// Height given to new splitter items, and the step Repaint advances past any item that holds
    /// no diagram.
    /// </summary>
    private const int C_SplitterThickness = 6;

    /// <summary>
    /// Passed to every PlanDiagramView made by CreateDiagramView.
    /// </summary>
    private readonly IQueryProfilerControl profilerControl;
    private IContainer components;
    private LayoutControl layoutControl;
    private LayoutControlGroup layoutControlGroup;
    private DevExpress.XtraEditors.XtraScrollableControl scrollableControl;

    public PlanDiagramCompareView(IQueryProfilerControl profilerControl)
    {
      InitializeComponent();
      this.profilerControl = profilerControl;
    }

    #region IProfilerElementView Members

    public bool CanSelectAll
    {
      get { return false; }
    }

    public bool CanPrint
    {
      // Printing goes through the layout control, so availability is whatever that control
      // reports.
      get { return layoutControl.IsPrintingAvailable; }
    }

    public bool CanCopy
    {
      get { return false; }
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
      {
        layoutControl.ShowPrintPreview();
      }
    }

    public void SelectAll()
    {
    }

    /// <summary>
    /// Diagrams are filled through LayoutDiagrams and UpdateDiagrams, not through this
    /// single-element entry point.
    /// </summary>
    public void ShowInfo(ProfilerHistoryElement profilerResult, IQueryProfilerElement element, string headerText)
    {
      throw new NotSupportedException();
    }

    /// <summary>
    /// Disposes the control hosted by each item and empties the group, so the next LayoutDiagrams
    /// call starts from an empty group and takes the AddNewDiagramViews path with the plain
    /// 100-element limit.
    /// </summary>
    public void OnDeactivate()
    {
      LockUpdate();
      for (int i = 0; i < layoutControlGroup.Items.Count; i++)
      {
        LayoutControlItem item = layoutControlGroup.Items[i] as LayoutControlItem;
        if (item != null && item.Control != null)
        {
          item.Control.Dispose();
        }
      }
      layoutControlGroup.Clear();
      UnLockUpdate();
    }

    #endregion

    #region Copy/Cut/Paste implementation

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

    #endregion

    #region Public Members

    /// <summary>
    /// Accepts only a non-empty set made entirely of history elements. With an empty group the
    /// limit is 100 elements. Otherwise each element not yet shown adds a diagram and a splitter,
    /// and the total must stay within 199 items. Example: 40 shown diagrams make 79 items; 60 new
    /// elements give 79 + 120 = 199 and pass, while 61 give 201 and fail.
    /// </summary>
    public bool CanLayoutDiagrams(IEnumerable<IQueryProfilerElement> elements)
    {
      bool hasHistoryElements = false;
      foreach (IQueryProfilerElement element in elements)
      {
        if (element.ElementType != ProfilerElementType.HistoryElement)
        {
          return false;
        }
        hasHistoryElements = true;
      }
      if (!hasHistoryElements)
      {
        return false;
      }
      if (layoutControlGroup.Items.Count == 0)
      {
        return (elements.Count() <= C_MaxDiagramCount);
      }
      IEnumerable<IQueryProfilerElement> nonCompareElements = GetNonComparingElements(elements);
      // Elements that are all already shown need no new items, so they always fit.
      if (nonCompareElements.Count() == 0)
      {
        return true;
      }
      return (layoutControlGroup.Items.Count + nonCompareElements.Count() * 2) <= (C_MaxDiagramCount * 2 - 1);
    }

    /// <summary>
    /// Pairs the reversed elements, in order, with the diagram items in group order. A diagram is
    /// re-shown only when its element carries a different IPlanViewModel. Items without a diagram
    /// are skipped without using up an element, and surplus elements or diagrams are ignored. No
    /// items are added or removed here.
    /// </summary>
    public void UpdateDiagrams(IEnumerable<IQueryProfilerElement> elements)
    {
      Argument.VerifyNotNull(elements, "elements");

      // Reversing matches the order LayoutDiagrams used when it built the items, so the nth
      // diagram lines up with the nth reversed element.
      elements = elements.Reverse();
      LockUpdate();
      try
      {
        IEnumerator<IQueryProfilerElement> elementsEnumerator = elements.GetEnumerator();
        for (int i = 0; i < layoutControlGroup.Items.Count; i++)
        {
          LayoutControlItem item = layoutControlGroup.Items[i] as LayoutControlItem;
          if (item != null)
          {
            PlanDiagramView diagram = item.Control as PlanDiagramView;
            if (diagram != null && elementsEnumerator.MoveNext())
            {
              IPlanViewModel viewModel = elementsEnumerator.Current.Data as IPlanViewModel;
              if (viewModel != null && diagram.PlanViewModel != viewModel)
              {
                diagram.ShowInfo(null, elementsEnumerator.Current, string.Empty);
              }
            }
          }
        }
      }
      finally
      {
        UnLockUpdate();
      }
    }

    public void LayoutDiagrams(IEnumerable<IQueryProfilerElement> elements)
    {
      Argument.VerifyNotNull(elements, "elements");

      // Throws only when the group is empty and more than 100 elements arrive; with diagrams
      // already shown, the limit is left to CanLayoutDiagrams.
      if (layoutControlGroup.Items.Count == 0 && elements.Count() > C_MaxDiagramCount)
      {
        throw new ArgumentException(string.Format("Cannot show more than {0} diagrams.", C_MaxDiagramCount));
      }

      elements = elements.Reverse();
      // The layout control stays hidden while items are rebuilt and sized, and is shown again only
      // after UnLockUpdate.
      layoutControl.Hide();

      LockUpdate();
      try
      {
        // With an empty group this is the whole element list.
        IEnumerable<IQueryProfilerElement> nonCompareElements = GetNonComparingElements(elements);
        // When every element is already shown, the only change is dropping diagrams whose plan is
        // no longer listed, and Repaint runs only if something was removed. That removal does not
        // run when new elements arrive.
        if (nonCompareElements.Count() == 0)
        {
          // remove unnecessary diagrams
          if (RemoveUnnecessaryDiagrams(elements))
          {
            Repaint();
          }
        }
        else
        {
          // An empty group is built from scratch in element order; otherwise new items are spliced
          // among the existing ones at positions taken from element order.
          List<PlanDiagramView> newViews = layoutControlGroup.Items.Count == 0
            ? AddNewDiagramViews(elements)
            : InsertNewDiagramViews(nonCompareElements, elements);

          // newViews is in the same order as nonCompareElements, so each new view receives its own
          // element.
          InfoNewDiagramViews(nonCompareElements, newViews);

          Repaint();
        }
      }
      finally
      {
        UnLockUpdate();
      }


      layoutControl.Show();
    }

    #endregion

    #region Layout drawing

    protected override void OnSizeChanged(EventArgs e)
    {
      base.OnSizeChanged(e);

      // Re-lays out the items only once the group exists, holds items and the control is visible;
      // Repaint needs at least one item.
      if (layoutControlGroup != null && layoutControlGroup.Items.Count > 0 && Visible)
      {
        LockUpdate();
        try
        {
          Repaint();
        }
        finally
        {
          UnLockUpdate();
        }
      }
    }

    /// <summary>
    /// Factory for each hosted diagram, overridable so a derived view can supply its own
    /// PlanDiagramView; the second constructor argument is passed as null.
    /// </summary>
    protected virtual PlanDiagramView CreateDiagramView(IQueryProfilerControl profilerControl)
    {
      return new PlanDiagramView(profilerControl, null);
    }

    /// <summary>
    /// Removes each diagram whose IPlanViewModel matches no element's Data, together with one
    /// neighbouring splitter, and disposes it. Returns true if at least one was removed.
    /// </summary>
    private bool RemoveUnnecessaryDiagrams(IEnumerable<IQueryProfilerElement> elements)
    {
      bool success = false;
      for (int i = 0; i < layoutControlGroup.Items.Count; i++)
      {
        LayoutControlItem item = layoutControlGroup.Items[i] as LayoutControlItem;
        if (item != null && item.Control != null)
        {
          PlanDiagramView diagram = item.Control as PlanDiagramView;
          if (diagram != null)
          {
            bool removeDiagram = true;
            foreach (IQueryProfilerElement element in elements)
            {
              IPlanViewModel viewModel = element.Data as IPlanViewModel;
              if (viewModel != null && viewModel == diagram.PlanViewModel)
              {
                removeDiagram = false;
                break;
              }
            }
            if (removeDiagram)
            {
              // After this removal the splitter that followed now sits at index i. If the diagram
              // was last there is none, so the index steps back to the splitter before it.
              // Example: removing C at 4 from [A, s, B, s, C] leaves 4 items, so i becomes 3 and
              // that splitter goes, giving [A, s, B].
              layoutControlGroup.Items.RemoveAt(i);
              if (i == layoutControlGroup.Items.Count)
              {
                i--;
              }
              layoutControlGroup.Items.RemoveAt(i);
              diagram.Dispose();
              // next item will have our current index
              i--;
              success = true;
            }
          }
        }
      }
      return success;
    }

    /// <summary>
    /// Undoes LockUpdate in reverse order. The two must always be paired, which is why callers
    /// place this in a finally block.
    /// </summary>
    private void UnLockUpdate()
    {
      layoutControlGroup.EndInit();
      layoutControl.EndInit();
      layoutControl.ResumeLayout();
      scrollableControl.ResumeLayout();
      ResumeLayout();
    }

    /// <summary>
    /// Suspends layout from this control down to the layout group, so many item changes are applied
    /// together when UnLockUpdate runs.
    /// </summary>
    private void LockUpdate()
    {
      SuspendLayout();
      scrollableControl.SuspendLayout();
      layoutControl.SuspendLayout();
      layoutControl.BeginInit();
      layoutControlGroup.BeginInit();
    }

    /// <summary>
    /// Places items top to bottom from y = 0, then stretches the last item down to the bottom of
    /// the layout control. Requires at least one item, because the last index is read without a
    /// check.
    /// </summary>
    private void Repaint()
    {
      int totalHeight = GetTotalHeight();
      Size currentSize = scrollableControl.ClientSize;
      Point location = Point.Empty;
      // Index of the last item; the loops stop before it and the final block sizes it separately.
      int count = layoutControlGroup.Items.Count - 1;

      // Content is taller than the visible area, so the layout control takes the full total height
      // for the scrollable parent to scroll, and each diagram is capped.
      if (totalHeight > currentSize.Height)
      {
        layoutControl.Size = new Size(currentSize.Width, totalHeight);
        int diagramHeight = currentSize.Height;
        // The cap is half the visible height, rounded to the nearest multiple of 133; a visible
        // height of 133 or less is used as it is. Example: 500 gives 250, and 250 % 133 = 117,
        // which is at least 66, so the cap is 250 − 117 + 133 = 266. Likewise 300 gives 150 with
        // offset 17, so the cap is 133.
        if (diagramHeight > C_MinDiagramHeight)
        {
          diagramHeight /= 2;
          int offset = diagramHeight % C_MinDiagramHeight;
          if (offset < (C_MinDiagramHeight / 2))
          {
            diagramHeight -= offset;
          }
          else
          {
            diagramHeight = diagramHeight - offset + C_MinDiagramHeight;
          }
        }
        for (int i = 0; i < count; i++)
        {
          LayoutControlItem item = layoutControlGroup.Items[i] as LayoutControlItem;
          if (item != null)
          {
            PlanDiagramView diagram = item.Control as PlanDiagramView;
            // An item that hosts no diagram is treated as a splitter and moves the position down
            // by the splitter thickness.
            if (diagram == null)
            {
              item.Location = location;
              location.Offset(0, C_SplitterThickness);
            }
            else
            {
              // A diagram smaller than the cap keeps its own height.
              int newHeight = diagramHeight;
              if (diagram.DiagramHeight < diagramHeight)
              {
                newHeight = diagram.DiagramHeight;
              }
              item.BeginInit();
              item.Location = location;
              item.Size = new Size(currentSize.Width, newHeight);
              item.EndInit();
              location.Offset(0, newHeight);
            }
          }
        }
      }
      else
      {
        // Everything fits, so the layout control matches the visible height minus one pixel and
        // each diagram gets its full DiagramHeight.
        totalHeight = currentSize.Height;
        layoutControl.Size = new Size(currentSize.Width, totalHeight - 1);
        for (int i = 0; i < count; i++)
        {
          LayoutControlItem item = layoutControlGroup.Items[i] as LayoutControlItem;
          if (item != null)
          {
            if (item.Control == null)
            {
              item.Location = location;
              location.Offset(0, C_SplitterThickness);
            }
            else
            {
              PlanDiagramView diagram = item.Control as PlanDiagramView;
              if (diagram != null)
              {
                item.BeginInit();
                item.Location = location;
                item.Size = new Size(currentSize.Width, diagram.DiagramHeight);
                item.EndInit();
                location.Offset(0, diagram.DiagramHeight);
              }
            }
          }
        }
      }
      // Last item always fills list
      LayoutControlItem lastItem = layoutControlGroup.Items[count] as LayoutControlItem;
      // Whatever height remains below the last placed item goes to the last item, in both the
      // scrolled and the fitting case.
      lastItem.BeginInit();
      lastItem.Location = location;
      lastItem.Size = new Size(currentSize.Width, layoutControl.Height - location.Y);
      lastItem.EndInit();
    }

    /// <summary>
    /// Pairs elements and views position by position and stops when either runs out, showing each
    /// element in its view.
    /// </summary>
    private static void InfoNewDiagramViews(IEnumerable<IQueryProfilerElement> elements, List<PlanDiagramView> newViews)
    {
      IEnumerator<IQueryProfilerElement> elementsEnumerator = elements.GetEnumerator();
      List<PlanDiagramView>.Enumerator diagramsEnumerator = newViews.GetEnumerator();
      while (elementsEnumerator.MoveNext())
      {
        if (!diagramsEnumerator.MoveNext())
        {
          break;
        }
        diagramsEnumerator.Current.ShowInfo(null, elementsEnumerator.Current, string.Empty);
      }
      elementsEnumerator.Dispose();
      diagramsEnumerator.Dispose();
    }

    /// <summary>
    /// Sums each diagram's DiagramHeight and each other item's current height, plus one pixel per
    /// item. Repaint compares this with the visible height to choose between scrolling and fitting.
    /// </summary>
    private int GetTotalHeight()
    {
      int totalHeight = 0;
      foreach (object item in layoutControlGroup.Items)
      {
        LayoutControlItem layoutItem = item as LayoutControlItem;
        if (layoutItem != null)
        {
          PlanDiagramView diagram = layoutItem.Control as PlanDiagramView;
          if (diagram == null)
          {
            totalHeight += layoutItem.Height;
          }
          else
          {
            totalHeight += diagram.DiagramHeight;
          }
          totalHeight++;
        }
      }
      return totalHeight;
    }

    /// <summary>
    /// Returns, in their original order, the elements whose IPlanViewModel no diagram already
    /// shows. An element whose Data is not an IPlanViewModel never matches, so it counts as new.
    /// With an empty group the input is returned unchanged.
    /// </summary>
    private IEnumerable<IQueryProfilerElement> GetNonComparingElements(IEnumerable<IQueryProfilerElement> elements)
    {
      if (layoutControlGroup.Items.Count == 0)
      {
        return elements;
      }
      List<IQueryProfilerElement> nonCompareElements = new List<IQueryProfilerElement>();
      foreach (IQueryProfilerElement element in elements)
      {
        bool isCompared = false;
        for (int i = 0; i < layoutControlGroup.Items.Count; i++)
        {
          LayoutControlItem item = layoutControlGroup.Items[i] as LayoutControlItem;
          if (item != null && item.Control != null)
          {
            PlanDiagramView diagram = item.Control as PlanDiagramView;
            if (diagram != null)
            {
              IPlanViewModel viewModel = element.Data as IPlanViewModel;
              if (viewModel != null && viewModel == diagram.PlanViewModel)
              {
                isCompared = true;
                break;
              }
            }
          }
        }
        if (!isCompared)
        {
          nonCompareElements.Add(element);
        }
      }
      return nonCompareElements;
    }

    /// <summary>
    /// Takes the existing items out of the group, splices in a view and a splitter for each new
    /// element, and puts the whole list back.
    /// </summary>
    private List<PlanDiagramView> InsertNewDiagramViews(
      IEnumerable<IQueryProfilerElement> nonCompareElements,
      IEnumerable<IQueryProfilerElement> orderedElements)
    {
      List<PlanDiagramView> newViews = new List<PlanDiagramView>();
      List<BaseLayoutItem> currentItems = new List<BaseLayoutItem>();
      for (int i = 0; i < layoutControlGroup.Items.Count; i++)
      {
        BaseLayoutItem item = layoutControlGroup.Items[i];
        // Locations are reset here because Repaint sets every item's position again after the
        // group is refilled.
        item.Location = Point.Empty;
        currentItems.Add(item);
      }
      layoutControlGroup.Clear();
      foreach (IQueryProfilerElement element in nonCompareElements)
      {
        // Each element's diagram belongs at twice its position in the ordered list, since a
        // splitter follows each earlier diagram. The index stays -2 only if orderedElements is
        // empty. Example: with ordered A, B, C and items [A, s, C], B is at position 1, so index
        // 2; the view goes in at 2 and a splitter at 3, giving [A, s, B, s, C].
        int index = -2;
        foreach (IQueryProfilerElement el in orderedElements)
        {
          index += 2;
          if (el == element)
          {
            break;
          }
        }
        if (index >= 0)
        {
          PlanDiagramView diagram;
          if (index < currentItems.Count)
          {
            currentItems.Insert(index, CreateNewViewItem(out diagram));
            currentItems.Insert(index + 1, CreateNewSplitter());
          }
          else
          {
            // Past the end no diagram follows, so the splitter goes before the new view instead.
            // Example: new D at position 3 gives index 6 against 5 items, so [A, s, B, s, C]
            // becomes [A, s, B, s, C, s, D].
            currentItems.Add(CreateNewSplitter());
            currentItems.Add(CreateNewViewItem(out diagram));
          }
          newViews.Add(diagram);
        }
      }
      FillLayoutGroup(currentItems);
      return newViews;
    }

    /// <summary>
    /// Builds one view item per element, in element order, then interleaves splitters so that n
    /// diagrams become 2n − 1 items.
    /// </summary>
    private List<PlanDiagramView> AddNewDiagramViews(IEnumerable<IQueryProfilerElement> orderedElements)
    {
      List<BaseLayoutItem> orderedItems = new List<BaseLayoutItem>();
      List<PlanDiagramView> newViews = new List<PlanDiagramView>();
      foreach (IQueryProfilerElement element in orderedElements)
      {
        PlanDiagramView diagram;
        orderedItems.Add(CreateNewViewItem(out diagram));
        newViews.Add(diagram);
      }

      // Each insert lengthens the list, so stepping by two always lands on the slot right after
      // the next view; 3 views give [v, s, v, s, v].
      for (int i = 1; i < orderedItems.Count; i += 2)
      {
        orderedItems.Insert(i, CreateNewSplitter());
      }

      FillLayoutGroup(orderedItems);
      return newViews;
    }

    private void FillLayoutGroup(List<BaseLayoutItem> orderedItems)
    {
      layoutControlGroup.Items.AddRange(orderedItems.ToArray());
    }

    /// <summary>
    /// Creates a zero-spacing item of client width and minimum height holding a new diagram. The
    /// diagram is returned through the out parameter so callers can fill it later.
    /// </summary>
    private LayoutControlItem CreateNewViewItem(out PlanDiagramView diagram)
    {
      LayoutControlItem viewItem = new LayoutControlItem();
      viewItem.Spacing = new DevExpress.XtraLayout.Utils.Padding(0);
      viewItem.Padding = new DevExpress.XtraLayout.Utils.Padding(0);
      viewItem.BeginInit();
      viewItem.MinSize = new Size(C_MinDiagramWidth, C_MinDiagramHeight);
      viewItem.Size = new Size(ClientSize.Width, C_MinDiagramHeight);
      // Custom constraints make the layout honour the MinSize set above.
      viewItem.SizeConstraintsType = SizeConstraintsType.Custom;
      viewItem.TextVisible = false;
      diagram = CreateDiagramView(this.profilerControl);
      diagram.DrawBorder = true;
      viewItem.Control = diagram;
      viewItem.EndInit();
      return viewItem;
    }

    /// <summary>
    /// Creates a splitter of the shared thickness, with hot tracking on and the default resize
    /// mode, to sit between two diagram items.
    /// </summary>
    private SplitterItem CreateNewSplitter()
    {
      SplitterItem splitter = new SplitterItem();
      splitter.BeginInit();
      splitter.AllowHotTrack = true;
      splitter.ResizeMode = default(SplitterItemResizeMode);
      splitter.Size = new Size(ClientSize.Width, C_SplitterThickness);
      splitter.EndInit();
      return splitter;
    }

    #endregion

    #region Dispose and InitializeComponent
    
    /// <summary> 
    /// Clean up any resources being used.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if (disposing && components != null)
      {
        components.Dispose();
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
      this.layoutControl = new DevExpress.XtraLayout.LayoutControl();
      this.layoutControlGroup = new DevExpress.XtraLayout.LayoutControlGroup();
      this.scrollableControl = new DevExpress.XtraEditors.XtraScrollableControl();
      ((System.ComponentModel.ISupportInitialize)(this.layoutControl)).BeginInit();
      this.layoutControl.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.layoutControlGroup)).BeginInit();
      this.scrollableControl.SuspendLayout();
      this.SuspendLayout();
      // 
      // layoutControl
      // 
      this.layoutControl.Anchor |= System.Windows.Forms.AnchorStyles.Right;
      this.layoutControl.AllowCustomization = false;
      this.layoutControl.Root = this.layoutControlGroup;
      this.layoutControl.Padding = new System.Windows.Forms.Padding(0);
      this.layoutControl.Margin = new System.Windows.Forms.Padding(0);
      this.layoutControl.TabIndex = 0;
      // 
      // layoutControlGroup
      // 
      this.layoutControlGroup.DefaultLayoutType = DevExpress.XtraLayout.Utils.LayoutType.Vertical;
      this.layoutControlGroup.GroupBordersVisible = false;
      this.layoutControlGroup.Padding = new DevExpress.XtraLayout.Utils.Padding(0, 0, 0, 0);
      this.layoutControlGroup.ShowInCustomizationForm = false;
      this.layoutControlGroup.TextVisible = false;
      // 
      // scrollableControl
      // 
      this.scrollableControl.AlwaysScrollActiveControlIntoView = false;
      this.scrollableControl.BackColor = System.Drawing.Color.Transparent;
      this.scrollableControl.Controls.Add(this.layoutControl);
      this.scrollableControl.Dock = System.Windows.Forms.DockStyle.Fill;
      this.scrollableControl.ScrollBarSmallChange = 10;
      this.scrollableControl.TabIndex = 0;
      // 
      // PlanDiagramCompareView
      // 
      this.Controls.Add(this.scrollableControl);
      this.MinimumSize = new System.Drawing.Size(200, 100);
      this.Name = "DiagramCompareControl";
      ((System.ComponentModel.ISupportInitialize)(this.layoutControl)).EndInit();
      this.layoutControl.ResumeLayout(false);
      ((System.ComponentModel.ISupportInitialize)(this.layoutControlGroup)).EndInit();
      this.scrollableControl.ResumeLayout(false);
      this.ResumeLayout(false);

    }
    #endregion
    #endregion    
  }
}
