/*
 * Defines one command bar control tied to a DevExpress bar item and link. It reports whether it
 * has been created, can begin a group and refreshes its state.
 */
using System;
using DevExpress.XtraBars;
using Devart.Shell;

internal interface CommandBarElementBase : ICommandBarControl
{
    bool IsCreated { get; }
    LinkPersistInfo LinkPersistInfo { get; set; }
    BarItemLink BarItemLink { get; set; }
    BarItem BarItem { get; }
    void SetBeginGroup(bool value);
    void PrepareForUpdate();
    void UpdateState(bool byDefault);

    event EventHandler BarItemCreated;
}
