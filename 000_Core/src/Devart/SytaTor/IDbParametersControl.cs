namespace Devart.SytaTor
{
  /// <summary>
  /// A parameters editor bound to a stored procedure or function (the procedure it edits the parameters of).
  /// </summary>
  public interface IDbParametersControl : IParametersControl
  {
    IDbProcedure LocalObject { get; set; }
  }
}
