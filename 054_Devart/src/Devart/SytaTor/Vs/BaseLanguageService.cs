/*
 * A Visual Studio language service built on the package framework's LanguageService. It plugs this
 * editor's own source, view filter, scanner, drop-down bars and authoring scope into the
 * framework, and it returns a fixed set of language preferences. It also answers debugger queries:
 * the language at a position, identifiers near a line, and breakpoint spans. These use the ISource
 * and debug document stored as user data on the text buffer. A background thread started in the
 * constructor wakes every 200 ms and runs OnIdle on the marshaling control's thread, and Dispose
 * stops that thread before the base service is disposed.
 */
using System;
using System.Data.SqlClient;
using System.Runtime.InteropServices;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using System.Threading;

using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.TextManager;
using Microsoft.VisualStudio.TextManager.Interop;

using Devart.SytaTor;
using Devart.SytaTor.Vs.Common;
using Devart.SytaTor.Vs;
using Devart.SytaTor.Snippets;
using Devart.SytaTor.Utils;
using Devart.SytaTor.Dom;

namespace Devart.SytaTor.Vs
{
    public class BaseLanguageService : Microsoft.VisualStudio.Package.LanguageService
    {
        public BaseLanguageService(Microsoft.VisualStudio.OLE.Interop.IServiceProvider serviceProvider)
            : base()
        {
            _serviceProvider = serviceProvider;
            // The site is set before the idle thread starts, so the first idle pass already runs
            // against a sited service.
            this.SetSite(serviceProvider);
            // The thread runs the parameterless OnIdle loop for the life of the service; nothing
            // else starts it.
            _Idle = new Thread(new ThreadStart(OnIdle));
            _Idle.Start();
        }

        public override void Dispose()
        {
            if (_Idle != null)
            {
                _Idle.Abort();
                // Join blocks until the loop has ended, so no marshaled idle call can reach the
                // base service after base.Dispose.
                _Idle.Join();
                _Idle = null;
            }
            base.Dispose();
        }

        /// <summary>
        /// Fetched lazily from ServiceManager.Images on the first get; assigning null makes the
        /// next get fetch it again.
        /// </summary>
        public ImageList ImageList
        {
            get
            {
                if (_ImageList == null)
                {
                    _ImageList = ServiceManager.Images.ImageList;
                }

                return _ImageList;
            }
            set
            {
                _ImageList = value;
            }
        }

        public override ImageList GetImageList()
        {
            // The base list is used only when both the field and ServiceManager give null.
            if (ImageList != null) return ImageList;
            return base.GetImageList ();
        }

        public override string Name
        {
            get
            {
                // This empty name is passed to the LanguagePreferences constructor, so the
                // preferences are keyed by the type GUID and an empty name.
                return String.Empty;
            }
        }

        public override Microsoft.VisualStudio.Package.LanguagePreferences GetLanguagePreferences()
        {
            // A new preferences object is built on every call, and nothing caches it.
            Microsoft.VisualStudio.Package.LanguagePreferences objPreferences =
                new Microsoft.VisualStudio.Package.LanguagePreferences(this.Site, GetType().GUID, this.Name);

            objPreferences.Init();
            // These assignments come after Init, so they replace whatever Init loaded for the same
            // options.
            objPreferences.AutoListMembers = true;
            objPreferences.AutoOutlining = true;
            objPreferences.CodeSense = true;
            objPreferences.CommentsEnabled = 500;
            objPreferences.EnableCommenting = true;
            objPreferences.MatchBraces = true;
            objPreferences.MatchBracesAtCaret = true;
            objPreferences.ParameterInformation = true;
            objPreferences.QuickInfo = 1000;
            objPreferences.ShowNavigationBar = true;
            objPreferences.SmartNavigationBar = true;
            objPreferences.Tabs = 2;
            objPreferences.HiddenTextSession = false;
            return objPreferences;
        }

        public override Microsoft.VisualStudio.Package.TypeAndMemberDropdownBars CreateDropDownHelper(IVsTextView forView)
        {
            // Returning null here means the view gets no navigation bar; this happens for sources
            // that are not DbEditorSource.
            DbEditorSource source = GetSource(forView) as DbEditorSource;
            if (source == null)
            {
                return null;
            }

            LanguageProperties properties = (LanguageProperties)VsHelper.GetUserData(source.GetTextLines(), VsConfigRes.GuidLangProperties);
            // The per-buffer LanguageProperties can switch the bar off even though the preferences
            // above enable ShowNavigationBar.
            if (!properties.ShowNavigationBar)
            {
                return null;
            }

            return new DbEditorDropDownBars(forView, this);
        }

        public override Microsoft.VisualStudio.Package.ViewFilter CreateViewFilter(Microsoft.VisualStudio.Package.CodeWindowManager mgr, IVsTextView newView)
        {
            return new DbEditorViewFilter(mgr, newView);
        }

        public override Microsoft.VisualStudio.Package.Source CreateSource(IVsTextLines buffer)
        {
            // The colorizer from GetColorizer is handed to the source, so colouring uses the
            // Scanner that GetScanner creates.
            return new DbEditorSource(this, buffer, GetColorizer(buffer));
        }

        public override Microsoft.VisualStudio.Package.IScanner GetScanner(IVsTextLines buffer)
        {
            // A new Scanner is built for every call, so scanners share no state between buffers.
            return new Scanner(buffer, this);
        }

        public override Microsoft.VisualStudio.Package.AuthoringScope ParseSource(Microsoft.VisualStudio.Package.ParseRequest req)
        {
            // Each parse request gets a new authoring scope; no result is reused across requests.
            return new DbEditorAuthoringScope(req, this);
        }

        public override void UpdateLanguageContext(LanguageContextHint hint, IVsTextLines buffer, TextSpan[] ptsSelection, IVsUserContext context)
        {
            // The buffer's source is used only if it provides help context; otherwise the user
            // context is left untouched.
            IHelpContextProvider hcp = VsHelper.GetUserData(buffer, VsConfigRes.GuidSource) as IHelpContextProvider;
            if (hcp != null)
            {
                // The old keywords are removed before Update rebuilds the list; after Update the
                // stale values could no longer be found to remove.
                foreach (HelpKeyword hk in hcp.HelpContext.Keywords)
                {
                    context.RemoveAttribute(@"keyword", hk.Value);
                }

                hcp.HelpContext.IsDirty = true;
                hcp.HelpContext.Update();

                VSUSERCONTEXTATTRIBUTEUSAGE uAttribUsage;
                foreach (HelpKeyword hk in hcp.HelpContext.Keywords)
                {
                    // Keywords marked for F1 disambiguation get the F1 lookup usage, and every
                    // other keyword gets plain lookup.
                    if (hk.Usage == HelpKeywordUsage.F1KeywordDisambiguate)
                    {
                        uAttribUsage = VSUSERCONTEXTATTRIBUTEUSAGE.VSUC_Usage_LookupF1;
                    }
                    else
                    {
                        uAttribUsage = VSUSERCONTEXTATTRIBUTEUSAGE.VSUC_Usage_Lookup;
                    }
                    context.AddAttribute(uAttribUsage, @"keyword", hk.Value);
                }
            }
        }

        /// <summary>
        /// Runs on the background thread. Invoke is synchronous, so each idle pass finishes on the
        /// UI thread before the next 200 ms sleep. A disposed control ends the loop. COM exceptions
        /// are ignored and the loop goes on, while any other exception is reported and ends it.
        /// </summary>
        public void OnIdle()
        {
            EventHandler eventHandler;
            eventHandler = new EventHandler(this.OnIdle);
            Control c = ServiceManager.MarshalingControl;
            // Loop until stopped.
            //
            while (true)
            {
                Thread.Sleep(200);
                try
                {
                    if (c.IsDisposed)
                        break;
                    c.Invoke(eventHandler);
                }
                catch (System.Runtime.InteropServices.COMException)
                {
                }
                catch (Exception e)
                {
                    ServiceManager.HandleException(this, e);
                    break;
                }
            }
        }

        public void OnIdle(object s, EventArgs e)
        {
            this.OnIdle(true);
        }

        /// <summary>
        /// A default token colour of Int32.MaxValue is treated as unset and reset to 0 before the
        /// base idle work runs.
        /// </summary>
        public override void OnIdle(bool periodic)
        {
            Microsoft.VisualStudio.Package.Source pSrc = GetSource(GetActiveView());

            if (pSrc != null && pSrc.GetDefaultTokenColor() == Int32.MaxValue)
            {
                pSrc.SetDefaultTokenColor(0);
            }

            base.OnIdle(periodic);
        }

        public override int GetLanguageID(IVsTextBuffer pBuffer, int iLine, int iCol, out Guid pguidLanguageID)
        {
            // The out GUID is cleared first so that every failure path returns Guid.Empty.
            pguidLanguageID = Guid.Empty;

            if (pBuffer == null) return VSConstants.E_INVALIDARG;

            Devart.SytaTor.ISource src = VsHelper.GetUserData(pBuffer, VsConfigRes.GuidSource) as ISource;

            if (src == null) return VSConstants.E_FAIL;

            // The Point is built as (column, line), so X holds the column and Y the line.
            pguidLanguageID = src.GetLanguageId(new Point(iCol, iLine));

            if (pguidLanguageID.Equals(Guid.Empty)) return VSConstants.E_FAIL;

            return VSConstants.S_OK;
        }

        public override int GetProximityExpressions(IVsTextBuffer pBuffer, int iLine, int col, int cLines, out IVsEnumBSTR ppEnum)
        {
            ppEnum = null;

            if (pBuffer == null) return VSConstants.E_INVALIDARG;

            Devart.SytaTor.ISource src = VsHelper.GetUserData(pBuffer, VsConfigRes.GuidSource) as ISource;

            if(src == null) return VSConstants.E_FAIL;

            ArrayList pList = new ArrayList();

            // hstate carries across lines, so a token that spans lines, such as a multi-line
            // comment, continues on the next line.
            int hstate = 0;

            Scanner scan = new Scanner(pBuffer as IVsTextLines, this);

            for (int i = 0; i < cLines; i++)
            {
                int idx;
                pBuffer.GetLengthOfLine(iLine + i, out idx);

                string text;
                (pBuffer as IVsTextLines).GetLineText(iLine + i, 0, iLine + i, idx, out text);

                scan.SetSource(text, 0, iLine + i);
                Microsoft.VisualStudio.Package.TokenInfo ti = new Microsoft.VisualStudio.Package.TokenInfo();
                while (scan.ScanTokenAndProvideInfoAboutIt(ti, ref hstate))
                {
                    if (ti.Type == Microsoft.VisualStudio.Package.TokenType.Identifier)
                    {
                        (pBuffer as IVsTextLines).GetLineText(iLine + i, ti.StartIndex, iLine + i, ti.EndIndex, out text);
                        pList.Add(text);
                    }
                }
            }

            ppEnum = new VsStringEnumerator(pList);

            return VSConstants.S_OK;
        }

        /// <summary>
        /// The validator may move or widen the span. When it rejects the position, the method
        /// returns 1, which is the value of S_FALSE.
        /// </summary>
        public override int ValidateBreakpointLocation(IVsTextBuffer pBuffer, int iLine, int iCol, TextSpan[] pCodeSpan)
        {
            if (pBuffer == null) return VSConstants.E_INVALIDARG;

            Devart.SytaTor.ISource src = VsHelper.GetUserData(pBuffer, VsConfigRes.GuidSource) as ISource;

            if (src == null) return VSConstants.E_FAIL;

            // A debug document must be attached to the buffer under the IDocument GUID; without
            // one, breakpoints are refused with E_FAIL.
            IDebugDocument doc = VsHelper.GetUserData(pBuffer, typeof(IDocument).GUID) as IDebugDocument;

            if (doc == null) return VSConstants.E_FAIL;

            Devart.SytaTor.TextSpan ts = new Devart.SytaTor.TextSpan(iCol, iLine, 0, 0);

            if (!src.ValidateBreakpoint(ref ts))
            {
                return 1;
            }

            // From here on the line is the one the validator chose, which may differ from the
            // requested line.
            iLine = ts.Top;

            int len = 0;
            pBuffer.GetLengthOfLine(iLine, out len);

            string text;
            (pBuffer as IVsTextLines).GetLineText(iLine, 0, iLine, len, out text);

            bool allWhite = true;

            Scanner scanner = new Scanner(pBuffer as IVsTextLines, this);

            scanner.SetSource(text, 0, iLine);

            int hstate = 0;
            int startIndex = -1;
            int endIndex = 0;
            Microsoft.VisualStudio.Package.TokenInfo ti = new Microsoft.VisualStudio.Package.TokenInfo();
            // startIndex is the start of the first token that is not a comment or whitespace, and
            // endIndex is one past the last such token's EndIndex. For example, code tokens at
            // columns 2–7 and 9–9 give 2 and 10.
            while (scanner.ScanTokenAndProvideInfoAboutIt(ti, ref hstate))
            {
                if (ti.Type != Microsoft.VisualStudio.Package.TokenType.Comment && ti.Type != Microsoft.VisualStudio.Package.TokenType.WhiteSpace)
                {
                    allWhite = false;
                    endIndex = ti.EndIndex + 1;

                    if (startIndex == -1)
                    {
                        startIndex = ti.StartIndex;
                    }
                }
            }

            // A line holding only comments or whitespace cannot take a breakpoint.
            if (allWhite)
            {
                return VSConstants.E_FAIL;
            }

            // A zero-width span from the validator means it gave no range, so the scanned code
            // range of the line is used; otherwise the validator's span is used as given.
            if (ts.Left == ts.Right)
            {
                pCodeSpan[0].iStartIndex = startIndex;
                pCodeSpan[0].iEndIndex = endIndex;
                pCodeSpan[0].iStartLine = pCodeSpan[0].iEndLine = iLine;
            }
            else
            {
                pCodeSpan[0].iStartLine = ts.Top;
                pCodeSpan[0].iStartIndex = ts.Left;
                pCodeSpan[0].iEndLine = ts.Bottom;
                pCodeSpan[0].iEndIndex = ts.Right;
            }
            return VSConstants.S_OK;
        }

        private Thread _Idle = null;
        Microsoft.VisualStudio.OLE.Interop.IServiceProvider _serviceProvider;
        private ImageList _ImageList;
    }
}
