namespace Devart.Data.ExactTarget
{
  /// <summary>The parameters of an ExactTarget command.</summary>
  [System.ComponentModel.ListBindable(false)]
  internal sealed class ExactTargetParameterCollection : ParameterCollection3<ExactTargetParameter>
  {
    internal ExactTargetParameterCollection(ExactTargetCommand command)
      : base(command)
    {
    }
  }
}
