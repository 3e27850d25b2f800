/*
 * Tracks a change state per editor line by keeping one RetryCounter for each line index and
 * updating it as undo items are applied or reversed. ApplyUndo and ReverseUndo turn each item's
 * operation into a line shift through GetShift, then mark the item's own line and insert, restore
 * or remove the lines after it. Counters removed from the list are kept under the undo item that
 * removed them. A later insertion made while SetUndo holds that same item puts those counters
 * back. Each change to the list is announced through the insert, remove, update, shift and clear
 * events.
 */
using Devart.Shell;
using VelneNo.Editor.TextSource;
using System;
using System.Collections.Generic;
using System.Drawing;

namespace CodeEditorUi
{
    internal sealed class LineChangeTracker
    {
		/// <summary>
		/// Read-only view of the tracked counters, where position i holds the state of editor line
		/// i.
		/// </summary>
		internal IReadOnlyList<RetryCounter> Lines => _changes;

		/// <summary>
		/// Undo item set by SetUndo and cleared by EndUndo. While it is set, increments are tracked
		/// as undo-driven and restores look up counters saved under it.
		/// </summary>
		private IUndoData undo;
		private readonly List<RetryCounter> _changes = new List<RetryCounter>();
		/// <summary>
		/// Counter ranges removed by RemoveRange, keyed by the undo item that removed them;
		/// AppendShift and Collapse consume an entry, and ClearTracked prunes them.
		/// </summary>
		private readonly Dictionary<IUndoData, List<RetryCounter>> rollbackChanges = new Dictionary<IUndoData, List<RetryCounter>>();

		public void ApplyUndo(IUndoData data)
		{
			// A shift of 1 only marks the line, greater than 1 also adds shift - 1 lines after it,
			// and zero or less removes |shift| - 1 lines after it.
			int shift = GetShift(data);
			if(shift == 1)
				AppendSplit(data.Position.Y);
			else if(shift > 0)
				AppendShift(data.Position.Y, shift);
			else
				AppendRemove(data, shift);
		}

		/// <summary>
		/// Undoes one item: a plain edit lowers the line's counter. A removal lowers it and drops
		/// the following lines.
		/// </summary>
		public void ReverseUndo(IUndoData data)
		{
			int shift = GetShift(data);
			if(shift == 1)
			{
				var lineIndex = data.Position.Y;
				var change = _changes[data.Position.Y];
				change.TryDecrement();
				if(change.GetState() == SlotState.None)
					OnLineRemoved(lineIndex, change);
				else
					OnLineUpdated(lineIndex, change);
			}
			else if(shift > 0)
				Collapse(data.Position.Y);
			else
				Rollback(data, shift);
		}

		/// <summary>
		/// Saves a checkpoint on every counter, then raises Cleared once rather than one event per
		/// line.
		/// </summary>
		public void RefreshAll()
		{
			for(int i = 0; i < _changes.Count; i++)
				_changes[i].SaveCheckpoint();
			OnCleared();
		}

		public SlotState GetLineState(int lineIndex)
		{
			// Lines beyond the tracked range have never been touched, so they report None.
			return lineIndex >= _changes.Count ? SlotState.None : _changes[lineIndex].GetState();
		}

        public void ClearTracked(IUndoList undoList = null)
		{
			// With no list, every line is reported removed and all state is dropped. With a list,
			// only saved ranges keyed by its items are discarded.
			if(undoList == null)
			{
				for(int i = 0; i < _changes.Count; i++)
					OnLineRemoved(i, _changes[i]);
				_changes.Clear();
                rollbackChanges.Clear();
			}
			else if(rollbackChanges.Count > 0)
			{
				foreach(IUndoData undoData in undoList)
					rollbackChanges.Remove(undoData);
			}
		}

		public void SetUndo(IUndoData data)
        {
            undo = data;
        }

		public void EndUndo()
        {
            undo = null;
        }

		private void AppendRemove(IUndoData data, int lineRemoved)
		{
			int lineIndex = data.Position.Y;
			lineRemoved = Math.Abs(lineRemoved);
			EnsureCapacity(lineIndex + lineRemoved);
			int index = lineIndex + 1;
			int lineRemovedCount = lineRemoved - 1;
			var splitted = _changes[lineIndex];
			var state = splitted.GetState();
			splitted.TrackIncrement(undo != null);
			if(state == SlotState.None)
				OnLineInserted(lineIndex, splitted);
			else
				OnLineUpdated(lineIndex, splitted);
			RemoveRange(data, index, lineRemovedCount);
			OnShifted(index, -lineRemovedCount);
		}

		private void AppendShift(int position, int lines)
        {
			EnsureCapacity(position + 1);
			var splitted = _changes[position];
			var state = splitted.GetState();
			splitted.TrackIncrement(undo != null);
			if(state == SlotState.None)
				OnLineInserted(position, splitted);
			else
				OnLineUpdated(position, splitted);
			int index = position + 1;
		    // When the current undo item removed lines earlier, those counters come back in place
		    // of fresh ones.
		    if(undo != null && rollbackChanges.TryGetValue(undo, out var restoredItems))
			{
				rollbackChanges.Remove(undo);
				// Raised before the insert, so OnShifted checks the range against the list's count
				// before the insert.
				OnShifted(index, restoredItems.Count);
				_changes.InsertRange(index, restoredItems);
		        for(int i = 0; i < restoredItems.Count; i++)
		        {
		            var rollbackItem = restoredItems[i];
		            OnLineInserted(index + i, rollbackItem);
		        }
			}
			else
			{
				OnShifted(index, lines - 1);
				// Example: Break gives shift 2, so one new counter starting at 1 is inserted at
				// position + 1.
				for(int i = 1; i < lines; i++)
				{
					var inserted = new RetryCounter(1);
					int insertedIndex = position + i;
					_changes.Insert(insertedIndex, inserted);
					OnLineInserted(insertedIndex, inserted);
				}
			}
		}

		/// <summary>
		/// Single-line edit: only the line's counter changes and no lines move.
		/// </summary>
		private void AppendSplit(int position)
        {
			EnsureCapacity(position + 1);
			var splitted = _changes[position];
			var state = splitted.GetState();
			splitted.TrackIncrement(undo != null);
			if(state == SlotState.None)
				OnLineInserted(position, splitted);
			else
				OnLineUpdated(position, splitted);
		}

		private void Collapse(int position)
		{
			// Without saved counters for the current undo item nothing happens, including no
			// decrement of the line.
			if(undo != null && rollbackChanges.TryGetValue(undo, out var restoredItems))
			{
				rollbackChanges.Remove(undo);
				var change = _changes[position];
				change.TryDecrement();
				if(change.GetState() == SlotState.None)
					OnLineRemoved(position, change);
				else
					OnLineUpdated(position, change);
				int index = position + 1;
				OnShifted(index, restoredItems.Count);
				_changes.InsertRange(index, restoredItems);
				for(int i = 0; i < restoredItems.Count; i++)
				{
					var rollbackItem = restoredItems[i];
					var state = rollbackItem.GetState();
					// Restored counters in the None state are put back silently, with no insert
					// event.
					if(state == SlotState.Changed || state == SlotState.Saved)
						OnLineInserted(index + i, rollbackItem);
				}
			}
		}

		/// <summary>
		/// Mirror of AppendRemove that lowers the line's counter instead of raising it, then drops
		/// and saves the following lines.
		/// </summary>
		private void Rollback(IUndoData data, int lineRemoved)
		{
			int lineIndex = data.Position.Y;
			lineRemoved = Math.Abs(lineRemoved);
			var change = _changes[lineIndex];
			change.TryDecrement();
			if(change.GetState() == SlotState.None)
				OnLineRemoved(lineIndex, change);
			else
				OnLineUpdated(lineIndex, change);
			int index = lineIndex + 1;
			int lineRemovedCount = lineRemoved - 1;
			RemoveRange(data, index, lineRemovedCount);
			OnShifted(index, -lineRemovedCount);
		}

		private void RemoveRange(IUndoData key, int index, int lines)
        {
		    // Too few counters past index are reported as a diagnostic exception through
		    // analytics. The exception is never thrown here.
		    if( _changes.Count - index < lines)
		    {
		        ServiceManager.Analytics?.Track(new LineChangeException(key, index, lines, _changes), new Devart.Shell.Studio.Pair<bool, Guid>(false, default(Guid)));
		    }
			var restoreData = _changes.GetRange(index, lines);
			_changes.RemoveRange(index, lines);
			for(int i = 0; i < restoreData.Count; i++)
				OnLineRemoved(index + i, restoreData[i]);
			// Dictionary.Add throws on a duplicate key, so an undo item can hold only one saved
			// range at a time.
			rollbackChanges.Add(key, restoreData);
		}

		private void EnsureCapacity(int lines)
        {
			// Pads the list with untouched counters so index lines - 1 exists. Example: with 3
			// counters, EnsureCapacity(6) adds counters at 3, 4 and 5.
			if(_changes.Capacity < lines)
				_changes.Capacity = lines;
			for(int i = _changes.Count; i < lines; i++)
			{
				var data = new RetryCounter(0);
				_changes.Add(data);
			}
		}

		private int GetShift(IUndoData data)
        {
			switch(data.Operation)
			{
				case UndoOperation.UnBreak:
					return -2;
				case UndoOperation.Break:
					return 2;
				case UndoOperation.InsertBlock:
					// A block insert spans Point.Y + 1 lines, so the first line is edited and Y
					// new lines follow.
					return ((Point)data.Data).Y + 1;
				case UndoOperation.DeleteBlock:
					return -((string[])data.Data).Length;
				default:
					return 1;
			}
		}

		internal event EventHandler<LineChangesEventArgs<RetryCounter>> LineInserted;
		internal event EventHandler<LineChangesEventArgs<RetryCounter>> LineRemoved;
		internal event EventHandler<LineChangesEventArgs<RetryCounter>> LineUpdated;
		internal event EventHandler<LineChangesShiftEventArg> LinesShifted; 
		internal event EventHandler<EventArgs> Cleared;

		private void OnLineInserted(int line, RetryCounter info)
        {
            LineInserted?.Invoke(this, new LineChangesEventArgs<RetryCounter>(line, info));
		}

		private void OnLineRemoved(int line, RetryCounter info)
        {
            LineRemoved?.Invoke(this, new LineChangesEventArgs<RetryCounter>(line, info));
		}

		private void OnLineUpdated(int line, RetryCounter info)
        {
            LineUpdated?.Invoke(this, new LineChangesEventArgs<RetryCounter>(line, info));
		}

		private void OnShifted(int start, int lines)
        {
			if((lines > 0 && _changes.Count >= start + lines) || (lines < 0 && _changes.Count > start))
                LinesShifted?.Invoke(this, new LineChangesShiftEventArg(start, lines));
		}
		private void OnCleared()
        {
            Cleared?.Invoke(this, EventArgs.Empty);
		}

        private class LineChangeException : Exception
        {
            /// <summary>
            /// Carries a multi-line message describing the undo item, the requested range and the
            /// list size, for the report sent from RemoveRange.
            /// </summary>
            public LineChangeException(IUndoData undoData, int index, int linesCount, List<RetryCounter> changes) : base(GetMessage(undoData, index, linesCount, changes))
            {
            }

            private static string GetMessage(IUndoData undoData, int index, int linesCount, List<RetryCounter> changes)
            {
                var sb = new System.Text.StringBuilder();
                sb.AppendLine("SYTATOR-11515 Exception Handler.");
                sb.AppendLine("Undo data:");
                sb.AppendLine($"Operation: {undoData.Operation}");
                sb.AppendLine($"Position: {undoData.Position}");
                sb.AppendLine($"Reason: {undoData.Reason}");
                sb.AppendLine($"UndoFlag: {undoData.UndoFlag}");
                sb.AppendLine($"UpdateCount: {undoData.UpdateCount}");
                sb.AppendLine($"position: {index}");
                sb.AppendLine($"linesCount: {linesCount}");
                sb.AppendLine($"changes.Count: {changes.Count}");
                return sb.ToString();
            }
        }
	}
}
