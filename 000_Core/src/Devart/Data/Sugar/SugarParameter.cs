namespace Devart.Data.Sugar
{
  /// <summary>
  /// A parameter of a SugarCommand (105 SugarCommand.NewParameter; the counterpart of 080's BigcommerceParameter).
  /// </summary>
  internal sealed class SugarParameter : DbParameterBase
  {
  }
}
