/*
 * Gathers qualified-name references from a stream of parser actions and reports each finished name
 * to Detected subscribers. DoAction routes the numeric action codes to handlers for name parts,
 * separators, chunk resets, suspension and context marks. Name parts are buffered in entries until
 * a new chunk starts. Context marks form a list ordered by position, and every entry is tagged
 * with the latest mark at or before its span. Both lists are shared, unlocked instance state, so
 * one instance serves one sequence of calls at a time.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Threading;

using Devart.SytaTor;
using Devart.SytaTor.ZalbeLia;
using Devart.Shell;

namespace SoA2 {
	internal class SqlReferenceDetector : IReferenceDetector {
		bool afterSeparator;
		bool suspended;

		EventHandler<EventArgs<IList<ReferenceNameEntry>>> detected;

		List<ContextMark> contexts = new List<ContextMark>(64);

		List<ReferenceNameEntry> entries = new List<ReferenceNameEntry>();

		static readonly PointComparer pointComparer = new PointComparer();

		static readonly uint[] targetPrefixes = new uint[] { 131072u, 196608u };

		public uint[] TargetPrefixes => targetPrefixes;

		public event EventHandler<EventArgs<IList<ReferenceNameEntry>>> Detected {
			// Lock-free subscription: a new combined delegate is swapped in by CompareExchange and
			// rebuilt if another thread changed the field meanwhile.
			add {
				EventHandler<EventArgs<IList<ReferenceNameEntry>>> eventHandler2;
				EventHandler<EventArgs<IList<ReferenceNameEntry>>> eventHandler = detected;
				do {
					eventHandler2 = eventHandler;
					EventHandler<EventArgs<IList<ReferenceNameEntry>>> value2 = (EventHandler<EventArgs<IList<ReferenceNameEntry>>>)System.Delegate.Combine(eventHandler2, value);
					eventHandler = Interlocked.CompareExchange(ref detected, value2, eventHandler2);
				} while (eventHandler != eventHandler2);
			}
			remove {
				EventHandler<EventArgs<IList<ReferenceNameEntry>>> eventHandler2;
				EventHandler<EventArgs<IList<ReferenceNameEntry>>> eventHandler = detected;
				do {
					eventHandler2 = eventHandler;
					EventHandler<EventArgs<IList<ReferenceNameEntry>>> value2 = (EventHandler<EventArgs<IList<ReferenceNameEntry>>>)System.Delegate.Remove(eventHandler2, value);
					eventHandler = Interlocked.CompareExchange(ref detected, value2, eventHandler2);
				} while (eventHandler != eventHandler2);
			}
		}

		/// <summary>
		/// Returns false and leaves o null for any code it does not handle.
		/// </summary>
		public bool DoAction(uint f, object[] n, out object o) {
			bool p = true;
			o = null;
			switch (f) {
				case 196659u:
					AddNamePart(n);
					break;
				case 196660u:
					AddSeparator(n);
					break;
				case 196661u:
					ResetReferenceChunk();
					break;
				case 196662u:
					Suspend();
					break;
				case 131079u:
					// Reports the index of the last context mark, or -1 when there are none, so a
					// caller can later pass it to RemoveContexts.
					o = contexts.Count - 1;
					break;
				case 131075u:
					AddContext((CodeContexts)n[0], (Point)n[1]);
					break;
				case 131077u:
					RemoveContexts(n);
					break;
				default:
					p = false;
					break;
			}
			return p;
		}

		public void Reset() {
			ResetAll();
		}

		/// <summary>
		/// For a.b the first part is buffered, the separator sets afterSeparator, and b joins the
		/// same chunk; a following c with no separator first flushes a.b.
		/// </summary>
		void AddNamePart(object[] f) {
			if (!suspended) {
				string item = (string)f[0];
				TextSpan span = (TextSpan)f[1];
				if (entries.Count > 0 && !afterSeparator) {
					ResetReferenceChunk();
				}
				AddEntry(item, span);
			}
			// This is cleared even while suspended, so a separator seen during suspension does not
			// join the next part.
			afterSeparator = false;
		}

		void AddSeparator(object[] f) {
			if (!suspended) {
				// A leading or doubled separator adds an empty part, so .b gives an empty part
				// then b, and a..b gives a, an empty part, then b.
				if (entries.Count == 0 || afterSeparator) {
					AddEntry(string.Empty, (TextSpan)f[0]);
				}
				afterSeparator = true;
			}
		}

		void AddEntry(string f, TextSpan n) {
			ReferenceNameEntry item = new ReferenceNameEntry {
				NamePart = f,
				Span = n
			};
			CodeContexts? contextIdentifier = FindContext(n.Start);
			// When nothing marks the span start, the context at the span end is used; when neither
			// has a mark, the default CodeContexts value is used.
			item.ContextId = contextIdentifier ?? FindContext(n.End).GetValueOrDefault();
			entries.Add(item);
		}

		void RaiseDetected() {
			if (entries.Count > 0 && this.detected != null) {
				// Handlers receive the live list, which is cleared as soon as they return, so they
				// must copy any entries they keep.
				this.detected(this, new EventArgs<IList<ReferenceNameEntry>>(entries));
			}
			entries.Clear();
		}

		CodeContexts? FindContext(Point f) {
			// The marks are sorted by position, so scanning from the end finds the latest mark not
			// after the point.
			for (int num = contexts.Count - 1; num >= 0; num--) {
				ContextMark item = contexts[num];
				if (pointComparer.Compare(item.Position, f) <= 0) {
					return item.Context;
				}
			}
			return null;
		}

		public void ResetReferenceChunk() {
			RaiseDetected();
			afterSeparator = false;
			suspended = false;
		}

		/// <summary>
		/// After the current chunk is flushed, name parts and separators are ignored until
		/// ResetReferenceChunk clears the flag.
		/// </summary>
		void Suspend() {
			ResetReferenceChunk();
			suspended = true;
		}

		void ResetAll() {
			ResetReferenceChunk();
			contexts.Clear();
		}

		bool CanAddContext(Point f) {
			ContextMark obj = null;
			if (contexts.Count > 0) {
				obj = contexts[contexts.Count - 1];
			}
			// Accepts only marks at or after the last one, comparing Y first and then X. After a
			// mark at (5,3), the point (2,4) is accepted and (2,3) is rejected.
			return obj == null || obj.Position.Y < f.Y || (obj.Position.Y == f.Y && obj.Position.X <= f.X);
		}

		void AddContext(CodeContexts f, Point n) {
			if (CanAddContext(n)) {
				contexts.Add(new ContextMark {
					Context = f,
					Position = n
				});
			}
		}

		void RemoveContexts(object[] f) {
			// With no arguments, only the last mark is removed. With an index i, every mark above
			// i is removed, and mark i is removed as well when the second argument is true. For
			// five marks, [2] removes indices 4 and 3, and [2,true] also removes index 2.
			int num = contexts.Count - 2;
			if (f.Length != 0) {
				num = (int)f[0];
				if (f.Length > 1 && (bool)f[1]) {
					num--;
				}
			}
			for (int num2 = contexts.Count - 1; num2 >= 0 && num2 > num; num2--) {
				contexts.RemoveAt(num2);
			}
		}

		class ContextMark {
			public CodeContexts Context;

			public Point Position;
		}
	}
}
