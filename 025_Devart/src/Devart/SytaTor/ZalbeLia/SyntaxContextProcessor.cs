using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using Devart.SytaTor.LanguageService;
using Devart.SytaTor.LanguageService.Lexer;
using Devart.Shell;

namespace Devart.SytaTor.ZalbeLia
{
    /// <summary>
    /// Provides access to contextual data of a single context processor.
    /// </summary>
    public class SyntaxContextData
    {
        /// <summary>
        /// An object that contains contextual data of the associated context processor.
        /// </summary>
        public IContextDetectorState State;

        /// <summary>
        /// The token right after the specified position. Filled only if <see cref="Devart.SytaTor.ZalbeLia.IContextHelper.GetTokenAfterEnd"/> is set to true.
        /// Produced by detected context.
        /// </summary>
        public IToken TokenAfterEnd;

        /// <summary>
        /// Determines whether to continue the loop in the <see cref="Devart.SytaTor.ZalbeLia.SyntaxContextDetector.FillSyntaxContext"/> method.
        /// </summary>
        public bool ContinueDetection = true;

        /// <summary>
        /// Reads and writes go through to this object, so CutOffset set here is seen by the
        /// caller's ContextProcessData.
        /// </summary>
        ContextProcessData data;

        /// <summary>
        /// Provides access to contextual data of a single context processor.
        /// </summary>
        /// <param name="data">Internal data of a given context processor.</param>
        public SyntaxContextData(ContextProcessData data)
        {
            this.data = data;
        }

        /// <summary>
        /// An object that contains a context processor's internal data and operations that do not depend on the tokens but depend on the context processor type.
        /// </summary>
        public IContextHelper Helper
        {
            get { return data.Helper; }
        }



        /// <summary>
        /// Represents the SQL context and its semantic significance.
        /// </summary>
        public EntireContext EntireContext
        {
            get { return data.Context; }
        }


        /// <summary>
        /// A position where the context ends.
        /// </summary>
        public Point Position
        {
            get { return data.RelativePosition; }
        }

        /// <summary>
        /// A position fixed by the internal parser of a DML section.
        /// </summary>
        public Point CutOffset
        {
            get { return data.CutOffset; }
            set { data.CutOffset = value; }
        }

    }

    /// <summary>
    /// Performs the parsing operation in specified context.
    /// </summary>
    public class SyntaxContextDetector
    {
        const int WhitespaceTokenType = 11;

        SqlSyntaxSchema schema;
        IIocContainer container;
        IDbLanguageService languageService;

        public SyntaxContextDetector(IIocContainer container, IDbLanguageService languageService)
        {
            this.container = container;
            // Cast to the concrete schema because State.Update takes that type; another registered
            // implementation would throw here.
            schema = (SqlSyntaxSchema)container.Resolve<ISyntaxSchema>();
            this.languageService = languageService;
        }

        /// <summary>
        /// Fills the syntax contexts of a list of context processors.
        /// </summary>
        /// <param name="processDataList">A list of context processor wrappers.</param>
        /// <param name="tokens">List of tokens within the specified SQL text.</param>
        /// <param name="scriptState">Current script state.</param>
        /// <param name="cutToOffset">Determines whether to cut off the context after its semantically significant position.</param>
        public void FillSyntaxContext(List<ContextProcessData> processDataList, ITokenStreamEx tokens, ISqlScriptState scriptState, bool cutToOffset)
        {
            List<SyntaxContextData> dataList = new List<SyntaxContextData>();

            foreach (var processData in processDataList)
            {
                SyntaxContextData data = new SyntaxContextData(processData);
                // Each processor gets a fresh state built from the language service schema before
                // any token is read.
                data.State = data.Helper.CreateState(languageService.SyntaxSchema);
                dataList.Add(data);
            }

            FillSyntaxContext(dataList, tokens, scriptState, cutToOffset);
        }

        RelativePosition GetRelativePosition(IToken token, Point point)
        {
            // An unfinished token (for example an open string or comment) treats any caret as
            // inside it.
            if (!token.IsComplete)
                return RelativePosition.OnToken;

            if (point == token.Start)
                return RelativePosition.OnTokenStart;

            if (point == token.End)
                return RelativePosition.OnTokenEnd;

            // Contains returns a sign: negative when the point lies before the span, positive
            // after it, zero inside.
            int contain = new TextSpan(token.Start, token.End).Contains(point);

            if (contain < 0)
                return RelativePosition.BeforeToken;

            if (contain > 0)
                return RelativePosition.AfterToken;
            else
                return RelativePosition.OnToken;
        }


        /// <summary>
        /// Fills the syntax contexts of a list of context processors.
        /// </summary>
        /// <param name="dataList">A list of contextual data of context processors.</param>
        /// <param name="tokens">List of tokens within the specified SQL text.</param>
        /// <param name="scriptState">Current script state.</param>
        /// <param name="cutToOffset">Determines whether to cut off the context after its semantically significant position.</param>
        void FillSyntaxContext(List<SyntaxContextData> dataList, ITokenStreamEx tokens, ISqlScriptState scriptState, bool cutToOffset)
        {
            IToken previousToken = null;

            while (true)
            {
                // The token is consumed before it is processed, so every loop pass advances the
                // stream and cannot spin on one token.
                var token = (SqlToken)tokens.LT(1);
                tokens.Consume();

                // whitespace tokens update state, but do not move contexts to next state

                if (token.Type == WhitespaceTokenType)
                {
                    // Whitespace is given only to processors still detecting, and skips the active
                    // check, so a run of whitespace alone never ends the loop.
                    foreach (var data in dataList.Where(d => d.ContinueDetection))
                    {
                        data.State.UpdateOnWhitespace(token, GetRelativePosition(token, data.Position));
                    }
                    continue;
                }

                bool hasAnyActiveContext = false;

                foreach (var data in dataList)
                {
                    // no more contexts requested
                    if (!data.ContinueDetection)
                    {
                        // but context is still processed that is required to process the token after the context
                        if (data.Helper.GetTokenAfterEnd && data.TokenAfterEnd == null)
                        {
                            data.TokenAfterEnd = token;
                        }
                        continue;
                    }

                    RelativePosition position = GetRelativePosition(token, data.Position);
                    data.Helper.CheckContextSuppressed(token, previousToken, position);
                    data.ContinueDetection = data.State.Update(token, position, schema);

                    // When detection stops on a token starting at the caret, that token itself is
                    // the one after the end.
                    if (data.Helper.GetTokenAfterEnd && !data.ContinueDetection && position == RelativePosition.OnTokenStart)
                    {
                        data.TokenAfterEnd = token;
                    }

                    // The loop keeps going while any processor is either detecting or still
                    // waiting for its token after the end.
                    hasAnyActiveContext |= data.ContinueDetection || (data.Helper.GetTokenAfterEnd && data.TokenAfterEnd == null);
                }

                if (!hasAnyActiveContext)
                    break;

                previousToken = token;

                // Checked after the update so the end-of-file token is also passed to every active
                // state before stopping.
                if (token.IsEof)
                    break;
            }

            // Runs for every processor, including ones whose TokenAfterEnd is still null because
            // the stream ended first.
            foreach (var data in dataList)
            {
                Point cutOffset;
                data.EntireContext.SyntaxContext = data.Helper.CreateSyntaxContext(data.State, data.Position, data.TokenAfterEnd, this.languageService, out cutOffset, cutToOffset);
                data.CutOffset = cutOffset;
            }
        }
    }
}
