/*
 * Holds one cell's location, item, column, width and height, all set once by the constructor and
 * exposed through read-only properties.
 */
using Devart.SytaTor;
using Devart.SytaTor.ZalbeLia.Core.Features.MemberList;
using System.Windows.Forms;

namespace EjVq
{
	internal class ItemCellInfo
	{
		/// <summary>
		/// Not marked readonly, but nothing in this class assigns it outside the constructor.
		/// </summary>
		private System.Drawing.Point location;

		private readonly aJaa item;

		private readonly WJdX column;

		private readonly int width;

		private readonly int height;

		public ItemCellInfo(System.Drawing.Point location, aJaa item, WJdX column, int width, int height)
		{
			this.location = location;
			this.item = item;
			this.column = column;
			this.width = width;
			this.height = height;
		}

		/// <summary>
		/// Point is a struct, so callers get a copy and cannot alter the stored location through
		/// it.
		/// </summary>
		public System.Drawing.Point Location
		{
			get
			{
				return this.location;
			}
		}

		public aJaa Item
		{
			get
			{
				return this.item;
			}
		}

		public WJdX Column
		{
			get
			{
				return this.column;
			}
		}

		public int Width
		{
			get
			{
				return this.width;
			}
		}

		public int Height
		{
			get
			{
				return this.height;
			}
		}
	}
}
