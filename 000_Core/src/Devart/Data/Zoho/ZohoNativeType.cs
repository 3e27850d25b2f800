namespace Devart.Data.Zoho
{
  /// <summary>
  /// A Zoho CRM field's own type, as the schema loader parses it from a field's "data_type" (the
  /// first 25 in its order) and as the metadata loaders and the JSON value converter use it.
  /// Columns keep it as their NativeType number.
  /// </summary>
  internal enum ZohoNativeType
  {
    Text, AutoNumber, Integer, LongInteger, Decimal, Percent, Currency, Double, Date, DateTime,
    Email, Phone, PickList, MultiselectPickList, URL, TextArea, CheckBox, Boolean, OwnerLookup,
    Lookup, UserLookup, Website, BigInt, Formula, ConsentLookup,
    JsonArray, JsonObject, Alarm, RRule, EventReminder, MultiSelectLookup, ProfileImage, SubForm
  }
}
