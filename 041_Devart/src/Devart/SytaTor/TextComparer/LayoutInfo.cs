/*
 * Records which unit is shown in each of four positions of a layout, with value equality over all
 * four.
 */
using System;
using Devart.SytaTor.TextCompare;
namespace Devart.SytaTor.TextComparer
{
	public struct LayoutInfo
	{
		private UnitIndex leftUnitIndex;

		private UnitIndex centerUnitIndex;

		private UnitIndex rightUnitIndex;

		private UnitIndex bottomUnitIndex;

		public UnitIndex LeftUnitIndex
		{
			get
			{
				return leftUnitIndex;
			}
			set
			{
				leftUnitIndex = value;
			}
		}

		public UnitIndex CenterUnitIndex
		{
			get
			{
				return centerUnitIndex;
			}
			set
			{
				centerUnitIndex = value;
			}
		}

		public UnitIndex RightUnitIndex
		{
			get
			{
				return rightUnitIndex;
			}
			set
			{
				rightUnitIndex = value;
			}
		}

		public UnitIndex BottomUnitIndex
		{
			get
			{
				return bottomUnitIndex;
			}
			set
			{
				bottomUnitIndex = value;
			}
		}

		public LayoutInfo(UnitIndex leftUnitIndex, UnitIndex centerUnitIndex, UnitIndex rightUnitIndex, UnitIndex bottomUnitIndex)
		{
			this.leftUnitIndex = leftUnitIndex;
			this.centerUnitIndex = centerUnitIndex;
			this.rightUnitIndex = rightUnitIndex;
			this.bottomUnitIndex = bottomUnitIndex;
		}

		/// <summary>
		/// == and != go through Equals, which boxes both values.
		/// </summary>
		public static bool operator ==(LayoutInfo first, LayoutInfo second)
		{
			return first.Equals(second);
		}

		public static bool operator !=(LayoutInfo first, LayoutInfo second)
		{
			return !(first == second);
		}

		/// <summary>
		/// Compares all four positions; the cast means obj must be a boxed LayoutInfo, so null or
		/// any other type throws.
		/// </summary>
		public override bool Equals(object obj)
		{
			LayoutInfo layoutInfo = (LayoutInfo)obj;
			return layoutInfo.LeftUnitIndex == LeftUnitIndex && layoutInfo.RightUnitIndex == RightUnitIndex && layoutInfo.CenterUnitIndex == CenterUnitIndex && layoutInfo.BottomUnitIndex == BottomUnitIndex;
		}

		/// <summary>
		/// XOR of the four hashes ignores position, so swapping two units, such as left and right,
		/// gives the same hash while Equals reports the layouts as different.
		/// </summary>
		public override int GetHashCode()
		{
			return LeftUnitIndex.GetHashCode() ^ RightUnitIndex.GetHashCode() ^ CenterUnitIndex.GetHashCode() ^ BottomUnitIndex.GetHashCode();
		}
	}
}
