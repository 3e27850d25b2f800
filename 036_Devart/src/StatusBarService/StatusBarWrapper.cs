/*
 * Passes status-bar text and progress calls to the status bar of the IDE automation object, which
 * is fetched once in the constructor from the shell's init parameters. Clear and SetText stop
 * changing the text after Unload. A COMException from the status bar is swallowed in Clear,
 * Progress and SetText. The other text forms and SetLineColumnChar throw NotSupportedException.
 */
using System;
using Devart.Shell;
using EnvDTE;
using EnvDTE80;
using Devart.Shell.Utils;
using Devart.SytaTor.SqlServer.Addin.Shell;
using System.Runtime.InteropServices;

using global::System.Runtime.CompilerServices;

namespace StatusBarService
{
	internal sealed class StatusBarWrapper : IStatusBarService
	{
		private DTE2 m_objDTE;
		private bool unloaded;
		private StatusBar statusBar;

		[MethodImpl(MethodImplOptions.NoInlining)]
		public StatusBarWrapper()
		{
			// The shell must be a ShellBase whose InitParameters are AddInInitParameters.
			// Otherwise the cast throws, or the null result fails at param.DTE.
			AddInInitParameters param = ((ShellBase)ServiceManager.GetService<IShell>()).InitParameters as AddInInitParameters;
			m_objDTE = param.DTE;		
			statusBar = m_objDTE.StatusBar;
		}

		public System.Drawing.Bitmap Animation
		{
            [MethodImpl(MethodImplOptions.NoInlining)]
			get { throw new NotSupportedException(); }
            [MethodImpl(MethodImplOptions.NoInlining)]
			set {  }
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void Clear()
		{	
			try
			{
				if(!unloaded)
					GetStatusBar().Text = string.Empty;
                
			}
			catch(COMException)
			{
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void Progress(bool inProgress, string label, int nVal, int nMax)
		{
			try
			{
                // When inProgress is false, the caller's label and counts are ignored, and an
                // empty label with zeros is sent instead.
                if (inProgress)
                    GetStatusBar().Progress(inProgress, label, nVal, nMax);
                else
                    GetStatusBar().Progress(inProgress, "", 0, 0);
			}
			catch(COMException)
			{
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void SetLineColumnChar(int line, int Column, int Char)
		{
			throw new NotSupportedException();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void SetText(string bstrText, bool fHighlight)
		{
			throw new NotSupportedException();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void SetText(string bstrText)
		{
			try
			{
				if(!unloaded)
					GetStatusBar().Text = bstrText;
			}
			catch(COMException)
			{
			}
		}

        [MethodImpl(MethodImplOptions.NoInlining)]
        private StatusBar GetStatusBar()
        {
            return statusBar;
        }

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void Unload()
		{
			// Only sets the flag. The cached status bar reference is kept, and Progress still uses
			// it.
			unloaded = true;
		}
	}
}
