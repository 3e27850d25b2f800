/*
 * Swaps unit indices between panes of the text compare layout. Each subclass fixes a SwapTypeEnum;
 * Execute reads the layout manager's current LayoutInfo, rewrites a working value through the
 * Convert helpers and assigns that value back to the manager. The helpers read only from the
 * manager's current layout and write only to the ref argument, so both sides of an exchange use
 * the original indices. A left-right swap falls back to a left-center or right-center swap when
 * one side is empty, and Enabled allows center swaps only when three units are visible.
 */
namespace Devart.Shell.TextCompare
{
    using Devart.IoC;
    using System;
    using System.Runtime.CompilerServices;

    public abstract class SwapAction : IAction
    {
        private readonly TextCompareControl _textCompareControl;
        /// <summary>
        /// Chosen by the subclass constructor; both Execute and Enabled use it to pick the swap.
        /// </summary>
        private readonly SwapTypeEnum _type;

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected SwapAction(TextCompareControl compareControl, SwapTypeEnum type)
        {
            this._textCompareControl = compareControl;
            this._type = type;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ConvertLeftToRight(ref TextCompareControl.LayoutInfo info)
        {
            // When both sides are present they are exchanged. For example, Left=First and
            // Right=Third becomes Left=Third and Right=First.
            if ((this.LayoutInfo.LeftUnitIndex != UnitIndex.None) && (this.LayoutInfo.RightUnitIndex != UnitIndex.None))
            {
                info.LeftUnitIndex = this.LayoutInfo.RightUnitIndex;
                info.RightUnitIndex = this.LayoutInfo.LeftUnitIndex;
            }
            else if ((this.LayoutInfo.LeftUnitIndex != UnitIndex.None) && ((this.LayoutInfo.CenterUnitIndex != UnitIndex.None) || (this.LayoutInfo.BottomUnitIndex != UnitIndex.None)))
            {
                // The right pane is empty, so the left unit trades places with the center unit or,
                // if there is none, with the bottom unit.
                this.ConvertLeftToenter(ref info);
            }
            else if ((this.LayoutInfo.RightUnitIndex != UnitIndex.None) && ((this.LayoutInfo.CenterUnitIndex != UnitIndex.None) || (this.LayoutInfo.BottomUnitIndex != UnitIndex.None)))
            {
                // The left pane is empty, so the right unit trades with center or bottom. If only
                // one pane is filled, no branch runs and info keeps its values.
                this.ConvertRightToenter(ref info);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ConvertLeftToenter(ref TextCompareControl.LayoutInfo info)
        {
            // Center takes precedence over bottom. If neither pane is set, info is left unchanged.
            if (this.LayoutInfo.CenterUnitIndex != UnitIndex.None)
            {
                info.LeftUnitIndex = this.LayoutInfo.CenterUnitIndex;
                info.CenterUnitIndex = this.LayoutInfo.LeftUnitIndex;
            }
            else if (this.LayoutInfo.BottomUnitIndex != UnitIndex.None)
            {
                info.LeftUnitIndex = this.LayoutInfo.BottomUnitIndex;
                info.BottomUnitIndex = this.LayoutInfo.LeftUnitIndex;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ConvertRightToenter(ref TextCompareControl.LayoutInfo info)
        {
            // Uses the same precedence as the left variant: center first, then bottom.
            if (this.LayoutInfo.CenterUnitIndex != UnitIndex.None)
            {
                info.CenterUnitIndex = this.LayoutInfo.RightUnitIndex;
                info.RightUnitIndex = this.LayoutInfo.CenterUnitIndex;
            }
            else if (this.LayoutInfo.BottomUnitIndex != UnitIndex.None)
            {
                info.BottomUnitIndex = this.LayoutInfo.RightUnitIndex;
                info.RightUnitIndex = this.LayoutInfo.BottomUnitIndex;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool Execute(params object[] args)
        {
            // Starts from the current layout, so any pane not involved in the swap keeps its
            // index.
            TextCompareControl.LayoutInfo info = this.LayoutInfo;
            switch (this._type)
            {
                case SwapTypeEnum.LeftRight:
                    this.ConvertLeftToRight(ref info);
                    break;

                case SwapTypeEnum.LeftCenter:
                    this.ConvertLeftToenter(ref info);
                    break;

                case SwapTypeEnum.RightCenter:
                    this.ConvertRightToenter(ref info);
                    break;
            }
            // The layout is assigned back even when no branch changed anything, and Execute
            // returns true in every case.
            this._textCompareControl.LayoutManager.LayoutInfo = info;
            return true;
        }

        public bool Enabled
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                switch (this._type)
                {
                    case SwapTypeEnum.LeftRight:
                        // Always enabled, even with a single pane; in that case ConvertLeftToRight
                        // leaves the layout as it was.
                        return true;

                    case SwapTypeEnum.LeftCenter:
                        // A center swap needs exactly three visible units, its side pane, and a
                        // center or bottom pane to be set. With any other visible count it stays
                        // disabled.
                        if (this._textCompareControl.UnitsContainer.VisibleCount == 3)
                        {
                            return ((this.LayoutInfo.LeftUnitIndex != UnitIndex.None) && ((this.LayoutInfo.CenterUnitIndex != UnitIndex.None) || (this.LayoutInfo.BottomUnitIndex != UnitIndex.None)));
                        }
                        return false;

                    case SwapTypeEnum.RightCenter:
                        if (this._textCompareControl.UnitsContainer.VisibleCount == 3)
                        {
                            return ((this.LayoutInfo.RightUnitIndex != UnitIndex.None) && ((this.LayoutInfo.CenterUnitIndex != UnitIndex.None) || (this.LayoutInfo.BottomUnitIndex != UnitIndex.None)));
                        }
                        return false;
                }
                // Any value other than the three handled above disables the action.
                return false;
            }
        }

        public string Description
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return "Swap Action";
            }
        }

        /// <summary>
        /// Reads the manager's layout on every access, so each check sees the layout as it is at
        /// that moment.
        /// </summary>
        private TextCompareControl.LayoutInfo LayoutInfo
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this._textCompareControl.LayoutManager.LayoutInfo;
            }
        }

        protected enum SwapTypeEnum
        {
            LeftRight,
            LeftCenter,
            RightCenter
        }
    }

    public class SwapLeftRightAction : SwapAction
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public SwapLeftRightAction(TextCompareControl compareControl) : base(compareControl, SwapTypeEnum.LeftRight)
        {
        }
    }

    public class SwapRightCenterAction : SwapAction
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public SwapRightCenterAction(TextCompareControl compareControl) : base(compareControl, SwapTypeEnum.RightCenter)
        {
        }
    }

    public class SwapLeftCenterAction : SwapAction
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public SwapLeftCenterAction(TextCompareControl compareControl) : base(compareControl, SwapTypeEnum.LeftCenter)
        {
        }
    }
}
