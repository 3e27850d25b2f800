/*
 * Extends the editor's outlining so that each collapse or expand raises a before event and an
 * after event, and moves the caret out of a region that would hide it. It also keeps a cached list
 * of collapsible-region wrappers built from the owner's outline ranges. The cache is dropped when
 * ranges are set, when the source reports an outline change, before any collapse change, and on
 * ClearCache, and it is rebuilt on the next GetCollapsableRegions call. A scan-completed flag is
 * set when ranges arrive and reset by ClearCache, and RegionScanCompleted fires at both points.
 */
using System;
using System.Collections.Generic;
using VelneNo.Editor;
using VelneNo.Editor.TextSource;
using VelneNo.Syntax;
using VelneNo.Common;

namespace Devart.Shell.LanguageService
{
    internal class CustomOutlining : Outlining
    {
        public event EventHandler BeforeCollapseChanged;
        public event EventHandler AfterCollapseChanged;
        public event EventHandler RegionScanCompleted;

        readonly ISyntaxEdit owner;
        private bool isRegionScanCompleted;

        /// <summary>
        /// Also reports true when no scan can be expected: the lines are not an IStringListEx or
        /// are empty, the lexer is not a parser, or outlining is off.
        /// </summary>
        public bool IsRegionScanCompleted
        {
            get
            {
                var lines = owner.Lines as IStringListEx;

                return
                    isRegionScanCompleted ||
                    lines == null ||
                    lines.IsEmpty ||
                    !(owner.Lexer is ISyntaxParser) ||
                    !AllowOutlining;
            }
        }

        /// <summary>
        /// The cached wrappers, plus the line count when they were built; a different line count
        /// forces a rebuild even if nothing cleared the cache.
        /// </summary>
        private IList<ICollapsableRegion> collapsableRegionnCache;
        private int collapsableRegionCount;

        public IList<ICollapsableRegion> GetCollapsableRegions()
        {
            // Without a parser no regions are produced; the empty list is replaced only when it is
            // null or non-empty, so repeated calls return the same empty instance.
            if (!(owner.Lexer is ISyntaxParser))
            {
                if (collapsableRegionnCache == null || collapsableRegionnCache.Count > 0)
                {
                    collapsableRegionnCache = new List<ICollapsableRegion>();
                }
            }
            else if (collapsableRegionnCache == null ||
                     owner.Lines.Count != collapsableRegionCount)
            {
                collapsableRegionCount = owner.Lines.Count;
                collapsableRegionnCache = new List<ICollapsableRegion>();

                if (owner.Outlining != null &&
                    owner.Outlining.AllowOutlining)
                {
                    IList<IRange> ranges = new List<IRange>();
                    owner.Outlining.GetOutlineRanges(ranges);

                    foreach (var range in ranges)
                    {
                        // Each decorator captures its collapsed state when it is built, so cached
                        // entries show the state as of the last rebuild.
                        ICollapsableRegion region = new RegionDecorator(owner.Outlining, new TextSpan(range.StartPoint, range.EndPoint));
                        collapsableRegionnCache.Add(region);
                    }
                }
            }

            return collapsableRegionnCache;
        }

        /// <summary>
        /// If a scan had completed, the flag is reset so IsRegionScanCompleted waits for the next
        /// SetOutlineRanges. Otherwise, when there is no parser, no scan will ever arrive, so the
        /// event is raised at once.
        /// </summary>
        public void ClearCache()
        {
            if (isRegionScanCompleted)
            {
                isRegionScanCompleted = false;
            }
            else
            {
                if (!(owner.Lexer is ISyntaxParser))
                    OnRegionScanCompleted();
            }

            collapsableRegionnCache = null;
        }

        public CustomOutlining(ISyntaxEdit theOwner)
            : base(theOwner)
        {
            this.owner = theOwner;
            this.owner.SourceStateChanged += this.OnSourceStateChanged;
        }

        private void OnSourceStateChanged(object sender, NotifyEventArgs e)
        {
            // Only notifications carrying the Outline flag invalidate the cache.
            if ((e.State & NotifyState.Outline) != 0)
            {
                this.collapsableRegionnCache = null;
            }
        }

        public override void SetOutlineRanges(IList<IRange> ranges)
        {
            // The base applies the ranges before the flag and the event, so RegionScanCompleted
            // handlers see the new ranges and get a rebuilt cache on request.
            base.SetOutlineRanges(ranges);
            this.isRegionScanCompleted = true;
            this.collapsableRegionnCache = null;
            OnRegionScanCompleted();
        }

        public override void SetOutlineRanges(IList<IRange> ranges, bool preserveVisible)
        {
            base.SetOutlineRanges(ranges, preserveVisible);
            this.isRegionScanCompleted = true;
            this.collapsableRegionnCache = null;
            OnRegionScanCompleted();
        }

        #region StructureCollapser

        public override void Collapse(int index)
        {
            if (!AllowOutlining)
                return;

            OnBeforeCollapseChanged();

            IOutlineRange realRange = GetOutlineRange(index);
            // The caret test runs before the base collapses the range.
            bool hold = NeedToChangePosOnCollapse(realRange, owner.Position);

            base.Collapse(index);

            if (hold)
            {
                owner.Position = realRange.StartPoint;
            }

            OnAfterCollapseChanged();
        }

        private bool NeedToChangePosOnCollapse(IRange realRange, System.Drawing.Point pos)
        {
            if (realRange == null)
                return false;

            if (pos.Y < realRange.StartPoint.Y ||
                pos.Y > realRange.EndPoint.Y)
                return false;

            if (pos.Y == realRange.StartPoint.Y)
            {
                if (pos.X <= realRange.StartPoint.X)
                    return false;
            }

            if (pos.Y == realRange.EndPoint.Y)
            {
                if (pos.X >= realRange.EndPoint.X)
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Only the first range that strictly contains the caret is used, and the caret goes to its
        /// start after the base collapses everything.
        /// </summary>
        public override void FullCollapse(IList<IRange> ranges)
        {
            if (!AllowOutlining)
                return;

            OnBeforeCollapseChanged();
            IRange range = null;

            if (ranges != null)
            {
                foreach (var r in ranges)
                {
                    if (NeedToChangePosOnCollapse(r, owner.Position))
                    {
                        range = r;
                        break;
                    }
                }
            }

            base.FullCollapse(ranges);

            if (range != null)
                owner.Position = range.StartPoint;

            OnAfterCollapseChanged();
        }

        public override void FullCollapse()
        {
            if (!AllowOutlining)
                return;

            OnBeforeCollapseChanged();

            // Here the range is looked up from the caret position itself, and the caret moves to
            // its start whenever such a range exists, without the strict-inside test.
            IOutlineRange realRange = GetOutlineRange(owner.Position);

            base.FullCollapse();

            if (realRange != null)
                owner.Position = realRange.StartPoint;

            OnAfterCollapseChanged();
        }

        /// <summary>
        /// Expanding never hides the caret, so this wrapper only raises the events.
        /// </summary>
        public override void Expand(int index)
        {
            if (!AllowOutlining)
                return;

            OnBeforeCollapseChanged();
            base.Expand(index);
            OnAfterCollapseChanged();
        }

        public override void FullExpand(IList<IRange> ranges)
        {
            if (!AllowOutlining)
                return;

            OnBeforeCollapseChanged();
            base.FullExpand(ranges);
            OnAfterCollapseChanged();
        }

        public override void FullExpand()
        {
            if (!AllowOutlining)
                return;

            OnBeforeCollapseChanged();
            base.FullExpand();
            OnAfterCollapseChanged();
        }

        #endregion

        #region Event functions

        protected virtual void OnBeforeCollapseChanged()
        {
            // Cached decorators hold stale collapsed states once a collapse changes, so they are
            // dropped before handlers run.
            collapsableRegionnCache = null;
            if (BeforeCollapseChanged != null)
                BeforeCollapseChanged(this, EventArgs.Empty);
        }

        protected virtual void OnAfterCollapseChanged()
        {
            if (AfterCollapseChanged != null)
                AfterCollapseChanged(this, EventArgs.Empty);
        }

        protected virtual void OnRegionScanCompleted()
        {
            if (RegionScanCompleted != null)
                RegionScanCompleted(this, EventArgs.Empty);
        }

        #endregion Event functions

        #region RegionDecorator Internal Class

        /// <summary>
        /// Wraps one outline span as a collapsible region. IsCollapsed returns the value captured
        /// at construction or last set through it. The setter collapses or expands the given
        /// outlining at the span's top line.
        /// </summary>
        class RegionDecorator : ICollapsableRegion
        {
            private IOutlining outline;
            private bool isCollapsed;
            private TextSpan span;

            public TextSpan Span
            {
                get { return span; }
                private set { span = value; }
            }

            public RegionDecorator(IOutlining outline, TextSpan span)
            {
                this.outline = outline;
                this.isCollapsed = outline.IsCollapsed(span.Top);
                this.Span = span;
            }

            public bool IsCollapsed
            {
                get
                {
                    return isCollapsed;
                }
                set
                {
                    if (value)
                        outline.Collapse(Span.Top);
                    else
                        outline.Expand(Span.Top);

                    isCollapsed = value;
                }
            }
        }

        #endregion RegionDecorator Internal Class
    }
}
