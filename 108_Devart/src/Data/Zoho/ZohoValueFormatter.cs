/*
 * Supplies Zoho's date, time and date-time patterns and writes doubles with the invariant culture
 * and at least one decimal place. For example, 3 becomes "3.0" and 1.25 stays "1.25". Null values
 * and all other types go to the base formatter.
 */
namespace Devart.Data.Zoho
{
  using System;
  using System.Data;
  using Devart.Data;

  internal class ZohoValueFormatter : ParameterBase {

    public ZohoValueFormatter()
      : base() {
    }

    public override string GetDateTimeFormat() {
      return "yyyy-MM-ddTHH:mm:ssZ";
    }

    public override string GetDateFormat() {
      return "yyyy-MM-dd";
    }

    public override string GetTimeFormat() {
      return "HH:mm:ss";
    }

    protected override string FormatValue(object value, DbType type, Devart.Data.ColumnMetadata entity) {
      // "." is used as the decimal separator regardless of the region.
      if (value != null && type == DbType.Double) {
        return Convert.ToDouble(value, System.Globalization.CultureInfo.InvariantCulture).ToString("0.0################",
          System.Globalization.CultureInfo.InvariantCulture.NumberFormat);
      }
      return base.FormatValue(value, type, entity);
    }
  }
}
