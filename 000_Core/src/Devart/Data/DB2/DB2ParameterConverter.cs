using System.ComponentModel;

namespace Devart.Data.DB2
{
  /// <summary>The type converter that DB2Parameter2 names for the property grid: a parameter shows its settings as expandable properties.</summary>
  internal class DB2ParameterConverter : ExpandableObjectConverter
  {
  }
}
