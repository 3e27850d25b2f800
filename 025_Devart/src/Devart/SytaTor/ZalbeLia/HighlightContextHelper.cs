/*
 * Supplies context detection for the highlight feature. It turns the configured highlight items
 * into a tree keyed by token type, checks that the caret touches a non-blank character, and passes
 * that tree to a detector state. After detection it builds a HighlightContext from the word found
 * under the caret and its matching items. CreateState must run before CreateSyntaxContext, because
 * CreateState records the start time that CreateSyntaxContext reports in its trace.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

using Devart.SytaTor.LanguageService;
using Devart.Shell.Common;
using Devart.SytaTor.Interfaces;
using Devart.SytaTor.Intellisense.Context;
using Devart.Shell.Common.Utils;
using Devart.Shell.LanguageService;
using Devart.Shell;

namespace Devart.SytaTor.ZalbeLia
{
  internal class HighlightContextHelper : ContextHelperBase
  {
    long startTime;
    HighlightItemNode rootNode;
    IZalbeLiaWindowHost host;

    public HighlightContextHelper(IZalbeLiaController controller, ISchemaObjectNameConverter converter, IZalbeLiaWindowHost host, IList<HighlightItem> itemList)
      : base(controller, converter)
		{
			this.host = host;
			if (itemList != null)
			{
				// Each item's token sequence becomes a path from this root, and the -1 root
				// matches no token. Items with tokens [A,B] and [A,C] share the child A, and each
				// item is stored on the last node of its path. With a null list the root stays
				// null.
				rootNode = new HighlightItemNode(-1);
				foreach (HighlightItem item in itemList)
				{
					HighlightItemNode itemNode = rootNode;

					foreach (int token in item.Tokens)
					{
						HighlightItemNode itemNode_ = itemNode.FindNode(token);
						if (itemNode_ == null)
						{
							itemNode_ = new HighlightItemNode(token);
							itemNode.AddNode(itemNode_);
						}
						itemNode = itemNode_;
					}
					itemNode.Item = item;
				}
			}
		}

		public override bool IncludeStatementBorders
    {
      get { return true; }
    }

    private bool IsSymbol(string line, int pos)
    {
      return pos >= 0 && line.Length > pos && !Char.IsWhiteSpace(line, pos);
    }

    public override bool PreUpdateCheck(Point position)
    {
      string lineText = host.GetLine(position.Y);

      // The caret sits between characters, so both neighbours are tried. At X=3 in "ab c", left
      // index 2 is a space but right index 3 is 'c', so detection proceeds.
      int leftPos = position.X - 1;
      int rightPos = position.X;

      return !String.IsNullOrEmpty(lineText) && (IsSymbol(lineText, leftPos) || IsSymbol(lineText, rightPos));
    }

    public override IContextDetectorState CreateState(ISyntaxSchema syntaxSchema)
    {
      startTime = MiscUtils.StartTiming();
      Tracer.WriteInfoLine("Detecting word under cursor");
      return new HighlightContextDetectorState(syntaxSchema, rootNode);
    }

    public override ISyntaxContext CreateSyntaxContext(IContextDetectorState state, Point relativePoint, IDbLanguageService languageService, out Point cutOffset, bool cutToOffset)
    {
      HighlightContextDetectorState detectorState = (HighlightContextDetectorState)state;
      HighlightContext highlightContext = null;
      cutOffset = relativePoint;

      if (detectorState.Token != null)
      {
        // A quoted word whose last character is not the closing identifier quote produces no
        // context, and the method returns null.
        if (!detectorState.IsQuoted || detectorState.Text[detectorState.Text.Length - 1] == nameConverter.IdentQuoteEnd)
        {
          highlightContext = new HighlightContext(detectorState.Text, detectorState.IsQuoted, detectorState.Token.Start, detectorState.Token.End, detectorState.GetItemList());
        }
      }

      double elapsedMilliseconds = MiscUtils.FinishTiming(startTime);
      Tracer.WriteInfoLine("Word under cursor: '{0}'. Detection time: {1}", detectorState.Text, elapsedMilliseconds);

      return highlightContext;
    }

    public override bool NeedDetectCodeContext(ISyntaxContext newSyntax)
    {
      return false;
    }

    public override bool IsContextChanged(ISyntaxContext newSyntax, ICodeContext newCode, ContextStatus status)
    {
      return true;
    }
  }
}
