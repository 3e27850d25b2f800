/*
 * Keeps an ordered list of lexer blocks with a cursor, Index. CurrentBlock reads and writes the
 * block at the cursor. Blocks copies the list out or replaces it wholesale. Clone copies the
 * cursor along with a clone of each block.
 */
using System;
using System.Collections;

namespace VelneNo.Syntax
{
	internal class BlockCollection : SyntaxContainer, System.ICloneable
	{
		/// <summary>
		/// Starts at -1, so CurrentBlock throws until Index is set within 0..Count-1. Removing
		/// blocks does not adjust it.
		/// </summary>
		private int index = -1;
        private ArrayList blocks = new ArrayList();

		public BlockCollection() : base()
		{
		}

		public int Index
		{
			get { return this.index; }
			set { this.index = value; }
		}

		public ILexer CurrentBlock
		{
			get { return (ILexer)blocks[this.index]; }
			set { blocks[this.index] = value; }
		}

		public ILexer[] Blocks
		{
			get
			{
				ILexer[] result = new SyntaxCategory[blocks.Count];
				for (int i = 0; i < blocks.Count; i++)
					result[i] = (ILexer)blocks[i];
				return result;
			}
			set
			{
				blocks.Clear();
				for (int i = 0; i < value.Length; i++)
					blocks.Add(value[i]);
			}
		}

		public void AddBlock(ILexer block)
		{
			blocks.Add(block);
		}

		/// <summary>
		/// Returns false instead of throwing when the index is out of range.
		/// </summary>
		public bool RemoveBlock(int index)
		{
			if ((index >= 0) && (index < blocks.Count))
			{
				blocks.RemoveAt(index);
				return true;
			}
			return false;
		}

		public void ClearBlocks()
		{
			blocks.Clear();
		}

		public object Clone()
		{
			BlockCollection result = new BlockCollection();
			result.index = this.index;
			foreach (SyntaxCategory block in blocks)
				result.AddBlock((SyntaxCategory)block.Clone());
			return result;
		}
    }
}
