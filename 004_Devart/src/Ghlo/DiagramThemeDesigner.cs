/*
 * Diagram theme designer built on phAd whose only override, CreateTheme, returns a new bBPj made
 * from the given visual style service.
 */
using System;
using Devart.SytaTor.Diagram.Theme;
using Devart.Shell;

namespace Ghlo
{
	internal class DiagramThemeDesigner : phAd
	{
		public DiagramThemeDesigner()
		{
		}

		public DiagramThemeDesigner(IServiceProvider serviceProvider)
			: base(serviceProvider)
		{
		}

		protected override IDiagramTheme CreateTheme(IVisualStyleService visualStyleService)
		{
			return new bBPj(visualStyleService);
		}
	}
}
