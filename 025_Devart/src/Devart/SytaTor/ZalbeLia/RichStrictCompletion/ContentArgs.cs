/*
 * Carries the owner, row, column and index a ColumnContent works on; only the owner is fixed at
 * construction.
 */
using System;
using System.Windows.Forms;
using Devart.SytaTor.ZalbeLia;

namespace Devart.SytaTor.ZalbeLia.RichStrictCompletion
{
	internal class ContentArgs
	{
		public ContentArgs(qoXq owner)
		{
			this.owner = owner;
		}

		public qoXq Owner
		{
			get
			{
				return this.owner;
			}
		}

		private qoXq owner;

		public TreeTableRow Row;

		public TreeTableColumn Column;

		public int Index;
	}
}
