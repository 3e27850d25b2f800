/*
 * Delegate for a page click, passing the list box and the page index.
 */
using Devart.Shell.Events;
namespace Devart.Shell.Events {
    internal delegate void PageClickedHandler(
    WizardPageListBox sender,
    int index);
}
