/*
 * Adapts a Visual Studio core editor pane to the ZalbeLiaWindowHost base. It supplies the window
 * handle, the WPF text view, a highlighter, the editor settings and prompt text, all drawn from
 * that pane. The IVsTextView and the window handle are stored as user data on the pane and are
 * fetched on first use, then cached. The constructor registers a script target provider on the
 * pane's source and subscribes to events, and Dispose unsubscribes before disposing the base.
 */
using System;
using System.Drawing;
using Devart.SytaTor;
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.LanguageService;
using Devart.SytaTor.ZalbeLia;
using Devart.Shell;
using Devart.Shell.Vs;
using EnvDTE80;
using Microsoft.VisualStudio.TextManager.Interop;

namespace VsEditors
{
    internal class VsZalbeLiaWindowHost : ZalbeLiaWindowHost
    {
        private VsCoreEditorPane editorPane;
        private IScriptScopeProvider scopeProvider;
        private IZalbeLiaEnvironmentDescriptor environmentDescriptor;
        private SqlEditorSettings editorSettings;
        private IVsTextView textView;

        /// <summary>
        /// Static and uncached, so it can be used in the base constructor call before fields are
        /// set. The helper also uses it to test whether the pane's editor is initialized.
        /// </summary>
        internal static IVsTextView GetTextView(VsCoreEditorPane editorPane)
        {
            return (IVsTextView)VsHelper.GetUserData((object)editorPane, typeof(IVsTextView).GUID);
        }

        /// <summary>
        /// Caches the view once found. A null result is looked up again on the next call.
        /// </summary>
        private IVsTextView GetCachedTextView()
        {
            if (this.textView == null)
                this.textView = (IVsTextView)VsHelper.GetUserData((object)this.editorPane, typeof(IVsTextView).GUID);
            return this.textView;
        }

        protected override IZalbeLiaEnvironmentDescriptor Environment => this.environmentDescriptor;

        /// <summary>
        /// Created on first access and reused afterwards.
        /// </summary>
        protected override NativeEditorSettings EditorSettings
        {
            get
            {
                if (this.editorSettings == null)
                    this.editorSettings = new SqlEditorSettings();
                return (NativeEditorSettings)this.editorSettings;
            }
        }

        /// <summary>
        /// Zero means the handle has not been fetched yet. A zero result is therefore fetched again
        /// on each access.
        /// </summary>
        private nint handle = IntPtr.Zero;

        public override nint Handle
        {
            get
            {
                if (this.handle == IntPtr.Zero)
                    this.handle = (nint)VsHelper.GetUserData((object)this.editorPane, VsGlobals.WindowHandleGuid);
                return this.handle;
            }
        }

        /// <summary>
        /// Returns the pane's "WpfTextView" property as is, which may be null.
        /// </summary>
        public override object Control => this.editorPane.GetProperty("WpfTextView");

        /// <summary>
        /// Reports VisualStudio only when the pane exposes a WPF text view; otherwise it uses the
        /// base kind.
        /// </summary>
        public override EditorKind Kind => this.editorPane.GetProperty("WpfTextView") == null ? base.Kind : EditorKind.VisualStudio;

        public VsZalbeLiaWindowHost(VsCoreEditorPane editorPane, IScriptScopeProvider provider, IZalbeLiaEnvironmentDescriptor environment)
          : base((DTE2)ServiceManager.Globals[VsGlobals.Dte], VsZalbeLiaWindowHost.GetTextView(editorPane))
        {
            this.editorPane = editorPane;
            this.environmentDescriptor = environment;
            this.RegisterScopeProvider(provider);
            // Paired with SubscribeToEvents(false) in Dispose.
            this.SubscribeToEvents(true);
        }

        /// <summary>
        /// Skipped without a pane or when the pane has no source, so the scope provider field stays unset.
        /// </summary>
        private void RegisterScopeProvider(IScriptScopeProvider provider)
        {
            if (this.editorPane == null || this.editorPane.Source == null)
                return;
            this.scopeProvider = provider;
            (this.editorPane.Source as Source).RegisterTargetProvider((ISyntaxTargetProvider)new ScriptTargetProvider(provider));
        }

        private void ParseWindow(System.Drawing.Point location)
        {
            // When the ZalbeLia service is disabled, parsing is skipped, but GetTextToPrompt still
            // asks the source for text.
            if (!ServiceManager.GetService<IZalbeLiaService>().Enabled)
                return;
            ((IDbSource)this.editorPane.Source).ParseWindow(location, 50000, 10000);
        }

        protected override ITextHighlighter CreateHighlighter()
        {
            // Built on the cached text view, so it works only once the pane has stored an
            // IVsTextView.
            return (ITextHighlighter)new VsTextHighlighter((IZalbeLiaWindowHost)this, this.GetCachedTextView(), (DTE2)ServiceManager.Globals[VsGlobals.Dte]);
        }

        public override string GetTextToPrompt(System.Drawing.Point location, bool forceParse, out Devart.Shell.TextSpan span)
        {
            // Cleared first. GetText then assigns the span through its own out parameter.
            span = null;
            this.ParseWindow(location);
            return ((IDbSource)this.editorPane.Source).GetText(location, TextAction.Select, forceParse, out span);
        }

        public override void Dispose()
        {
            // Events are detached before the base disposes, so no handler runs on a disposed host.
            this.SubscribeToEvents(false);
            base.Dispose();
        }
    }
}
