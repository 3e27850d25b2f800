/*
 * Fills the syntax and code contexts for a batch of feature controllers from the code source.
 * FillContextsAsync groups entries by position and token options, then handles one group at a
 * time. For each group it checks whether an update is needed and lets helpers supply custom
 * contexts. It then reads the statement's tokens, runs syntax detection on the entries still
 * pending and finally code detection. Each entry's ContextStatus carries the progress between
 * these steps. EnlargeContext and CompressContext instead rebuild one entry from its controller's
 * current context, re-checking the syntax context over a span widened or narrowed by one column.
 */
using System;
using System.Threading.Tasks;
using System.Threading.Tasks.Schedulers;
using System.Drawing;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Devart.SytaTor.LanguageService;
using Devart.Shell;

namespace Devart.SytaTor.ZalbeLia {
    internal class ContextProvider {
        private IZalbeLiaWindowHost host;
        private IZalbeLiaEnvironmentDescriptor environment;
        private SyntaxContextDetector syntaxDetector;
        private CodeContextDetector codeDetector;
        private TaskFactory contextTaskFactory;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public ContextProvider(IZalbeLiaWindowHost host, IZalbeLiaEnvironmentDescriptor environment, SyntaxContextDetector syntaxDetector, CodeContextDetector codeDetector) {
            this.host = host;
            this.environment = environment;
            this.syntaxDetector = syntaxDetector;
            this.codeDetector = codeDetector;
            // A scheduler that allows one concurrent task, so work started through
            // contextTaskFactory runs one item at a time.
            LimitedConcurrencyLevelTaskScheduler lcts = new LimitedConcurrencyLevelTaskScheduler(1);
            contextTaskFactory = new TaskFactory(lcts);
        }

        private Source Source {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get {
                // The host's code source is cast to Source on every access; everything that reads
                // script contexts or tokens here goes through this property.
                return (Source)host.CodeSource;
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool DetectContinuationContexts(List<ContextProcessData> dataList, System.Drawing.Point position) {
            bool result = false;
            foreach (ContextProcessData data in dataList) {
                if (data.Helper.PreUpdateCheck(position)) {
                    data.Status = ContextStatus.UpdateSyntaxContext;
                    result = true;
                }
            }
            return result;                                
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool DetectCustomContexts(List<ContextProcessData> dataList, System.Drawing.Point position) {
            bool result = false;
            foreach (ContextProcessData data in dataList) {
                EntireContext context = data.Helper.CreateCustomContext(position, environment);
                if (context != null) {                                        
                    data.Context = context;
                }
                else {
                    result = true;
                }
            }
            return result;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void DetectSyntaxContexts(List<ContextProcessData> dataList, ITokenStreamEx stream, ISqlScriptState scriptState, bool includeBorders) {                        
            var preDataList = new List<ContextProcessData>(dataList.Count); 
            foreach (ContextProcessData data in dataList) {
                // An entry is detected only when it was marked for a syntax update and its helper
                // asks for detection for the current statement span and position; every other
                // entry takes the controller's current syntax context, or null when there is none.
                if (data.Status == ContextStatus.UpdateSyntaxContext && data.Helper.NeedDetectSyntaxContext(data.Context.StatementSpan, data.Context.Position)) {
                    preDataList.Add(data);
                }
                else {
                    data.Context.SyntaxContext = (data.Controller.CurrentContext != null) ? data.Controller.CurrentContext.SyntaxContext : null;
                }
            }
            if (preDataList.Count > 0) {
                // All pending entries go to the detector in one call over the same token stream;
                // only these entries move on to UpdateCodeContext, which SetCodeContext checks
                // before running code detection.
                syntaxDetector.FillSyntaxContext(preDataList, stream, scriptState, includeBorders);
                foreach (ContextProcessData data in preDataList) {
                    data.Status = ContextStatus.UpdateCodeContext;
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private ITokenStreamEx GetUBLTokens(System.Drawing.Point contextStart, System.Drawing.Point contextEnd) {
            // The script context for the start point is requested with TokenSearch before the
            // tokens are read; its return value is not kept.
            Source.GetScriptContext(contextStart, TextAction.TokenSearch);
            return Source.GetTokens(contextStart, contextEnd, true);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private ITokenStreamEx GetTokens(System.Drawing.Point contextStart, System.Drawing.Point contextEnd, bool convertQuotedIds = true) {
            return Source.GetTokens(contextStart, contextEnd, convertQuotedIds);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private async Task<Tuple<TextSpan, ITokenStreamEx>> GetStatementInfoAsync(System.Drawing.Point location, bool cutTextToLocation, bool includeBounds, bool enableAsync) {            
            // Statement borders are included by searching with TokenSearch; otherwise
            // ContextSearch is used.
            IScriptContext ctx = await Source.GetScriptContextAsync(location, includeBounds ? TextAction.TokenSearch : TextAction.ContextSearch);
            TextSpan statementSpan = (ctx != null) ? ctx.TextSpan : null;
            // AnsiQuotes counts only when it is exactly true, so a missing context, missing state
            // or unset value all mean false.
            bool ansiQuotes = (ctx != null && ctx.State != null && ctx.State.AnsiQuotes == true);
            // The span is null when no script context was found, and the stream is null once the
            // source reports its error limit exceeded; callers stop on a null stream.
            return Tuple.Create(statementSpan, Source.IsErrorLimitExceeded ? null : new TokenStream(Source.GetTokenSource(ctx, cutTextToLocation).ConvertQuotedTokens(ansiQuotes), false) as ITokenStreamEx);                                                   
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private async Task GetContextsForLocationAsync(List<ContextProcessData> dataList, NeedDataUpdate contextPosition) {
            System.Drawing.Point relPosition = contextPosition.Location;
            // Snapshot of each entry's context before custom detection, so entries that a helper
            // replaced can be recognised later by reference.
            List<EntireContext> previousContexts = dataList.ConvertAll(d => d.Context);
            // Stops early when no helper wants an update, or when every helper supplied its own
            // custom context so nothing is left to detect.
            if (!DetectContinuationContexts(dataList, relPosition) || !DetectCustomContexts(dataList, relPosition)) {
                return;
            }
            Tuple<TextSpan, ITokenStreamEx> result = await GetStatementInfoAsync(relPosition, contextPosition.NeedCutTextToPosition, contextPosition.IncludeStatements, false);
            ITokenStreamEx stream = result.Item2;
            var span = result.Item1;
            if (stream == null) {
                return;
            }
            ISqlScriptState scriptState = environment.GetScriptState(relPosition);
            // Each entry without a custom context set above gets a fresh EntireContext, before
            // syntax detection reads Context.StatementSpan and Position.
            var detectList = new List<ContextProcessData>(dataList.Count);
            for (int i = 0; i < dataList.Count; i++) {
                var data = dataList[i];
                // An entry whose context reference changed received a custom context above and is
                // left out of syntax and code detection.
                if (data.Context != previousContexts[i]) {
                    continue;
                }
                detectList.Add(data);
                data.Context = new EntireContext();
                data.Context.Position = relPosition;
                data.Context.StatementSpan = span;
                data.Context.Host = host;
                data.Context.Environment = environment;
                // The relative position stored here is the same absolute location, since no offset
                // is applied.
                data.RelativePosition = relPosition;
            }
            DetectSyntaxContexts(detectList, stream, scriptState, contextPosition.NeedCutTextToPosition);
            foreach (var context in detectList) {
                // A new statement lookup is made for each entry, so every code detection gets its
                // own newly created token stream instead of the one used for syntax detection.
                Tuple < TextSpan, ITokenStreamEx> result2 = await GetStatementInfoAsync(relPosition, contextPosition.NeedCutTextToPosition, contextPosition.IncludeStatements, true);                            
                SetCodeContext(context, result2.Item2, result2.Item1, relPosition, scriptState.AnsiQuotes);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private Size GetRelativeOffset(Point position, TextSpan span) {
            Size offset = Size.Empty;
            if (span != null) {
                offset.Height = span.Start.Y;
                if (span.Start.Y == position.Y) {
                    offset.Width = span.Start.X;
                }
            }
            return offset;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SetCodeContext(ContextProcessData data, ITokenStreamEx stream, TextSpan span, Point contextPosition, bool ansiQuotes) {
            // Code detection runs only for entries that finished syntax detection in this pass and
            // whose helper needs it for the new syntax context.
            if (data.Status == ContextStatus.UpdateCodeContext && data.Helper.NeedDetectCodeContext(data.Context.SyntaxContext)) {
                List<CriteriaInfo> searchCriteria = data.Context.SyntaxContext.SearchCriteria;
                bool hasSearchCriteria = searchCriteria != null && searchCriteria.Count > 0;
                if (!data.CutOffset.IsInvalidPoint()) {
                    // A valid cut offset replaces the statement stream with tokens from the
                    // statement start up to that offset.
                    stream = GetUBLTokens(span.Start, data.CutOffset);
                }   
                // The detector gets the statement tokens and a second stream running from the end
                // of those tokens to the end of the text, so it can see what follows the
                // statement.
                data.Context.CodeContext = codeDetector.DetectContext(stream, GetUBLTokens(stream.EofPosition, new Point(int.MaxValue, int.MaxValue)), contextPosition, hasSearchCriteria, ansiQuotes, data.Controller.Feature);
                data.Status = ContextStatus.CodeContextUpdated;                
            }
            else { 
                if (data.Controller.CurrentContext != null) {
                    // Without new detection, the previous code context is carried over unless the
                    // helper asks for a reset; only a reset marks the entry as updated.
                    if (data.Helper.ResetCodeContext(data.Context.SyntaxContext)) {
                        data.Context.CodeContext = null;
                        data.Status = ContextStatus.CodeContextUpdated;
                    }
                    else {
                        data.Context.CodeContext = data.Controller.CurrentContext.CodeContext;
                    }
                }
                else {
                    data.Context.CodeContext = null;
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public async Task FillContextsAsync(List<ContextProcessData> dataList) {
            var sorted = new Dictionary<NeedDataUpdate, List<ContextProcessData>>();
            foreach (var data in dataList) {
                // Syntax-highlight controllers and entries without a helper get no context here.
                if (data.Controller.Feature == ZalbeLiaFeature.SyntaxHighlight || data.Helper == null)
                    continue;
                // Entries that share a position and the same cut and border options share a key,
                // so tokens are read and detection runs once per group.
                var key = new NeedDataUpdate(data.AbsolutePosition, data.Helper.NeedCutTextToPosition, data.Helper.IncludeStatementBorders);
                List<ContextProcessData> sublist;
                if (!sorted.TryGetValue(key, out sublist)) {
                    sorted[key] = sublist = new List<ContextProcessData>();
                }
                sublist.Add(data);
            }
            foreach (var pair in sorted)
                await GetContextsForLocationAsync(pair.Value, pair.Key);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void CheckSyntaxContext(ContextProcessData data, bool moveRight) {
            System.Drawing.Point position = data.AbsolutePosition;
            ISyntaxContext context = data.Context.SyntaxContext;
            if (context == null) {
                return;
            }
            Point contextEnd = context.End;
            // The end of the old syntax context moves right by one column for enlarging and left
            // by one for compressing; the ternary yields either 1 or -1.
            contextEnd.X += moveRight ? 1 : 0 - 1;
            TextSpan contextSpan = new TextSpan(context.Start, contextEnd);
            // Any nonzero result from Contains drops the syntax context, so a position outside the
            // adjusted span forces the caller to start over.
            if (contextSpan.Contains(position) != 0) {                
                data.Context.SyntaxContext = null;                
                return;
            }
            ITokenStreamEx stream = GetTokens(context.Start, contextEnd);
            data.RelativePosition = position;
            ISqlScriptState scriptState = environment.GetScriptState(position);
            var list = new List<ContextProcessData>{ data };
            // Syntax detection runs again for this single entry, and only over the tokens of the
            // adjusted span.
            syntaxDetector.FillSyntaxContext(list, stream, scriptState, false);
            var newContext = data.Context.SyntaxContext as SyntaxContext;
            // The new context is kept only if it still starts where the old one did; it then takes
            // over the old context's initial data through StoreInitialData, and otherwise it is
            // discarded.
            if (newContext != null && newContext.Start == context.Start) {
                newContext.StoreInitialData(context);
            }
            else {
                data.Context.SyntaxContext = null;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool InitCustomContext(ContextProcessData data, System.Drawing.Point position, bool canEnlarge) {
            EntireContext context = data.Controller.CurrentContext;
            if (context != null) {
                data.Context = new EntireContext(context);
                data.Context.Position = position;
                CheckSyntaxContext(data, canEnlarge);                
            }
            if (context == null || data.Context.SyntaxContext == null) {
                data.Context = null;
                return true;
            }

            return false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool EnlargeContext(ContextProcessData processData, Point position) {
            return InitCustomContext(processData, position, true);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool CompressContext(ContextProcessData processData, Point position) {
            return InitCustomContext(processData, position, false);
        }

        /// <summary>
        /// Grouping key for FillContextsAsync; its equality and hash compare the location and both
        /// flags, so entries differing in any of them are processed apart.
        /// </summary>
        struct NeedDataUpdate {
            public Point Location;
            public bool NeedCutTextToPosition;
            public bool IncludeStatements;
            [MethodImpl(MethodImplOptions.NoInlining)]
            public NeedDataUpdate(Point position, bool cutText, bool includeStatements) {
                this.Location = position;
                this.NeedCutTextToPosition = cutText;
                this.IncludeStatements = includeStatements;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public override int GetHashCode() {
                // A true flag hashes to 1, so it flips bit 29 or bit 30 of the location's hash;
                // two false flags leave the location hash unchanged.
                return Location.GetHashCode() ^ (NeedCutTextToPosition.GetHashCode() << 29) ^ (IncludeStatements.GetHashCode() << 30);
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public override bool Equals(object obj) {
                bool result = false;
                if (obj is NeedDataUpdate) {
                    NeedDataUpdate nu = (NeedDataUpdate)obj;
                    result = Location.Equals(nu.Location) && NeedCutTextToPosition == nu.NeedCutTextToPosition && IncludeStatements == nu.IncludeStatements;
                }
                return result;
            }
        }
    }
}
