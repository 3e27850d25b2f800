/*
 * Collects name parts reported through numeric action codes into reference entries, and raises
 * Detected with each finished list. It also keeps a position-ordered list of code contexts used to
 * tag every entry. DoAction routes each code to the chunk, reference, reset or context methods.
 * Clear flushes pending entries and then drops all contexts.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Devart.SytaTor.ZalbeLia;
using Devart.Shell;
using System.Drawing;
using Devart.SytaTor;

namespace Devart.SytaTor.ScriptSupport.Parsing
{
	internal class ReferenceDetector : IReferenceDetector
	{
		public uint[] TargetPrefixes
		{
			get { return targetPrefixes; }
		}

		public event EventHandler<EventArgs<IList<ReferenceNameEntry>>> Detected;

		public bool DoAction(uint _ActionCode, object[] arguments, out object result)
		{
			bool actionHandled = true;
			result = null;

			switch (_ActionCode)
			{
				case 196659:
					AddReferenceChunk(arguments);
					break;

				case 196660:
					AddReference(arguments);
					break;

				case 196661:
					ResetReferenceChunk();
					break;

				case 131079:
					// Returns the index of the newest context, or -1 when none exist; that index
					// can later be passed back to the remove action.
					result = contextInfos.Count - 1;
					break;

				case 131075:
					AddContext((CodeContexts)arguments[0], (Point)arguments[1]);
					break;

				case 131077:
					RemoveContext(arguments);
					break;

				default:
					actionHandled = false;
					break;
			}

			return actionHandled;
		}

		public void Reset()
		{
			this.Clear();
		}

		private void AddReferenceChunk(object[] arguments)
		{
			string namePart = (string)arguments[0];
			TextSpan span = (TextSpan)arguments[1];
			// A chunk that follows another chunk with no reference action in between flushes the
			// pending list first. Trace: chunk "a" is added to the empty list; a reference action
			// adds nothing and sets the flag; chunk "b" is appended, giving [a,b]; chunk "c" then
			// raises Detected with [a,b] and starts a new list [c].
			if (this.references.Count > 0 & !newRefChunkStarted)
			{
				this.ResetReferenceChunk();
			}

			this.AddNameEntry(namePart, span);
			this.newRefChunkStarted = false;
		}

		private void AddReference(object[] arguments)
		{
			if (this.references.Count == 0 || this.newRefChunkStarted)
			{
				// An empty name part stands in for a reference with no chunk, either when nothing
				// is pending or after a previous reference action.
				this.AddNameEntry(string.Empty, (TextSpan)arguments[0]);
			}

			this.newRefChunkStarted = true;
		}

		private void AddNameEntry(string namePart, TextSpan span)
		{
			ReferenceNameEntry entry = new ReferenceNameEntry() {NamePart = namePart, Span = span};
			// Uses the context at the span start, then the one at the span end, and falls back to
			// the enum default.
			entry.ContextId = this.ContextById(span.Start) ?? this.ContextById(span.End).GetValueOrDefault();
			this.references.Add(entry);
		}

		private void RaiseDetected()
		{
			if (this.references.Count > 0 && this.Detected != null)
			{
				// Handlers receive the live list itself, and it is cleared as soon as the event
				// returns.
				this.Detected(this, new EventArgs<IList<ReferenceNameEntry>>(this.references));
			}
			this.references.Clear();
		}

		private CodeContexts? ContextById(Point location)
		{
			// Scans from the newest context backwards and returns the first one the comparer does
			// not place after the location.
			for (int i = this.contextInfos.Count - 1; i >= 0; i--)
			{
				ContextInfo contextInfo = this.contextInfos[i];
				if (comparer.Compare(contextInfo.Location, location) <= 0)
				{
					return contextInfo.Context;
				}
			}

			return null;
		}

		public void ResetReferenceChunk()
		{
			this.RaiseDetected();
			this.newRefChunkStarted = false;
		}

		private void Clear()
		{
			this.ResetReferenceChunk();
			this.contextInfos.Clear();
		}

		private bool CheckLocation(Point location)
		{
			ContextInfo prevInfo = null;
			if (this.contextInfos.Count > 0)
			{
				prevInfo = this.contextInfos[this.contextInfos.Count - 1];
			}

			// Accepts only a location at or after the last stored one, by row then column, so the
			// list stays in ascending order.
			return prevInfo == null || prevInfo.Location.Y < location.Y || (prevInfo.Location.Y == location.Y && (!(prevInfo.Location.X > location.X)));
		}

		private void AddContext(CodeContexts context, Point location)
		{
			if (this.CheckLocation(location))
			{
				this.contextInfos.Add(new ContextInfo(){Context = context, Location = location});
			}
		}

		private void RemoveContext(object[] args)
		{
			// Every context above index i is removed. With five contexts and no arguments, i is 3
			// and only the newest is dropped. With arguments {2, true}, i is 1 and indices 4, 3
			// and 2 go.
			int i = this.contextInfos.Count - 2;
			if (args.Length > 0)
			{
				i = (int)args[0];
				if (args.Length > 1 && (bool)args[1])
				{
					i--;
				}
			}
			for (int j = this.contextInfos.Count - 1; j >= 0 && j > i; j--)
			{
				this.contextInfos.RemoveAt(j);
			}
		}

		private bool newRefChunkStarted;

		private readonly List<ContextInfo> contextInfos = new List<ContextInfo>(64);

		private readonly List<ReferenceNameEntry> references = new List<ReferenceNameEntry>();

		private static readonly PointComparer comparer = new PointComparer();

		private static readonly UInt32[] targetPrefixes = new UInt32[] {
			131072,
			196608
		};

		private class ContextInfo
		{
			public CodeContexts Context;
			public Point Location;
		}
	}
}
