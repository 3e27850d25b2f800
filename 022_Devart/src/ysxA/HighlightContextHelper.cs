/*
 * Detects the word under the caret for occurrence highlighting. PreUpdateCheck lets detection run
 * only beside a non-whitespace character. CreateState starts a timer and builds a JsSS state over
 * the token tree, and CreateSyntaxContext, called afterwards, turns that state into a qsqU context
 * and traces the elapsed time. No code context is detected, and every detection counts as a
 * context change.
 */
using System.Collections.Generic;
using System.Drawing;
using Devart.SytaTor;
using Devart.SytaTor.LanguageService;
using Devart.SytaTor.ZalbeLia;
using Devart.Shell;
using Devart.Shell.Common;
using Devart.Shell.Common.Utils;
using Devart.SytaTor.ZalbeLia.Core.Features.Highlight;
using Devart.SytaTor.ZalbeLia.Core.ContextDetection;

namespace ysxA;

internal sealed class HighlightContextHelper : ContextHelperBase
{
    private readonly Devart.SytaTor.IZalbeLiaWindowHost windowHost;
    private readonly OsQn tokenTreeRoot;
    /// <summary>
    /// Set in CreateState and read in CreateSyntaxContext, so the traced time is only meaningful
    /// when the two are called in that order.
    /// </summary>
    private long detectionStart;
    public override bool IncludeStatementBorders => true;

    /// <summary>
    /// False for a negative index, an index past the end, or a whitespace character.
    /// </summary>
    private bool IsWordChar(string text, int index)
    {
        return index >= 0 && text.Length > index && !char.IsWhiteSpace(text, index);
    }

    /// <summary>
    /// Example on the line "a b": X=1 passes because index 0 is 'a', and X=2 passes through 'b'
    /// even though index 1 is a space. An empty or null line fails.
    /// </summary>
    public override bool PreUpdateCheck(Point position)
    {
        string text = windowHost.GetLine(position.Y);
        int previousIndex = position.X - 1;
        int currentIndex = position.X;
        if (!string.IsNullOrEmpty(text))
        {
            if (!IsWordChar(text, previousIndex))
            {
                return IsWordChar(text, currentIndex);
            }

            return true;
        }

        return false;
    }

    public override IContextDetectorState CreateState(ISyntaxSchema schema)
    {
        detectionStart = MiscUtils.StartTiming();
        Tracer.WriteInfoLine("Detecting word under cursor");
        return new JsSS(schema, tokenTreeRoot);
    }

    public override ISyntaxContext CreateSyntaxContext(IContextDetectorState state, Point position, out Point contextPosition, bool force)
    {
        JsSS detectorState = (JsSS)state;
        qsqU result = null;
        contextPosition = position;
        // A quoted identifier yields a context only when its text ends with the closing quote
        // character of nameConverter. Otherwise null is returned and nothing is highlighted.
        // contextPosition always stays the input position.
        if (detectorState.fsSt() != null && (!detectorState.IsQuoted || detectorState.Text[detectorState.Text.Length - 1] == nameConverter.IdentQuoteEnd))
        {
            result = new qsqU(detectorState.Text, detectorState.IsQuoted, detectorState.fsSt().Start, detectorState.fsSt().End, detectorState.msSL());
        }

        double num = MiscUtils.FinishTiming(detectionStart);
        Tracer.WriteInfoLine("Word under cursor: '{0}'. Detection time: {1}", detectorState.Text, num);
        return result;
    }

    public override bool NeedDetectCodeContext(ISyntaxContext syntaxContext)
    {
        return false;
    }

    public override bool IsContextChanged(ISyntaxContext syntaxContext, ICodeContext codeContext, ContextStatus status)
    {
        return true;
    }

    /// <summary>
    /// Builds a token tree from the items. Items whose token sequences share a prefix share nodes,
    /// and each item is stored on the node where its sequence ends. With null items the root stays
    /// null and JsSS receives null.
    /// </summary>
    public HighlightContextHelper(Devart.Shell.IIocContainer container, IZalbeLiaController controller, Devart.SytaTor.IZalbeLiaWindowHost host, IList<HighlightItem> highlightItems)
        : base(container, controller)
    {
        windowHost = host;
        if (highlightItems != null)
        {
            tokenTreeRoot = new OsQn(-1);
            foreach (HighlightItem item in highlightItems)
            {
                OsQn node = tokenTreeRoot;
                int[] tokens = item.Tokens;
                foreach (int num in tokens)
                {
                    OsQn childNode = node.zsQ7(num);
                    if (childNode == null)
                    {
                        childNode = new OsQn(num);
                        node.GsQG(childNode);
                    }

                    node = childNode;
                }

                node.bssO().Add(item);
            }
        }
    }
}
