/*
 * Describes a tree table column: its name, type, visibility, lock flag and a set of widths and
 * positions. Each width is a TreeTableColumnWidth value that holds either a plain width or, in
 * Inclusive mode, a percentage of the tree width, which Calculate turns into an absolute width.
 */
using System;

namespace Devart.SytaTor.ZalbeLia.Controls.TreeTableControl
{
	internal enum TreeTableColumnMode
	{
		Independed,
		Inclusive
	}

	internal struct TreeTableColumnWidth
	{
		private int _width;
		private readonly TreeTableColumnMode _mode;

		public TreeTableColumnWidth(int width)
			: this(width, TreeTableColumnMode.Independed)
		{
		}

		public TreeTableColumnWidth(int width, TreeTableColumnMode mode)
		{
			// A struct constructor must assign every field before the Width setter can run, and
			// _mode is set before Width because the setter checks it.
			_width = -1;
			_mode = mode;
			Width = width;
		}

		public int Width
		{
			get { return _width; }
			set
			{
				// Inclusive widths are percentages, so values above 100 are rejected; negative
				// values pass in either mode.
				if (Mode == TreeTableColumnMode.Inclusive && value > 100)
					throw new ArgumentException("Unacceptable value for the property Width. Value is " + value);
				_width = value;
			}
		}

		public readonly TreeTableColumnMode Mode
		{
			get { return _mode; }
		}

		public int Calculate(int treeWidth)
		{
			if (Mode != TreeTableColumnMode.Inclusive)
				return _width;

			// Scales the percentage by the tree width and truncates, so treeWidth 450 and width 25
			// give 450 / 100.0 * 25 = 112.5, returned as 112.
			return (int)(((double)treeWidth / 100.0) * _width);
		}
	}

	internal class TreeTableColumn
	{
		#region Fields

		TreeTableColumnWidth _sizingWidth;
		TreeTableColumnWidth _userWidth = new TreeTableColumnWidth(-1);
		TreeTableColumnWidth _initialWidth = new TreeTableColumnWidth(-1);

		bool _calculateWidthRequired = true;
		bool _isVisible = true;
		TreeTableColumnType _type;
		int _currentLeft;
		int _currentWidth;
		int _newLeft;
		int _newWidth;
		int _resizingWidth;
		bool _locked;
		private readonly string _name;

		#endregion Fields

		public TreeTableColumn(string name, TreeTableColumnType type, int width)
		{
			_name = name;
			Type = type;
			_sizingWidth = new TreeTableColumnWidth(width);
		}

		/// <summary>
		/// Passes -1 as the width, the same value the user and initial widths start with.
		/// </summary>
		public TreeTableColumn(string name, TreeTableColumnType type)
			: this(name, type, -1)
		{
		}

		public string Name
		{
			get { return _name; }
		}

		#region Properties

		/// <summary>
		/// TreeTableColumnWidth is a struct, so this getter returns a copy, and changing a width
		/// means assigning a whole new value here.
		/// </summary>
		public TreeTableColumnWidth SizingWidth
		{
			get { return _sizingWidth; }
			set { _sizingWidth = value; }
		}

		public TreeTableColumnWidth UserWidth
		{
			get { return _userWidth; }
			set { _userWidth = value; }
		}

		public TreeTableColumnWidth InitialWidth
		{
			get { return _initialWidth; }
			set { _initialWidth = value; }
		}

		public bool CalculateWidthRequired
		{
			get { return _calculateWidthRequired; }
			set { _calculateWidthRequired = value; }
		}

		public bool IsVisible
		{
			get { return _isVisible; }
			set { _isVisible = value; }
		}

		public TreeTableColumnType Type
		{
			get { return _type; }
			set { _type = value; }
		}

		public int CurrentLeft
		{
			get { return _currentLeft; }
			set { _currentLeft = value; }
		}

		public int CurrentWidth
		{
			get { return _currentWidth; }
			set { _currentWidth = value; }
		}

		public int NewLeft
		{
			get { return _newLeft; }
			set { _newLeft = value; }
		}

		public int NewWidth
		{
			get { return _newWidth; }
			set { _newWidth = value; }
		}

		public int ResizingWidth
		{
			get { return _resizingWidth; }
			set { _resizingWidth = value; }
		}

		public bool Locked
		{
			get { return _locked; }
			set { _locked = value; }
		}

		#endregion Properties
	}
}
