using Devart.Shell;

namespace Devart.Shell
{
	/// <summary>
	/// Статический класс опций, отражающий именно названия секций и отдельных опций а не их значений
	/// </summary>
	internal static class Options
	{

		/// <summary>
		/// Section and option names only, not values; changing a string changes the key used to
		/// find a stored setting, so saved settings under the old name are no longer found.
		/// </summary>
		public const string PackageDefaultAction = "PackageDefaultAction";

		/// <summary>
		/// Включать исходные коды пакетов, тел пакетов, функций, процедур и типов
		/// </summary>
		public const string IncludeBodies = "IncludeBodies";

		/// <summary>
		/// Исключить объекты, содержащие $ в наименовании
		/// </summary>
		public const string ExcludeDollarContained = "ExcludeDollarContained";

		/// <summary>
		/// Исключить строку "START NEXT" для materialized views
		/// </summary>
		public const string ExcludeStartNextForMView = "ExcludeStartNextForMView";

		/// <summary>
		/// include index tablespace, index subpartition tablespaces and storage for each index partition
		/// </summary>
		public const string IncludeIndexPartitionTablespace = "IncludeIndexPartitionTablespace";

		/// <summary>
		/// include partition tablespace, table subpartition tablespaces and storage for each table partition
		/// </summary>
		public const string IncludePartitionTablespace = "IncludePartitionTablespace";

		/// <summary>
		/// Включать параметры PCTFREE, INITRANS и/или MAXTRANS в определения таблиц,индексов и кластеров
		/// </summary>
		public const string IncludePhysicalAttributes = "IncludePhysicalAttributes";

		/// <summary>
		/// Включать спецификации хранения в определения таблиц,индексов и кластеров
		/// </summary>
		public const string IncludeStorage = "IncludeStorageClause";

		/// <summary>
		/// выдавать отдельные команды для каждого из определенных табличных пространств (Tablespace)
		/// </summary>
		public const string IncludeTablespaces = "IncludeTablespaces";

		/// <summary>
		/// сравнение Tablespace ignoring switch
		/// </summary>
		public const string IgnoreTablespaces = "IgnoreTablespaces";

		/// <summary>
		/// сравнение всех объектов и соотвествующих комментариев кроме комментариев, указанных в этом свойстве
		/// </summary>
		public const string IgnoreCommentObjects = "IgnoreCommentObjects";

		/// <summary>
		/// ignoring switch: comparision of objects in INVALID state to be ignored
		/// </summary>
		public const string IgnoreInvalidObjectsFromSource = "IgnoreInvalidObjectsFromSource";

		/// <summary>
		/// boolean option:
		/// true - list every hash partition,
		/// false - list first hash partition and partition count
		/// </summary>
		public const string ListHashPartitions="ListIndividualHashPartitions";

		/// <summary>
		/// include global indexes with individual partitions listed, but exclude those with a local prefix
		/// </summary>
		public const string ExcludePartitionListForLocalIndex="ExcludePartitionListForLocalIndex";

		/// <summary>
		/// The field name says Mapping, but the stored key is "IgnoreLobColumns"; any lookup must
		/// use the key string, not the field name.
		/// </summary>
		public const string MappingIgnoreLobColumns = "IgnoreLobColumns";

		public const string CompareMViews = "CompareMViews";

		public const string CompareNamesOnlyForBFiles = "CompareNamesOnlyForBFiles";

		public const string BlobFolderAlias = "BlobFolderAlias";
		/// <summary>
		/// The stored key "DisableIndexesCheckConstraints" is longer than the field name
		/// DisableIndexes; keep the key unchanged so existing settings still match.
		/// </summary>
		public const string DisableIndexes = "DisableIndexesCheckConstraints";
		public const string DisableTriggers = "DisableTriggers";

		/// <summary>
		/// копировать значения в служебную директорию BFILEs перед копированием в БД
		/// </summary>
		public const string CopyBfiles = "copybfiles";

		/// <summary>
		/// копировать значения в служебную директорию LOBs перед копированием в БД
		/// </summary>
		public const string LobsViaFiles = "lobsviafiles";

		/// <summary>
		/// Mixed-case counterpart of CopyBfiles; the two strings are equal only under a
		/// case-insensitive comparison.
		/// </summary>
		public const string CopyBfilesOption = "CopyBFiles";
		public const string LobsViaFilesOption = "LobsViaFiles";
		public const string BFileFolderPath = "BFileFolderPath";
		public const string BFileFolderAlias = "BFileFolderAlias";
		public const string RollbackOnError = "RollbackOnError";

		public const string IsCompareWrappedVsUnwrapped = "IsCompareWrappedVsUnwrapped";
		public const string DefaultCreateSecurityObject = "DefaultCreateSecurityObject";
		public const string IgnoreSchemaName = "IgnoreSchemaName";
		public const string IgnorePhysicalAttributes = "IgnorePhysicalAttributes";
		public const string IgnoreTablesCompressions = "IgnoreTablesCompressions";
		public const string IgnoreStorageClause = "IgnoreStorageClause";
		public const string RebuildTableIfDataLoss = "RebuildTableIfDataLoss";
		public const string EnableNoValidate = "EnableNoValidate";
		public const string AddRecompileDependantsScript = "AddRecompileDependantsScript";
		public const string EnableTableLock = "EnableTableLock";
		public const string IsForceCreateObjects = "IsForceCreateObjects";
		public const string IgnorePartitions = "IgnorePartitions";
		public const string RebuildSequences = "RebuildSequences";
		public const string RebuildingTable = "RebuildingTable";
		public const string PurgeRecycleBin = "PurgeRecycleBin";
		public const string RestoreSessionParameters = "RestoreSessionParameters";
		public const string CompileMViews = "CompileMViews";
		/// <summary>
		/// The values from here to the end are data provider display names, not option keys; they
		/// name the client library used to connect.
		/// </summary>
		public const string OraDirect = "obleZa for Oracle";
		public const string OracleClient = "Microsoft OracleClient";
		public const string OracleDataProvider = "ODP.NET";
		public const string OleDbDataProvider = "OLE DB Data Provider";

	}
}
