/*
 * Attribute that tags a member with a resource class type and a group location, given either as a
 * path or as a node index; each shorter constructor fills the unused one with null or -1.
 */
using System;

namespace Devart.SytaTor
{
	public class GroupAttribute: Attribute
	{
		string path;
		int index = -1;
		Type designerClassType;

		public GroupAttribute(Type srClassType, string path) : this(srClassType, path, -1) {}
		public GroupAttribute(Type srClassType, int index) : this(srClassType, null, index) {}

		public GroupAttribute(Type srClassType, string path, int nodeIndex)
		{
			this.path = path;
			this.index = nodeIndex;
			designerClassType = srClassType;
		}

		public string Path
		{
			get { return this.path; }
		}

		public int Index
		{
			get { return this.index; }
		}

		public Type ResourceClassType{
			get { return this.designerClassType; }
		}
	}
}
