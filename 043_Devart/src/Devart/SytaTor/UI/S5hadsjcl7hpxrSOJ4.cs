/*
 * Declares a callback type that produces a string from an IDbObject.
 */
namespace Devart.SytaTor.UI
{
    using Devart.SytaTor;
    /// <summary>
    /// Any method taking one IDbObject and returning string can be assigned.
    /// </summary>
    internal delegate string DbObjectTextProvider(IDbObject dbObject);
}
