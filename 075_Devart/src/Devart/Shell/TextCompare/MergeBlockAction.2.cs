/*
 * Merge actions, each fixing the two arguments MergeBlockAction takes: a toTheRight direction flag
 * and a SyncMode (Remove, InsertAfter, InsertBefore or Replace). Each also supplies the caption
 * shown for the command. The classes add no logic of their own, so what a merge does is decided
 * entirely by the base class from these two values. Classes named ...ToRight pass true for the
 * flag, and classes named ...ToLeft pass false.
 */
using Devart.IoC;
using System;
using System.Collections.Generic;


namespace Devart.Shell.TextCompare
{
  public class MergeRemoveCurrentBlockToRightAction : MergeRemoveCurrentBlockAction
  {
    public MergeRemoveCurrentBlockToRightAction(TextCompareControl compareControl)
      : base(compareControl, true)
    {
    }
  }

  /// <summary>
  /// Shared base for the removal actions. Its public constructor passes toTheRight = false, the
  /// same as MergeRemoveCurrentBlockToLeftAction. The protected constructor lets the subclasses
  /// pick the direction.
  /// </summary>
  public class MergeRemoveCurrentBlockAction : MergeBlockAction
  {
    public MergeRemoveCurrentBlockAction(TextCompareControl compareControl)
      : this(compareControl, false)
    {
    }

    protected MergeRemoveCurrentBlockAction(TextCompareControl compareControl, bool toTheRight)
      : base(compareControl, toTheRight, SyncMode.Remove)
    {
    }

    /// <summary>
    /// Neither direction subclass overrides this, so both removal directions show the same caption.
    /// </summary>
    public override string Caption
    {
      get { return "Remove Current Block"; }
    }
  }

  public class MergeRemoveCurrentBlockToLeftAction : MergeRemoveCurrentBlockAction
  {
    public MergeRemoveCurrentBlockToLeftAction(TextCompareControl compareControl)
      : base(compareControl, false)
    {
    }
  }

  /// <summary>
  /// Each class from here on pins one SyncMode together with one direction, and its caption names
  /// both.
  /// </summary>
  public class MergeInsertAfterToLeftAction : MergeBlockAction
  {
    public MergeInsertAfterToLeftAction(TextCompareControl compareControl)
      : base(compareControl, false, SyncMode.InsertAfter)
    {
    }

    public override string Caption
    {
      get { return "Insert After to Left"; }
    }
  }

  public class MergeInsertBeforeToLeftAction : MergeBlockAction
  {
    public MergeInsertBeforeToLeftAction(TextCompareControl compareControl)
      : base(compareControl, false, SyncMode.InsertBefore)
    {
    }

    public override string Caption
    {
      get { return "Insert Before to Left"; }
    }
  }

  public class MergeInsertAfterToRightAction : MergeBlockAction
  {
    public MergeInsertAfterToRightAction(TextCompareControl compareControl)
      : base(compareControl, true, SyncMode.InsertAfter)
    {
    }

    public override string Caption
    {
      get { return "Insert After to Right"; }
    }
  }

  public class MergeInsertBeforeToRightAction : MergeBlockAction
  {
    public MergeInsertBeforeToRightAction(TextCompareControl compareControl)
      : base(compareControl, true, SyncMode.InsertBefore)
    {
    }

    public override string Caption
    {
      get { return "Insert Before to Right"; }
    }
  }

  public class MergeReplaceToLeftAction : MergeBlockAction
  {
    public MergeReplaceToLeftAction(TextCompareControl compareControl)
      : base(compareControl, false, SyncMode.Replace)
    {
    }

    public override string Caption
    {
      get { return "Replace to Left"; }
    }
  }

  public class MergeReplaceToRightAction : MergeBlockAction
  {
    public MergeReplaceToRightAction(TextCompareControl compareControl)
      : base(compareControl, true, SyncMode.Replace)
    {
    }

    public override string Caption
    {
      get { return "Replace to Right"; }
    }
  }
}
