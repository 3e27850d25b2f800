/*
 * Holds the settings for one parameter in a layout: a name fixed at construction, a size mode, a
 * requested width with min and max limits, and visibility and enabled flags. Left, Top,
 * ActualWidth, Height, LineIndex and IsProcessed are plain stored values with no logic in this
 * class.
 */
namespace Devart.SytaTor.ZalbeLia.Layout
{
	internal class ParameterStyle
	{
		private ParameterWidth width;

		private readonly string name;

		private SizeMode sizeMode;

		private int left;

		private int top;

		private int actualWidth;

		private int height;

		private int lineIndex;

		private bool isProcessed;

		/// <summary>
		/// Both limits default to -1 pixels, the same value the two-argument constructor passes for
		/// the width.
		/// </summary>
		private ParameterWidth minWidth = new ParameterWidth(-1);

		private ParameterWidth maxWidth = new ParameterWidth(-1);

		private bool isVisible = true;

		private bool isEnabled = true;

		public string Name
		{
			get
			{
				return name;
			}
		}

		/// <summary>
		/// Name is readonly, so a parameter with a different name needs a new instance.
		/// </summary>
		public ParameterStyle(string name, SizeMode sizeMode, int width)
		{
			this.name = name;
			SizeMode = sizeMode;
			this.width = new ParameterWidth(width);
		}

		public ParameterStyle(string name, SizeMode sizeMode)
			: this(name, sizeMode, -1)
		{
		}

		public SizeMode SizeMode
		{
			get
			{
				return sizeMode;
			}
			set
			{
				sizeMode = value;
			}
		}

		/// <summary>
		/// ParameterWidth is a struct, so this getter returns a copy. To change a width, assign a
		/// whole new ParameterWidth here.
		/// </summary>
		public ParameterWidth Width
		{
			get
			{
				return width;
			}
			set
			{
				width = value;
			}
		}

		public ParameterWidth MinWidth
		{
			get
			{
				return minWidth;
			}
			set
			{
				minWidth = value;
			}
		}

		public ParameterWidth MaxWidth
		{
			get
			{
				return maxWidth;
			}
			set
			{
				maxWidth = value;
			}
		}

		public bool IsVisible
		{
			get
			{
				return isVisible;
			}
			set
			{
				isVisible = value;
			}
		}

		public bool IsEnabled
		{
			get
			{
				return isEnabled;
			}
			set
			{
				isEnabled = value;
			}
		}

		public int Left
		{
			get
			{
				return left;
			}
			set
			{
				left = value;
			}
		}

		public int Top
		{
			get
			{
				return top;
			}
			set
			{
				top = value;
			}
		}

		public int ActualWidth
		{
			get
			{
				return actualWidth;
			}
			set
			{
				actualWidth = value;
			}
		}

		public int Height
		{
			get
			{
				return height;
			}
			set
			{
				height = value;
			}
		}

		public int LineIndex
		{
			get
			{
				return lineIndex;
			}
			set
			{
				lineIndex = value;
			}
		}

		public bool IsProcessed
		{
			get
			{
				return isProcessed;
			}
			set
			{
				isProcessed = value;
			}
		}
	}
}
