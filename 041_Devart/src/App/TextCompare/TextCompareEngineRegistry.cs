using System.Collections.Generic;
using System.Collections.Specialized;
using Devart.Shell;
using System.Windows.Forms;
using Devart.Common;
using Devart.Shell.TextCompare;
using Devart.Shell.Compare;
using Devart.Shell.LanguageService;
using Devart.Shell.Diagnostics;
using Devart.Shell.Utils;

namespace App.TextCompare
{
	/// <summary>
	/// Text Compare Engine Provider
	/// </summary>
	internal abstract class TextCompareEngineRegistry
	{
		/// <summary>
		/// Constructor
		/// </summary>
		public TextCompareEngineRegistry()
		{
			// Engines are registered before the default engine is created, so InitializeEngines
			// runs while defaultEngine is still null and must not rely on it.
			InitializeEngines();
			this.defaultEngine = new DefaultTextCompareEngine();
		}

		readonly List<ITextCompareEngine> engines = new List<ITextCompareEngine>();
		readonly ListDictionary enginesById = new ListDictionary();
		/// <summary>
		/// Engines
		/// </summary>
		public ITextCompareEngine[] GetEngines() { return this.engines.ToArray(); }

		/// <summary>
		/// Get Engine
		/// </summary>
		public ITextCompareEngine FindEngine(string id)
		{
			// A null or empty id falls back to the default engine's id; the default is found only
			// if an engine with that same id was registered.
			if (string.IsNullOrEmpty(id))
				id = ((TextCompareEngineEx)this.defaultEngine).Id;
			// An unknown id yields null rather than throwing, since the ListDictionary indexer
			// returns null for a missing key.
			return this.enginesById[id] as ITextCompareEngine;
		}

		Devart.Shell.TextCompare.DefaultTextCompareEngine defaultEngine;
		/// <summary>
		/// Creates the control.
		/// </summary>
		/// <param name="sFormName">Name of the s form.</param>
		/// <param name="languageService">The language service.</param>
		/// <returns>A valid instance of the  <see cref="ITextCompareControl"/> interface.</returns>
		public abstract ITextCompareControl CreateControl(string sFormName, ILanguageService languageService);

		/// <summary>
		/// Registers the engine.
		/// </summary>
		/// <param name="engine">The engine.</param>
		protected void RegisterEngine(Devart.Shell.ITextCompareEngine engine)
		{
			this.engines.Add(engine);
			// ListDictionary.Add throws on a duplicate id, after the engine has already been added
			// to the list, so ids must be unique.
			this.enginesById.Add(engine.Id, engine);
		}

		protected abstract void InitializeEngines();
	}
}
