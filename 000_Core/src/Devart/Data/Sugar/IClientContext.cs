namespace Devart.Data.Sugar
{
  /// <summary>
  /// The signed-in session as the procedure getuserid reads it (105 SugarConnection implements it):
  /// the id of the user the connection signed in as.
  /// </summary>
  internal interface IClientContext
  {
    string GetAccessToken();
  }
}
