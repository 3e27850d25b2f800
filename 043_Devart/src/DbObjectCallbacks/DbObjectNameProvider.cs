/*
 * Declares a delegate type that takes an IDbObject and returns a string.
 */
using Devart.SytaTor;

namespace DbObjectCallbacks
{
	internal delegate string DbObjectNameProvider(IDbObject dbObject);
}
