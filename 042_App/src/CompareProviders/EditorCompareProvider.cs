/*
 * Compare provider for external Araxis Merge installations. It probes the 7.0 Application2, 7.0,
 * 6.5 and 6.0 engines in that order and registers at most one engine, the first one found. It
 * builds a CompareControl around an engine that reports capability bit 2.
 */
using System.Runtime.CompilerServices;
using Devart.Shell.LanguageService;

namespace CompareProviders
{
	internal class EditorCompareProvider : ProviderBase.CompareProviderBase
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override void RegisterEngines()
		{
			if (Merge70Application2Engines.Merge70Application2Engine.DetectInstallation())
			{
				this.RegisterEngine(new Merge70Application2Engines.Merge70Application2Engine());
				return;
			}
			if (Merge70Engines.Merge70Engine.DetectInstallation())
			{
				this.RegisterEngine(new Merge70Engines.Merge70Engine());
				return;
			}
			if (Merge65Engines.Merge65Engine.DetectInstallation())
			{
				this.RegisterEngine(new Merge65Engines.Merge65Engine());
				return;
			}
			if (Merge60Engines.Merge60Engine.DetectInstallation())
			{
				this.RegisterEngine(new Merge60Engines.Merge60Engine());
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override Devart.Shell.ITextCompareControl CreateControl(string s, ILanguageService y)
		{
			Devart.Shell.ITextCompareEngine z = this.FindEngine(s);
			// A found engine lacking bit 2 in Capabilities yields null, so CompareService moves on
			// to the next provider.
			if (z != null && ((int)z.Capabilities & 2) == 0)
			{
				return null;
			}
			if (z == null)
			{
				return null;
			}
			return new CompareControls.CompareControl(z);
		}
	}
}
