/*
 * Stores annotations as cells of a CellGrid and reports every change to the owner object. Each
 * mutating method brackets its work between owner.adv(...) and owner.rp() in a finally block,
 * reports the affected line range through owner.adw, and ORs EditEventKind.i into the value read
 * by ady and written by adz. Items whose offset is int.MaxValue carry no id: several may exist,
 * and the navigation methods cycle through them relative to the line of owner.act(). Any other
 * offset is unique, because adding it first removes any item with the same id.
 */
using System;
using System.Collections;
using System.Drawing;
using VelneNo.Syntax;

namespace VelneNo.Editor
{
	
	internal partial class MarkerList : CellGrid, System.Collections.ICollection, System.Collections.IEnumerable, IMarkerCollection, System.Collections.IList
	{
		private bi owner;

		public MarkerList(bi owner)
		{
			this.owner = owner;
		}

		/// <summary>
		/// Rebuilds from the source's line, column and offset values; Clear brackets itself again
		/// inside this bracket, and the full range 0 to int.MaxValue is reported afterwards.
		/// </summary>
		public void ReplaceAll(IMarkerCollection source)
		{
			this.owner.adv(EditAction.h);
			try
			{
				this.Clear();
				foreach (AnnotationBase current in source)
				{
					this.Add(this.CreateCell(current.Line(), current.Column(), current.Offset()));
				}
				this.owner.adw(0, 2147483647);
				bi target = this.owner;
				target.adz(target.ady() | EditEventKind.i);
			}
			finally
			{
				this.owner.rp();
			}
		}
		
		private void SelectUnassigned(bool forward)
		{
			int num = -1;
			if (forward)
			{
				for (int i = 0; i < this.Count; i++)
				{
					AnnotationBase item = this.GetCell(i);
					if (item.Offset() == 2147483647 && item.Line() > this.owner.act().Y)
					{
						num = i;
						break;
					}
				}
				if (num == -1)
				{
					for (int j = 0; j < this.Count; j++)
					{
						if (this.GetCell(j).Offset() == 2147483647)
						{
							num = j;
							break;
						}
					}
				}
			}
			else
			{
				for (int k = this.Count - 1; k >= 0; k--)
				{
					AnnotationBase item2 = this.GetCell(k);
					if (item2.Offset() == 2147483647 && item2.Line() < this.owner.act().Y)
					{
						num = k;
						break;
					}
				}
				if (num == -1)
				{
					for (int l = this.Count - 1; l >= 0; l--)
					{
						if (this.GetCell(l).Offset() == 2147483647)
						{
							num = l;
							break;
						}
					}
				}
			}
			if (num >= 0 && num < this.Count)
			{
				AnnotationBase item3 = this.GetCell(num);
				this.owner.adv(EditAction.a);
				try
				{
					bi target = this.owner;
					target.adz(target.ady() | (EditEventKind.q | EditEventKind.t));
					this.owner.aco(item3.Column(), item3.Line());
				}
				finally
				{
					this.owner.rp();
				}
			}
		}
		
		/// <summary>
		/// A real id is removed first so it stays unique; int.MaxValue entries are added without
		/// removal, so several may sit on one line.
		/// </summary>
		private void AddAt(int line, int column, int id)
		{
			this.owner.adv(EditAction.h);
			try
			{
				if (id != 2147483647)
				{
					this.RemoveById(id);
				}
				this.SetCellValue(line, column, id);
				this.owner.adw(line, line);
				bi target = this.owner;
				target.adz(target.ady() | EditEventKind.i);
			}
			finally
			{
				this.owner.rp();
			}
		}
		public int IndexOfKey(int line)
		{
			return this.GetValueForRow(line);
		}
		public int IndexOfRange(Point start, Point end)
		{
			return this.GetValueInRange(start, end, this.RangeComparer);
		}
		public int IndexOfRangeIn(Point start, Point end, IList list)
		{
			return this.CollectCellsInRange(start, end, list, this.RangeComparer);
		}
		/// <summary>
		/// Returns null when no item has that id.
		/// </summary>
		public AnnotationBase GetItemById(int id)
		{
			int num = this.FindValueIndex(id);
			AnnotationBase result;
			if (num >= 0)
			{
				result = this.GetCell(num);
				return result;
			}
			result = null;
			return result;
		}
		/// <summary>
		/// Linear scan comparing only INamedMarker items, by ordinal string equality; the first
		/// match is returned.
		/// </summary>
		public AnnotationBase FindByName(string name)
		{
			foreach (AnnotationBase current in this)
			{
				if (current is INamedMarker && ((INamedMarker)current).Name() == name)
				{
					return current;
				}
			}
			return null;
		}
		public void AddAtLine(int line, int id)
		{
			this.AddAt(line, 0, id);
		}
		public void InsertAtPoint(Point position, int id)
		{
			this.AddAt(position.Y, position.X, id);
		}
		public void AddEntry(Point position, int id, string name, string description, string category)
		{
			this.owner.adv(EditAction.h);
			try
			{
				if (id != 2147483647)
				{
					this.RemoveById(id);
				}
				this.SetCell(new TokenInfo(position.Y, position.X, id, name, description, category));
				this.owner.adw(position.Y, position.Y);
				bi target = this.owner;
				target.adz(target.ady() | EditEventKind.i);
			}
			finally
			{
				this.owner.rp();
			}
		}
		/// <summary>
		/// INamedMarker items keep name, description and category through AddEntry; other items
		/// pass only line, column and offset.
		/// </summary>
		public void AddItem(AnnotationBase item)
		{
			if (item is INamedMarker)
			{
				INamedMarker named = (INamedMarker)item;
				this.AddEntry(named.AsPoint(), named.Offset(), named.Name(), named.Description(), named.Category());
				return;
			}
			this.AddAt(item.Line(), item.Column(), item.Offset());
		}
		
		/// <summary>
		/// For int.MaxValue the scan starts at the line's row index and moves forward through items
		/// on that line until one has that offset; other ids are looked up directly. Either way the
		/// index is returned only if the item lies on the given line, else -1, so an id present on
		/// another line counts as absent.
		/// </summary>
		public int FindItemIndex(int id, int line)
		{
			int num;
			if (id == 2147483647)
			{
				num = this.FindRowIndex(line);
				while (num >= 0 && num < this.Count)
				{
					if (this.GetCell(num).Line() != line)
					{
						break;
					}
					if (this.GetCell(num).Offset() == id)
					{
						break;
					}
					num++;
				}
			}
			else
			{
				num = this.FindValueIndex(id);
			}
			int result;
			if (num >= 0 && num < this.Count && this.GetCell(num).Line() == line)
			{
				result = num;
			}
			else
			{
				result = -1;
			}
			return result;
		}
		public bool TryGetPosition(int id, out Point position)
		{
			bool result;
			int num = this.FindValueIndex(id);
			if (num >= 0)
			{
				AnnotationBase item = this.GetCell(num);
				position = new Point(item.Column(), item.Line());
				result = true;
			}
			else
			{
				position = new Point(0, 0);
				result = false;
			}
			return result;
		}
		/// <summary>
		/// Removes the item if FindItemIndex finds it on that line, otherwise adds it; an id
		/// present on another line is moved here, because AddAt first removes it by id.
		/// </summary>
		public void ToggleAt(Point position, int id)
		{
			int num = this.FindItemIndex(id, position.Y);
			if (num >= 0)
			{
				this.RemoveAtIndex(num);
				return;
			}
			this.AddAt(position.Y, position.X, id);
		}
		public void ToggleLine(int line, int id)
		{
			int num = this.FindItemIndex(id, line);
			if (num >= 0)
			{
				this.RemoveAtIndex(num);
				return;
			}
			this.AddAtLine(line, id);
		}
		public void ToggleAtCaret(int id)
		{
			this.ToggleAt(this.owner.act(), id);
		}
		/// <summary>
		/// Toggles an id-less mark at column 0 of the owner.act() line.
		/// </summary>
		public void ToggleLineMark()
		{
			this.ToggleLine(this.owner.act().Y, 2147483647);
		}
		public void ToggleItem(AnnotationBase item)
		{
			if (item is INamedMarker)
			{
				INamedMarker named = (INamedMarker)item;
				this.ToggleEntry(named.AsPoint(), named.Offset(), named.Name(), named.Description(), named.Category());
				return;
			}
			this.ToggleAt(item.AsPoint(), item.Offset());
		}
		public void ToggleEntry(Point position, int id, string name, string description, string category)
		{
			int num = this.FindItemIndex(id, position.Y);
			if (num >= 0)
			{
				this.RemoveAtIndex(num);
				return;
			}
			this.AddEntry(position, id, name, description, category);
		}
		public void RemoveById(int id)
		{
			int num = this.FindValueIndex(id);
			if (num >= 0)
			{
				this.RemoveAtIndex(num);
			}
		}
		
		/// <summary>
		/// Scans backward from the lookup index while items stay on the line, removing the first
		/// one with the given offset.
		/// </summary>
		public void RemoveAtLine(int line, int id)
		{
			int num = 0;
			if (this.ftv(line, out num, this.RowKeyComparer))
			{
				for (int i = num; i >= 0; i--)
				{
					if (this.GetCell(i).Line() != line)
					{
						return;
					}
					if (this.GetCell(i).Offset() == id)
					{
						this.RemoveAtIndex(i);
						return;
					}
				}
			}
		}
		/// <summary>
		/// The line is read before RemoveAt because the cell is gone afterwards; negative indexes
		/// are ignored.
		/// </summary>
		public void RemoveAtIndex(int index)
		{
			if (index >= 0)
			{
				this.owner.adv(EditAction.h);
				try
				{
					int num = this.GetCell(index).Line();
					this.RemoveAt(index);
					bi target = this.owner;
					target.adz(target.ady() | EditEventKind.i);
					this.owner.adw(num, num);
				}
				finally
				{
					this.owner.rp();
				}
			}
		}
		/// <summary>
		/// An empty list skips the owner calls; the return inside try still runs the finally block.
		/// </summary>
		public override void Clear()
		{
			if (this.Count > 0)
			{
				this.owner.adv(EditAction.h);
				try
				{
					base.Clear();
					this.owner.adw(0, 2147483647);
					bi target = this.owner;
					target.adz(target.ady() | EditEventKind.i);
					return;
				}
				finally
				{
					this.owner.rp();
				}
			}
			base.Clear();
		}
		/// <summary>
		/// Removes items backward from the lookup index until one on another line appears; the flag
		/// and line are reported once after the loop.
		/// </summary>
		public void RemoveAllOnLine(int line)
		{
			int num = 0;
			if (this.ftv(line, out num, this.RowKeyComparer))
			{
				this.owner.adv(EditAction.h);
				try
				{
					for (int i = num; i >= 0; i--)
					{
						if (this.GetCell(i).Line() != line)
						{
							break;
						}
						this.RemoveAt(i);
					}
					bi target = this.owner;
					target.adz(target.ady() | EditEventKind.i);
					this.owner.adw(line, line);
				}
				finally
				{
					this.owner.rp();
				}
			}
		}
		public void Reset()
		{
			this.Clear();
		}
		/// <summary>
		/// Walks backward so removals do not shift items not yet visited; each removed item's line
		/// is reported.
		/// </summary>
		public void RemoveUnassigned()
		{
			this.owner.adv(EditAction.h);
			try
			{
				for (int i = this.Count - 1; i >= 0; i--)
				{
					AnnotationBase item = this.GetCell(i);
					if (item.Offset() == 2147483647)
					{
						this.owner.adw(item.Line(), item.Line());
						this.Remove(item);
					}
				}
				bi target = this.owner;
				target.adz(target.ady() | EditEventKind.i);
			}
			finally
			{
				this.owner.rp();
			}
		}
		/// <summary>
		/// Returns one more than the largest offset, or 0 for an empty list. Items whose offset
		/// is int.MaxValue are not counted.
		/// </summary>
		public int NextFreeId()
		{
			// Example: offsets 0, 3 and int.MaxValue give 4.
			int num = -1;
			foreach (AnnotationBase current in this)
			{
				if (current.Offset() != 2147483647 && current.Offset() > num)
				{
					num = current.Offset();
				}
			}
			return num + 1;
		}
		
		/// <summary>
		/// Does nothing for an unknown id; otherwise passes the item's column and line to
		/// owner.aco, as SelectUnassigned does.
		/// </summary>
		public void SelectItem(int id)
		{
			int num = this.FindValueIndex(id);
			if (num >= 0)
			{
				AnnotationBase item = this.GetCell(num);
				this.owner.adv(EditAction.a);
				try
				{
					bi target = this.owner;
					target.adz(target.ady() | (EditEventKind.q | EditEventKind.t));
					this.owner.aco(item.Column(), item.Line());
				}
				finally
				{
					this.owner.rp();
				}
			}
		}
		/// <summary>
		/// Both directions visit only items without an id.
		/// </summary>
		public void FindPreviousItem()
		{
			this.SelectUnassigned(false);
		}
		public void FindNextItem()
		{
			this.SelectUnassigned(true);
		}
	}
}
