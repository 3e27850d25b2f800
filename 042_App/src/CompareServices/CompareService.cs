/*
 * Text comparison service that fans requests out over two providers, the inline provider first and
 * the editor provider second. Control creation and engine lookup ask the providers in that order
 * and take the first non-null answer. GetEngines concatenates both providers' engines in the same
 * order, and code that indexes providers by position relies on this constructor order.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using Devart.Shell;
using Devart.Shell.LanguageService;
using Devart.Shell.TextCompare;

namespace CompareServices
{
	internal sealed class CompareService : ITextCompareService
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public CompareService()
		{
			this.providers.Add(new InlineProviders.InlineCompareProvider());
            this.providers.Add(new CompareProviders.EditorCompareProvider());
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public ITextCompareControl CreateControl(string s, Guid y)
		{
			ITextCompareControl z = null;
			foreach (ProviderBase.CompareProviderBase item in this.providers)
			{
                // An empty language guid means no language service, so providers receive null.
                z = item.CreateControl(s, y == Guid.Empty ? null : ServiceManager.Languages.GetLanguageService(y));
				if (z != null)
				{
					return z;
				}
			}
            // No provider built a control for the id, so the inline provider's default engine id
            // is used and that provider is asked again.
            ProviderBase.CompareProviderBase key = this.providers[0];
            return key.CreateControl(key.FindEngine(null).Id, y == Guid.Empty ? null : ServiceManager.Languages.GetLanguageService(y));
		}

        [MethodImpl(MethodImplOptions.NoInlining)]
		public ITextCompareControl CreateControlForPath(string s)
		{
			return this.CreateControl(s, Guid.Empty);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public ITextCompareEngine[] GetEngines()
		{
			List<ITextCompareEngine> s = new List<ITextCompareEngine>();
			foreach (ProviderBase.CompareProviderBase z in this.providers)
			{
				s.AddRange(z.GetEngines());
			}
			return s.ToArray();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public ITextCompareEngine GetEngine(TextCompareEngineType s)
		{
			string y;
			switch (s)
			{
				case TextCompareEngineType.Native:
                    // Native means the first engine the editor provider registered, the newest
                    // detected Merge installation. With none detected, it falls back to the
                    // default lookup.
                    ITextCompareEngine[] z = (this.providers[1] as CompareProviders.EditorCompareProvider).GetEngines();
					if (z != null && z.Length != 0)
					{
						return z[0];
					}
					y = null;
					break;
				case TextCompareEngineType.CommandLine:
					y = "CommandLine";
					break;
				case TextCompareEngineType.Internal:
				default:
					// A null id makes each provider look up its own default engine id.
					y = null;
					break;
			}
			return this.FindEngine(y);
		}

        [MethodImpl(MethodImplOptions.NoInlining)]
		private ITextCompareEngine FindEngine(string s)
		{
			foreach (ProviderBase.CompareProviderBase item in this.providers)
			{
				ITextCompareEngine z = item.FindEngine(s);
				if (z != null)
				{
					return z;
				}
			}
			return null;
		}

		private List<ProviderBase.CompareProviderBase> providers = new List<ProviderBase.CompareProviderBase>();
	}
}
