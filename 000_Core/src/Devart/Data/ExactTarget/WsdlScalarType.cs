namespace Devart.Data.ExactTarget
{
  /// <summary>
  /// A scalar type of the service description and the native type its columns take.
  /// </summary>
  internal sealed class WsdlScalarType : WsdlType
  {
    internal ExactTargetNativeType Type { get; set; }
  }
}
