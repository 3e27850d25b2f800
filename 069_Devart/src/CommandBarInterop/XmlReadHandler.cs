/*
 * Delegate that reads from an XmlTextReader and returns a W1VFu1MkDsjNg4dEhv0 result.
 */
using System.Xml;

namespace CommandBarInterop
{
    internal delegate W1VFu1MkDsjNg4dEhv0 XmlReadHandler(XmlTextReader xmlIn);
}
