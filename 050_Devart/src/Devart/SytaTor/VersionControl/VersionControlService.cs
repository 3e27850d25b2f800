/*
 * Keeps the list of repository descriptions, saved as vc.xml in the user settings folder. At
 * construction it loads that file, then merges in any machine-wide vc.xml from program data, saves
 * the merged list to the user file and tries to delete the machine file. Repository names are
 * unique ignoring case. Every add or remove rewrites the whole file and then raises
 * RepositoriesChanged. The public Repositories view hides entries whose client reports them
 * unsupported, but those entries are still kept, found by name and saved.
 */
using System;
using System.IO;
using System.Linq;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Collections.Specialized;

using Devart.SytaTor.VersionControl;
using Devart.Shell;
using Devart.Shell.Common;

namespace Devart.SytaTor.VersionControl
{
    internal class VersionControlService : IVersionControlService
    {
        private readonly string m_repositoryFileName;
        private readonly List<IRepositoryInfo> m_repositories = new List<IRepositoryInfo>();
        /// <summary>
        /// Private event behind the public RepositoriesChanged accessors; it is raised only by
        /// NotifyChangedListeners.
        /// </summary>
        private event NotifyCollectionChangedEventHandler Changed;

        public VersionControlService()
        {
            m_repositoryFileName = Path.Combine(ServiceManager.Shell.GetDirectory(ShellDirectoryType.UserSettings), "vc.xml");
            Initialize();
        }

        private void Initialize()
        {
            // The user file is loaded first, so on a name clash its entry wins over the
            // machine-wide one, which LoadRepositories skips.
            LoadRepositories(m_repositoryFileName);

            var machineFileName = Path.Combine(ServiceManager.Shell.GetDirectory(ShellDirectoryType.ProgramData), "vc.xml");

            if (File.Exists(machineFileName))
            {
                LoadRepositories(machineFileName);

                // The merged list is saved before the delete so the machine entries survive it. If
                // the delete fails, the file stays and is merged again at the next start, where
                // its duplicate names are skipped.
                SaveRepositories();
                try
                {
                    File.Delete(machineFileName);
                }
                catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
                {
                    // don't throw anything if machineFileName can't be deleted
                }
            }
        }

        private void LoadRepositories(string repositoryFileName)
        {
            if (!File.Exists(repositoryFileName))
                return;

            RepositoriesSerializationModel loadedModel = null;
            try
            {
                // The extra types let the serializer read and write each concrete repository model
                // listed by RepositoryInfoSerializer.
                var serializer = new XmlSerializer(typeof(RepositoriesSerializationModel), RepositoryInfoSerializer.AvailableModels);

                using (var stream = File.Open(repositoryFileName, FileMode.Open))
                {
                    loadedModel = (RepositoriesSerializationModel)serializer.Deserialize(stream);
                }
            }
            catch (Exception e)
            {
                // Loading must not continue with an empty list, or a later save would overwrite the stored entries.
                Tracer.WriteException(e);
                throw;
            }

            foreach (var repoModel in loadedModel.Repositories)
            {
                // The factory picks the repository type from the stored VersionControl value.
                var repository = VersionControlFactory.CreateRepositoryInfo(repoModel.VersionControl);

                try
                {
                    repoModel.CopyToRepositoryInfo(repository);
                }
                catch (ObsoleteRepositoryInfoException e)
                {
                    Tracer.WriteException(e);
                    continue;
                }

                // Duplicate names, ignoring case, keep the first entry loaded.
                if (FindRepository(repository.Name) != null)
                    continue;

                m_repositories.Add(repository);
            }
        }

        private void DoAddRepository(IRepositoryInfo repository)
        {
            // The check comes before the add, so a duplicate name leaves the list, the file and
            // the listeners untouched.
            if (FindRepository(repository.Name) != null)
                throw new InvalidOperationException("Repository info with the same name already exists");

            m_repositories.Add(repository);
        }

        private void NotifyChangedListeners(IRepositoryInfo repository, NotifyCollectionChangedAction action, int? index = null)
        {
            if (Changed == null)
                return;

            // The index is passed only when the caller knows one, so listeners of an add get no
            // position.
            var args = index.HasValue ? new NotifyCollectionChangedEventArgs(action, repository, index.Value) : new NotifyCollectionChangedEventArgs(action, repository);
            Changed(this, args);
        }

        #region IVersionControlService 

        public event NotifyCollectionChangedEventHandler RepositoriesChanged
        {
            add { Changed += value; }
            remove { Changed -= value; }
        }

        public IEnumerable<IRepositoryInfo> Repositories
        {
            // The filter runs again on every enumeration and creates a client for each entry each
            // time.
            get { return m_repositories.Where(r => ((VersionControlClientBase)VersionControlFactory.CreateClient(r)).IsSupported(r)); }
        }

        public IRepositoryInfo FindRepository(string name)
        {
            // Searches all stored entries, hidden ones included, by name with an ordinal
            // ignore-case match. Returns null when no entry matches.
            return m_repositories.Find(repositoryInfo => string.Equals(repositoryInfo.Name, name, StringComparison.OrdinalIgnoreCase));
        }

        public void AddRepository(IRepositoryInfo repository)
        {
            DoAddRepository(repository);
            SaveRepositories();
            NotifyChangedListeners(repository, NotifyCollectionChangedAction.Add);
        }

        public void RemoveRepository(IRepositoryInfo repository)
        {
            int index = m_repositories.IndexOf(repository);
            // An entry that is not stored is ignored: nothing is saved and no event is raised.
            if (index < 0)
                return; // not found

            // The position is taken from the filtered view before removal, so listeners bound to
            // Repositories get the index they saw. An entry hidden from that view is reported
            // without an index.
            int visibleIndex = Repositories.ToList().IndexOf(repository);

            m_repositories.RemoveAt(index);
            SaveRepositories();
            NotifyChangedListeners(repository, NotifyCollectionChangedAction.Remove, visibleIndex >= 0 ? visibleIndex : (int?)null);
        }

        public void SaveRepositories()
        {
            var serializer = new XmlSerializer(typeof(RepositoriesSerializationModel), RepositoryInfoSerializer.AvailableModels);
            var model = new RepositoriesSerializationModel();

            foreach (var c in m_repositories)
            {
                model.Repositories.Add(VersionControlFactory.CreateRepositoryInfoSerializationModel(c));
            }

            // FileMode.Create replaces any existing file, so the stored list always matches memory
            // exactly.
            using (var stream = File.Open(m_repositoryFileName, FileMode.Create))
            {
                serializer.Serialize(stream, model);
            }
        }
        #endregion IVersionControlService 
    }
}
