/*
 * Holds a completion policy for one character: the key and its CharPolicyMode are fixed by the
 * constructor, while the Point location and the uint flags can be changed at any time.
 */
using System.Drawing;
using PolicyKind;

namespace CompletionPolicies
{
	internal class CompletionPolicy
	{
		private char key;
		private CharPolicyMode behavior;
		private Point location;
		private uint flags;

		public CompletionPolicy(char key, CharPolicyMode behavior)
		{
			Key = key;
			Behavior = behavior;
		}

		public char Key
		{
			get { return key; }
			private set { key = value; }
		}

		public CharPolicyMode Behavior
		{
			get { return behavior; }
			private set { behavior = value; }
		}

		public Point Location
		{
			get { return location; }
			set { location = value; }
		}

		public uint Flags
		{
			get { return flags; }
			set { flags = value; }
		}
	}
}
