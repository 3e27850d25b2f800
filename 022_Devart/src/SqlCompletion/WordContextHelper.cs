/*
 * Finds the word under the cursor. The constructor folds the highlight items into a token trie,
 * one path per item's token sequence with the item attached at its end; CreateState starts a timer
 * and hands the trie to a new detector state, and CreateSyntaxContext turns that state into a
 * WordSyntaxContext or null, logging the word and elapsed time. CreateState must run first, since
 * it sets startTime.
 */
using Devart.SytaTor.ZalbeLia.Core.Features.Highlight;
using Devart.SytaTor.ZalbeLia.Core.ContextDetection;
namespace SqlCompletion
{
	using Devart.SytaTor;
	using Devart.SytaTor.LanguageService;
	using Devart.SytaTor.ZalbeLia;
	using Devart.Shell.LanguageService;
	using Devart.Shell.Utils;
	using System;
	using System.Collections.Generic;
	using System.Drawing;
	internal class WordContextHelper : ContextHelperBase
	{
		private IZalbeLiaWindowHost windowHost;
		private long startTime;
		private mEqKFp81JIiWJFwnnK.TokenTrieNode tokenTrie;
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public WordContextHelper(IZalbeLiaController controller, ISchemaObjectNameConverter converter, IZalbeLiaWindowHost host, IList<HighlightItem> itemList) : base(controller, converter)
		{
			windowHost = host;
			if (itemList != null)
			{
				tokenTrie = new mEqKFp81JIiWJFwnnK.TokenTrieNode(-1);
				mEqKFp81JIiWJFwnnK.TokenTrieNode node, child;
				foreach (HighlightItem item in itemList)
				{
					node = tokenTrie;
					// Walks down one trie level per token, using whatever child AUWMi8dUbX returns
					// and creating and attaching one when it returns null.
					foreach (int token in item.Tokens)
					{
						child = node.AUWMi8dUbX(token);
						if (child == null)
						{
							child = new mEqKFp81JIiWJFwnnK.TokenTrieNode(token);
							node.ROWMTIQhyB(child);
						}
						node = child;
					}
					// After the last token the item is handed to wgZMH18kJs on the final node; an
					// item with no tokens lands on the root.
					node.wgZMH18kJs(item);
				}
			}
		}
		public override bool IncludeStatementBorders
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				return true;
			}
		}
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private bool IsNonWhiteSpaceAt(string line, int index)
		{
			// Bounds are checked first, so index -1 at column 0 or an index past the end yields
			// false rather than throwing.
			return index >= 0 && line.Length > index && !char.IsWhiteSpace(line, index);
		}
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override bool PreUpdateCheck(System.Drawing.Point location)
		{
			string line = windowHost.GetLine(location.Y);
			int before = location.X - 1;
			int at = location.X;
			// For cursor X = 3 on "ab cd", index 2 is a space but index 3 is 'c', so the check
			// passes; a null or empty line always fails.
			return !string.IsNullOrEmpty(line) && (IsNonWhiteSpaceAt(line, before) || IsNonWhiteSpaceAt(line, at));
		}
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override IContextDetectorState CreateState(ISyntaxSchema schema)
		{
			startTime = MiscUtils.StartTiming();
			Tracer.WriteInfoLine("Detecting word under cursor");
			return new NGhyMQU9oOTDdCYMK1y.ContextDetectorState(schema, tokenTrie);
		}
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override ISyntaxContext CreateSyntaxContext(IContextDetectorState state, System.Drawing.Point location, SqlLexer lexer, out int offset)
		{
			NGhyMQU9oOTDdCYMK1y.ContextDetectorState detectorState = (NGhyMQU9oOTDdCYMK1y.ContextDetectorState)state;
			vCKJe2H1n8J8cYx6e7c.WordSyntaxContext context = null;
			offset = lexer.StringList.GetOffset(location);
			if (detectorState.B2sHPvmjl1() != null)
			{
				// Quoted text is accepted only when its last character is the converter's closing
				// quote, so a still-open quoted identifier gives no context.
				if (!detectorState.IsQuoted || detectorState.Text[detectorState.Text.Length - 1] == nameConverter.IdentQuoteEnd)
				{
					context = new vCKJe2H1n8J8cYx6e7c.WordSyntaxContext(detectorState.Text, detectorState.IsQuoted, detectorState.B2sHPvmjl1().Start, detectorState.B2sHPvmjl1().End, detectorState.AlhHr3kVWB());
				}
			}
			double elapsed = MiscUtils.FinishTiming(startTime);
			Tracer.WriteInfoLine("Word under cursor: '{0}'. Detection time: {1}", detectorState.Text, elapsed);
			return context;
		}
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override bool NeedDetectCodeContext(ISyntaxContext context)
		{
			// Word detection never asks for code context and always reports the context as
			// changed.
			return false;
		}
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override bool IsContextChanged(ISyntaxContext context, ICodeContext codeContext, ContextStatus status)
		{
			return true;
		}
	}
}
