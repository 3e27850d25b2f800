/*
 * A tool window whose content is a SolutionExplorerHierarchyWindow; it passes an empty GUID as the
 * base class's second argument. The hosted control is built once in the constructor and returned
 * unchanged by HostedControl, and the window always reports it as already created.
 */
namespace YX
{
	using Microsoft.VisualStudio.Shell.Interop;
	using System;
	using System.ComponentModel.Design;
	using System.Drawing;
	using System.Runtime.CompilerServices;
	using System.Windows.Forms;
	using Devart.Shell;
	using Devart.Shell.Controls;
	using Devart.Shell.Vs;
	internal class SolutionExplorerToolWindow : nLa
	{
      private SolutionExplorerHierarchyWindow hierarchyWindow;

		[MethodImpl(MethodImplOptions.NoInlining)]
		public SolutionExplorerToolWindow(IVsServiceProvider serviceProvider, Guid identityGuid, string caption, Image image)
         : base(serviceProvider, Guid.Empty, identityGuid, caption, image)
		{
         hierarchyWindow = new SolutionExplorerHierarchyWindow(serviceProvider);
		}

		public override Control HostedControl
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
                return hierarchyWindow;
			}
		}

		public override bool IsControlCreated
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
                return true;
            }
        }
	}
}
