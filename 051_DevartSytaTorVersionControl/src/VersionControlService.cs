/*
 * Keeps the list of configured repositories in memory and persists it as XML in vc.xml under the
 * shell's config folder. The constructor loads the file; AddRepository and RemoveRepository change
 * the list, rewrite the whole file and then raise RepositoriesChanged. Each stored item is turned
 * into a concrete repository object by the factory according to its version-control type, and back
 * into a serialization model when saving. Names must be unique, compared case-insensitively.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Xml.Serialization;
using Devart.Shell;

namespace Devart.SytaTor.VersionControl
{
	class VersionControlService : IVersionControlService
	{

		#region Fields

		/// <summary>
		/// The single list that Repositories exposes and that every save writes out.
		/// </summary>
		private readonly List<IRepositoryInfo> repositories = new List<IRepositoryInfo>();

		private string filepath;
		#endregion

		#region Ctors

		public VersionControlService()
		{
			this.filepath = Path.Combine(ServiceManager.Shell.ConfigFolder, "vc.xml");
			this.LoadFromFile();
		}

		#endregion

		#region Methods

		private void LoadFromFile()
		{
			// A missing file just leaves the list empty.
			if (!File.Exists(this.filepath))
				return;

			RepositoriesSerializationModel model = null;
			// Any failure opening or deserializing the file is swallowed and the list stays empty;
			// the loop below is outside this try, so a duplicate name in the file throws out of
			// the constructor.
			try
			{
				// The extra types are the concrete serialization models, so the serializer can
				// read derived repository entries.
				XmlSerializer serializer = new XmlSerializer(typeof(RepositoriesSerializationModel), RepositoryInfoSerializer.AvailableModels);
				using (FileStream fs = File.Open(this.filepath, FileMode.Open))
					model = (RepositoriesSerializationModel)serializer.Deserialize(fs);
			}
			catch
			{
				return;
			}

			foreach (RepositoryInfoBaseSerializationModel item in model.Repositories)
			{
				var repositoryInfo = VersionControlFactory.CreateRepositoryInfo(item.VersionControl);
				item.CopyToRepositoryInfo(repositoryInfo);

				this.AddRepositoryCore(repositoryInfo);
			}
		}

		private void AddRepositoryCore(IRepositoryInfo repositoryInfo)
		{
			// For example, adding "Main" when "main" exists throws.
			if (this.FindRepository(repositoryInfo.Name) != null)
				throw new InvalidOperationException("Repository info with the same name already exists");

			this.repositories.Add(repositoryInfo);
		}

		private void OnRepositoryChanged(IRepositoryInfo repositoryInfo, NotifyCollectionChangedAction changedAction, int? index = null)
		{
			if (this.RepositoriesChanged == null)
				return;

			NotifyCollectionChangedEventArgs args;
			// Add events carry no index, while Remove events pass the position the item had before
			// removal.
			if(index != null)
				args = new NotifyCollectionChangedEventArgs(changedAction, repositoryInfo, (int)index);
			else
				args = new NotifyCollectionChangedEventArgs(changedAction, repositoryInfo);

			this.RepositoriesChanged(this, args);
		}

		#endregion

		#region IVersionControlService implementation

		public event NotifyCollectionChangedEventHandler RepositoriesChanged;

		public IEnumerable<IRepositoryInfo> Repositories
		{
			get { return this.repositories; }
		}

		public IRepositoryInfo FindRepository(string name)
		{
			// Returns the first case-insensitive name match, or null when there is none.
			return this.repositories.Find(repositoryInfo => string.Equals(repositoryInfo.Name, name, StringComparison.OrdinalIgnoreCase));
		}

		public void AddRepository(IRepositoryInfo repositoryInfo)
		{
			// If this throws, nothing is saved and no event is raised.
			this.AddRepositoryCore(repositoryInfo);

			// A failing save leaves the item in the list but raises no event.
			this.SaveRepositories();

			this.OnRepositoryChanged(repositoryInfo, NotifyCollectionChangedAction.Add);
		}

		public void RemoveRepository(IRepositoryInfo repositoryInfo)
		{
			// Lookup uses List equality, so only an object already in the list is removed;
			// anything else is ignored without saving.
			int index = this.repositories.IndexOf(repositoryInfo);
			if (index < 0)
				return;

			this.repositories.RemoveAt(index);

			this.SaveRepositories();

			this.OnRepositoryChanged(repositoryInfo, NotifyCollectionChangedAction.Remove, index);
		}

		public void SaveRepositories()
		{
			XmlSerializer serializer = new XmlSerializer(typeof(RepositoriesSerializationModel), RepositoryInfoSerializer.AvailableModels);
			RepositoriesSerializationModel model = new RepositoriesSerializationModel();
			foreach (IRepositoryInfo info in this.repositories)
			{
				model.Repositories.Add(VersionControlFactory.CreateSerializationModel(info));
			}

			// FileMode.Create truncates, so the file always holds exactly the current list.
			using (FileStream fs = File.Open(this.filepath, FileMode.Create))
				serializer.Serialize(fs, model);
		}
		#endregion

	}
}
