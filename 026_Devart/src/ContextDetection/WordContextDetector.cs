/*
 * Finds the word at the caret and which highlight token sequences it matches. The constructor
 * folds the highlight items into a token trie rooted at _commonKeyword. PreUpdateCheck gates
 * detection on a non-whitespace character beside the caret. CreateState starts a timer and hands
 * the trie root to a new HighlightState. CreateSyntaxContext then turns that state's text and last
 * token into a WordSyntaxContext and logs the elapsed time. So CreateState must run before
 * CreateSyntaxContext, because both use _startDetectTime.
 */
using System.Collections.Generic;
using System.Drawing;

using Devart.Shell;
using Devart;
using Devart.Shell.Common;
using Devart.Shell.Common.Utils;
using Devart.SytaTor.DataLayer;
using Devart.SytaTor.LanguageAccess;
using Devart.SytaTor.LanguageService;
using Devart.SytaTor;
using Devart.SytaTor.ZalbeLia;
using WordDetection;

namespace ContextDetection
{
	/// <summary>
	/// Detects the word under the cursor for the ZalbeLia
	/// </summary>
	internal class WordContextDetector : ContextHelperBase
	{
		private IZalbeLiaWindowHost _editor;
		long _startDetectTime;

		/// <summary>
		/// Root of the token trie; it stays null when no item list is given, and that null is
		/// passed on to every HighlightState.
		/// </summary>
		HighlightTree.HighlightTreeNode _commonKeyword;

		public WordContextDetector(IZalbeLiaController controller, ISchemaObjectNameConverter converter, IZalbeLiaWindowHost editor, IList<HighlightItem> itemList)
			: base(controller, converter)
		{
			_editor = editor;

			if (itemList != null)
			{
				// The root holds -1 as its token, so it stands for no token of its own and only
				// anchors the sequences.
				_commonKeyword = new HighlightTree.HighlightTreeNode(-1);

				foreach (var item in itemList)
				{
					// Each item walks down from the root one token at a time and creates only
					// missing children, so items with a common token prefix share nodes; the node
					// at the end of the sequence carries the item.
					var current = _commonKeyword;
					foreach (int token in item.Tokens)
					{
						var child = current.FindChild(token);
						if (child == null)
						{
							child = new HighlightTree.HighlightTreeNode(token);
							current.AddChild(child);
						}

						current = child;
					}

					current.SetHighlight(item);
				}
			}
		}

		public override bool IncludeStatementBorders
		{
			get { return true; }
		}

		private bool IsValidChar(string str, int pos)
		{
			// A position counts only if it lies inside the string and holds a non-whitespace
			// character, so -1 or a position at the line's end is rejected without throwing.
			return pos >= 0 && str.Length > pos && !char.IsWhiteSpace(str, pos);
		}
		
		/// <summary>
		/// Determines if a character around the cursor can be a valid part of an identifier
		/// </summary>
		/// <param name="caretPos">Caret position</param>
		public override bool PreUpdateCheck(Point caretPos)
		{
			string curLine = _editor.GetLine(caretPos.Y);
			// The caret sits between two characters. On the line "SELECT a" with X = 6, left is
			// index 5 ('T') and right is index 6 (a space), so the left character alone passes the
			// check.
			int leftCharPos = caretPos.X - 1;
			int rightCharPos = caretPos.X;
			return !string.IsNullOrEmpty(curLine) && (IsValidChar(curLine, leftCharPos) || IsValidChar(curLine, rightCharPos));
		}

		/// <summary>
		/// Creates internal state of a context detector
		/// </summary>
		/// <returns>Internal state of a context detector</returns>
		public override IContextDetectorState CreateState(ISyntaxSchema schema)
		{
			_startDetectTime = MiscUtils.StartTiming();
			Tracer.WriteInfoLine("Detecting word under cursor");
			return new HighlightTracking.HighlightState(schema, _commonKeyword);
		}

		/// <summary>
		/// Create syntax context
		/// </summary>
		/// <param name="state">Context detector state</param>
		/// <param name="caretPos">Caret position</param>
		/// <param name="languageService">Language service</param>
		/// <param name="newCaretPos">New caret position</param>
		/// <returns>Syntax context</returns>
		public override ISyntaxContext CreateSyntaxContext(IContextDetectorState state, Point caretPos, IDbLanguageService languageService, out Point newCaretPos, bool aggressive)
		{
			var ourState = (HighlightTracking.HighlightState)state;
			WordSyntaxContext ctx = null;
			newCaretPos = caretPos;
			if (ourState.GetLastToken() != null)
			{
				// A quoted word yields a context only when its last character is the closing
				// identifier quote; an unterminated quoted word gives null, as does a state with
				// no token.
				if (!ourState.IsQuoted || ourState.Text[ourState.Text.Length - 1] == nameConverter.IdentQuoteEnd)
					ctx = new WordSyntaxContext(ourState.Text, ourState.IsQuoted, ourState.GetLastToken().Start, ourState.GetLastToken().End, ourState.GetHighlights());
			}

			// Measures from the start time recorded in CreateState; the time is logged even when
			// no context was built.
			double time = MiscUtils.FinishTiming(_startDetectTime); 
			Tracer.WriteInfoLine("Word under cursor: '{0}'. Detection time: {1}", ourState.Text, time);
			return ctx;
		}

		public override bool NeedDetectCodeContext(ISyntaxContext context)
		{
			// Always false: this detector never asks for code-context detection, and it reports
			// every context as changed.
			return false;
		}

		public override bool IsContextChanged(ISyntaxContext context, ICodeContext codeContext, ContextStatus status)
		{
			return true;
		}
	}
}
