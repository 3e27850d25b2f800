namespace Devart.Data.Sugar
{
  /// <summary>
  /// The parameters of a SugarCommand, bound to their command (105 SugarCommand.GetParameters).
  /// </summary>
  [System.ComponentModel.ListBindable(false)]
  internal sealed class SugarParameterCollection : ParameterCollection3<SugarParameter>
  {
    internal SugarParameterCollection(SugarCommand command)
      : base(command)
    {
    }
  }
}
