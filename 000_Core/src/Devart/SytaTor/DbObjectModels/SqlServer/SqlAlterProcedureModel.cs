namespace Devart.SytaTor.DbObjectModels.SqlServer
{
  /// <summary>An ALTER PROCEDURE statement: the procedure it alters and its new text.</summary>
  public class SqlAlterProcedureModel : AlterObjectModel, ISourceObject
  {
    public SqlAlterProcedureModel(ObjectModelName name, ILocation location)
      : base(name, DbObjectType.Procedure, location)
    {
    }
  }
}
