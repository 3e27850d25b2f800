/*
 * Provider for the built-in comparison view. It registers the default and command-line engines
 * and, for an engine reporting capability bit 4, returns a TextCompareView.
 */
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using Devart.Shell.LanguageService;
using Devart.Shell.TextCompare;

namespace InlineProviders
{
	internal class InlineCompareProvider : ProviderBase.CompareProviderBase
	{

        [MethodImpl(MethodImplOptions.NoInlining)]
		public override Devart.Shell.ITextCompareControl CreateControl(string s, ILanguageService y)
		{
			Devart.Shell.ITextCompareEngine z = this.FindEngine(s);
			if (z != null && ((int)z.Capabilities & 4) == 0)
			{
				return null;
			}
			if (z == null)
			{
				return null;
			}
			// The view is built from the language service alone; the engine found only decides
			// whether a view is made.
			return new TextCompareViews.TextCompareView(y);
		}
        [MethodImpl(MethodImplOptions.NoInlining)]
		protected override void RegisterEngines()
		{
			this.RegisterEngine(new DefaultTextCompareEngine());
			this.RegisterEngine(new CommandLineEngine.CommandLineTextCompareEngine());
		}

	}
}
