/*
 * Immutable event data that carries the item that should receive focus and an expanding flag, both
 * fixed at construction.
 */
namespace gp;

using System;

internal class MemberListItemEventArgs : EventArgs
{
    private readonly bool _expandingStatus;
    private readonly ModelItem _newFocusedItem;

    public MemberListItemEventArgs(ModelItem newFocusedItem, bool expandingStatus)
    {
        _expandingStatus = expandingStatus;
        _newFocusedItem = newFocusedItem;
    }

    public bool ExpandingStatus => _expandingStatus;

    public ModelItem NewFocusedItem => _newFocusedItem;
}
