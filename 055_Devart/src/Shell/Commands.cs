/*
 * Declares the string identifiers used to register the Data Generator toolbar, command category,
 * context, group and commands. Most of them share the value "DataGenerator" but live in separate
 * classes, so each name is resolved by the class that holds it.
 */
namespace Devart.Shell {
	internal static partial class CommandBars {
		public const string ToolbarDataGenerator = "DataGenerator";
	}

	internal static partial class CommandCategories {
		public const string DataGenerator = "DataGenerator";
	}

	/// <summary>
	/// Unlike its sibling classes this one is not partial, so no other declaration can add members
	/// to it.
	/// </summary>
	internal static class CommandContexts {
		public const string DataGenerator = "DataGenerator";
	}

	internal static partial class CommandGroups {
		public const string DataGenerator = "DataGenerator";
	}

	internal static partial class Commands {
		public const string DataGenerator = "DataGenerator";
		public const string DataGeneratorTool = "DataGeneratorTool";
		/// <summary>
		/// The commands from here down use short values without the DataGenerator prefix, so
		/// lookups must use these constants rather than the member names.
		/// </summary>
		public const string DataGeneratorOpenFile = "OpenFile";
		public const string DataGeneratorPopulateData = "PopulateData";
		public const string DataGeneratorChangeProperties = "ChangeProperties";
		public const string DataGeneratorTreeViewIncludeAllTables = "IncludeAllTables";
		public const string DataGeneratorTreeViewExcludeAllTables = "ExcludeAllTables";
	}
}
