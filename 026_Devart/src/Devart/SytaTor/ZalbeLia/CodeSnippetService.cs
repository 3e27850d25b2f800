/*
 * Keeps one snippet hierarchy per provider, plus a cache of each provider's snippets sorted by
 * shortcut. Load discovers location providers in the root IoC container and its children. It
 * builds a hierarchy for each provider with a non-empty path and id, then fills the cache.
 * GetSnippets reads only the cache, while FindSnippet searches the hierarchy. MergeHierarchies
 * merges in either direction. Only a merge into the stored hierarchy refreshes the cache and
 * raises HierarchyMerged. Unload empties all collections until Load runs again.
 */
namespace Devart.SytaTor.ZalbeLia
{
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using Devart.Shell;
	using System.IO;
	using Devart.SytaTor;
	using Devart.Shell.Forms;

	internal class CodeSnippetService : ICodeSnippetService, IService
	{
		#region Data

		/// <summary>
		/// Contains ProviderId as a key and CodeSnippetHierarchy Instance as a value.
		/// </summary>
		private Dictionary<Guid, CodeSnippetHierarchy> hierarchyDictionary
			= new Dictionary<Guid, CodeSnippetHierarchy>();
		/// <summary>
		/// Contains ProviderId as a key and CodeSnippets as a value.
		/// </summary>
		private Dictionary<Guid, List<ICodeFragment>> codeSnippetDictionary
			= new Dictionary<Guid, List<ICodeFragment>>();

		/// <summary>
		/// Holds the same instances as hierarchyDictionary values, in load order; exposed through
		/// Hierarchies.
		/// </summary>
		private List<IHierarchy> hierarchies = new List<IHierarchy>();

		private EventHandler<EventArgs<CodeSnippetHierarchy>> merged;
		#endregion

		/// <summary>
		/// Comparison delegate.
		/// Compare CodeSnippet by the Snorthcut property.
		/// </summary>
		private int CodeSnippetComparison(ICodeFragment x, ICodeFragment y)
		{
			// A null fragment compares as a null shortcut, which this comparer orders before any
			// string.
			string xString = x != null ? x.Shortcut : null;
			string yString = y != null ? y.Shortcut : null;

			return StringComparer.OrdinalIgnoreCase.Compare(xString, yString);
		}

		/// <summary>
		/// Caches the Collection of the CodeSnippets for the given providerId.
		/// </summary>
		/// <param name="providerId">Provider Id.</param>
		private void FillSnippetsCache(Guid providerId)
		{
			CodeSnippetHierarchy hierarchy = null;

			// A provider without a hierarchy leaves the cache untouched, so GetSnippets returns an
			// empty list for it.
			if (hierarchyDictionary.TryGetValue(providerId, out hierarchy))
			{
				List<ICodeFragment> list = HierarchyHelper.GetAllSnippets(hierarchy);

				Wintellect.PowerCollections.Algorithms.StableSortInPlace(list,
				(o1, o2) => CodeSnippetComparison(o1, o2));

				codeSnippetDictionary[providerId] = list;
			}
		}

		/// <summary>
		/// Default CodeSnippetService constructor.
		/// </summary>
		public CodeSnippetService()
		{
		}

		public void Load()
		{

			#region CreateHierarchies()
			this.LoadHierarchies();
			#endregion
		}

		public event EventHandler<EventArgs<CodeSnippetHierarchy>> HierarchyMerged
		{
			add { merged += value; }
			remove { merged -= value; }
		}

		private void LoadHierarchies()
		{
			IEnumerable<ISnippetLocationProvider> providers = this.GetAllProviderLocations();

			foreach (ISnippetLocationProvider provider in providers)
			{
				Guid providerID = provider.ProviderId;
				string path = provider.Path;

				if (!String.IsNullOrEmpty(path) && providerID != Guid.Empty)
				{
					CodeSnippetHierarchy userHierarchy = null;

					// A provider id met twice, e.g. in both the root and a child container, keeps
					// the first path; later ones are skipped.
					if (!hierarchyDictionary.TryGetValue(providerID, out userHierarchy)
						|| userHierarchy == null)
					{
						userHierarchy = new CodeSnippetHierarchy(providerID, path);
						this.hierarchyDictionary.Add(providerID, userHierarchy);
						this.hierarchies.Add(userHierarchy);
					}
				}
			}

			// Rebuilds the cache for every stored hierarchy, including any that existed before
			// this call.
			foreach (Guid providerId in this.hierarchyDictionary.Keys)
			{
				this.FillSnippetsCache(providerId);
			}
		}

		public void MergeHierarchies(CodeSnippetHierarchy hierarchy, bool parameterIsTarget)
		{
			CodeSnippetHierarchy storedHierarchy = null;

			Guid providerId = hierarchy != null ? hierarchy.ProviderId : Guid.Empty;

			if (hierarchy != null && this.hierarchyDictionary.TryGetValue(providerId, out storedHierarchy)
				&& storedHierarchy != null)
			{

				// When the parameter is the target, it receives the stored root folder and
				// content; the stored hierarchy, the cache and the event are left alone.
				if (parameterIsTarget)
				{
					hierarchy.SetRootFolder(storedHierarchy.RootSnippetCollection.Path);
					hierarchy.Merge(storedHierarchy);
				}
				else
				{
					storedHierarchy.SetRootFolder(hierarchy.RootSnippetCollection.Path);
					storedHierarchy.Merge(hierarchy);
					// The cache is refreshed first so subscribers see the merged snippets through
					// GetSnippets.
					this.FillSnippetsCache(providerId);
					merged?.Invoke(this, new EventArgs<CodeSnippetHierarchy>(storedHierarchy));
				}
			}
		}

		public IList<IHierarchy> Hierarchies
		{
			get
			{
				return hierarchies;
			}
		}

		public IHierarchy GetHierarchy(Guid providerId)
		{
			CodeSnippetHierarchy hierarchy = null;

			this.hierarchyDictionary.TryGetValue(providerId, out hierarchy);

			return hierarchy;
		}

		public IList<ICodeFragment> GetSnippets(Guid providerId)
		{
			List<ICodeFragment> list = null;

			// An unknown provider yields a new empty list rather than null; otherwise the cached
			// list itself is returned.
			if (!this.codeSnippetDictionary.TryGetValue(providerId, out list))
			{
				return new List<ICodeFragment>();
			}

			return list;
		}

		public IList<ICodeFragment> FindSnippet(Guid providerId, string shortcut)
		{
			CodeSnippetHierarchy hierarchy = null;
			if (this.hierarchyDictionary.TryGetValue(providerId, out hierarchy))
			{
				return HierarchyHelper.FindSnippet(hierarchy, shortcut);
			}
			// Unlike GetSnippets, an unknown provider gives null here.
			return null;
		}

		public ICodeFragment CreateSnippet(string path)
		{
			return new CodeSnippet(path);
		}

		/// <summary>
		/// Only provider paths change here. Already loaded hierarchies keep their old path, and
		/// Load skips their ids unless Unload ran first.
		/// </summary>
		public void SetRootPath(Guid theProvderId, string path)
		{
			foreach (ISnippetLocationProvider provider in this.GetAllProviderLocations())
			{
				if (provider.ProviderId != theProvderId)
				{
					continue;
				}

				provider.Path = path;
			}
		}

		public void Unload()
		{
			this.hierarchyDictionary.Clear();
			this.hierarchies.Clear();
			this.codeSnippetDictionary.Clear();
		}

		/// <summary>
		/// Yields the root container's provider first, then one from each child that registers one.
		/// Resolution is lazy and repeats on each enumeration.
		/// </summary>
		private IEnumerable<ISnippetLocationProvider> GetAllProviderLocations()
		{
			IIocContainer container = ServiceManager.Container;

			if (container.IsRegistered<ISnippetLocationProvider>())
			{
				yield return container.Resolve<ISnippetLocationProvider>();
			}

			if (container is IIocContainerHierarchyItem)
			{
				IEnumerable<IIocContainer> childern = (container as IIocContainerHierarchyItem).GetChilden();

				foreach (IIocContainer child in childern)
				{
					if (child.IsRegistered<ISnippetLocationProvider>())
					{
						yield return child.Resolve<ISnippetLocationProvider>();
					}
				}
			}
		}
	}
}
