/*
 * Connects Visual Studio's language service hooks to the shell's own source objects. Buffers
 * become TextSource instances and parses return TextAuthoringScope. Debugger queries look up the
 * ISource stored as user data on the text buffer under CommandSet.SourceUserDataGuid. The
 * constructor sets the site and then starts a thread that marshals OnIdle through
 * ServiceManager.SyncInvoke every 200 ms. Dispose aborts and joins that thread before base
 * disposal.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Devart.Shell;
using Devart.Shell.LanguageService;
using Devart.Shell.OutputWindow;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.OLE.Interop;
using IServiceProvider = Microsoft.VisualStudio.OLE.Interop.IServiceProvider;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.TextManager.Interop;
using Microsoft.VisualStudio.Package;
using Devart.Shell.Vs.Properties;
using TextSpan=Microsoft.VisualStudio.TextManager.Interop.TextSpan;
using System.Threading;
using System.ComponentModel;
using Devart.Shell.Debugger;

namespace Devart.Shell.Vs
{
    /// <summary>
    /// Concrete services must implement OnSourceChanged.
    /// </summary>
    public abstract class BaseLanguageService : Microsoft.VisualStudio.Package.LanguageService
    {
        private IServiceProvider serviceProvider;
        /// <summary>
        /// Null until first read. The getter then copies the shared shell image list, and the
        /// setter replaces it.
        /// </summary>
        private ImageList imageList = null;
        /// <summary>
        /// Matches OnIdle's signature so it can be passed to ISynchronizeInvoke.Invoke.
        /// </summary>
        private delegate void IdleCallback(bool periodic); 
        private Thread senderThread;

        public abstract void OnSourceChanged(ISource oldSource, ISource newSource);

        public BaseLanguageService(IServiceProvider serviceProvider)
        {
            this.serviceProvider = serviceProvider;

            // The site is assigned before the worker thread exists, so no OnIdle call can run
            // without it.
            SetSite(serviceProvider);

            senderThread = new Thread(new ThreadStart(BackgroundWorker));
            senderThread.Start();
        }

        public override void Dispose()
        {
            if (senderThread != null)
            {
                senderThread.Abort();
                // Join blocks until the aborted worker has actually ended, so it cannot call
                // OnIdle once base disposal starts.
                senderThread.Join();

                // Clearing the field makes a repeated Dispose skip the abort.
                senderThread = null;
            }

            base.Dispose();
        }

        public ImageList ImageList
        {
            get 
            {
                if (imageList == null)
                    imageList = ServiceManager.Images.ImageList;

                return imageList;
            }
            set
            {
                imageList = value;
            }
        }
        public override System.Windows.Forms.ImageList GetImageList()
        {
            if (ImageList != null)
                return ImageList;
            else
                return base.GetImageList();
        }

        public override string Name
        {
            get
            {
                return string.Empty;
            }
        }

        public override LanguagePreferences GetLanguagePreferences()
        {
                // Preferences are keyed by the runtime subclass's type GUID and by Name, which is
                // empty here.
                LanguagePreferences preferences = new TextLanguagePreferences(this.Site, GetType().GUID, this.Name);
                preferences.Init();
            return preferences;
        }

		public override Source CreateSource(IVsTextLines buffer)
		{
			// Each buffer gets its own colorizer, passed into the source that wraps it.
			return new TextSource(this, buffer, GetColorizer(buffer));
        }

		public override AuthoringScope ParseSource(ParseRequest req)
		{
            return new TextAuthoringScope(req, this);
        }

        public override void UpdateLanguageContext(LanguageContextHint hint, IVsTextLines buffer, Microsoft.VisualStudio.TextManager.Interop.TextSpan[] ptsSelection, IVsUserContext context)
        {
            IHelpContextProvider helpContextProvider = VsHelper.GetUserData(buffer, CommandSet.SourceUserDataGuid) as IHelpContextProvider;
            if (helpContextProvider != null)
            {
                Microsoft.VisualStudio.Shell.Interop.VSUSERCONTEXTATTRIBUTEUSAGE attrFlags;

                // The previous keywords are removed first; otherwise they would stay in the
                // context alongside the refreshed ones.
                foreach (HelpKeyword keyword in helpContextProvider.HelpContext.Keywords)
                {
                    context.RemoveAttribute("keyword", keyword.Value);
                }

                helpContextProvider.HelpContext.IsDirty = true;
                helpContextProvider.HelpContext.Update();

                foreach (HelpKeyword keyword in helpContextProvider.HelpContext.Keywords)
                {
                    // Only F1 keywords get the F1 lookup usage; every other keyword is registered
                    // for plain lookup.
                    if (keyword.Usage == HelpKeywordUsage.F1Keyword)
                        attrFlags = Microsoft.VisualStudio.Shell.Interop.VSUSERCONTEXTATTRIBUTEUSAGE.VSUC_Usage_LookupF1;
                    else
                        attrFlags = Microsoft.VisualStudio.Shell.Interop.VSUSERCONTEXTATTRIBUTEUSAGE.VSUC_Usage_Lookup;

                    context.AddAttribute(attrFlags, "keyword", keyword.Value);
                }
            }
        }

        /// <summary>
        /// Runs on senderThread. SyncInvoke is read once, and a null value means the loop never
        /// runs. ObjectDisposedException stops the loop. A COMException, thrown directly or as an
        /// inner exception, is ignored and the next tick retries. Any other exception is passed to
        /// ServiceManager.HandleException and ends the loop. While the invoker reports IsDisposed,
        /// the loop keeps sleeping without invoking.
        /// </summary>
        public void BackgroundWorker()
        {
            IdleCallback del = new IdleCallback(this.OnIdle);
            object[] args = new object[] { true }; //periodic

            ISynchronizeInvokeEx synchronizeInvoke = ServiceManager.SyncInvoke;

            // The condition never changes inside the loop, so it ends only through a break or a
            // thread abort.
            while (synchronizeInvoke != null)
            {
                Thread.Sleep(200);
                try
                {
                    if (!synchronizeInvoke.IsDisposed)
                        ((ISynchronizeInvoke)synchronizeInvoke).Invoke(del, args);
                }
                catch (ObjectDisposedException)
                {
                    break;
                }
                catch (System.Runtime.InteropServices.COMException)
                {}
                catch (Exception ex)
                {
                    if (ex.InnerException is System.Runtime.InteropServices.COMException)
                        continue;
                    ServiceManager.HandleException(this, ex);
                    break;
                }
            }
        }

        public override void OnIdle(bool periodic)
        {
            // Only the source of LastActiveTextView is adjusted; other sources keep their
            // LastParseTime.
            Source src = GetSource(LastActiveTextView);

            if (src != null)
            {
                if (src.LastParseTime == uint.MaxValue)
                {
                    src.LastParseTime = 0;
                }
            }

            base.OnIdle(periodic);
        }

        public override int GetLanguageID(IVsTextBuffer pBuffer, int iLine, int iCol, out Guid pguidLanguageID)
        {
            pguidLanguageID = Guid.Empty;
            if (pBuffer == null)
            {
                return VSConstants.E_INVALIDARG;
            }

            ISource source = VsHelper.GetUserData(pBuffer, CommandSet.SourceUserDataGuid) as ISource;
            if (source == null)
                return VSConstants.E_FAIL;

            pguidLanguageID = source.GetLanguageId(new Point(iCol, iLine));
            if (pguidLanguageID == Guid.Empty)
                return VSConstants.E_FAIL;

            return VSConstants.S_OK;
        }

        public override int GetProximityExpressions(IVsTextBuffer pBuffer, int iLine, int col, int cLines, out IVsEnumBSTR ppEnum)
        {
            ppEnum = null;
            if (pBuffer == null)
            {
                return VSConstants.E_INVALIDARG;
            }

            ISource source = VsHelper.GetUserData(pBuffer, CommandSet.SourceUserDataGuid) as ISource;
            if (source == null)
                return VSConstants.E_FAIL;

            List<string> expressions = new List<string>();

            // Scanner state carries across lines, so a token spanning lines continues correctly on
            // the next line.
            int state = 0;

            IVsTextLines lines = (IVsTextLines)pBuffer;
            Microsoft.VisualStudio.Package.IScanner scanner = GetScanner(lines);

            int lineCount;
            lines.GetLineCount(out lineCount);

            for (int lastLine = Math.Min(lineCount - 1, iLine), i = Math.Max(0, iLine - cLines); i <= lastLine; i++)
            {
                int lineLength = 0;
                pBuffer.GetLengthOfLine(i, out lineLength);
                string text;
                lines.GetLineText(i, 0, i, lineLength, out text);

                scanner.SetSource(text, 0, i);
                TokenInfo tokenInfo = new TokenInfo();
                while (scanner.ScanTokenAndProvideInfoAboutIt(tokenInfo, ref state))
                {
                    if (tokenInfo.Type == TokenType.Identifier)
                    {
                        ((IVsTextLines)pBuffer).GetLineText(i, tokenInfo.StartIndex, i, tokenInfo.EndIndex + 1, out text);

                        // Duplicates are dropped and first-seen order is kept.
                        if (!expressions.Contains(text))
                        {
                            expressions.Add(text);
                        }
                    }
                }
            }

            ppEnum = new VsStringEnumerator(expressions);

            return VSConstants.S_OK;
        }

        public override int ValidateBreakpointLocation(IVsTextBuffer pBuffer, int iLine, int iCol, TextSpan[] pCodeSpan)
        {
            if (pBuffer == null)
            {
                return VSConstants.E_INVALIDARG;
            }

            ISource source = (VsHelper.GetUserData(pBuffer, CommandSet.SourceUserDataGuid) as ISource);
            if (source == null)
                return VSConstants.E_FAIL;

            // Breakpoints are offered only for buffers whose document user data implements
            // IDebugDocument.
            if (!(VsHelper.GetUserData(pBuffer, typeof(Devart.Shell.LanguageService.IDocument).GUID) is IDebugDocument))
                return VSConstants.E_FAIL;

            Devart.Shell.LanguageService.TextSpan span = new Devart.Shell.LanguageService.TextSpan(iCol, iLine, 0, 0);
            if (!source.ValidateBreakpoint(ref span))
                return 1;

            // The source may move the span, so the line actually scanned is its Top.
            iLine = span.Top;

            int lineLength = 0;
            pBuffer.GetLengthOfLine(iLine, out lineLength);
            string text;
            ((IVsTextLines)pBuffer).GetLineText(iLine, 0, iLine, lineLength, out text);

            bool isEmpty = true;
            Microsoft.VisualStudio.Package.IScanner scanner = GetScanner(((IVsTextLines)pBuffer));

            scanner.SetSource(text, 0, iLine);
            int state = 0;
            int firstTokenPos = -1;
            int lastTokenPos = 0;
            TokenInfo tokenInfo = new TokenInfo();
            while (scanner.ScanTokenAndProvideInfoAboutIt(tokenInfo, ref state))
            {
                // Comments and whitespace are ignored. On "  a = b  // c" the first token starts
                // at 2, and the last token "b" at 6 gives lastTokenPos 7.
                if (tokenInfo.Type != TokenType.Comment && tokenInfo.Type != TokenType.WhiteSpace)
                {
                    isEmpty = false;
                    lastTokenPos = tokenInfo.EndIndex + 1;
                    if (firstTokenPos == -1)
                        firstTokenPos = tokenInfo.StartIndex;
                }
            }

            // A line with only comments or whitespace fails even when the source accepted it.
            if (isEmpty)
                return VSConstants.E_FAIL;

            // A zero-width span from the source expands to cover the line's significant tokens;
            // otherwise the source's span is used unchanged.
            if (span.Left == span.Right)
            {
                pCodeSpan[0].iStartIndex = firstTokenPos;
                pCodeSpan[0].iEndIndex = lastTokenPos;
                pCodeSpan[0].iStartLine = pCodeSpan[0].iEndLine = iLine;
            }
            else
            {
                pCodeSpan[0].iStartLine = span.Top;
                pCodeSpan[0].iStartIndex = span.Left;
                pCodeSpan[0].iEndLine = span.Bottom;
                pCodeSpan[0].iEndIndex = span.Right;
            }

            return VSConstants.S_OK;
        }
    }
}
