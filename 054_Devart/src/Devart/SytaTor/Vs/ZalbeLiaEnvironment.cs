/*
 * Attaches the script service to a Visual Studio core editor pane and wraps that pane for it.
 * ZalbeLiaWindowHost chooses a scope provider and then creates a ZalbeLiaWindowHostAdapter, either
 * at once or, if the pane has no IVsTextView yet, after the pane's EditorInitialized event. The
 * new adapter is registered with IZalbeLiaService. The adapter hands the DTE and the pane's text
 * view to its base, registers a script target provider on the pane's source, and lazily caches the
 * text view, editor settings and window handle. Text requests parse the window around the point
 * first and then read from the pane's source.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.TextManager.Interop;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.Shell;
using System.Runtime.CompilerServices;
using Microsoft.VisualStudio.ComponentModelHost;
using EnvDTE80;
using EnvDTE;
using VSConstants = Microsoft.VisualStudio.VSConstants;
using TextSpan = Devart.Shell.TextSpan;
using Source = Devart.SytaTor.LanguageService.Source;
using ScriptTargetProvider = Devart.SytaTor.LanguageService.ScriptTargetProvider;
using Devart.Shell;
using Devart.Shell.Vs;
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.ZalbeLia;

namespace Devart.SytaTor.Vs
{
	internal class ZalbeLiaWindowHost : Devart.SytaTor.ZalbeLiaWindowHostHelper, IZalbeLiaWindowMultiHostHelper, ICodeSnippetTarget
	{
		/// <summary>
		/// Set by CreateAdapter and passed to every adapter this host creates.
		/// </summary>
		protected IScriptScopeProvider scopeProvider;

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public ZalbeLiaWindowHost(IIocContainer container, ICodeEditor codeEditor, IZalbeLiaEnvironmentDescriptor zalbeLiaEnv, Control TextControl)
			: base(container, codeEditor, zalbeLiaEnv, TextControl)
		{			
		}

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public ZalbeLiaWindowHost(IIocContainer container, ICodeEditor codeEditor, IZalbeLiaEnvironmentDescriptor zalbeLiaEnv)
			: base(container, codeEditor, zalbeLiaEnv, null)
		{
		}

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		private void OnEditorInitialized(object sender, EventArgs e)
		{
			var pane = (VsCoreEditorPane)sender;
		    // Unsubscribes before doing anything else, so the deferred setup runs only once per
		    // subscription.
		    pane.EditorInitialized -= OnEditorInitialized;
			SubscribeToEvents(pane);
		}

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		private void SubscribeToEvents(VsCoreEditorPane pane)
		{
			adapter = new ZalbeLiaWindowHostAdapter(pane, scopeProvider, environment);

			ServiceManager.GetService<IZalbeLiaService>().AddZalbeLiaHost(adapter, environment);
		}

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		protected override IZalbeLiaEnvironmentDescriptor AdaptEnvironment(IZalbeLiaEnvironmentDescriptor env)
		{
			IZalbeLiaEnvironmentDescriptorEx env2 = env as IZalbeLiaEnvironmentDescriptorEx;
			var cnt = ServiceManager.GetContainer(env.FactoryId);
			// The container matching the descriptor's factory id adapts the descriptor only when
			// the descriptor is the extended interface and that container registers a descriptor;
			// every other case goes to the base implementation.
			if ((env2 != null) && cnt.IsRegistered<IZalbeLiaEnvironmentDescriptor>())
			{
				return cnt.Resolve<IZalbeLiaEnvironmentDescriptor>(env2);
			}
			else
				return base.AdaptEnvironment(env);
		}
		
		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public override void CreateAdapter(IScriptScopeProvider scopeProvider)
		{
            // The direct cast means this host works only with a VsCoreEditorPane as its code
            // editor.
            var pane = (VsCoreEditorPane)codeEditor;
			if (scopeProvider == null)
			{
				// With no scope provider given, the factory's "ScriptScopeProvider" is resolved
				// instead.
				this.scopeProvider = (IScriptScopeProvider)container.Resolve<IScopeProviderFactory>().GetScopeProvider("ScriptScopeProvider");
			}
			else
			{
				this.scopeProvider = scopeProvider;
			}

			// The adapter needs the pane's IVsTextView, so creation waits for EditorInitialized
			// when the view is not there yet.
			if(ZalbeLiaWindowHostAdapter.GetUserDataTextView(pane) == null)
			{
                pane.EditorInitialized += OnEditorInitialized;
				return;
			}
			
			SubscribeToEvents(pane);
		}

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public void RemoveAdapterHelpers()
		{
			Dispose();
		}

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public void CreateAdapterHelpers(IScriptScopeProvider scopeProvider)
		{
			CreateAdapter(scopeProvider);

		}

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public override void Dispose()
		{
            // The as-cast lets Dispose run for any editor, and it removes a pending
            // EditorInitialized handler so deferred setup cannot run after disposal.
            var pane = codeEditor as VsCoreEditorPane;
			if (pane != null)
				pane.EditorInitialized -= OnEditorInitialized;
			base.Dispose();
		}
		
		public void InsertSnippet(ICodeFragment codeFragment)
		{
			// Does nothing until an adapter has been created.
			if (adapter != null)
				(adapter as ZalbeLiaWindowHostAdapter).InsertSnippet(codeFragment);
		}
	}

	/// <summary>
	/// Supplies fixed line-state codes to the base editor settings; the prohibited-state list is
	/// built per instance and returned by reference, not copied.
	/// </summary>
	internal class NativeEditorSettingsForT : NativeEditorSettings
	{
		protected override List<int> ProhibitedStates
		{
			get { return m_prohibitedstate; }
		}

		public override int QuotedIdentifierLineState
		{
			get
			{
				return 2;
			}
		}

		public override int AnsiQuotedIdentifierLineState
		{
			get { return 3; }
		}

		private List<int> m_prohibitedstate = new List<int>() { 1, 6, 8, 10 };
	}

	internal class ZalbeLiaWindowHostAdapter : Devart.SytaTor.ZalbeLia.ZalbeLiaWindowHost
	{
	   
        #region Fields

		private VsCoreEditorPane vsPane;
		private IScriptScopeProvider scopeProvider;
	    private IZalbeLiaEnvironmentDescriptor zalbeLiaEnv;

		private NativeEditorSettings editorSettings;
		private IVsTextView vsTextView;
		private IntPtr handle = IntPtr.Zero;

        #endregion Fields

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
		public ZalbeLiaWindowHostAdapter(VsCoreEditorPane pane, IScriptScopeProvider scopeProvider, IZalbeLiaEnvironmentDescriptor zalbeLiaEnv)
			: base((DTE2)ServiceManager.Globals[VsConstants.DTE], GetUserDataTextView(pane))
		{
			this.vsPane = pane;
			this.zalbeLiaEnv = zalbeLiaEnv;
			// The script source is set up before the event subscription; Dispose reverses the
			// subscription before base cleanup.
			CreateSource(scopeProvider);

			SubscribeToEvents(true);
		}

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		internal static IVsTextView GetUserDataTextView(VsCoreEditorPane pane)
		{
			return (IVsTextView)VsHelper.GetUserData(pane, typeof(IVsTextView).GUID);
		}

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		private IVsTextView GetVsTextView()
		{
			// Only a non-null text view is cached; a null result is asked for again on the next
			// call.
			if (vsTextView == null)
			{
				vsTextView = (IVsTextView)VsHelper.GetUserData(vsPane, typeof(IVsTextView).GUID);
			}

			return vsTextView;
		}

		protected override IZalbeLiaEnvironmentDescriptor Environment
		{
			[MethodImpl(MethodImplOptions.AggressiveInlining)]
			get
			{
				return zalbeLiaEnv;
			}
		}

		protected override NativeEditorSettings EditorSettings
		{
			[MethodImpl(MethodImplOptions.AggressiveInlining)]
			get
			{
				if (editorSettings == null)
				{
					editorSettings = new NativeEditorSettingsForT();
				}

				return editorSettings;
			}
		}

		public override IntPtr Handle
		{
			[MethodImpl(MethodImplOptions.AggressiveInlining)]
			get
			{
				// IntPtr.Zero means not fetched yet, so the window frame handle is read again on
				// each call until it is non-zero.
				if (handle == IntPtr.Zero)
				{
					handle = (IntPtr)VsHelper.GetUserData(vsPane, VsConstants.WindowFrame);
				}

				return handle;
			}
		}

		public override object Control
		{
			[MethodImpl(MethodImplOptions.AggressiveInlining)]
			get
			{
				// Null when the pane exposes no WPF text view.
				return vsPane.GetProperty("WpfTextView");
			}
		}

        public override EditorKind Kind
        {
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            get
            {
                // The presence of a WPF text view decides the kind; otherwise the base's kind
                // applies.
                if (vsPane.GetProperty("WpfTextView") != null)
                    return EditorKind.WPF;
                else
                    return base.Kind;
            }
        }

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		private void CreateSource(IScriptScopeProvider scopeProvider)
		{
			// Without a pane source, no target provider is registered and the scope provider field
			// stays null.
			if (vsPane.Source != null)
			{
				this.scopeProvider = scopeProvider;
				(vsPane.Source as Source).RegisterTargetProvider(new ScriptTargetProvider(scopeProvider));
			}
		}

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		protected override ITextHighlighter CreateHighlighter()
		{
			return new TextHighlighterAdapter(this, GetVsTextView(),
				(DTE2)ServiceManager.Globals[VsConstants.DTE]);
		}

		
		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		private void ParseWindow(System.Drawing.Point point)
		{
			// Parsing is skipped while the service is disabled.
			if (ServiceManager.GetService<IZalbeLiaService>().Enabled)
				((IDbSource)vsPane.Source).ParseWindow(point, 50000, 10000);
		}

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public override string GetTextToPrompt(System.Drawing.Point apoint, bool bGetAllText, out TextSpan atextSpan)
		{
			atextSpan = null;
			ParseWindow(apoint);
			// Returns the query-statement text at the point after the window has been parsed;
			// bGetAllText is passed straight through.
			return ((IDbSource)vsPane.Source).GetText(apoint, TextAction.QueryStatement, bGetAllText, out atextSpan);
		}

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public override void Dispose()
		{
			SubscribeToEvents(false);
			base.Dispose();
		}

	}
}
