/*
 * Finds the INSERT or MERGE statement around a position and parses only that statement, with this
 * object registered as a parser action target. The parser's action callbacks fill a list of
 * target-column spans and rows of value spans. GetSpans then pairs each column span with the value
 * at the same index in every row and returns these pairs along with the statement span. The lists
 * live in fields, so the parse must run before they are read.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

using Devart.Shell;
using Devart.SytaTor;
using Devart.SytaTor.LanguageService;

namespace yIqT {
    // Collects spans of insert target and input part.
    internal class InsertSpanCollector : ISyntaxActionTarget {
        private readonly int insertToken;
        private readonly int mergeToken;
        private readonly List<TextSpan> selectionSpans = new List<TextSpan>();
        private readonly List<List<TextSpan>> insertSpanRows = new List<List<TextSpan>>();

        public InsertSpanCollector(IIocContainer container) {
            var schema = container.Resolve<ISyntaxSchema>();

            insertToken = schema.GetTokenNumber("insert");
            mergeToken = schema.GetTokenNumber("merge");
        }

        /// <summary>
        /// Returns null when no enclosing INSERT or MERGE node is found.
        /// </summary>
        public vICY GetSpans(IDbEditorSource editorSource, Point position) {
            var (tokenSource, contextSpan) = GetSourceData(editorSource, position);

            if (tokenSource == null)
                return null;

            var stream = new TokenStream(tokenSource);
            var parser = ServiceManager.GetService<ILanguageService>().Resolve<ISqlParser>(editorSource.ServerInformation, stream);

            // The target must be registered before Parse, because the parse fills the span lists
            // through DoAction.
            parser.AddActionTarget(this);
            parser.Parse(editorSource.GetScriptState(position, TextAction.Parse), ParseOptions.Default);

            var spans = new List<PrefixedTextSpans>(selectionSpans.Count);

            for (int i = 0; i < selectionSpans.Count; i++) {
                var prefix = selectionSpans[i];
                // Column i gets the i-th span of every row that is long enough. For example,
                // columns (a, b) with rows (1, 2) and (3) give a:[1, 3] and b:[2].
                var sp = insertSpanRows.Where(row => i < row.Count).Select(row => row[i]);
                var span = new PrefixedTextSpans(prefix, sp);
                
                spans.Add(span);
            }
            
            return new vICY(spans, contextSpan);
        }

        /// <summary>
        /// The codes handled in DoAction are this prefix plus 1 to 6.
        /// </summary>
        public uint Prefix => 0xB_0000;

        public object DoAction(uint actionCode, params object[] parameters) {
            // The first parameter, when present, is the point at which a span opens or closes.
            var position = parameters.Length > 0 ? (Point)parameters[0] : new Point();

            switch (actionCode) {
                case 0xB_0001:
                    // Codes 1 and 2 open a column span at the position and then close the most
                    // recent one.
                    selectionSpans.Add(new TextSpan(position, position));
                    break;
                case 0xB_0002:
                    selectionSpans.Last().End = position;
                    break;
                case 0xB_0003:
                    // Codes 3 and 4 do the same within the current value row, and do nothing when
                    // no row has been started.
                    insertSpanRows.LastOrDefault()?.Add(new TextSpan(position, position));
                    break;
                case 0xB_0004:
                    var list = insertSpanRows.LastOrDefault();
                    if (list != null)
                        list.Last().End = position;
                    break;
                case 0xB_0005:
                    // Code 5 starts a new value row, sized to the number of columns.
                    insertSpanRows.Add(new List<TextSpan>(selectionSpans.Count));
                    break;
                case 0xB_0006:
                    // Code 6 discards the column spans gathered so far.
                    selectionSpans.Clear();
                    break;
            }

            return null;
        }

        public void OnSyntaxError(IError error) { }

        /// <summary>
        /// Parses the source and climbs from the node at the position to the first ancestor that
        /// begins with insert or merge. A SourceChangedException is caught. When no node is found,
        /// the result is (null, TextSpan.Empty).
        /// </summary>
        private (ISqlTokenSource, TextSpan) GetSourceData(IDbEditorSource editorSource, Point position) {
            SqlSyntaxNode node = null;

            try {
                editorSource.Parse();
                node = (SqlSyntaxNode)editorSource.Tree.GetNode(position);

                while (node != null && node.FirstToken != insertToken && node.FirstToken != mergeToken)
                    node = (SqlSyntaxNode)node.Parent;
            }
            catch (SourceChangedException) {

            }

            if (node == null)
                return (null, TextSpan.Empty);

            return (editorSource.GetTokenSource(node.StartPoint, node.EndPoint), new TextSpan(node.StartPoint, node.EndPoint));
        }
    }
}
