/*
 * Turns a stream of named commands into groups of reference name parts, each tagged with the
 * context that encloses it. The ContextDetection commands push and pop a stack of context markers
 * that record where each context begins. The ReferencesBuilding commands append name parts to the
 * pending chunk, and each part takes the id of the innermost marker at or before its span. The
 * chunk is raised through Detected and emptied when an unconnected reference begins, when the
 * chunk is reset, or before a reference is ignored.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Devart.SytaTor;
using Devart.Shell;

namespace ReferenceDetection
{
    class ReferenceDetector : IReferenceDetector
	{
		private List<ContextMarker> context = new List<ContextMarker>(64);
		private List<ReferenceNameEntry> nameEntries = new List<ReferenceNameEntry>();

		/// <summary>
		/// Set after a chunk start so that the next name part joins the pending chunk instead of
		/// starting a new one.
		/// </summary>
		private bool startNextPart=false;
		/// <summary>
		/// While set, name parts and chunk starts are dropped until ResetReferenceChunk clears it.
		/// </summary>
		private bool startNextChunk = false;
		private static readonly PointComparer PointComparer = new PointComparer();

		public event EventHandler<EventArgs<IList<ReferenceNameEntry>>> Detected;

		private static readonly string[] targetNames = new string[] { "ContextDetection", "ReferencesBuilding" };

		public string[] TargetNames
		{
			get { return targetNames; }
		}

		/// <summary>
		/// Returns false for an unknown command name; the argument casts throw if callers pass
		/// other types.
		/// </summary>
		public bool DoAction(string name, object[] args, out object result)
		{
			bool res = true;
			result = null;
			var commandName = name;

			switch (commandName)
			{
				case "ReferencesBuilding.CreateReference":
					CreateReference(args);
					break;
				case "ReferencesBuilding.StartReferenceChunk":
					StartReferenceChunk(args);
					break;
				case "ReferencesBuilding.ResetReferenceChunk":
					ResetReferenceChunk();
					break;
				case "ReferencesBuilding.IgnoreNextReference":
					IgnoreNextReference();
					break;
				case "ContextDetection.GetContextIndex":
					// The index of the innermost context, -1 for an empty stack.
					result = context.Count - 1;
					break;
				case "ContextDetection.StartContext":
					AddToStack((String) args[0], (Point) args[1]);
					break;
				case "ContextDetection.EndContext":
					PopFromStack(args);
					break;
				default:
					res = false;
					break;
			}
			return res;
		}

        public void Reset()
        {
            ResetReferences();
		}

		private void CreateReference(object[] args)
		{
			if (!startNextChunk)
			{
				var name = (String)args[0];
				var span = (TextSpan)args[1];

				// A part that no chunk start precedes begins a new reference, so the pending
				// entries are raised first.
				if (this.nameEntries.Count > 0 && !startNextPart)
				{
					ResetReferenceChunk();
				}
				AddNameEntry(name, span);
			}
			startNextPart = false;
		}

		private void StartReferenceChunk(object[] args)
		{
			if (!startNextChunk)
			{
				// An empty-named entry marks the chunk start only when nothing is pending or an
				// earlier start still awaits its part.
				if (this.nameEntries.Count == 0 || startNextPart)
				{
					AddNameEntry(String.Empty, (TextSpan)args[0]);
				}
				startNextPart = true;
			}
		}

		private void AddNameEntry(string part, TextSpan span)
		{
			var nameEntry = new ReferenceNameEntry
									{
										NamePart = part,
										Span = span,
										ContextId = GetContextId(span.Start) ?? GetContextId(span.End)
									};

			nameEntries.Add(nameEntry);

		}

		private void ApplyReferences()
		{
			if (nameEntries.Count > 0 && Detected != null)
			{
				Detected(this,new EventArgs<IList<ReferenceNameEntry>>(nameEntries));
			}

			// Nothing is raised for an empty chunk, but the list is cleared either way.
			nameEntries.Clear();
		}
		
		private string GetContextId(Point point)
		{
			// Scans from the innermost marker outward and returns the first one that PointComparer
			// places at or before the point.
			for(int i = context.Count-1; i >= 0; i--)
			{
				var stackEntry = context[i];
				if (PointComparer.Compare(stackEntry.Position, point) <= 0)
				{
					return stackEntry.ContextId;
				}
			}
			return null;
		}

		public void ResetReferenceChunk()
		{
			ApplyReferences();
			startNextPart = false;
			startNextChunk = false;
		}

		private void IgnoreNextReference()
		{
			ResetReferenceChunk();
			startNextChunk = true;
		}

		private void ResetReferences()
		{
			ResetReferenceChunk();
            context.Clear();
		}

		private bool CheckEntryPos(Point pos)
		{
			ContextMarker tempEntry = null;

			if (context.Count > 0)
			{
				tempEntry = context[context.Count - 1];
			}

			// A marker is accepted only if it does not lie before the top one, comparing row Y
			// first and then column X.
			return tempEntry == null || (tempEntry.Position.Y < pos.Y || (tempEntry.Position.Y == pos.Y && tempEntry.Position.X <= pos.X));
		}

		private void AddToStack(string ctx, Point pos)
		{
			if (CheckEntryPos(pos))
			{
				context.Add(new ContextMarker() {ContextId = ctx, Position = pos});
			}
		}

		private void PopFromStack(object[] args)
		{
			// With three markers, no args gives index 1 and removes only the top, args {0} keeps
			// marker 0, and args {0, true} gives -1 and clears the stack.
			int index = context.Count - 2;
			if (args.Length > 0)
			{
				index = (int)args[0];
				if (args.Length > 1 && (bool)args[1])
					index--;
			}
			for (var i = context.Count - 1; i >= 0 && i > index; i--)
			{
				context.RemoveAt(i);
			}
		}

		private class ContextMarker
		{
			public string ContextId;
			public Point Position;
		}
    }
}
