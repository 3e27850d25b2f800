/*
 * Declares a callback type that maps an IDbObject to a string.
 */
using Devart.SytaTor;

namespace Callbacks
{
    delegate string DbObjectNameProvider(IDbObject dbObject);
}
