/*
 * Supplies a type converter for ConnectionState whose standard-value list holds only Open and
 * Closed, so other enum members are not offered as choices, while conversion itself comes from
 * EnumConverter.
 */
using System.ComponentModel;
using System.Data;

namespace Devart.Common.Devart.Data.SqlShim1294312 {
  internal class ConnectionStateConverter : EnumConverter {
    public ConnectionStateConverter() : base(typeof(ConnectionState)) {}
    
    public override bool GetStandardValuesSupported(ITypeDescriptorContext context) {
      return true;
    }
  
    public override TypeConverter.StandardValuesCollection GetStandardValues(ITypeDescriptorContext context) {
      return new TypeConverter.StandardValuesCollection(new ConnectionState[] {
        ConnectionState.Open,
        ConnectionState.Closed
      } );
    }
  }
}
