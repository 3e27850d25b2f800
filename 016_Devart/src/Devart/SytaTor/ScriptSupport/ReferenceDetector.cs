/*
 * Collects multi-part reference names from parser actions and tags each part with the code context
 * it falls in. DoAction routes action ids to the chunk and context methods. Name parts accumulate
 * in referenceName until a new name starts or an ignore or reset arrives, and the finished list is
 * then raised through Detected. Contexts form a stack ordered by start position, which
 * StartContext pushes and EndContext trims.
 */
using System;
using System.Collections.Generic;
using Devart.SytaTor;
using Devart.Shell;
using Point = System.Drawing.Point;

namespace Devart.SytaTor.ScriptSupport
{
	internal class ReferenceDetector : IReferenceDetector
	{
		private const uint SetReferenceNameActionId = 0x30033;
		private const uint StartReferenceChunkActionId = 0x30034;
		private const uint ResetReferenceChunkActionId = 0x30035;
		private const uint IgnoreReferenceActionId = 0x30036;
		private const uint GetContextCountActionId = 0x20007;
		private const uint StartContextActionId = 0x20003;
		private const uint EndContextActionId = 0x20005;

		/// <summary>
		/// Stack of open contexts with the innermost last. Start positions never decrease, because
		/// StartContext refuses an entry that starts before the last one.
		/// </summary>
		private List<CodeContextEntry> contexts = new List<CodeContextEntry>(64);
		/// <summary>
		/// Parts of the name being built. CreateReference raises them through Detected and then
		/// clears the list.
		/// </summary>
		private List<ReferenceNameEntry> referenceName = new List<ReferenceNameEntry>();
		/// <summary>
		/// Set by StartReferenceChunk so that the following SetReferenceName extends the current
		/// name instead of starting a new one.
		/// </summary>
		private bool referenceChunkStarted;
		/// <summary>
		/// Suppresses name parts until ResetReferenceChunk clears it.
		/// </summary>
		private bool ignoreNextReference;
		private static readonly PointComparer comparer = new PointComparer();
		private static readonly uint[] TargetPrefixesArray = { 0x20000, 0x30000 };

		public uint[] TargetPrefixes { get { return TargetPrefixesArray; } }

		#region private methods

		/// <summary>
		/// Returns false for ids it does not handle, with result left null. StartContext expects a
		/// string id followed by a Point.
		/// </summary>
		public bool DoAction(uint actionId, object[] parameters, out object result) {
			bool processed = true;
			result = null;

			switch (actionId) {
				case SetReferenceNameActionId:
					SetReferenceName(parameters);
					break;
				case StartReferenceChunkActionId:
					StartReferenceChunk(parameters);
					break;
				case ResetReferenceChunkActionId:
					ResetReferenceChunk();
					break;
				case IgnoreReferenceActionId:
					IgnoreNextReference();
					break;
				case GetContextCountActionId:
					// Reports the count less one, -1 when no context has been started.
					result = contexts.Count - 1;
					break;
				case StartContextActionId:
					StartContext((string)parameters[0], (Point)parameters[1]);
					break;
				case EndContextActionId:
					EndContext(parameters);
					break;
				default:
					processed = false;
					break;
			}

			return processed;
		}

		public void Reset() {
			ResetReferences();
		}

		private void SetReferenceName(object[] parameters) {
			if (!ignoreNextReference) {
				string namePart = (string)parameters[0];
				TextSpan span = (TextSpan)parameters[1];
				// A name part with no chunk start before it begins a new reference, so the pending
				// one is flushed first.
				if (referenceName.Count > 0 && !referenceChunkStarted) {
					ResetReferenceChunk();
				}
				AddReferenceChunk(namePart, span);
			}
			// Cleared even while ignoring, so a chunk start covers only the one name part that
			// follows it.
			referenceChunkStarted = false;
		}

		private void StartReferenceChunk(object[] parameters) {
			if (!ignoreNextReference) {
				TextSpan span = (TextSpan)parameters[0];
				// When no name is pending, or the previous start got no name part, an empty
				// placeholder part records the span.
				if (referenceName.Count == 0 || referenceChunkStarted) {
					AddReferenceChunk(String.Empty, span);
				}
				referenceChunkStarted = true;
			}
		}

		private void AddReferenceChunk(string chunkName, TextSpan span) {
			// The end point is tried only when the start lies before every open context.
			string contextId = FindContextId(span.Start) ?? FindContextId(span.End);
			var nameEntry = new ReferenceNameEntry { NamePart = chunkName, Span = span, ContextId = contextId };
			referenceName.Add(nameEntry);
		}

		private void CreateReference() {
			if (referenceName.Count > 0 && Detected != null)
				Detected(this, new EventArgs<IList<ReferenceNameEntry>>(referenceName));
			referenceName.Clear();
		}

		#region contexts methods

		private class CodeContextEntry
		{
			public string ContextId;
			public Point StartPos;
		}

		public event EventHandler<EventArgs<IList<ReferenceNameEntry>>> Detected;

		/// <summary>
		/// Walks from the innermost context outward and returns the first one whose start is at or
		/// before the location, or null when none is.
		/// </summary>
		private string FindContextId(Point location) {
			for (int i = contexts.Count - 1; i >= 0; i--) {
				CodeContextEntry context = contexts[i];
				if (comparer.Compare(context.StartPos, location) <= 0) {
					return context.ContextId;
				}
			}
			return null;
		}

		public void ResetReferenceChunk() {
			CreateReference();
			referenceChunkStarted = false;
			ignoreNextReference = false;
		}

		private void IgnoreNextReference() {
			// Flushes the pending name first, so only later parts are ignored.
			ResetReferenceChunk();
			ignoreNextReference = true;
		}

		private void ResetReferences() {
			ResetReferenceChunk();
			contexts.Clear();
		}

		/// <summary>
		/// True when there is no context, when the position is on a later line, or when it is on
		/// the same line at or after the last start's column. For example, a last start of X 5, Y 3
		/// accepts (5,3), (7,3) and (0,4) but rejects (4,3) and (9,2).
		/// </summary>
		private bool CheckLastContext(Point position) {
			CodeContextEntry lastContext = null;
			if (contexts.Count > 0) {
				lastContext = contexts[contexts.Count - 1];
			}

			return lastContext == null ||
				(lastContext.StartPos.Y < position.Y ||
				lastContext.StartPos.Y == position.Y && lastContext.StartPos.X <= position.X);
		}

		private void StartContext(string contextId, Point position) {
			if (CheckLastContext(position)) {
				contexts.Add(new CodeContextEntry { ContextId = contextId, StartPos = position });
			}
		}

		private void EndContext(object[] parameters) {
			// By default only the innermost context is removed. An explicit index keeps entries up
			// to that index, and a true second flag removes that entry too. With 5 contexts, {2,
			// true} gives newIndex 1 and removes indexes 4, 3 and 2.
			int newIndex = contexts.Count - 2;
			if (parameters.Length > 0) {
				newIndex = (int)parameters[0];
				if (parameters.Length > 1 && (bool)parameters[1]) {
					newIndex--;
				}
			}
			// An index at or above the last entry removes nothing, and any negative index clears
			// the list.
			for (int i = contexts.Count - 1; i >= 0 && i > newIndex; i--) {
				contexts.RemoveAt(i);
			}
		}

		#endregion contexts methods

		#endregion private methods
	}
}
