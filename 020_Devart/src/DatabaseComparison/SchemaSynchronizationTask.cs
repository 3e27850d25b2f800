/*
 * Marks the chosen comparison pairs for scripting on a comparison result, configures a schema
 * synchronization service for one source side, and asks it for the extra objects those pairs
 * depend on. Callers set ComparisonResult, the selected items and the source kind before the task
 * runs. Execute then flags the objects, PrepareParameters wires the metadata providers and
 * dependency stores, and the computed dependencies are stored for reading through
 * GetAdditionalDependencies.
 */
using App.Services;
using App.Tasks;
using ComparisonStates;
using Devart.SytaTor;
using Devart.SytaTor.Compare;
using Devart.Shell;
using MetadataFactories;
using System;
using System.Collections.Generic;
using System.Threading;
namespace DatabaseComparison
{
	internal class SchemaSynchronizationTask : TaskBase
	{
		/// <summary>
		/// Resolved from the comparison service's own container, not the task's scope container,
		/// and disposed in Dispose.
		/// </summary>
		private ISchemaSynchronization m_schemaSynchronization;

		private IComparisonResult m_comparisonResult;

		private IEnumerable<ComparisonPair> m_selectedItems;

		private ComparisonSide m_sourceKind;

		/// <summary>
		/// Null until Execute finishes, because only Execute assigns it, through the private
		/// setter.
		/// </summary>
		private ICollection<ISchemaComparisonObject> m_additionalDependencies;

		public IComparisonResult ComparisonResult
		{
			get
			{
				return this.m_comparisonResult;
			}
			set
			{
				this.m_comparisonResult = value;
			}
		}

		public SchemaSynchronizationTask(TaskContext context, ServiceContext services) : base(context, services)
		{
			this.m_schemaSynchronization = services.GetContainer().Resolve<IComparisonService>().Container.Resolve<ISchemaSynchronization>();
		}

		public IEnumerable<ComparisonPair> GetSelectedItems()
		{
			return this.m_selectedItems;
		}

		public void SetSelectedItems(IEnumerable<ComparisonPair> value)
		{
			this.m_selectedItems = value;
		}

		public ComparisonSide GetSourceKind()
		{
			return this.m_sourceKind;
		}

		public void SetSourceKind(ComparisonSide value)
		{
			this.m_sourceKind = value;
		}

		public ICollection<ISchemaComparisonObject> GetAdditionalDependencies()
		{
			return this.m_additionalDependencies;
		}

		private void SetAdditionalDependencies(ICollection<ISchemaComparisonObject> value)
		{
			this.m_additionalDependencies = value;
		}

		protected override void Dispose(bool disposing)
		{
			this.m_schemaSynchronization.Dispose();
		}

		protected override void Execute(CancellationToken cancellationToken)
		{
			cancellationToken.ThrowIfCancellationRequested();
			// Copies the selection into a list. A null selection makes the List constructor throw
			// ArgumentNullException before any flag changes.
			List<ComparisonPair> list = new List<ComparisonPair>(this.GetSelectedItems());
			// Every object in the result is rewritten: objects with a match in the list become
			// included and all others excluded, so flags left by an earlier run are replaced.
			foreach (IComparisonObject current in this.ComparisonResult.ComparisonObjects)
			{
				current.IncludeInScript = (MetadataProviderFactory.FindIndexOfMatchingItem(current, list) >= 0);
			}
			cancellationToken.ThrowIfCancellationRequested();
			this.PrepareParameters();
			cancellationToken.ThrowIfCancellationRequested();
			// Dependencies are recalculated only after Initialize has received the result, the
			// options and both providers.
			this.m_schemaSynchronization.UpdateAdditionalDependencies();
			this.SetAdditionalDependencies(this.m_schemaSynchronization.GetAdditionalDependencies());
		}

		private void PrepareParameters()
		{
			IDbObjectsMetadataProvider provider = MetadataProviderFactory.CreateDbObjectsMetadataProvider(this.GetScope().GetContainer(), this.GetContext());
			IMetadataProvider sourceProvider = this.CreateSelectedObjectMetadataProvider(this.GetSourceKind());
			this.m_schemaSynchronization.Initialize(this.ComparisonResult, this.GetContext().Options.SchemaComparisonOptions, provider, sourceProvider);
			// For a Server source, dependencies are read from the synchronized database when the
			// target side is the remote folder, and from the local database otherwise. The compare
			// database is the target. A RemoteFolder source reverses this, going from the compare
			// database to the synchronized one. Other kinds have already thrown in
			// CreateSelectedObjectMetadataProvider.
			switch (this.GetSourceKind())
			{
				case ComparisonSide.Server:
					this.m_schemaSynchronization.SourceDependencies = ((this.GetStatus().GetTargetSide() == ComparisonSide.RemoteFolder) ? this.GetContext().GetSynchronizedDatabase() : this.GetContext().GetLocalDatabase());
					this.m_schemaSynchronization.TargetDependencies = this.GetContext().GetCompareDatabase();
					break;
				case ComparisonSide.RemoteFolder:
					this.m_schemaSynchronization.SourceDependencies = this.GetContext().GetCompareDatabase();
					this.m_schemaSynchronization.TargetDependencies = this.GetContext().GetSynchronizedDatabase();
					break;
				default:
					throw new ArgumentException();
			}
		}

		/// <summary>
		/// Server reads the live database through the folder info's connection. RemoteFolder reads
		/// the script folder at SourceFolderPath using that connection's server information. Any
		/// other side throws ArgumentException.
		/// </summary>
		private IMetadataProvider CreateSelectedObjectMetadataProvider(ComparisonSide sourceKind)
		{
			switch (sourceKind)
			{
				case ComparisonSide.Server:
					return MetadataProviderFactory.CreateDatabaseMetadataProvider(this.GetScope().GetContainer(), this.GetContext().GetDatabaseFolderInfo().GetConnection(), this.GetContext().GetDatabaseFolderInfo().Database);
				case ComparisonSide.RemoteFolder:
					return MetadataProviderFactory.CreateScriptFolderMetadataProvider(this.GetScope().GetContainer(), this.GetContext().GetDatabaseFolderInfo().SourceFolderPath, this.GetContext().GetDatabaseFolderInfo().GetConnection().ServerInformation, this.GetContext().GetDatabaseFolderInfo().Database);
			}
			throw new ArgumentException();
		}
	}
}
