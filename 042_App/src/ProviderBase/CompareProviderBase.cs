/*
 * Base class for compare providers that keeps registered engines both in registration order and by
 * Id. Subclasses fill both through RegisterEngine from RegisterEngines, which the constructor
 * calls.
 */
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Runtime.CompilerServices;
using Devart.Shell.LanguageService;
using Devart.Shell.TextCompare;

namespace ProviderBase
{
	internal abstract class CompareProviderBase
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public CompareProviderBase()
		{
			// RegisterEngines runs before defaultEngine is set, so an override must not call
			// FindEngine with a null or empty id, which would read the unset default.
			this.RegisterEngines();
			this.defaultEngine = new DefaultTextCompareEngine();
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		[SpecialName]
		public Devart.Shell.ITextCompareEngine[] GetEngines()
		{

			return this.engines.ToArray();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public Devart.Shell.ITextCompareEngine FindEngine(string s)
		{
			if (string.IsNullOrEmpty(s))
			{
                s = this.defaultEngine.Id;
			}


			// ListDictionary returns null for an absent key, so an unknown id yields null rather
			// than throwing.
			return this.enginesById[s] as Devart.Shell.ITextCompareEngine;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected void RegisterEngine(Devart.Shell.ITextCompareEngine s)
		{
			this.engines.Add(s);
            // ListDictionary.Add throws for a null Id or an Id already registered.
            this.enginesById.Add(s.Id, s);
		}
		private List<Devart.Shell.ITextCompareEngine> engines = new List<Devart.Shell.ITextCompareEngine>();
		private ListDictionary enginesById = new ListDictionary();
		private DefaultTextCompareEngine defaultEngine;
		protected abstract void RegisterEngines();
		public abstract Devart.Shell.ITextCompareControl CreateControl(string p0, ILanguageService p1);
	}
}
