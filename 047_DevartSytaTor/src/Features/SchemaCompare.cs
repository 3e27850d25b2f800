/*
 * Feature-name constants for schema comparison, covering the comparer, UI and command lines,
 * snapshots, projects and option switches. Each value starts with SchemaComparer except
 * WrapUnwrapCompare, whose value starts with SchemaCompare without the final r.
 */
namespace Devart.SytaTor.Features
{
	public static class SchemaCompare
	{
		public const string Comparer = "SchemaComparer";

		public const string CommandLine = "SchemaComparerCmd";

		public const string SnapshotCommandLine = "SchemaComparerSnapshotCmd";

		public const string UI = "SchemaComparerUI";

		public const string Snapshot = "SchemaComparerSnapshot";

		public const string Projects = "SchemaComparerProjects";

		public const string ToolBehavior = "SchemaComparerToolBehavior";

		public const string Cluster = "SchemaComparerCluster";

		public const string TableComment = "SchemaComparerTableComment";

		public const string IndexStorage = "SchemaComparerIndexStorage";

		public const string WrapUnwrapCompare = "SchemaCompareWrapUnwrapCompare";

	}
}
