/*
 * Supplies the block definitions that the base HighlightController works from. Each HighlightItem
 * pairs a block id with a position in the block (start, middle or end) and the token ids that mark
 * that position.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Devart.SytaTor;
using Devart.SytaTor.ZalbeLia;

namespace SyntaxHighlighting
{
	internal class SyntaxHighlightController: HighlightController
	{
		/// <summary>
		/// Block ids; items sharing an id describe parts of the same kind of block.
		/// </summary>
		private const int ParenthesisBlock = 1;
		private const int QueryBlock = 2;
		private const int NestedParenthesisBlock = 3;
		private const int InnerParenthesisBlock = 4;
		private const int StatementBlock = 5;

		/// <summary>
		/// Token type ids used in the item definitions; several blocks reuse the same parenthesis
		/// tokens.
		/// </summary>
		private const int LeftParenthesisToken = 266;
		private const int RightParenthesisToken = 748;
		private const int SelectToken = 929;
		private const int QueryMiddleToken = 732;
		private const int NestedBlockToken = 1675;
		private const int InnerBlockToken = 302;
		private const int StatementStartToken = 299;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public SyntaxHighlightController(IZalbeLiaWindowHost host, IZalbeLiaEnvironmentDescriptor env, IHostManager hostManager)
            : base(host, env, hostManager)
		{ }

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override IList<HighlightItem> GetHighlightBlocks()
		{
			List<HighlightItem> blocks = new List<HighlightItem>();
			blocks.Add(new HighlightItem(ParenthesisBlock, ItemLocation.StartToken, new int[] { LeftParenthesisToken }));
			blocks.Add(new HighlightItem(ParenthesisBlock, ItemLocation.EndToken, new int[] { RightParenthesisToken }));
			// The query block has a start item and a middle item but no end item.
			blocks.Add(new HighlightItem(QueryBlock, ItemLocation.StartToken, new int[] { SelectToken }));
			blocks.Add(new HighlightItem(QueryBlock, ItemLocation.MiddleToken, new int[] { QueryMiddleToken }));
			// Nested and inner parenthesis blocks differ from the plain parenthesis block by a
			// second token id stored alongside the parenthesis token.
			blocks.Add(new HighlightItem(NestedParenthesisBlock, ItemLocation.StartToken, new int[] { LeftParenthesisToken, NestedBlockToken }));
			blocks.Add(new HighlightItem(NestedParenthesisBlock, ItemLocation.EndToken, new int[] { RightParenthesisToken, NestedBlockToken }));
			blocks.Add(new HighlightItem(InnerParenthesisBlock, ItemLocation.StartToken, new int[] { LeftParenthesisToken, InnerBlockToken }));
			blocks.Add(new HighlightItem(InnerParenthesisBlock, ItemLocation.EndToken, new int[] { RightParenthesisToken, InnerBlockToken }));
			// The statement block starts on its own token but ends on the same token as a closing
			// parenthesis.
			blocks.Add(new HighlightItem(StatementBlock, ItemLocation.StartToken, new int[] { StatementStartToken }));
			blocks.Add(new HighlightItem(StatementBlock, ItemLocation.EndToken, new int[] { RightParenthesisToken }));
			return blocks;
		}
	}
}
