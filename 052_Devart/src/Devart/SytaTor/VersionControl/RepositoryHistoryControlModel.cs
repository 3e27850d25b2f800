/*
 * Keeps the list of known project keys and, for the selected key, the repository entries stored
 * under it, both copied out of a RepositoryCollection loaded for one version-control type.
 * RefreshRepositories must run before CurrentRepository is set or Update is called, because both
 * read rc, which only that method loads. Update gathers the entries filed under the connection's
 * two computed paths into one list and re-files it at the front under the project path. It then
 * saves the collection and rebuilds AllReposList. Setting CurrentRepository refills
 * FilteredReposList from rc.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Devart.Shell;

namespace Devart.SytaTor.VersionControl
{
	internal class RepositoryHistoryControlModel
	{
		private IIocContainer container;
		private IList<string> allReposList;
		private IList<string> filteredReposList;
		private string currentRepository;
		private RepositoryCollection rc;

		private bool ignoreLimit;

		/// <summary>
		/// Whether the remote folder is added to the history on update
		/// </summary>
		public bool IgnoreLimit
		{
			get
			{
				return ignoreLimit;
			}
			set
			{
				ignoreLimit = value;
			}
		}

		/// <summary>
		/// Current repository
		/// </summary>
		public string CurrentRepository
		{
			get
			{
				return currentRepository;
			}
			set
			{
				// The key match is exact and case-sensitive. An unknown or null value still
				// becomes current but leaves FilteredReposList as it was.
				string rep = rc.GetKeys().FirstOrDefault(r => r == value);
				if (rep != null)
				{
					this.filteredReposList.Clear();
					this.rc[rep].ForEach(r => this.filteredReposList.Add(r));
				}
				currentRepository = value;
			}
		}

		/// <summary>
		/// Collection of all repositories
		/// </summary>
		public ICollection<string> AllReposList
		{
			get
			{
				return allReposList;
			}
		}

		/// <summary>
		/// Collection of filtered repositories
		/// </summary>
		public ICollection<string> FilteredReposList
		{
			get
			{
				return filteredReposList;
			}
		}

		/// <summary>
		/// Constructor
		/// </summary>
		public RepositoryHistoryControlModel(IIocContainer container)
		{
			this.container = container;
			allReposList = new List<string>(10);
			filteredReposList = new List<string>(10);
			this.IgnoreLimit = true;
		}

		/// <summary>
		/// Adds a repository to the collection of all repositories
		/// </summary>
		/// <param name="repo"></param>
		private void FillAllReposCollection(string repo)
		{
			allReposList.Add(repo);
		}

		/// <summary>
		/// Method to init repositories collection
		/// </summary>
		public void RefreshRepositories(IRepositoryInfo sourceRepository)
		{
			this.rc = RepositoryCollection.GetRepositoryCollection(sourceRepository.VersionControl);

			this.AllReposList.Clear();
			this.rc.GetKeys().ForEach(this.FillAllReposCollection);

			// A key is picked only when nothing is selected yet, so a later refresh keeps the
			// existing selection even if that key no longer exists.
			if (AllReposList.Count > 0 && CurrentRepository == null)
			{
				this.CurrentRepository = this.AllReposList.ElementAt(0);
			}
		}

		/// <summary>
		/// Method updates remote folder history and current repository after connection was set up
		/// </summary>
		/// <param name="currentProjectPath"></param>
		/// <param name="oldRepository"></param>
		/// <param name="newRepository"></param>
		public void Update(string currentProjectPath, string oldRepository, IRepositoryInfo newRepository)
		{
			// The remote folder is restored in the finally block, so clearing it below only
			// affects the path computation in this method.
			string old = newRepository.RemoteFolder;

			try
			{
				if (newRepository.VersionControl == VersionControlType.Mercurial ||
					newRepository.VersionControl == VersionControlType.Git)
				{
					// For Mercurial and Git, CreatePath receives no remote folder.
					newRepository.RemoteFolder = null;
				}

				IVersionControlPath path = VersionControlFactory.CreatePath(newRepository, null);
				// Two path forms are built, one from no segments and one from a single empty
				// segment. Entries under either key are collected, compared case-insensitively.
				string oldRepositoryPath = path.CombinePaths(new string[0], RepositoryPathType.FullWithoutVersionName);
				string currentRepositoryPath = path.CombinePaths(new string[] {string.Empty}, RepositoryPathType.FullWithoutVersionName);

				List<string> reps = new List<string>();

				foreach (string key in this.rc.GetKeys())
				{
					if (string.Equals(key, oldRepositoryPath, StringComparison.InvariantCultureIgnoreCase)
						|| string.Equals(key, currentRepositoryPath, StringComparison.InvariantCultureIgnoreCase))
					{
						reps.AddRange(this.rc[key]);
					}
				}

				// Both old keys are dropped so the merged list is stored once, under the project
				// path.
				this.rc.RemoveAll(item => string.Equals(oldRepositoryPath, item.Key, StringComparison.InvariantCultureIgnoreCase) ||
										  string.Equals(currentRepositoryPath, item.Key, StringComparison.InvariantCultureIgnoreCase));

				if (this.IgnoreLimit && !string.IsNullOrEmpty(oldRepository))
				{
					// Copies of oldRepository (exact, case-sensitive match) are removed before the
					// insert, so it appears once and first: [a, old, b] becomes [old, a, b].
					reps.RemoveAll(item => string.Equals(item, oldRepository));
					reps.Insert(0, oldRepository);
				}

				// With an empty project path, the matching keys have already been removed from rc,
				// but nothing is reinserted, saved or rebuilt.
				if (!string.IsNullOrEmpty(currentProjectPath))
				{
					this.rc.Insert(0, new KeyValuePair<string, List<string>>(currentProjectPath, reps));
					this.rc.Save(newRepository.VersionControl);

					this.AllReposList.Clear();
					this.rc.GetKeys().ForEach(rep => this.AllReposList.Add(rep));

					// Going through the property refills FilteredReposList with the merged list.
					this.CurrentRepository = currentProjectPath;
				}
			}
			finally
			{
				newRepository.RemoteFolder = old;
			}
		}
	}

}
