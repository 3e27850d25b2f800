/*
 * These properties are the shared settings the source control algorithms read. They hold the IoC
 * container, progress listener, error provider, the database, database folder and source folder
 * repositories, and the AlgorithmItems registry. Only the container and the registry are set
 * privately; the rest are assigned from outside after construction. Dispose releases the registry
 * and sets it to null.
 */
namespace Devart.SytaTor.SourceControl
{
	using System;
	using Devart.Shell;

	internal class SourceControlProperties : IDisposable
	{
		private IIocContainer container;
		private Devart.SytaTor.SourceControl.IProgressListener progressListener;
		private IErrorProvider errorProvider;
		private AlgorithmItems algorithmItems;
		private ISourceControlRepository databaseRepository;
		private ISourceControlRepository databaseFolderRepository;
		private ISourceControlRepository sourceFolderRepository;

		public SourceControlProperties(IIocContainer container, SourceControlModel sourceControlModel)
		{
			this.Container = container;
			// Container is assigned before the registry is created with this instance, so
			// AlgorithmItems can read it during construction.
			this.AlgorithmItems = new AlgorithmItems(sourceControlModel, this);
		}

		public void Dispose()
		{
			// The null check makes a second Dispose do nothing. After disposal, AlgorithmItems
			// returns null.
			if (this.AlgorithmItems != null)
			{
				this.AlgorithmItems.Dispose();
				this.AlgorithmItems = null;
			}
		}

		public IIocContainer Container
		{
			get { return this.container; }
			private set { this.container = value; }
		}

		public Devart.SytaTor.SourceControl.IProgressListener ProgressListener
		{
			get { return this.progressListener; }
			set { this.progressListener = value; }
		}

		public IErrorProvider ErrorProvider
		{
			get { return this.errorProvider; }
			set { this.errorProvider = value; }
		}

		public AlgorithmItems AlgorithmItems
		{
			get { return this.algorithmItems; }
			private set { this.algorithmItems = value; }
		}

		public ISourceControlRepository DatabaseRepository
		{
			get { return this.databaseRepository; }
			set { this.databaseRepository = value; }
		}

		public ISourceControlRepository DatabaseFolderRepository
		{
			get { return this.databaseFolderRepository; }
			set { this.databaseFolderRepository = value; }
		}

		public ISourceControlRepository SourceFolderRepository
		{
			get { return this.sourceFolderRepository; }
			set { this.sourceFolderRepository = value; }
		}
	}
}
