namespace Devart.Data.ExactTarget
{
  /// <summary>
  /// A type of the ExactTarget SOAP API's service description, as MetadataLoader looks it up by
  /// name in ExactTargetWsdl.Metadata: a complex type (an object that can become a table), a
  /// scalar type or an enum (a column's type).
  /// </summary>
  internal abstract class WsdlType
  {
    internal string Name { get; set; }
  }
}
