/*
 * Defines the concrete merge commands as thin MergeBlockAction subclasses. Each one fixes a
 * direction flag and a SyncMode and supplies a menu caption, and the base class does the work with
 * these values. The flag is true for the commands captioned "to Right" and false for those
 * captioned "to Left". The remove commands share one caption and differ only in the flag they pass
 * through the protected constructor.
 */
namespace Devart.Shell.TextCompare
{
    using System;
    using System.Runtime.CompilerServices;

    /// <summary>
    /// Replace mode with the flag false, the mirror of MergeReplaceToRightAction, which passes
    /// true.
    /// </summary>
    public class MergeReplaceToLeftAction : MergeBlockAction
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public MergeReplaceToLeftAction(TextCompareControl compareControl) : base(compareControl, false, SyncMode.Replace)
        {
        }

        public override string Caption
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return "Replace to Left";
            }
        }
    }

    public class MergeReplaceToRightAction : MergeBlockAction
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public MergeReplaceToRightAction(TextCompareControl compareControl) : base(compareControl, true, SyncMode.Replace)
        {
        }

        public override string Caption
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return "Replace to Right";
            }
        }
    }

    /// <summary>
    /// The insert commands differ only in SyncMode: InsertBefore here and InsertAfter in
    /// MergeInsertAfterToRightAction. Both of these pass true.
    /// </summary>
    public class MergeInsertBeforeToRightAction : MergeBlockAction
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public MergeInsertBeforeToRightAction(TextCompareControl compareControl) : base(compareControl, true, SyncMode.InsertBefore)
        {
        }

        public override string Caption
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return "Insert Before to Right";
            }
        }
    }

    public class MergeInsertAfterToRightAction : MergeBlockAction
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public MergeInsertAfterToRightAction(TextCompareControl compareControl) : base(compareControl, true, SyncMode.InsertAfter)
        {
        }

        public override string Caption
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return "Insert After to Right";
            }
        }
    }

    /// <summary>
    /// Left-side insert variants pass false with the same two SyncMode values as their right-side
    /// counterparts.
    /// </summary>
    public class MergeInsertBeforeToLeftAction : MergeBlockAction
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public MergeInsertBeforeToLeftAction(TextCompareControl compareControl) : base(compareControl, false, SyncMode.InsertBefore)
        {
        }

        public override string Caption
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return "Insert Before to Left";
            }
        }
    }

    public class MergeInsertAfterToLeftAction : MergeBlockAction
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public MergeInsertAfterToLeftAction(TextCompareControl compareControl) : base(compareControl, false, SyncMode.InsertAfter)
        {
        }

        public override string Caption
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return "Insert After to Left";
            }
        }
    }

    /// <summary>
    /// The plain remove command gets the same false flag and SyncMode.Remove as
    /// MergeRemoveCurrentBlockToLeftAction, so the two are built identically.
    /// </summary>
    public class MergeRemoveCurrentBlockAction : MergeBlockAction
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public MergeRemoveCurrentBlockAction(TextCompareControl compareControl) : this(compareControl, false)
        {
        }

        /// <summary>
        /// Lets subclasses choose the flag, while the mode is always SyncMode.Remove.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected MergeRemoveCurrentBlockAction(TextCompareControl compareControl, bool toTheRight) : base(compareControl, toTheRight, SyncMode.Remove)
        {
        }

        /// <summary>
        /// Neither subclass overrides this caption, so the left and right remove commands show the
        /// same text.
        /// </summary>
        public override string Caption
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return "Remove Current Block";
            }
        }
    }

    public class MergeRemoveCurrentBlockToLeftAction : MergeRemoveCurrentBlockAction
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public MergeRemoveCurrentBlockToLeftAction(TextCompareControl compareControl) : base(compareControl, false)
        {
        }
    }

    /// <summary>
    /// The only remove command that passes true as the flag.
    /// </summary>
    public class MergeRemoveCurrentBlockToRightAction : MergeRemoveCurrentBlockAction
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public MergeRemoveCurrentBlockToRightAction(TextCompareControl compareControl) : base(compareControl, true)
        {
        }
    }
}
