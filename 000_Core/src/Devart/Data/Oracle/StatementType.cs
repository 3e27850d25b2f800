namespace Devart.Data.Oracle
{
  /// <summary>
  /// The kind of statement that the server reports by its function code, which no file holds; written from
  /// OracleStatement's table of function codes and the kinds its execute tests (097's OracleCommandBase
  /// names the same slot GetNumberFormat, OracleStatement GetFunctionCode).
  /// </summary>
  internal enum StatementType
  {
    None,
    CreateTable,
    Insert,
    Select,
    Update,
    Delete,
    DropTable,
    Grant,
    Revoke,
    CreateProcedure,
    AlterProcedure,
    LockTable,
    Rename,
    Comment,
    Audit,
    NoAudit,
    Commit,
    Rollback,
    Savepoint,
    PlSqlExecute,
    SetTransaction,
    CreateUser,
    SetRole,
    CreateTrigger,
    AlterTrigger,
    AnalyzeTable,
    AnalyzeIndex,
    AnalyzeCluster,
    CreateType,
    AlterRole,
    AlterType,
    CreateTypeBody,
    AlterTypeBody,
    TruncateTable,
    TruncateCluster,
    CreateFunction,
    AlterFunction,
    CreatePackage,
    AlterPackage,
    CreatePackageBody,
    AlterPackageBody,
    CallMethod,
    Merge,
    AlterSynonym,
    AlterView
  }
}
