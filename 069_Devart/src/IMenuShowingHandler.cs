/*
 * Lets an implementer cancel a menu before it shows, through CancelEventArgs.
 */
using System.ComponentModel;

internal interface IMenuShowingHandler
{
    void OnMenuShowing(CancelEventArgs e);
}
