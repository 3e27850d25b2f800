/*
 * Declares the callback signatures for a change at a collection index and for clearing a
 * collection.
 */
using Crownwood.DotNetMagic.Common;

namespace Crownwood.DotNetMagic.Common
{
	public delegate void CollectionChange(int index, object value);
	public delegate void CollectionClear();
}
