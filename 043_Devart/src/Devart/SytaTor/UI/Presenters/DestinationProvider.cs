/*
 * Declares a callback that maps a database object to a name string.
 */
using Devart.SytaTor.Controls;
using Devart.SytaTor.UI.Interfaces;

namespace Devart.SytaTor.UI.Presenters
{
    public delegate string GetObjectNameDelegate(IDbObject dbObject);
}
