/*
 * Runs a schema comparison between two sets of database objects that are already in memory. The
 * constructor resolves a comparison engine, gives it the model's schema comparison options, turns
 * off status bar updates and sets IgnoreObjectTypeFilter on the engine's options. The caller
 * assigns SourceDbObjects and TargetDbObjects before Execute. ExecuteInternal then groups both
 * sets by object type, wraps each set in a metadata provider and stores the engine's result in
 * ComparisonResult. Dispose releases the engine.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using Devart.SytaTor.Compare;
using Devart.Shell;

namespace Devart.SytaTor.SourceControl
{
	internal partial class SchemaComparisonAlgorithmItem : AlgorithmItem
	{
		private readonly ISchemaComparison _comparison;

		[MethodImpl(MethodImplOptions.NoInlining)]
		public SchemaComparisonAlgorithmItem(SourceControlModel sourceControlModel, SourceControlProperties properties) : base(sourceControlModel, properties)
		{
			// The engine comes from the comparison service's own container, not from the
			// properties container that later builds the metadata providers.
			_comparison = properties.Container.Resolve<IComparisonService>().Container.Resolve<ISchemaComparison>();
			_comparison.Options = sourceControlModel.Options.SchemaComparisonOptions;
			_comparison.UpdateStatusBar = false;
			_comparison.Options.SetValue("IgnoreObjectTypeFilter", true);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override void Dispose(bool disposing)
		{
			_comparison.Dispose();
		}

		public IEnumerable<IDbObject> SourceDbObjects { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }

		public IEnumerable<IDbObject> TargetDbObjects { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }

		public IComparisonResult ComparisonResult { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] private set; }

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override void ExecuteInternal(CancellationToken cancellationToken)
		{
			// Either set may be null; GroupDbObjects skips a null side, so that side gets only
			// empty lists.
			ComparisonResult = CompareDbObjects(SourceDbObjects, TargetDbObjects, cancellationToken);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private IComparisonResult CompareDbObjects(IEnumerable<IDbObject> sourceDbObjects, IEnumerable<IDbObject> targetDbObjects, CancellationToken cancellationToken)
		{
			// Both sides are objects already read, grouped by type for the engine's providers.
			var sourceGroup = new Dictionary<string, IList<IDbObject>>();
			var targetGroup = new Dictionary<string, IList<IDbObject>>();
			GroupDbObjects(sourceDbObjects, targetDbObjects, sourceGroup, targetGroup, _comparison.SupportedObjectTypes);
			IDbObjectsMetadataProvider source = Utils.ComparisonUtils.CreateDbObjectMetadataProvider(Properties.Container, SourceControlModel);
			source.Objects = sourceGroup;
			IDbObjectsMetadataProvider target = Utils.ComparisonUtils.CreateDbObjectMetadataProvider(Properties.Container, SourceControlModel);
			target.Objects = targetGroup;
			_comparison.SourceProvider = source;
			_comparison.TargetProvider = target;
			return _comparison.Compare(cancellationToken);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private static void GroupDbObjects(IEnumerable<IDbObject> sourceDbObjects, IEnumerable<IDbObject> targetDbObjects, IDictionary<string, IList<IDbObject>> sourceGroup, IDictionary<string, IList<IDbObject>> targetGroup, string[] supportedTypes)
		{
			// Validation runs over both sides before any grouping. An object whose type the engine
			// does not list throws NotSupportedException and leaves both dictionaries empty.
			var supported = new List<string>(supportedTypes);

			foreach (var group in new[] { sourceDbObjects, targetDbObjects })
			{
				if (group == null)
				{
					continue;
				}
				foreach (var dbObject in group)
				{
					if (!supported.Contains(dbObject.ObjectType))
					{
						throw new NotSupportedException();
					}
				}
			}

			if (sourceDbObjects != null)
			{
				foreach (var dbObject in sourceDbObjects)
				{
					// Every type seen on either side gets a list in both dictionaries, so the
					// engine finds a matching entry on the other side, even if it is empty.
					// Example: the source holds two objects of type A and the target holds one of
					// type B. The source then becomes {A: two objects, B: empty} and the target
					// becomes {A: empty, B: one object}.
					if (!sourceGroup.ContainsKey(dbObject.ObjectType))
					{
						sourceGroup.Add(dbObject.ObjectType, new List<IDbObject>());
					}
					if (!targetGroup.ContainsKey(dbObject.ObjectType))
					{
						targetGroup.Add(dbObject.ObjectType, new List<IDbObject>());
					}
					sourceGroup[dbObject.ObjectType].Add(dbObject);
				}
			}

			if (targetDbObjects != null)
			{
				foreach (var dbObject in targetDbObjects)
				{
					if (!sourceGroup.ContainsKey(dbObject.ObjectType))
					{
						sourceGroup.Add(dbObject.ObjectType, new List<IDbObject>());
					}
					if (!targetGroup.ContainsKey(dbObject.ObjectType))
					{
						targetGroup.Add(dbObject.ObjectType, new List<IDbObject>());
					}
					targetGroup[dbObject.ObjectType].Add(dbObject);
				}
			}
		}
	}
}
