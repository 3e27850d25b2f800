/*
 * Loads the snippet folders registered under the shell's CodeSnippets registry key and serves
 * their snippets by provider id. SnippetRegistryKeys enumerates the registered subkeys, reading
 * the current user hive first and the local machine hive when the user hive has none. The
 * constructor turns each subkey's ProviderId and DirectoryPath into one CodeSnippetHierarchy per
 * provider, then UpdateFragments builds a flat list sorted by shortcut for each provider. Lookups
 * read these maps, MergeHierarchies folds an edited hierarchy back in and raises HierarchyMerged,
 * SetRootPath writes a new folder to the registry, and Unload empties everything.
 */
using System;
using System.Collections.Generic;
using Microsoft.Win32;
using Wintellect.PowerCollections;
using Devart.Shell;
using Devart.SytaTor.ZalbeLia.Core.Features.CodeSnippets;

namespace Devart.SytaTor.ZalbeLia
{
	#region CodeSnippetService

	/// <summary>
	/// Snippet service
	/// </summary>
	internal class CodeSnippetService : ICodeSnippetService
	{
		#region Registry keys

		/// <summary>
		/// The enumerable is its own enumerator: GetEnumerator resets and returns this, so one
		/// instance supports only one enumeration at a time. Each read of Current opens a new
		/// subkey handle that the caller must close, as LoadSnippets and SetRootPath do.
		/// </summary>
		internal class SnippetRegistryKeys : IEnumerable<RegistryKey>, IEnumerator<RegistryKey>
		{
			private const string CodeSnippetsKey = @"CodeSnippets";
			private RegistryKey rootKey;
			private IEnumerator<string> innerEnumerator;
			private bool isSubKeyWritable;

			public SnippetRegistryKeys(bool isSubKeyWritable = false)
			{
				this.isSubKeyWritable = isSubKeyWritable;
			}

			public IEnumerator<RegistryKey> GetEnumerator()
			{
				Reset();
				return this;
			}

			System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
			{
				return GetEnumerator();
			}

			public RegistryKey Current
			{
				get { return rootKey.OpenSubKey(innerEnumerator.Current, isSubKeyWritable); }
			}

			/// <summary>
			/// Closes the root key but not the subkeys handed out by Current.
			/// </summary>
			public void Dispose()
			{
				if (innerEnumerator != null)
					innerEnumerator.Dispose();
				if (rootKey != null)
					rootKey.Close();
				rootKey = null;
			}

			object System.Collections.IEnumerator.Current
			{
				get { return Current; }
			}

			public bool MoveNext()
			{
				// A null inner enumerator means neither hive had the key, giving an empty
				// sequence.
				if (innerEnumerator == null)
					return false;
				return innerEnumerator.MoveNext();
			}

			public void Reset()
			{
				// For simplifying code we will export exists branch at CurrentUser hive for future writing
				string[] subKeys = GetSubKeys(Registry.CurrentUser, RegistryHive.CurrentUser);
				if (subKeys.IsNullOrEmpty())
				{
					// When writing is needed and the user hive has no entries, the machine branch
					// is copied to the user hive and the user keys are read once more. If the copy
					// fails, the sequence stays empty instead of falling back to the read-only
					// machine keys.
					if (isSubKeyWritable)
					{
						try
						{
							CreateUserBranch();
							subKeys = GetSubKeys(Registry.CurrentUser, RegistryHive.CurrentUser);
						}
						catch (ArgumentException ex)
						{
							Shell.Common.Tracer.WriteException(ex);
						}
						catch (System.Security.SecurityException ex)
						{
							Shell.Common.Tracer.WriteException(ex);
						}
					}
					else
						subKeys = GetSubKeys(Registry.LocalMachine, RegistryHive.LocalMachine);
				}
				// subKeys is null when the root key could not be opened in the hive last tried.
				innerEnumerator = subKeys != null ? ((IEnumerable<string>)subKeys).GetEnumerator() : null;
			}

			private string GetKeyName(RegistryHive hive)
			{
				return ServiceManager.Shell.GetRegistryRoot(hive) + @"\" + CodeSnippetsKey;
			}

			/// <summary>
			/// The previous root key is closed first so that switching hives leaves no open handle.
			/// The root is opened read-only; writability applies only to the subkeys opened in
			/// Current.
			/// </summary>
			private string[] GetSubKeys(RegistryKey key, RegistryHive hive)
			{
				if (rootKey != null)
					rootKey.Close();
				rootKey = key.OpenSubKey(ServiceManager.Shell.GetRegistryRoot(hive) + @"\" + CodeSnippetsKey, false);
				if (rootKey != null)
					return rootKey.GetSubKeyNames();
				return null;
			}

			private void CreateUserBranch()
			{
				// CreateSubKey creates or opens the user key for writing, so the clone below has a
				// target.
				RegistryKey keyUser = Registry.CurrentUser.CreateSubKey(GetKeyName(RegistryHive.CurrentUser)); ;
				RegistryKey keyMachine = Registry.LocalMachine.OpenSubKey(GetKeyName(RegistryHive.LocalMachine));
				// A missing machine branch leaves the user branch empty.
				try
				{
					if (keyMachine != null)
						Shell.Common.Utils.RegUtils.CloneBranch(keyMachine, keyUser);
				}
				finally
				{
					if (keyMachine != null)
						keyMachine.Close();
					keyUser.Close();
				}
			}
		}

		#endregion

		#region Constants

		/// <summary>
		/// Value names read from each registered subkey.
		/// </summary>
		private const string ProviderIdKey = "ProviderId";
		private const string DirectoryPathKey = "DirectoryPath";

		#endregion

		#region Hierarchies

		/// <summary>
		/// Each provider id maps to one hierarchy, taken from the first registry entry that names
		/// it.
		/// </summary>
		private Dictionary<Guid, CodeSnippetHierarchy> hierarchies = new Dictionary<Guid, CodeSnippetHierarchy>(); // Provider id to hierarchy
		/// <summary>
		/// Flattened snippets per provider, sorted by shortcut, rebuilt by UpdateFragments.
		/// </summary>
		private Dictionary<Guid, List<ICodeFragment>> fragments = new Dictionary<Guid, List<ICodeFragment>>(); // Provider id to snippets
		/// <summary>
		/// Hierarchies in registry order, exposed by the Hierarchies property.
		/// </summary>
		private List<Shell.IHierarchy> hierarchyList = new List<Shell.IHierarchy>();

		#endregion

		public CodeSnippetService()
		{
			LoadSnippets();
		}

		public event EventHandler<Shell.EventArgs<CodeSnippetHierarchy>> HierarchyMerged;

		/// <summary>
		/// Null fragments or shortcuts sort first; case is ignored, so "For" and "for" compare
		/// equal.
		/// </summary>
		private int SnippetsComparison(ICodeFragment fragment1, ICodeFragment fragment2)
		{
			string str1 = fragment1 != null ? fragment1.Shortcut : null;
			string str2 = fragment2 != null ? fragment2.Shortcut : null;
			return StringComparer.OrdinalIgnoreCase.Compare(str1, str2);
		}

		private void UpdateFragments(Guid providerId)
		{
			CodeSnippetHierarchy hierarchy = null;
			if (hierarchies.TryGetValue(providerId, out hierarchy))
			{
				List<ICodeFragment> snippets = HierarchyHelper.GetAllSnippets(hierarchy);
				// The stable sort keeps snippets with equal shortcuts in hierarchy order.
				Algorithms.StableSortInPlace<ICodeFragment>(snippets, new Comparison<ICodeFragment>(SnippetsComparison));
				fragments[providerId] = snippets;
			}
		}

		private void LoadSnippets()
		{
			using (var snippetRegistryKeys = new SnippetRegistryKeys())
				foreach (RegistryKey registryKey in snippetRegistryKeys)
				{
					if (registryKey != null)
					{
						try
						{
							// A missing or invalid ProviderId is an empty id, skipped below. The
							// finally block closes the key.
							Guid providerId;
							// A missing or unparseable ProviderId leaves providerId as Guid.Empty.
							Guid.TryParse(registryKey.GetValue(ProviderIdKey, string.Empty).ToString(), out providerId);
							string path = registryKey.GetValue(DirectoryPathKey, string.Empty).ToString();

							if (string.IsNullOrEmpty(path) || providerId == Guid.Empty)
								continue;

							CodeSnippetHierarchy hierarchy;
							// A second registry entry for an already loaded provider is ignored.
							if (hierarchies.TryGetValue(providerId, out hierarchy) && hierarchy != null)
								continue;

							var node = new CodeSnippetHierarchy(providerId, path);
							hierarchies.Add(providerId, node);
							hierarchyList.Add(node);
						}
						finally
						{
							registryKey.Close();
						}
					}
				}

			// Flat lists are built only after all hierarchies are loaded.
			foreach (Guid key in hierarchies.Keys)
				UpdateFragments(key);
		}

		/// <summary>
		/// With parameterIsTarget true, the given hierarchy takes the stored root folder and
		/// absorbs the stored one, leaving the service unchanged and raising no event. Otherwise
		/// the stored hierarchy takes the given root folder and absorbs it, its flat list is
		/// rebuilt, and HierarchyMerged is raised. A null hierarchy or an unknown provider does
		/// nothing.
		/// </summary>
		public void MergeHierarchies(CodeSnippetHierarchy hierarchy, bool parameterIsTarget)
		{
			CodeSnippetHierarchy mergingHierarchy = null;
			Guid providerId = hierarchy != null ? hierarchy.ProviderId : Guid.Empty;
			if (hierarchy != null && hierarchies.TryGetValue(providerId, out mergingHierarchy) && mergingHierarchy != null)
			{
				if (parameterIsTarget)
				{
					hierarchy.SetRootFolder(mergingHierarchy.RootSnippetCollection.Path);
					hierarchy.Merge(mergingHierarchy);
				}
				else
				{
					mergingHierarchy.SetRootFolder(hierarchy.RootSnippetCollection.Path);
					mergingHierarchy.Merge(hierarchy);
					UpdateFragments(providerId);
					if (HierarchyMerged != null)
						HierarchyMerged(this, new Shell.EventArgs<CodeSnippetHierarchy>(mergingHierarchy));
				}
			}
		}

		public IList<Shell.IHierarchy> Hierarchies
		{
			get { return hierarchyList; }
		}

		public Shell.IHierarchy GetHierarchy(Guid providerId)
		{
			CodeSnippetHierarchy hierarchy = null;
			hierarchies.TryGetValue(providerId, out hierarchy);
			return hierarchy;
		}

		/// <summary>
		/// An unknown provider gets a new empty list; a known one gets the stored list itself.
		/// </summary>
		public IList<ICodeFragment> GetSnippets(Guid providerId)
		{
			List<ICodeFragment> list = null;
			if (!fragments.TryGetValue(providerId, out list))
				return new List<ICodeFragment>();

			return list;
		}

		/// <summary>
		/// Returns null for an unknown provider, which CodeSnippetController checks for.
		/// </summary>
		public IList<ICodeFragment> FindSnippet(Guid providerId, string shortcut)
		{
			CodeSnippetHierarchy hierarchy = null;
			if (hierarchies.TryGetValue(providerId, out hierarchy))
				return HierarchyHelper.FindSnippet(hierarchy, shortcut);
			else
				return null;
		}

		public ICodeFragment CreateSnippet(string path)
		{
			return new CodeSnippet(path);
		}

		/// <summary>
		/// Writable keys may first copy the machine branch to the user hive. Every entry with a
		/// matching ProviderId gets the new path; the loaded hierarchies are not reloaded.
		/// </summary>
		public void SetRootPath(Guid theProvderId, string path)
		{
			using (var snippetRegistryKeys = new SnippetRegistryKeys(true))
				foreach (RegistryKey registryKey in snippetRegistryKeys)
				{
					if (registryKey != null)
					{
						try
						{
							Guid providerId;
							if (!Guid.TryParse(registryKey.GetValue(ProviderIdKey, string.Empty).ToString(), out providerId) || providerId != theProvderId)
								continue;

							registryKey.SetValue(DirectoryPathKey, path);
						}
						finally
						{
							registryKey.Close();
						}
					}
				}
		}

		/// <summary>
		/// After this, lookups return empty lists or null.
		/// </summary>
		public void Unload()
		{
			hierarchies.Clear();
			hierarchyList.Clear();
			fragments.Clear();
		}
	}

	#endregion
}
