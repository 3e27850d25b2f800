/*
 * Event arguments that pair an item with a selected flag; the constructor fixes both values, and
 * the properties only read them afterwards.
 */
using Devart.SytaTor;
using Devart.SytaTor.ZalbeLia.Core.Features.MemberList;
using System;
using System.Windows.Forms;

namespace EjVq
{
	internal class ItemSelectionEventArgs : EventArgs
	{
		private readonly bool isSelected;

		private readonly aJaa item;

		public ItemSelectionEventArgs(aJaa item, bool isSelected)
		{
			this.isSelected = isSelected;
			this.item = item;
		}

		public bool IsSelected
		{
			get
			{
				return this.isSelected;
			}
		}

		public aJaa Item
		{
			get
			{
				return this.item;
			}
		}
	}
}
