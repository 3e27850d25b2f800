/*
 * Provides the SQL Server list of highlight blocks. The list is rebuilt on each call.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Devart.SytaTor;
using Devart.SytaTor.ZalbeLia;

namespace HostControllers
{
	internal class SqlHighlightController : HighlightController
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public SqlHighlightController(IZalbeLiaWindowHost windowHost, IZalbeLiaEnvironmentDescriptor environmentDescriptor, IHostManager hostManager)
			: base(windowHost, environmentDescriptor, hostManager)
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override IList<HighlightItem> GetHighlightBlocks()
		{
			// Items are grouped by their first argument, and each group pairs a Begin with an End
			// or a Middle. Groups 3 and 4 reuse group 1's values and add a second value.
			return new List<HighlightItem>
			{
				new HighlightItem(1, ItemLocation.Begin, new int[]
				{
					259
				}),
				new HighlightItem(1, ItemLocation.End, new int[]
				{
					734
				}),
				new HighlightItem(2, ItemLocation.Begin, new int[]
				{
					908
				}),
				new HighlightItem(2, ItemLocation.Middle, new int[]
				{
					719
				}),
				new HighlightItem(3, ItemLocation.Begin, new int[]
				{
					259,
					1642
				}),
				new HighlightItem(3, ItemLocation.End, new int[]
				{
					734,
					1642
				}),
				new HighlightItem(4, ItemLocation.Begin, new int[]
				{
					259,
					294
				}),
				new HighlightItem(4, ItemLocation.End, new int[]
				{
					734,
					294
				})
			};
		}
	}
}
