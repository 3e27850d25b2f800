/*
 * Receives a menu-showing notification with CancelEventArgs, so the handler can request
 * cancellation.
 */
using System.Windows.Forms;
using System.ComponentModel;
using Newtonsoft.Json;

namespace CommandBarInterop
{
    internal interface IMenuShowingHandler
    {
        void OnMenuShowing(CancelEventArgs e);
    }
}
