/*
 * Defines a command bar backed by a DevExpress bar manager. It exposes the bar's links and native
 * item, asks each control for its status and runs its command, and declares an ItemClicked event.
 */
using System;
using DevExpress.XtraBars;
using Devart.Shell;

internal interface CommandBarContainer : ICommandBar
{
    BarManager BarManager { get;}
    LinksInfo LinksPersistInfo { get; }
    BarItemLinkCollection BarItemLinks { get; }
    object NativeItem { get; }

    CommandStatus UpdateCommand(ICommandBarControl control);
    CommandStatus InvokeCommand(ICommandBarControl control);

    void CreateControls();
    void UpdateControls();
    void OnItemClicked(CommandBarElementBase control);
    void OnBeforePopup(ref bool cancelPopup);

    event EventHandler ItemClicked;
}
