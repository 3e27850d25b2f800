namespace Devart.Data.ExactTarget
{
  /// <summary>
  /// An object of the service description; PopulateObjects makes a table of each one it names.
  /// </summary>
  internal sealed class WsdlComplexType : WsdlType
  {
  }
}
