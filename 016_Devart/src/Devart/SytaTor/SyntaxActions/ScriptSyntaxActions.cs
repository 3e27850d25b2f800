/*
 * Numbered codes: column and foreign-key property kinds, and uint action identifiers grouped by
 * the comments inside Actions.
 */
namespace Devart.SytaTor.SyntaxActions
{
	internal enum ColumnProperty
	{
		/// <summary>
		/// Only the first member has an explicit value, so the rest count up from it: Rowguidcol is
		/// 1 and Primary is 9. Reordering or inserting members changes these numbers.
		/// </summary>
		Filestream = 0,
		Rowguidcol,
		Sparse,
		Identity,
		NotNull,
		IsComputed,
		IsDefaultExist,
		Persisted,
		Unique,
		Primary
	};

	internal enum ForeignKeyProperty
	{
		/// <summary>
		/// Numbered from zero in the same way: ReferencedTable is 1 and ReferencedColumn is 2.
		/// </summary>
		ForeignKeyColumn = 0,
		ReferencedTable,
		ReferencedColumn
	};

	/// <summary>
	/// Every value here is a const, so it is compiled into each caller. Changing a value means
	/// rebuilding the code that uses it. No two constants share a value.
	/// </summary>
	internal static class Actions
	{
		//references
		public const uint CreateReference = 196659u;
		/// <summary>
		/// The values in this group run consecutively from CreateReference up to
		/// IgnoreNextReference.
		/// </summary>
		public const uint StartReferenceChunk = 196660u;
		public const uint ResetReferenceChunk = 196661u;
		public const uint IgnoreNextReference = 196662u;

		//scopes
		public const uint Reset = 262145u;
		/// <summary>
		/// This group runs without gaps from Reset (262145) to EndTableTypeColumn (262202). A new
		/// member needs 262203 or higher to stay distinct.
		/// </summary>
		public const uint UpdateScopeDatabase = 262146u;
		public const uint StartScope = 262147u;
		public const uint EndScope = 262148u;
		public const uint EndDuplicateScope = 262149u;
		public const uint UpdateScopeEnd = 262150u;
		public const uint SetAdditionalScopeType = 262151u;
		public const uint ResetAdditionalScopeType = 262152u;
		public const uint GetScopeIndex = 262153u;
		public const uint CreateAlias = 262154u;
		public const uint StartAlias = 262155u;
		public const uint EndAlias = 262156u;
		public const uint CreateDatabase = 262157u;
		public const uint CreateTriggerAliases = 262158u;
		public const uint UpdateTriggerProperties = 262159u;
		public const uint StartVar = 262160u;
		public const uint StartConstant = 262161u;
		public const uint StartCursor = 262162u;
		public const uint StartCurVar = 262163u;
		public const uint SetCursorScope = 262164u;
		public const uint EndVar = 262165u;
		public const uint StartStm = 262166u;
		public const uint EndStm = 262167u;
		public const uint StartTable = 262168u;
		public const uint EndTable = 262169u;
		public const uint StartTableColumn = 262170u;
		public const uint EndTableColumn = 262171u;
		public const uint SetColumnProperty = 262172u;
		public const uint StartUniqueKey = 262173u;
		public const uint CreateUniqueKeyColumn = 262174u;
		public const uint EndUniqueKey = 262175u;
		public const uint StartForeignKey = 262176u;
		public const uint SetForeignKeyProperty = 262177u;
		public const uint EndForeignKey = 262178u;
		public const uint StartView = 262179u;
		public const uint CreateViewColumn = 262180u;
		public const uint StartFromListItem = 262181u;
		public const uint EndFromListItem = 262182u;
		public const uint CreateDataType = 262183u;
		public const uint StartFunction = 262184u;
		public const uint EndFunction = 262185u;
		public const uint StartParam = 262186u;
		public const uint EndParam = 262187u;
		public const uint SetParamProps = 262188u;
		public const uint SetDeclarationType = 262189u;
		public const uint CreateLabel = 262190u;
		public const uint CreateTransaction = 262191u;
		public const uint CreateCursorParameter = 262192u;
		public const uint CreateVirtualDeclaration = 262193u;
		public const uint CreateDynamicTable = 262194u;
		public const uint StartProcedure = 262195u;
		public const uint StartSynonym = 262196u;
		public const uint StartRootType = 262197u;
		public const uint ReplaceRootType = 262198u;
		public const uint StartRootTypeDefinition = 262199u;
		public const uint EndRootTypeDefinition = 262200u;
		public const uint StartTableTypeColumn = 262201u;
		public const uint EndTableTypeColumn = 262202u;

		//objects
		public const uint EnableObjectBuilder = 524289u;
		/// <summary>
		/// Consecutive from EnableObjectBuilder (524289) through EndVariableScope (524306).
		/// </summary>
		public const uint AlterObject = 524290u;
		public const uint StartObject = 524291u;
		public const uint EndObject = 524292u;
		public const uint AddReference = 524293u;
		public const uint SetProperty = 524294u;
		public const uint CreateObjectModel = 524295u;
		public const uint CreateTypeReference = 524296u;
		public const uint CreateTableTypeReference = 524297u;
		public const uint ChangeCurrentOwner = 524298u;
		public const uint ChangeAnsiSetting = 524299u;
		public const uint UpdateLocation = 524300u;
		public const uint SetAlterAction = 524301u;
		public const uint ExecRoutineName = 524302u;
		public const uint ExecRoutineNumber = 524303u;
		public const uint StartRoutineBody = 524304u;
		public const uint EndRoutineBody = 524305u;
		public const uint EndVariableScope = 524306u;


		//multikey properties
		public const uint SMKP = 131073u;
		/// <summary>
		/// The values from SMKP through CCLATM form one unbroken run from 131073 to 131084, across
		/// the comment headings. A new constant here must start after 131084.
		/// </summary>
		public const uint EMKP = 131074u;

		//catalogues
		public const uint SC = 131075u;
		/// <summary>
		/// Continues the shared run right after EMKP.
		/// </summary>
		public const uint SMC = 131076u;
		public const uint EC = 131077u;
		public const uint ECC = 131078u;

		//global context
		public const uint GCI = 131079u;

		//type/function
		public const uint TFT = 131080u;

		//script known keywords
		public const uint SK = 131081u;

		//create logon/create table attribute block
		public const uint CLAT = 131082u;
		/// <summary>
		/// Last two values in the shared run, 131083 and 131084.
		/// </summary>
		public const uint ICLATM = 131083u;
		public const uint CCLATM = 131084u;
	}
}
