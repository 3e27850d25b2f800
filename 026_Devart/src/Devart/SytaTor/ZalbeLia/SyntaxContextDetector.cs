/*
 * Finds the syntax context for several positions in a single forward pass over a token stream.
 * Each ContextProcessData is wrapped with its own helper-created state. Every non-whitespace token
 * is then classified relative to each position and fed to the states that are still detecting.
 * After the pass, each helper builds the final context and cut offset. The scan stops at end of
 * file, or earlier once no entry needs more tokens.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Devart.SytaTor.LanguageService;
using Devart.SytaTor.LanguageService.Lexer;
using Devart.Shell;

namespace Devart.SytaTor.ZalbeLia
{
    public class SyntaxContextDetector
    {
        const int WhitespaceTokenType = 11;

        IDbLanguageService languageService;
        SqlSyntaxSchema syntaxSchema;
        Shell.IIocContainer container;
      
        public SyntaxContextDetector(Shell.IIocContainer container, IDbLanguageService languageService)
        {
            this.container = container;
            // The cast needs the container to resolve the SQL schema type. This schema is passed
            // to State.Update, while CreateState receives the language service's schema.
            this.syntaxSchema = (SqlSyntaxSchema)container.Resolve<ISyntaxSchema>();
            this.languageService = languageService;
        }

        public void FillSyntaxContext(List<ContextProcessData> processDataList, ITokenStreamEx tokens, ISqlScriptState scriptState, bool cutToOffset)
        {
            List<SyntaxContextData> dataList = new List<SyntaxContextData>();
            foreach (ContextProcessData contextData in processDataList)
            {
                SyntaxContextData data = new SyntaxContextData(contextData);
                // Each entry gets a fresh state, so entries do not share parse progress.
                data.State = data.Helper.CreateState(languageService.SyntaxSchema);
                dataList.Add(data);
            }

            FillSyntaxContext(dataList, tokens, scriptState, cutToOffset);
        }

        /// <summary>
        /// The checks run in a fixed order: an incomplete token is always OnToken, exact start and
        /// end matches come before the span test, and then a negative Contains result gives
        /// BeforeToken and a positive one gives AfterToken.
        /// </summary>
        RelativePosition GetRelativePosition(IToken t, Point position)
        {
            if (!t.IsComplete)
                return RelativePosition.OnToken;
            if (position == t.Start)
                return RelativePosition.OnTokenStart;
            if (position == t.End)
                return RelativePosition.OnTokenEnd;
            int contains = new Shell.TextSpan(t.Start, t.End).Contains(position);
            if (contains < 0)
                return RelativePosition.BeforeToken;
            if (contains > 0)
                return RelativePosition.AfterToken;
            return RelativePosition.OnToken;
        }

        void FillSyntaxContext(List<SyntaxContextData> dataList, ITokenStreamEx tokens, ISqlScriptState scriptState, bool cutToOffset)
        {
            IToken prev = null;
            SqlToken token;
            do
            {
                // Reads one token of lookahead and consumes it, so every token is seen exactly
                // once.
                token = (SqlToken)tokens.LT(1);
                tokens.Consume();
                // Whitespace goes only to states still detecting, is never stored as prev, and
                // skips the early-exit check. continue still reaches the end-of-file test.
                if (token.Type == WhitespaceTokenType)
                {
                    foreach (SyntaxContextData data in dataList.Where(f => f.ContinueDetection))
                        data.State.UpdateOnWhitespace(token, GetRelativePosition(token, data.Position));
                    continue;
                }

                bool continueDetection = false;
                foreach (SyntaxContextData data in dataList)
                {
                    if (!data.ContinueDetection)
                    {
                        // A finished entry that wants the following token takes the first
                        // non-whitespace token after it stopped.
                        if (data.Helper.GetTokenAfterEnd && data.TokenAfterEnd == null)
                            data.TokenAfterEnd = token;
                        continue;
                    }
                  
                    RelativePosition pos = GetRelativePosition(token, data.Position);

                    data.Helper.CheckContextSuppressed(token, prev, pos);
                    data.ContinueDetection = data.State.Update(token, pos, syntaxSchema);
                    // If detection stops on a token that starts exactly at the position, that
                    // token is the one after the end.
                    if (data.Helper.GetTokenAfterEnd && !data.ContinueDetection && pos == RelativePosition.OnTokenStart)
                        data.TokenAfterEnd = token;

                    // The scan continues while any entry is still detecting or still waiting for
                    // its following token.
                    continueDetection |= data.ContinueDetection || (data.Helper.GetTokenAfterEnd && data.TokenAfterEnd == null);
                }

                if (!continueDetection)
                    break;

                prev = token;
            } while (!token.IsEof);
            
            // Every entry gets a context here, including those cut short by end of file.
            foreach (SyntaxContextData data in dataList)
            {
                Point cutOffset;
                data.EntireContext.SyntaxContext = data.Helper.CreateSyntaxContext(data.State, 
                    data.Position, data.TokenAfterEnd, languageService, out cutOffset, cutToOffset);
                data.CutOffset = cutOffset;
            }
        }
    }
}
