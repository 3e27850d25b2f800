namespace Devart.Data.ExactTarget
{
  /// <summary>A parameter of an ExactTarget command (the provider factory's CreateParameter).</summary>
  internal sealed class ExactTargetParameter : DbParameterBase
  {
  }
}
