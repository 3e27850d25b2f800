namespace Devart.Data.Sugar
{
  #region Using Directives

  using System;
  using System.Collections.Generic;
  using System.Linq;

  using Devart.Data;

  using Newtonsoft.Json.Linq;

  #endregion Using Directives

  #region SugarSchemaBuilder

  /// <summary>
  /// Builds the table, column and link schema from the service's module and relationship metadata.
  /// </summary>
  internal sealed class SugarSchemaBuilder : SchemaObjectStore
  {
    private SugarConnection connection;

    #region  SugarSchemaBuilder

    internal SugarSchemaBuilder(SugarConnection connection, CommandContext context)
      : base(context)
    {
      this.connection = connection;
    }

    #endregion SugarSchemaBuilder

    #region Restrictions
    /// <summary>
    /// Maps the service's field type names to native types. Lookups use the default case-sensitive
    /// comparer, so "Bool" would not match "bool". Several names share one native type, for example
    /// "user_name" and "username", or "tinyint", "smallint" and "int".
    /// </summary>
    private static readonly Dictionary<string, SugarNativeType> dtDictionary = new Dictionary<string, SugarNativeType>()
                                                                    {
                                                                        {"none",  SugarNativeType.None},
                                                                        {"assigned_user_name",  SugarNativeType.AssignedUserName},
                                                                        {"bool",  SugarNativeType.Boolean},
                                                                        {"char",  SugarNativeType.Char},
                                                                        {"varchar",  SugarNativeType.VarChar},
                                                                        {"date",  SugarNativeType.Date},
                                                                        {"datetime",  SugarNativeType.DateTime},
                                                                        {"datetimecombo",  SugarNativeType.DateTimeCombo},
                                                                        {"text",  SugarNativeType.Text},
                                                                        {"longtext",  SugarNativeType.LongText},
                                                                        {"textarea",  SugarNativeType.TextArea},
                                                                        {"html",  SugarNativeType.Html},
                                                                        {"json",  SugarNativeType.Json},
                                                                        {"email",  SugarNativeType.Email},
                                                                        {"enum",  SugarNativeType.Enum},
                                                                        {"multienum",  SugarNativeType.MultiEnum},
                                                                        {"radioenum",  SugarNativeType.RadioEnum},
                                                                        {"image",  SugarNativeType.Image},
                                                                        {"link",  SugarNativeType.link},
                                                                        {"name",  SugarNativeType.Name},
                                                                        {"fullname",  SugarNativeType.FullName},
                                                                        {"phone",  SugarNativeType.Phone},
                                                                        {"relate",  SugarNativeType.Relate},
                                                                        {"team_list",  SugarNativeType.TeamList},
                                                                        {"url",  SugarNativeType.Url},
                                                                        {"id",  SugarNativeType.Id},
                                                                        {"decimal",  SugarNativeType.Decimal},
                                                                        {"float",  SugarNativeType.Float},
                                                                        {"currency",  SugarNativeType.Currency},
                                                                        {"int",  SugarNativeType.Int},
                                                                        {"password",  SugarNativeType.Password},
                                                                        {"currency_id",  SugarNativeType.CurrencyId},
                                                                        {"file",  SugarNativeType.File},
                                                                        {"parent_type",  SugarNativeType.ParentType},
                                                                        {"parent",  SugarNativeType.Parent},
                                                                        {"discount",  SugarNativeType.Discount},
                                                                        {"integer",  SugarNativeType.Integer},
                                                                        {"pricing-formula",  SugarNativeType.PricingFormula},
                                                                        {"string",  SugarNativeType.String},
                                                                        {"timeperiod",  SugarNativeType.Timeperiod},
                                                                        {"time",  SugarNativeType.Time},
                                                                        {"function",  SugarNativeType.Function},
                                                                        {"encrypt",  SugarNativeType.Encrypt},
                                                                        {"user_name",  SugarNativeType.UserName},
                                                                        {"username", SugarNativeType.UserName},
                                                                        {"modified_user_name",  SugarNativeType.ModifiedUserName},
                                                                        {"long",  SugarNativeType.Long},
                                                                        {"default",  SugarNativeType.Default},
                                                                        {"iframe",  SugarNativeType.IFrame},
                                                                        {"download-link",  SugarNativeType.DownloadLink},
                                                                        {"collection",  SugarNativeType.Collection},
                                                                        {"tag",  SugarNativeType.Tag},
                                                                        //Map of not mapping types
                                                                        {"htmleditable_tinymce",  SugarNativeType.Html},
                                                                        {"tinyint",  SugarNativeType.Int},
                                                                        {"smallint", SugarNativeType.Int},
                                                                        {"ulong", SugarNativeType.ULong},
                                                                        {"locked_fields", SugarNativeType.String},
                                                                        {"vatcurrencylookup", SugarNativeType.String},
                                                                        {"mailchimprating",  SugarNativeType.Int}
                                                                    };

    /// <summary>
    /// Modules whose names are listed here are left out of the schema. The match is case-sensitive.
    /// </summary>
    private static readonly HashSet<string> ignoreModule = new HashSet<string>() 
                                      {
                                        "Home",
                                        "Calendar",
                                        "MergeRecords",
                                        "Feeds",
                                        "iFrames",
                                        "Connectors",
                                        "Sync",
                                        "Worksheet",
                                        "Queues",
                                        "SNIP",
                                        "UpgradeWizard",
                                        "FAQ",
                                        "Newsletters",
                                        "Library",
                                        "Words",
                                        "Sugar_Favorites",
                                        "Feedbacks",
                                        "Activities",
                                        "KBDocuments",
                                        "KBArticles",
                                        "Comments",
                                        "ForecastManagerWorksheets",
                                        "ForecastSchedule",
                                        "ProjectTask",
                                        "Audit"
                                       };

    /// <summary>
    /// Fields to hide. A null module means the field is hidden in every module. A field paired with
    /// a module name is hidden only in that module. Entries that repeat change nothing for a
    /// lookup.
    /// </summary>
    private static readonly List<KeyValuePair<string, string>> ignoreField = new List<KeyValuePair<string, string>>()
                                     {
                                          new KeyValuePair<string, string>(null, "date_entered"),
                                          new KeyValuePair<string, string>(null, "date_modified"),
                                          new KeyValuePair<string, string>(null, "modified_user_id"),
                                          new KeyValuePair<string, string>(null, "deleted"),
                                          new KeyValuePair<string, string>(null, "created_by"),
                                          new KeyValuePair<string, string>(null, "date_created"),
                                          new KeyValuePair<string, string>(null, "date_modified"),
                                          new KeyValuePair<string, string>("CampaignLog", "recipient_name"),
                                          new KeyValuePair<string, string>("CampaignLog", "recipient_email"),
                                          new KeyValuePair<string, string>("CampaignLog", "marketing_name"),
                                          new KeyValuePair<string, string>("CampaignLog", "campaign_name"),
                                          new KeyValuePair<string, string>("CampaignLog", "campaign_objective"),
                                          new KeyValuePair<string, string>("CampaignLog", "campaign_content"),
                                          new KeyValuePair<string, string>("Contacts", "opportunity_role"),
                                          new KeyValuePair<string, string>("Contracts", "currency_name"),
                                          new KeyValuePair<string, string>("Emails", "parent_name"),
                                          new KeyValuePair<string, string>("ProspectLists", "marketing_name"),
                                          new KeyValuePair<string, string>("SavedSearch", "assigned_user_name"),
                                          new KeyValuePair<string, string>("Users", "status"),
                                          new KeyValuePair<string, string>("Users", "pwd_last_changed"),
                                          new KeyValuePair<string, string>("Users", "pwd_last_changed"),
                                          new KeyValuePair<string, string>("Users", "last_login"),
                                          new KeyValuePair<string, string>("Users", "modified_by_name"),
                                          new KeyValuePair<string, string>("Users", "accept_status_name"),
                                          new KeyValuePair<string, string>("Users", "system_generated_password")
                                     };
    #endregion

    #region Overrides

    /// <summary>
    /// Object names are compared case-sensitively, which matches the case-sensitive lookups in the
    /// tables above.
    /// </summary>
    protected internal override bool IsCaseSensitive
    {
      get
      {
        return true;
      }
    }

    /// <summary>
    /// The service sends flags as "0", "1", 0 or 1. Convert.ToBoolean would throw a FormatException
    /// on the strings "0" and "1", so they are handled first. Any other value can still throw from
    /// Convert.ToBoolean.
    /// </summary>
    private bool ToBoolean(object value)
    {
      // "0","1",0,1
      if (value is string && (string)value == "0") return false;
      if (value is string && (string)value == "1") return true;
      if (value is int && (int)value == 0) return false;
      if (value is int && (int)value == 1) return true;

      return Convert.ToBoolean(value);
    }

    #region enum/
    /// <summary>
    /// Loads an option list. The result has three cases: a missing resource gives an empty array;
    /// an empty object or array, or a token that is neither, gives null; otherwise it gives the
    /// options. Options with an empty member name are dropped.
    /// </summary>
    private KeyValue[] GetEnum(string module, string optionsName)
    {
      JToken value = connection.GetResource(string.Format("/{0}/enum/{1}", module, optionsName));
      if (value == null)
        return new KeyValue[0];
      List<KeyValue> r = null;

      // In object form, each property name is the stored key and its value is the display member.
      if (value is JObject)
      {
        if (((JObject)value).Count > 0)
        {
          r = new List<KeyValue>();

          IEnumerable<JProperty> enums = ((JObject)value).Properties();
          foreach (JProperty prop in enums)
          {
            SugarEnumOption ev = new SugarEnumOption();
            ev.SetMember((string)prop.Value);
            ev.SetSugarName(prop.Name);
            if (!string.IsNullOrEmpty(ev.GetMemberName()))
              r.Add(ev);
          }
        }
      }
      else if (value is JArray)
      {
        if (((JArray)value).Count > 0)
        {
          r = new List<KeyValue>();

          int i = 0;
          // In array form, an object entry contributes only its first property. A scalar entry
          // takes its position as its key.
          foreach (JToken it in (JArray)value)
          {
            if (it is JObject)
            {
              if (((JObject)it).Count > 0)
              {
                JProperty prop = ((JObject)it).Properties().First();

                SugarEnumOption ev = new SugarEnumOption();
                ev.SetMember((string)prop.Value);
                ev.SetSugarName(prop.Name);
                if (!string.IsNullOrEmpty(ev.GetMemberName()))
                  r.Add(ev);
              }
            }
            else
            {
              SugarEnumOption ev = new SugarEnumOption();
              ev.SetMember((string)it);
              ev.SetSugarName(i.ToString());
              // The counter advances only for scalar entries. For example, in [ {..}, "A", "B" ]
              // the keys are "0" for "A" and "1" for "B".
              i++;
              if (!string.IsNullOrEmpty(ev.GetMemberName()))
                r.Add(ev);
            }
          }
        }
      }
      if (r == null)
        return null;
      return r.ToArray();
    }
    #endregion

    #region Link
    /// <summary>
    /// Adds links in a set order: incoming one-to-many links, then outgoing ones, then fixed links
    /// for named modules that the relationship metadata does not describe.
    /// </summary>
    private void SetLinks(SchemaTable sugarType, JObject obj)
    {
      SetLinksOneToMany(sugarType, obj);

      SetLinksOneToManyFromModule(sugarType, obj);

      // For these modules the audit user fields are linked to Users.id, but only when the field is
      // present.
      if ((sugarType.GetName() == "WorkFlow" || sugarType.GetName() == "TaxRates" || sugarType.GetName() == "Roles" || sugarType.GetName() == "ContractTypes" || sugarType.GetName() == "ACLRoles"))
      {
        if (sugarType.HasField("modified_user_id"))
        {
          ColumnInfo src = sugarType.GetField("modified_user_id");
          SugarRelationship link = sugarType.AddKeyItem(string.Format("{0}_{1}_{2}", sugarType.GetName().ToString(), "users", "modified_user_id"));
          link.SetSrcField(src);
          link.SetDstSugarType("Users");
          link.SetDstFieldName("id");
        }

        if (sugarType.HasField("created_by"))
        {
          ColumnInfo src = sugarType.GetField("created_by");
          SugarRelationship link = sugarType.AddKeyItem(string.Format("{0}_{1}_{2}", sugarType.GetName().ToString(), "users", "created_by"));
          link.SetSrcField(src);
          link.SetDstSugarType("Users");
          link.SetDstFieldName("id");
        }
      }

      // Trackers fields are fetched without a presence check, so both user_id and team_id are
      // expected to exist.
      if (sugarType.GetName() == "Trackers")
      {
        ColumnInfo id = sugarType.GetField("user_id");
        SugarRelationship link = sugarType.AddKeyItem(string.Format("{0}_{1}_{2}", sugarType.GetName().ToString(), "users", "user_id"));
        link.SetSrcField(id);
        link.SetDstSugarType("Users");
        link.SetDstFieldName("id");

        id = sugarType.GetField("team_id");
        link = sugarType.AddKeyItem(string.Format("{0}_{1}_{2}", sugarType.GetName().ToString(), "teams", "team_id"));
        link.SetSrcField(id);
        link.SetDstSugarType("Teams");
        link.SetDstFieldName("id");
      }

      // Accounts and Contacts register the same name, "accounts_contacts", from both sides: as a
      // relation on Accounts and as a key on Contacts.
      if (sugarType.GetName() == "Accounts")
      {
        ColumnInfo id = sugarType.GetField("id");
        SugarRelationship link = sugarType.AddRelationItem("accounts_contacts");
        link.SetSrcField(id);
        link.SetDstSugarType("Contacts");
        link.SetDstFieldName("account_id");
      }

      if (sugarType.GetName() == "Contacts")
      {
        ColumnInfo account_id = sugarType.GetField("account_id");
        SugarRelationship link = sugarType.AddKeyItem("accounts_contacts");
        link.SetSrcField(account_id);
        link.SetDstSugarType("Accounts");
        link.SetDstFieldName("id");
      }
    }

    /// <summary>
    /// Adds key links where this module is the many side and the other module's key is its id.
    /// Links are made only to modules that exist in the schema.
    /// </summary>
    private void SetLinksOneToMany(SchemaTable sugarType, JObject obj)
    {
      ColumnInfo id = null;
      // "_hash" is not a relationship entry, so it is excluded before its fields are read.
      JProperty[] oneToManys = obj.Properties().Where(o =>
                  o.Name != "_hash"
                  && (string)o.Value["relationship_type"] == "one-to-many"
                  && (string)o.Value["rhs_module"] == sugarType.GetName()
                  && (string)o.Value["lhs_key"] == "id"
                  ).ToArray();

      foreach (JProperty tok in oneToManys)
      {
        if (ContainsObject((string)tok.Value["lhs_module"]))
        {
          string name = (string)tok.Value["name"];
          // Two relationships take a source field other than the reported rhs_key: Quotes uses id
          // for taxrate_quotes, and Opportunities uses account_id for accounts_opportunities.
          if (sugarType.GetName() == "Quotes" && name == "taxrate_quotes")
            id = sugarType.GetField("id");
          else if (sugarType.GetName() == "Opportunities" && name == "accounts_opportunities")
            id = sugarType.GetField("account_id");
          else
            id = sugarType.GetField((string)tok.Value["rhs_key"]);

          // CampaignLog.target_id can point at several modules, so it never gets a single key
          // link.
          if (sugarType.GetName() == "CampaignLog" && id.Name == "target_id")
            continue;

          SugarRelationship link = sugarType.AddKeyItem((string)tok.Value["name"]);
          link.SetName(name);
          link.SetSrcField(id);
          link.SetDstSugarType((string)tok.Value["lhs_module"]);
          link.SetDstFieldName((string)tok.Value["lhs_key"]);
        }
      }


      // Many-to-many entries whose true type is one-to-many are linked through join_key_lhs. These
      // are added only when this module has that field.
      oneToManys = obj.Properties().Where(o =>
                 o.Name != "_hash"
                  && (string)o.Value["relationship_type"] == "many-to-many"
                  && (string)o.Value["true_relationship_type"] == "one-to-many"
                  && (string)o.Value["rhs_module"] == sugarType.GetName()
                  && (string)o.Value["lhs_key"] == "id"
                  ).ToArray();

      foreach (JProperty tok in oneToManys)
      {
        if (ContainsObject((string)tok.Value["lhs_module"]) && sugarType.HasField((string)tok.Value["join_key_lhs"]))
        {
          id = sugarType.GetField((string)tok.Value["join_key_lhs"]);
          if (sugarType.GetName() == "CampaignLog" && id.Name == "target_id")
            continue;

          SugarRelationship link = sugarType.AddKeyItem((string)tok.Value["name"]);
          link.SetName((string)tok.Value["name"]);
          link.SetSrcField(id);
          link.SetDstSugarType((string)tok.Value["lhs_module"]);
          link.SetDstFieldName((string)tok.Value["lhs_key"]);
        }
      }
    }

    /// <summary>
    /// The reverse direction: relation links from this module's id to the many side in other
    /// modules that exist in the schema. CampaignLog.target_id is skipped for the same reason as
    /// above.
    /// </summary>
    private void SetLinksOneToManyFromModule(SchemaTable sugarType, JObject obj)
    {
      ColumnInfo id = null;
      JProperty[] oneToManys = obj.Properties().Where(o =>
                  o.Name != "_hash"
                  && (string)o.Value["relationship_type"] == "one-to-many"
                  && (string)o.Value["lhs_module"] == sugarType.GetName()
                  && (string)o.Value["lhs_key"] == "id"
                  ).ToArray();

      foreach (JProperty tok in oneToManys)
      {
        if (!ContainsObject((string)tok.Value["rhs_module"]))
          continue;

        if (!((string)tok.Value["rhs_module"] == "CampaignLog" && (string)tok.Value["rhs_key"] == "target_id"))
        {
          id = sugarType.GetField((string)tok.Value["lhs_key"]);

          SugarRelationship link = sugarType.AddRelationItem((string)tok.Value["name"]);
          string name = (string)tok.Value["name"];

          link.SetName(name);
          link.SetSrcField(id);
          link.SetDstSugarType((string)tok.Value["rhs_module"]);
          // For accounts_opportunities the target field is account_id, matching the key link that
          // Opportunities adds on its side.
          link.SetDstFieldName(sugarType.GetName() == "Accounts" && name == "accounts_opportunities" ? ("account_id") : (string)tok.Value["rhs_key"]);
        }
      }
    }

    #endregion

    /// <summary>
    /// An unknown type name throws by default. With throws set to false it returns -1, which is
    /// never a mapped value.
    /// </summary>
    private int MapType(string sugarType, bool throws = true)
    {
      SugarNativeType dt;
      if (!dtDictionary.TryGetValue(sugarType, out dt))
      {
        if (throws)
          throw new NotImplementedException(string.Format("Unexpected SugarType '{0}'.", sugarType));
        else
          return -1;
      }
      return (int)dt;
    }
    #endregion
  }
  #endregion
}
