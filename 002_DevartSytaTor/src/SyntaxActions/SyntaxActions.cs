/*
 * Defines uint action codes for syntax processing and two enums naming foreign key and column
 * properties. The codes fall into Start/End, Create, Set, Update and Reset families covering
 * scopes, aliases, databases, triggers, variables, statements, tables, keys, views, functions,
 * parameters, synonyms and root types. Each code is distinct, and they run consecutively from
 * 0x40001 to 0x4003A.
 */
namespace Devart.SytaTor.SyntaxActions
{
	internal static class Actions
	{
		/// <summary>
		/// Values climb by one from here; the next unused value after the last code is 0x4003B, and
		/// reusing a taken value would make two actions indistinguishable.
		/// </summary>
		public const uint Reset				= 0x40001;
    public const uint UpdateScopeDatabase = 0x40002;
    public const uint StartScope				= 0x40003;
		public const uint EndScope					= 0x40004;
		public const uint EndDuplicateScope = 0x40005;
		public const uint UpdateScopeEnd			= 0x40006;
    public const uint SetAdditionalScopeType = 0x40007;
    public const uint ResetAdditionalScopeType = 0x40008;
  	public const uint GetScopeIndex = 0x40009;
		
    /// <summary>
    /// Alias codes follow the scope codes in the same sequence, at 0x4000A to 0x4000C.
    /// </summary>
    public const uint CreateAlias				= 0x4000A;
    public const uint StartAlias					= 0x4000B;
    public const uint EndAlias						= 0x4000C;

    public const uint CreateDatabase			= 0x4000D;

    public const uint CreateTriggerAliases = 0x4000E;
    public const uint UpdateTriggerProperties = 0x4000F;

    /// <summary>
    /// Declaration and object codes fill 0x40010 through 0x40034 without gaps.
    /// </summary>
    public const uint StartVar						= 0x40010;
    public const uint StartConstant			= 0x40011;
    public const uint StartCursor				= 0x40012;
    public const uint StartCurVar				= 0x40013;
    public const uint SetCursorScope			= 0x40014;
    public const uint EndVar							= 0x40015;
    public const uint StartStm						= 0x40016;
    public const uint EndStm							= 0x40017;
    public const uint StartTable					= 0x40018;
    public const uint EndTable						= 0x40019;
    public const uint StartTableColumn		= 0x4001A;
    public const uint EndTableColumn			= 0x4001B;
    public const uint SetColumnProperty		= 0x4001C;
    public const uint StartUniqueKey			= 0x4001D;
    public const uint CreateUniqueKeyColumn= 0x4001E;
    public const uint EndUniqueKey				= 0x4001F;
    public const uint StartForeignKey			= 0x40020;
    public const uint SetForeignKeyProperty= 0x40021;
    public const uint EndForeignKey				= 0x40022;
    public const uint StartView						= 0x40023;
    public const uint CreateViewColumn				= 0x40024;
    public const uint StartFromListItem			= 0x40025;
    public const uint EndFromListItem			= 0x40026;
    public const uint CreateDataType				= 0x40027;
    public const uint StartFunction					= 0x40028;
    public const uint EndFunction						= 0x40029;
    public const uint StartParam					= 0x4002A;
    public const uint EndParam							= 0x4002B;
    public const uint SetParamProps				= 0x4002C;
    public const uint SetDeclarationType		= 0x4002D;
    public const uint CreateLabel						= 0x4002E;
    public const uint CreateTransaction			= 0x4002F;
    public const uint CreateCursorParameter	= 0x40030;
    public const uint CreateVirtualDeclaration = 0x40031;
    public const uint CreateDynamicTable		= 0x40032;
    public const uint StartProcedure				= 0x40033;
    public const uint StartSynonym					= 0x40034;

    /// <summary>
    /// Root type codes close the sequence at 0x4003A.
    /// </summary>
    public const uint StartRootType = 0x40035;
    public const uint ReplaceRootType = 0x40036;
    public const uint StartRootTypeDefinition = 0x40037;
    public const uint EndRootTypeDefinition   = 0x40038;
    public const uint StartTableTypeColumn = 0x40039;
    public const uint EndTableTypeColumn   = 0x4003A;
  }

  /// <summary>
  /// Members take implicit values 0, 1 and 2 in declaration order, so reordering them changes the
  /// numbers they carry.
  /// </summary>
  internal enum ForeignKeyProperty
  {
    ForeignKeyColumn,
    ReferencedTable,
    ReferencedColumn
  };

  /// <summary>
  /// Implicit values run from Filestream = 0 to Primary = 9; inserting a member shifts every later
  /// value by one.
  /// </summary>
  internal enum ColumnProperty
  {
    Filestream,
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
}
