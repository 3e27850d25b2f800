/*
 * Providers register text-compare engines, and the service resolves engines and controls from
 * them. Each provider's constructor calls CreateEngines, which fills a list and an id-keyed
 * dictionary through AddEngine. The service holds two providers and asks them in turn, taking the
 * first non-null answer. Index 0 acts as the default fallback and index 1 supplies the embedded
 * engine, so the order in the service constructor matters.
 */
using System.Collections.Generic;
using System.Collections.Specialized;
using Devart.SytaTor;
using Devart.Shell;
using Devart.Shell.TextCompare;
using Wi.AraxisTextCompare;
using Wi.TextCompare.ExtTextCompare;

namespace Wi
{
	abstract class TextCompareEngineProvider
	{
		public TextCompareEngineProvider()
		{
			// Field initializers have already run, so AddEngine works here. However,
			// defaultTextComparerEngine is still null while CreateEngines overrides run.
			CreateEngines();

			this.defaultTextComparerEngine = new DefaultTextCompareEngine();
		}

		public abstract ITextCompareControl CreateControl(string engineId, ILanguageService langService);

		#region TextCompareEngines          

		public ITextCompareEngine[] GetEngines()
		{
			return this.textCompareEngines.ToArray();
		}

		public ITextCompareEngine GetEngine(string id)
		{
			if (string.IsNullOrEmpty(id))
			{
				id = this.defaultTextComparerEngine.Id;
			}

			// ListDictionary returns null for an absent key, which lets the service move on to the
			// next provider.
			return this.engines[id] as ITextCompareEngine;
		}

		protected void AddEngine(ITextCompareEngine engine)
		{
			this.textCompareEngines.Add(engine);
			// ListDictionary.Add throws on a duplicate Id, so each Id must be unique within one
			// provider.
			this.engines.Add(engine.Id, engine);
		}

		protected abstract void CreateEngines();

		readonly List<ITextCompareEngine> textCompareEngines = new List<ITextCompareEngine>();
		readonly ListDictionary engines = new ListDictionary();

		#region DefaultTextComparer              

		readonly DefaultTextCompareEngine defaultTextComparerEngine;

		#endregion //DefaultTextComparer            

		#endregion //TextCompareEngines
	}

	sealed class TextCompareServiceImpl : ITextCompareService
	{
		public TextCompareServiceImpl()
		{
			providers.Add(new AraxisTextCompareEngineProvider());
			providers.Add(new ExtTextCompareEngineProvider());
		}

		#region ITextCompareService Members              

		public ITextCompareControl CreateControl(string engineId, object langService)
		{
			ITextCompareControl ctl;
			foreach (TextCompareEngineProvider prov in this.providers)
			{
				ctl = prov.CreateControl(engineId, langService as ILanguageService);
				if (ctl != null)
					return ctl;
			}

			// default engine
			TextCompareEngineProvider defProvider = this.providers[0];
			// This is reached only when no provider returned a control, and it uses the first
			// provider's default engine with no language service.
			return defProvider.CreateControl(defProvider.GetEngine(null).Id, null);
		}

		public ITextCompareControl CreateControl(string engineId)
		{
			return this.CreateControl(engineId, null);
		}

		public ITextCompareEngine[] GetEngines()
		{
			List<ITextCompareEngine> engs = new List<ITextCompareEngine>();
			foreach (TextCompareEngineProvider prov in this.providers)
			{
				engs.AddRange(prov.GetEngines());
			}

			return engs.ToArray();
		}

		public ITextCompareEngine GetEngine(TextCompareEngineType engineType)
		{
			string enId = null;
			switch (engineType)
			{
				case TextCompareEngineType.Embedded:
					// The cast relies on providers[1] being an ExtTextCompareEngineProvider. An
					// empty result falls through with a null id to each provider's default lookup.
					ITextCompareEngine[] engines = (this.providers[1] as Wi.TextCompare.ExtTextCompare.ExtTextCompareEngineProvider).GetEngines();
					if (engines != null && engines.Length > 0)
						return engines[0];
					break;
				case TextCompareEngineType.CommandLine:
					enId = "CommandLine";
					break;
			}

			return GetEngine(enId);
		}

		ITextCompareEngine GetEngine(string id)
		{
			ITextCompareEngine en;
			foreach (TextCompareEngineProvider prov in this.providers)
			{
				en = prov.GetEngine(id);
				if (en != null)
					return en;
			}

			return null;
		}

		#endregion

		readonly List<TextCompareEngineProvider> providers = new List<TextCompareEngineProvider>();
	}
}
