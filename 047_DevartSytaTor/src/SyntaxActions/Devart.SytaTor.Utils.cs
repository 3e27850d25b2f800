/*
 * Declares shared codes and contracts: a table of uint action codes, property enums and string
 * keys for columns, foreign keys and data types, a profile-group interface with a selectable
 * active profile, and internal reader and writer interfaces for text storage. No type here holds
 * behavior; each fixes values or signatures that other code switches on or implements. The action
 * codes and property names are const, so the compiler copies each value into every assembly that
 * uses it. The storage types fit together as a writer reporting a long Position, a range struct
 * with long Offset and Length, and a reader that returns a string for a given range.
 */
using System;
using System.Collections.Generic;

namespace Devart.SytaTor.SyntaxActions
{
	/// <summary>
	/// Static, so it can never be instantiated. Every member is a uint const, which lets callers
	/// use the members as case labels in a switch over an action code. Because const values are
	/// inlined at each use site, renumbering a member here leaves already compiled callers holding
	/// the old number until they are rebuilt. Treat the values as fixed once they are in use.
	/// </summary>
	public static class Actions
	{
		/// <summary>
		/// Within a run, consecutive members take consecutive values; for example,
		/// EnableTreeBuilding through ExpandNode climb by one from 458753 to 458775. A new member
		/// must not reuse a value taken anywhere in the class. Two equal constants could not both
		/// appear as case labels in one switch, and they would be indistinguishable at run time.
		/// </summary>
		public const uint EnableTreeBuilding = 458753u;
		public const uint DisableTreeBuilding = 458754u;
		public const uint CreateNode = 458755u;
		public const uint CreateDdlNode = 458756u;
		public const uint CloseNode = 458757u;
		public const uint CloseAllNodes = 458758u;
		public const uint UpdateNodeRange = 458759u;
		public const uint UpdateOutlineRange = 458760u;
		public const uint InitDdlNode = 458761u;
		public const uint AddDdlNodeObjectName = 458762u;
		public const uint SetNodeText = 458763u;
		public const uint AppendNodeText = 458764u;
		public const uint AppendToken = 458765u;
		public const uint AnalyzeHiddenToken = 458766u;
		public const uint UpdateCompoundBlockEnd = 458767u;
		public const uint EnterIfElseBlock = 458768u;
		public const uint ExitIfElseBlock = 458769u;
		public const uint UpdateCurrentDatabase = 458770u;
		public const uint CompleteSyntaxTree = 458771u;
		public const uint BeginSubQuery = 458772u;
		public const uint EndSubQuery = 458773u;
		public const uint SetParser = 458774u;
		public const uint ExpandNode = 458775u;
		public const uint AddVariable = 327681u;
		public const uint ClearVariables = 327682u;
		public const uint AddAlias = 327683u;
		public const uint SkipAliasScope = 327684u;
		public const uint BeginAddingAlias = 327685u;
		public const uint EndAddingAlias = 327686u;
		public const uint SetAllowedAliasType = 327687u;
		public const uint ClearAlias = 327688u;
		public const uint BeginAliasScope = 327689u;
		public const uint EndAliasScope = 327690u;
		/// <summary>
		/// The formatting-related run begins at ClearVariables' successor values and continues
		/// unbroken, by one each, from 327681 (AddVariable) up to 327723 (GetFormatPoints).
		/// </summary>
		public const uint DisableFormatting = 327691u;
		public const uint UserEnableFormatting = 327692u;
		public const uint FormatToken = 327693u;
		public const uint LineBreakBeforeStatementOption = 327694u;
		public const uint SetPendingFormatAction = 327695u;
		public const uint InvokePendingFormatAction = 327696u;
		public const uint BeginIndent = 327697u;
		public const uint EndIndent = 327698u;
		public const uint StartBlockIndent = 327699u;
		public const uint StopBlockIndent = 327700u;
		public const uint CustomizeTextCase = 327701u;
		public const uint CancelTextCaseCustomization = 327702u;
		public const uint CustomizeTokenCase = 327703u;
		public const uint CancelTokenCaseCustomization = 327704u;
		public const uint BeginSingleLine = 327705u;
		public const uint EndSingleLine = 327706u;
		/// <summary>
		/// EL, NL, NoNL, NoWS and WS are used as they stand; their values simply continue the run,
		/// 327707 through 327711.
		/// </summary>
		public const uint EL = 327707u;
		public const uint NL = 327708u;
		public const uint NoNL = 327709u;
		public const uint NoWS = 327710u;
		public const uint WS = 327711u;
		public const uint BeginStack = 327712u;
		public const uint EndStack = 327713u;
		public const uint AddStackItem = 327714u;
		public const uint AddStackColumn = 327715u;
		public const uint AddStackColumnEmpty = 327716u;
		public const uint BeginWrapping = 327717u;
		public const uint EndWrapping = 327718u;
		public const uint AddWrapToken = 327719u;
		public const uint ShowFormatPoint = 327720u;
		public const uint StartFormatPoint = 327721u;
		public const uint EndFormatPoint = 327722u;
		public const uint GetFormatPoints = 327723u;
		/// <summary>
		/// SMKP through SHBP form a separate run of fifteen consecutive values, 131073 to 131087,
		/// which does not overlap the 327681-based run above.
		/// </summary>
		public const uint SMKP = 131073u;
		public const uint EMKP = 131074u;
		public const uint SC = 131075u;
		public const uint SMC = 131076u;
		public const uint EC = 131077u;
		public const uint ECC = 131078u;
		public const uint GCI = 131079u;
		public const uint TFT = 131080u;
		public const uint SK = 131081u;
		public const uint CLAT = 131082u;
		public const uint ICLATM = 131083u;
		public const uint CCLATM = 131084u;
		public const uint TFS = 131085u;
		public const uint SDT = 131086u;
		public const uint SHBP = 131087u;
		/// <summary>
		/// Values resume at 458802, well above ExpandNode's 458775. The numbers between them are
		/// not assigned by any member of this class, so adding codes there would not collide with
		/// an existing constant.
		/// </summary>
		public const uint AllowMember = 458802u;
		public const uint AllowUnresolvedReferences = 458803u;
		public const uint AddReferenceObsolete = 458804u;
		public const uint AddReferenceOwner = 458805u;
		public const uint AddVariableObsolete = 458806u;
		public const uint CalculateIdentifierAddress = 458807u;
		public const uint ChangeDatabase = 458808u;
		public const uint CompleteParameters = 458809u;
		public const uint CreateAliasObsolete = 458810u;
		public const uint CreateDeclaration = 458811u;
		public const uint CreateDeclarations = 458812u;
		public const uint CreateLocalDeclaration = 458813u;
		public const uint CreateMember = 458814u;
		public const uint CreateParameterObsolete = 458815u;
		public const uint CreateTableVariable = 458816u;
		public const uint ForceSchema = 458817u;
		public const uint GetCurrentScope = 458818u;
		public const uint IgnoreReferencePositions = 458819u;
		public const uint InheritReferenceOwners = 458820u;
		public const uint ResetReferences = 458821u;
		public const uint ResolveNestedDeclarations = 458822u;
		public const uint ResolveReferences = 458823u;
		public const uint SetEngineName = 458824u;
		public const uint SetIndirectDeclaration = 458825u;
		public const uint SetReferencedScope = 458826u;
		public const uint SetReferenceType = 458827u;
		public const uint StartDeclareVariables = 458828u;
		public const uint StopDeclareVariables = 458829u;
		public const uint SuspendReferences = 458830u;
		public const uint SetIndexType = 458831u;
		public const uint UpdateRepository = 458832u;
		/// <summary>
		/// StartStatement through AddStatementProperty run consecutively from 589874 to 589885.
		/// </summary>
		public const uint StartStatement = 589874u;
		public const uint EndStatement = 589875u;
		public const uint SetStatementType = 589876u;
		public const uint SetUnitDesc = 589877u;
		public const uint AddWatches = 589878u;
		public const uint AddWatch = 589879u;
		public const uint CheckHiddenTokens = 589880u;
		public const uint AddObject = 589881u;
		public const uint AddFunction = 589882u;
		public const uint AddRetExpression = 589883u;
		public const uint AddSetExpression = 589884u;
		public const uint AddStatementProperty = 589885u;
		/// <summary>
		/// Here the values drop to 65586 and rise by one through SetPartitionType at 65598.
		/// Declaration order and numeric order differ, so check for a collision by value, not by
		/// position in the list.
		/// </summary>
		public const uint UpdatePreviousObjectLocation = 65586u;
		public const uint SetDelimiterCommandLine = 65587u;
		public const uint SetSqlMode = 65588u;
		public const uint ClearIntervals = 65589u;
		public const uint CreateInterval = 65590u;
		public const uint InitPartitionClause = 65591u;
		public const uint BeginSubPartitionOptions = 65592u;
		public const uint EndSubPartitionOptions = 65593u;
		public const uint SetPartitionProperty = 65594u;
		public const uint AddPartitionColumn = 65595u;
		public const uint SetPartitionNumber = 65596u;
		public const uint AddPartition = 65597u;
		public const uint SetPartitionType = 65598u;
		public const uint StartVarList = 262294u;
		public const uint EndVarList = 262295u;
		public const uint StartEvent = 262296u;
		/// <summary>
		/// 262297 is skipped between StartEvent and CreateSubqueryTable, so the run is not
		/// gap-free.
		/// </summary>
		public const uint CreateSubqueryTable = 262298u;
		public const uint CreateLikeTable = 262299u;
		/// <summary>
		/// SetModelSqlMode is 524338, although it sits among members valued near 262300. Its
		/// neighbors in the source say nothing about its numeric group.
		/// </summary>
		public const uint SetModelSqlMode = 524338u;
		public const uint StartMatView = 262300u;
		public const uint StartMatViewLog = 262301u;
		public const uint StartUserType = 262302u;
		public const uint StartSubType = 262303u;
		public const uint EndSubType = 262304u;
		public const uint StartCluster = 262305u;
		public const uint StartDatabaseLink = 262306u;
		public const uint SetTypeParent = 262307u;
		public const uint StartObjectTypeBody = 262308u;
		public const uint EndProcedure = 262309u;
		public const uint StartLoopVar = 262310u;
		public const uint EndLoopVar = 262311u;
		public const uint UpdateLoopVar = 262312u;
		public const uint StartVarray = 262313u;
		public const uint StartAssociativeCollection = 262314u;
		public const uint CreateException = 262315u;
		public const uint CreateObjectTypeMembers = 262316u;
		public const uint CreateRefCursor = 262317u;
		public const uint SetTableQuery = 262318u;
		public const uint CreateMappedLabel = 262319u;
		/// <summary>
		/// CreateReference, StartReferenceChunk and ResetReferenceChunk take three consecutive
		/// values, 196659 to 196661.
		/// </summary>
		public const uint CreateReference = 196659u;
		public const uint StartReferenceChunk = 196660u;
		public const uint ResetReferenceChunk = 196661u;
		/// <summary>
		/// Reset opens the longest consecutive run, 262145 up to ResetAllowedAliasType at 262230.
		/// </summary>
		public const uint Reset = 262145u;
		public const uint UpdateScopeDatabase = 262146u;
		public const uint StartScope = 262147u;
		public const uint EndScope = 262148u;
		public const uint UpdateScopeEnd = 262149u;
		public const uint SetAdditionalScopeType = 262150u;
		public const uint ResetAdditionalScopeType = 262151u;
		public const uint GetScopeIndex = 262152u;
		public const uint CreateAlias = 262153u;
		public const uint StartAlias = 262154u;
		public const uint EndAlias = 262155u;
		public const uint CreateDatabase = 262156u;
		public const uint CreateTriggerAliases = 262157u;
		public const uint UpdateTriggerProperties = 262158u;
		public const uint StartVar = 262159u;
		public const uint StartConstant = 262160u;
		public const uint StartCursor = 262161u;
		public const uint StartCurVar = 262162u;
		public const uint SetCursorScope = 262163u;
		public const uint EndVar = 262164u;
		public const uint StartStm = 262165u;
		public const uint EndStm = 262166u;
		public const uint StartTable = 262167u;
		public const uint EndTable = 262168u;
		public const uint StartTableColumn = 262169u;
		public const uint EndTableColumn = 262170u;
		public const uint SetColumnProperty = 262171u;
		public const uint StartUniqueKey = 262172u;
		public const uint CreateUniqueKeyColumn = 262173u;
		public const uint EndUniqueKey = 262174u;
		public const uint StartForeignKey = 262175u;
		public const uint SetForeignKeyProperty = 262176u;
		public const uint EndForeignKey = 262177u;
		public const uint StartSubqueryDeclaration = 262178u;
		public const uint CreateSubqueryColumn = 262179u;
		public const uint StartFromListItem = 262180u;
		public const uint EndFromListItem = 262181u;
		public const uint CreateDataType = 262182u;
		public const uint StartFunction = 262183u;
		public const uint EndFunction = 262184u;
		public const uint StartParam = 262185u;
		public const uint EndParam = 262186u;
		public const uint SetParamProps = 262187u;
		public const uint SetDeclarationType = 262188u;
		public const uint CreateLabel = 262189u;
		public const uint CreateTransaction = 262190u;
		public const uint CreateCursorParameter = 262191u;
		public const uint CreateVirtualDeclaration = 262192u;
		public const uint CreateDynamicTable = 262193u;
		public const uint StartProcedure = 262194u;
		public const uint StartSynonym = 262195u;
		public const uint StartRootType = 262196u;
		public const uint ReplaceRootType = 262197u;
		public const uint StartRootTypeDefinition = 262198u;
		public const uint EndRootTypeDefinition = 262199u;
		public const uint CreateRule = 262200u;
		public const uint MoveDeclarationsToParentScope = 262201u;
		public const uint CreateService = 262202u;
		public const uint CreateQueue = 262203u;
		public const uint CreateContract = 262204u;
		public const uint CreateRoute = 262205u;
		public const uint SetPreferServerDeclarationProperty = 262206u;
		public const uint CreateRole = 262207u;
		public const uint StartCommonTableExpression = 262208u;
		public const uint CreateCommonTableExpressionColumn = 262209u;
		public const uint SetCommonTableExpressionQuery = 262210u;
		public const uint EndCommonTableExpression = 262211u;
		public const uint CreateWindow = 262212u;
		public const uint CreateUser = 262213u;
		public const uint CompleteScopes = 262214u;
		public const uint StartTrigger = 262215u;
		public const uint StartRecord = 262216u;
		public const uint EndTypeDefinition = 262217u;
		public const uint StartPackage = 262218u;
		public const uint EndPackage = 262219u;
		public const uint StartPackageBody = 262220u;
		public const uint EndPackageBody = 262221u;
		public const uint CreateSequence = 262222u;
		public const uint EndSynonym = 262223u;
		public const uint CreateColumnMasterKey = 262224u;
		public const uint CreateReferenceDeclaration = 262225u;
		public const uint SetSubqueryScope = 262226u;
		public const uint StartAlterTable = 262227u;
		public const uint StartAddColumn = 262228u;
		public const uint SetAliasColumnReference = 262229u;
		public const uint ResetAllowedAliasType = 262230u;
		/// <summary>
		/// EnableObjectBuilder through ShouldSkipStoredRoutineBody run from 524289 to 524311. This
		/// stays below SetModelSqlMode's 524338, so these members do not collide with it.
		/// </summary>
		public const uint EnableObjectBuilder = 524289u;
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
		public const uint StartRoutineBodyObjects = 524307u;
		public const uint EndRoutineBodyObjects = 524308u;
		public const uint StartObjectsBatch = 524309u;
		public const uint EndObjectsBatch = 524310u;
		public const uint ShouldSkipStoredRoutineBody = 524311u;
		/// <summary>
		/// After the 524289-based block, values return to 262244–262262. That range lies above the
		/// 262230 ceiling of the Reset run and below the 262294 start of StartVarList, so it slots
		/// between them without overlap.
		/// </summary>
		public const uint StartFunctionReturnVariable = 262244u;
		public const uint EndFunctionReturnVariable = 262245u;
		public const uint StartTableVar = 262246u;
		public const uint CreateTableVarVirtualDeclaration = 262247u;
		public const uint EndTableVar = 262248u;
		public const uint StartSQLCmdScriptVar = 262249u;
		public const uint EndSQLCmdScriptVar = 262250u;
		public const uint EndTrigger = 262251u;
		public const uint StartSequence = 262252u;
		public const uint UpdateDefaultSchema = 262253u;
		public const uint CreateLogin = 262254u;
		public const uint StartDataBase = 262255u;
		public const uint StartPivotTable = 262256u;
		public const uint EndPivotTable = 262257u;
		public const uint EndUnpivotTable = 262258u;
		public const uint CreatePivotTableColumn = 262259u;
		public const uint StartFunctionTableSource = 262260u;
		public const uint EndFunctionTableSource = 262261u;
		public const uint StartSchema = 262262u;
		/// <summary>
		/// StartExpression through SetResultExpression form a final consecutive run, 393217 to
		/// 393246.
		/// </summary>
		public const uint StartExpression = 393217u;
		public const uint CloseExpression = 393218u;
		public const uint StartQuery = 393219u;
		public const uint CloseQuery = 393220u;
		public const uint CreateExpression = 393221u;
		public const uint SetClauseExpression = 393222u;
		public const uint SetExpressionPartitionClause = 393223u;
		public const uint SetHierarchicalClauseText = 393224u;
		public const uint CreateClauseItem = 393225u;
		public const uint UnionClause = 393226u;
		public const uint SetOperand = 393227u;
		public const uint AddOperand = 393228u;
		public const uint AddReferenceToken = 393229u;
		public const uint CloseReference = 393230u;
		public const uint StartTableReferences = 393231u;
		public const uint StopTableReferences = 393232u;
		public const uint SeparateFromListItem = 393233u;
		public const uint CreateFromListItem = 393234u;
		public const uint SetJoinCondition = 393235u;
		public const uint AddSeparator = 393236u;
		public const uint SetClausePreOptions = 393237u;
		public const uint AddClauseOption = 393238u;
		public const uint SetClausePostOptions = 393239u;
		public const uint SetNoBrackets = 393240u;
		public const uint SetStatementUniqueOption = 393241u;
		public const uint SetExpressionSpan = 393242u;
		public const uint ResetExpressionBuilder = 393243u;
		public const uint QueryCurrentStatementType = 393244u;
		public const uint CreateEmptyQueryState = 393245u;
		public const uint SetResultExpression = 393246u;
	}

	/// <summary>
	/// Every member carries an explicit number, so reordering declarations changes nothing.
	/// Changing a number changes which member any integer already cast to this enum maps to.
	/// default(ColumnProperty) is Filestream because it is 0. An int outside 0–9 can still be cast
	/// to this type, and it then matches no named member.
	/// </summary>
	public enum ColumnProperty
	{
		Filestream = 0,
		Rowguidcol = 1,
		Sparse = 2,
		Identity = 3,
		NotNull = 4,
		IsComputed = 5,
		IsDefaultExist = 6,
		Persisted = 7,
		Unique = 8,
		Primary = 9
	}

	/// <summary>
	/// Each const string equals its own member name; for example, Unsigned holds "Unsigned". Like
	/// the action codes, these values are inlined into callers at compile time.
	/// </summary>
	public static class DataTypeProperty
	{
		public const string Unsigned = "Unsigned";
		public const string Signed = "Signed";
		public const string ZeroFill = "ZeroFill";
		public const string Binary = "Binary";
		public const string Charset = "Charset";
		public const string Collate = "Collate";
	}

	/// <summary>
	/// ForeignKeyColumn is 0, so a default ForeignKeyProperty reads as ForeignKeyColumn. An
	/// uninitialized field of this type therefore cannot be told apart from an explicit
	/// ForeignKeyColumn.
	/// </summary>
	public enum ForeignKeyProperty
	{
		ForeignKeyColumn = 0,
		ReferencedTable = 1,
		ReferencedColumn = 2
	}
}

namespace Devart.SytaTor.Utils.Profiles
{
	/// <summary>
	/// Implementers must supply enumeration over OptionProfile items, Dispose, an active-profile
	/// property, a change event and two factory methods. The interface itself does not state how
	/// enumeration relates to ActiveProfile or to profiles returned by CreateProfile.
	/// </summary>
	public interface IProfileOptionGroup : IEnumerable<OptionProfile>, IDisposable
	{
		/// <summary>
		/// The property is both readable and writable. The interface does not require that setting
		/// it raise ActiveProfileChanged; that link is left to the implementation.
		/// </summary>
		OptionProfile ActiveProfile { get; set; }
		event EventHandler<ActiveProfileChangedEventArgs> ActiveProfileChanged;
		/// <summary>
		/// The constraint lets the generic overload return a derived type that still converts to
		/// OptionProfile. The non-generic overload below returns only the base type.
		/// </summary>
		T CreateProfile<T>() where T : OptionProfile;
		OptionProfile CreateProfile();
	}

	/// <summary>
	/// User is 0, so a default or uninitialized ProfileKind reads as User rather than BuiltIn.
	/// </summary>
	public enum ProfileKind
	{
		User = 0,
		BuiltIn = 1
	}
}

namespace Devart.SytaTor.Utils.Storage
{
	/// <summary>
	/// Internal, so only this assembly can implement or call it. It pairs with ITextStorageReader
	/// through TextStorageRange, whose Offset and Length share the long type of Position.
	/// </summary>
	internal interface ITextStorageWriter
	{
		/// <summary>
		/// Position is a long, so it can report values past int.MaxValue (2,147,483,647).
		/// </summary>
		long Position { get; }

		/// <summary>
		/// The interface makes no statement about what Position becomes after a Write;
		/// implementations define how it advances.
		/// </summary>
		void Write(string p0);

		void Close();
	}
}
namespace Devart.SytaTor.Utils.Storage
{
	/// <summary>
	/// A value type with public mutable fields. Assigning or passing it copies both fields, so
	/// editing a copy leaves the original unchanged. default(TextStorageRange) has Offset 0 and
	/// Length 0.
	/// </summary>
	internal struct TextStorageRange
	{
		public long Offset;

		public long Length;
	}
}
namespace Devart.SytaTor.Utils.Storage
{
	/// <summary>
	/// Internal counterpart to ITextStorageWriter: it takes a TextStorageRange and returns the text
	/// for it as a string.
	/// </summary>
	internal interface ITextStorageReader
	{
		/// <summary>
		/// The range arrives by value, so the reader cannot alter the caller's Offset or Length.
		/// How an out-of-bounds or zero-length range is handled is left to the implementation.
		/// </summary>
		string Read(TextStorageRange p0);

		void Close();
	}
}
