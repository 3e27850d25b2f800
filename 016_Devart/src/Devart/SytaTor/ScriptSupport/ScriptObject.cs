/*
 * Holds one object found in a script along with its location, and carries the root reference
 * forward from the object before it.
 */
namespace Devart.SytaTor.ScriptSupport
{
	public class ScriptObject
	{
		public ScriptObject(ScriptLocation location, ScriptObject prev)
		{
			Location = location;
			// A following object starts with its predecessor's Root until the caller sets a new
			// one; with no predecessor, Root stays null.
			if (prev != null)
			{
				Root = prev.Root;
			}
		}

		public IDbObjectModel Object { get; set; }
		public ScriptLocation Location { get; private set; }
		public IDbObjectReference Root { get; set; }
		public bool IsAutoClose { get; set; }
	}
}
