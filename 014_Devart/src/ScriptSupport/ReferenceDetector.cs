/*
 * Tracks a stack of execution contexts keyed by text positions and groups reported name parts into
 * reference chunks, raising Detected once per chunk. DoAction dispatches command codes: push and
 * pop adjust the stack, the simple and start commands append name parts, and the end command
 * flushes the current chunk. Each part takes the context of the topmost stack entry whose point is
 * not after its span start, else its span end, else 0. Reset flushes any pending chunk and empties
 * the stack.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Devart.SytaTor;
using Devart.SytaTor.ZalbeLia;
using Devart.Shell;

namespace ScriptSupport
{
	class ReferenceDetector : IReferenceDetector
	{
		class StackNode
		{
			public CodeContexts Context { get; set; }
			public Point Point { get; set; }
		}

		const uint ExecutionContextPrefix = 131072;
		const uint ObjectReferencePrefix = 196608;
		const uint ObjectReferenceSimpleCommand = 196659;
		const uint ObjectReferenceStartCommand = 196660;
		const uint ObjectReferenceEndCommand = 196661;
		const uint GetExecutionContextIndexCommand = 131079;
		const uint PushExecutionContextCommand = 131075;
		const uint PopExecutionContextCommand = 131077;

		static readonly uint[] preifxes = { ExecutionContextPrefix, ObjectReferencePrefix };

		readonly PointComparer comparer = new PointComparer();
		readonly List<StackNode> stack = new List<StackNode>(64);
		readonly List<ReferenceNameEntry> chunk = new List<ReferenceNameEntry>();
		/// <summary>
		/// Set by the start command; while set, the next simple name joins the current chunk
		/// instead of starting a new one.
		/// </summary>
		bool isQuoted;
		EventHandler<EventArgs<IList<ReferenceNameEntry>>> detectedEvent;

		public ReferenceDetector()
		{
		}

		/// <summary>
		/// Specifies command prefixes supported by this instance.
		/// </summary>
		public uint[] TargetPrefixes { get { return preifxes; } }

		/// <summary>
		/// Executes commands supported by this instance.
		/// </summary>
		public bool DoAction(uint commandPrefix, object[] args, out object result)
		{
			bool res = true;
			result = null;
			switch (commandPrefix)
			{
				case ObjectReferenceSimpleCommand:
					NotifyObject(args);
					break;
				case ObjectReferenceStartCommand:
					NotifyObjectStart(args);
					break;
				case ObjectReferenceEndCommand:
					ResetReferenceChunk();
					break;
				case GetExecutionContextIndexCommand:
					// The index of the top context, or -1 when the stack is empty; it can be passed
					// back as the boundary argument of a pop.
					result = stack.Count - 1;
					break;
				case PushExecutionContextCommand:
					PushExecutionContext((CodeContexts)args[0], (Point)args[1]);
					break;
				case PopExecutionContextCommand:
					PopExecutionContext(args);
					break;
				default:
					res = false;
					break;
			}
			return res;
		}

		public void Reset()
		{
			ResetState();
		}

		void NotifyObject(object[] args)
		{
			string name = (string)args[0];
			TextSpan span = (TextSpan)args[1];
			// A simple name that follows a non-quoted part flushes the previous chunk first. For
			// example, parts a then b fire two one-part chunks, while start then b fire one chunk
			// holding an empty part and b.
			if (chunk.Count > 0 && !isQuoted)
			{
				ResetReferenceChunk();
			}
			AddReferenceName(name, span);
			isQuoted = false;
		}


		void NotifyObjectStart(object[] args)
		{
			// The empty placeholder is added only when the chunk is empty or already quoted, so a
			// start right after a simple name continues that name's chunk.
			if (chunk.Count == 0 || isQuoted)
			{
				AddReferenceName(string.Empty, (TextSpan)args[0]);
			}
			isQuoted = true;
		}

		void AddReferenceName(string name, TextSpan span)
		{
			var e = new ReferenceNameEntry { NamePart = name, Span = span };
			e.ContextId = FindContext(span.Start) ?? FindContext(span.End) ?? 0;
			chunk.Add(e);
		}

		void FireDetectedEvent()
		{
			if (chunk.Count > 0 && detectedEvent != null)
			{
				// Handlers receive the live chunk list, which is cleared as soon as they return,
				// so they must copy any entries they keep.
				detectedEvent(this, new EventArgs<IList<ReferenceNameEntry>>(chunk));
			}
			chunk.Clear();
		}


		CodeContexts? FindContext(Point p)
		{
			for (int i = stack.Count - 1; i >= 0; i--)
			{
				var r = stack[i];
				if (comparer.Compare(r.Point, p) <= 0)
				{
					return r.Context;
				}
			}
			return null;
		}

		public void ResetReferenceChunk()
		{
			FireDetectedEvent();
			isQuoted = false;
		}

		void ResetState()
		{
			ResetReferenceChunk();
			stack.Clear();
		}

		/// <summary>
		/// Compares line Y first, then column X. For example, with the top entry at X=5, Y=2, the
		/// points (3,3) and (6,2) are accepted and (4,2) is rejected, which keeps the stack ordered
		/// by position.
		/// </summary>
		bool IsGreaterThenLastPoint(Point point)
		{
			StackNode n = null;
			if (stack.Count > 0)
			{
				n = stack[stack.Count - 1];
			}
			if (n != null)
			{
				if (n.Point.Y < point.Y)
				{
					return true;
				}
				return n.Point.Y == point.Y && n.Point.X <= point.X;
			}

			return true;
		}

		void PushExecutionContext(CodeContexts context, Point point)
		{
			if (IsGreaterThenLastPoint(point))
			{
				stack.Add(new StackNode { Context = context, Point = point });
			}
		}

		void PopExecutionContext(object[] args)
		{
			// Without arguments only the top entry is popped. A boundary index keeps entries 0
			// through boundary, and a true second argument removes the boundary entry as well. For
			// example, with 5 entries and boundary 2, entries 4 and 3 are removed.
			int boundary = stack.Count - 2;
			if (args.Length > 0)
			{
				boundary = (int)(args[0]);
				if (args.Length > 1 && (bool)args[1])
				{
					boundary -= 1;
				}
			}
			for (int i = stack.Count - 1; i >= 0 && i > boundary; i--)
			{
				stack.RemoveAt(i);
			}
		}
		#region IReferenceDetector Members

		public event EventHandler<EventArgs<IList<ReferenceNameEntry>>> Detected
		{
			add { detectedEvent += value; }
			remove { detectedEvent -= value; }
		}

		#endregion
	}
}
