/*
 * A located, named item with an untyped value that the XML highlighter attaches to tree nodes.
 * Examples are close-tag markers and attribute values stored under the XmlParameter name. ToString
 * returns the name, or the base text when the name is empty.
 */
using System;
using System.Drawing;
using VelneNo.Common;

namespace VelneNo.Syntax
{
	/// <summary>
	/// Named XML node item with a value and a location.
	/// </summary>
	internal partial class XmlNodeEntry : XmlNode
	{
		private object _objectValue = null;
		private string _nodeValue = string.Empty;
		private Point _start = Point.Empty;

		public XmlNodeEntry() 
		{
		}

		/// <summary>
		/// The name argument is stored as the entry's Name, and val is stored as its Value.
		/// </summary>
		public XmlNodeEntry(Point pos, string name, object val)
		{
			_start = pos;
			_nodeValue = name;
			_objectValue = val;
		}

		public override string ToString()
		{
		    return _nodeValue == String.Empty ? base.ToString() : _nodeValue;
		}

		#region Getters/Setters
		public string Name
		{
			get { return _nodeValue; }
			set { _nodeValue = value; }
		}

		public object Value { get { return _objectValue; } set {_objectValue = value;} }
		public Point Location { get { return _start; } set {_start = value;} }
		#endregion
	}
}
