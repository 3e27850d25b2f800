using System.Security.Permissions;
using System.Windows.Forms;

namespace RP
{
    ///<summary>
    ///Represents the delegate for filtering messages in <see cref="SyncInvoke"/> function call.
    ///</summary>
    ///<param name="m">Specifies the message to filter, passed by reference.</param>
    ///<returns>true to filter the message and stop it from being dispatched, or false to allow the message to continue to the next filter or control..</returns>
    internal delegate bool FailMessageFilter(ref Message m);
}
