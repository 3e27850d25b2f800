/*
 * A tree node that wraps a completion item with an optional parent and carries display state such
 * as check state, visibility, a postprocessed flag and child counts, along with two child lists.
 * Children returns only the unmatched list, typed as IMemberListItem. Assigning MatchedChildren
 * also calls Tay(false) on the attached table, if there is one, so a table must be set before the
 * matched list is assigned for the table to be told.
 */
namespace gp;

using System.Collections.Generic;
using Devart.SytaTor.ZalbeLia;
using Devart.Shell;

internal class ModelItem : IMemberListItem
{
    /// <summary>
    /// Creates a root item whose Parent stays null.
    /// </summary>
    public ModelItem(Devart.SytaTor.ICompletionItem item) : this(item, null)
    {
    }

    public ModelItem(Devart.SytaTor.ICompletionItem item, ModelItem parent)
    {
        _item = item;
        _parent = parent;
    }

    public System.Windows.Forms.CheckState CheckState
    {
        get => _checkState;
        set => _checkState = value;
    }

    public bool Visible
    {
        get => _visible;
        set => _visible = value;
    }

    public Devart.SytaTor.ICompletionItem Item => _item;

    /// <summary>
    /// Returns UnmatchedChildren as it is, so this is null until that list is assigned.
    /// </summary>
    public IEnumerable<IMemberListItem> Children =>
        UnmatchedChildren;

    public IMemberListItem LinkedItem
    {
        get => _linkedItem;
        set => _linkedItem = value;
    }

    public ModelItem Parent => _parent;

    public bool Postprocessed
    {
        get => _postprocessed;
        set => _postprocessed = value;
    }

    public bool HasChildren
    {
        get => _hasChildren;
        set => _hasChildren = value;
    }

    public int VisibleChildrenCount
    {
        get => _visibleChildrenCount;
        set => _visibleChildrenCount = value;
    }

    public Oau Table
    {
        get => _table;
        set => _table = value;
    }

    public List<ModelItem> UnmatchedChildren
    {
        get => _unmatchedChildren;
        set => _unmatchedChildren = value;
    }

    public List<ModelItem> MatchedChildren
    {
        get => _matchedChildren;
        set
        {
            _matchedChildren = value;
            // When no table is attached, the list is still stored but no table is notified.
            if (Table != null)
            {
                Table.Tay(false);
            }
        }
    }

    private List<ModelItem> _matchedChildren;
    private System.Windows.Forms.CheckState _checkState;

    private readonly Devart.SytaTor.ICompletionItem _item;
    private IMemberListItem _linkedItem;
    private readonly ModelItem _parent;
    private bool _postprocessed;
    private bool _hasChildren;
    private int _visibleChildrenCount;
    private Oau _table;
    private List<ModelItem> _unmatchedChildren;
    /// <summary>
    /// Items start visible, while the other flags default to false and the count to zero.
    /// </summary>
    private bool _visible = true;
}
