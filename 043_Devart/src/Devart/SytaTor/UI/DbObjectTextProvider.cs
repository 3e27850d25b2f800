/*
 * Declares a callback type that produces text for a database object.
 */
using Devart.SytaTor;

namespace Devart.SytaTor.UI
{
	/// <summary>
	/// Any method taking an IDbObject and returning a string matches.
	/// </summary>
	internal delegate string DbObjectTextProvider(IDbObject dbObject);
}
