/*
 * Plugs the search feature into the shell as a module whose only work is registering the search
 * help keywords on Attach.
 */
using System;
using Devart.Shell;
using System.Runtime.InteropServices;

namespace Devart.SytaTor.SqlSearch
{
	[ModuleAttribute("F2D8E607-1A5A-4510-B3A9-F88CBC894182", false, Feature = "Search")]
	[Guid("F2D8E607-1A5A-4510-B3A9-F88CBC894182")]
	public class Module : IModule
	{
		public Module()
		{
		}
		
		public void Dispose()
		{
		}
				
		public virtual void Attach()
		{
			SqlSearchHelpKeywords.Register();
		}

		public virtual void Detach()
		{
			// Dispose is empty, so Detach releases nothing.
			this.Dispose();
		}

		public void InitializeCommands()
		{
		}

		public void Setup()
		{
		}
	}
}
