using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace Devart.Data.QuickBooks
{
  /// <summary>
  /// The company's preferences as the QuickBooks connection loads them at every open (099
  /// QuickBooksConnection.LoadPreferences): the custom fields that are switched on for sales forms
  /// (SalesFormsPrefs) and purchase orders (VendorAndPurchasesPrefs), which the schema adds as
  /// columns of those tables.
  /// </summary>
  internal sealed class Preferences
  {
    private readonly List<CustomFieldDefinition> salesCustomFields;
    private readonly List<CustomFieldDefinition> purchaseCustomFields;

    private Preferences(List<CustomFieldDefinition> sales, List<CustomFieldDefinition> purchase)
    {
      salesCustomFields = sales;
      purchaseCustomFields = purchase;
    }

    public static Preferences FromJson(JToken response)
    {
      JToken prefs = response == null ? null : response["Preferences"];
      return new Preferences(
        ReadCustomFields(prefs == null ? null : prefs["SalesFormsPrefs"], "SalesCustomName"),
        ReadCustomFields(prefs == null ? null : prefs["VendorAndPurchasesPrefs"], "PurchaseCustomName"));
    }

    public IEnumerable<CustomFieldDefinition> SalesCustomFields()
    {
      return salesCustomFields;
    }

    public IEnumerable<CustomFieldDefinition> PurchaseCustomFields()
    {
      return purchaseCustomFields;
    }

    /// <summary>
    /// A custom field N is defined by a "...CustomNameN" string setting and is in use when its
    /// "Use...CustomNameN" switch is true; its id is N.
    /// </summary>
    private static List<CustomFieldDefinition> ReadCustomFields(JToken group, string nameKey)
    {
      var result = new List<CustomFieldDefinition>();
      if (group == null)
        return result;
      var settings = group.SelectTokens("$..CustomField[*]").OfType<JObject>().Where(s => s["Name"] != null).ToList();
      foreach (JObject setting in settings)
      {
        string name = (string)setting["Name"];
        int at = name.LastIndexOf("." + nameKey);
        if (at < 0 || setting["StringValue"] == null)
          continue;
        string id = name.Substring(at + nameKey.Length + 1);
        string use = name.Substring(0, at + 1) + "Use" + nameKey + id;
        if (settings.Any(s => (string)s["Name"] == use && (bool?)s["BooleanValue"] == true))
          result.Add(new CustomFieldDefinition(id, (string)setting["StringValue"]));
      }
      return result;
    }

    internal sealed class CustomFieldDefinition
    {
      public CustomFieldDefinition(string id, string name)
      {
        Id = id;
        Name = name;
      }

      public string Id { get; private set; }

      public string Name { get; private set; }
    }
  }
}
