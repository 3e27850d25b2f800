/*
 * Turns the service's metadata into schema objects for the cached entity definitions. MapType
 * looks field type strings up in a static table and returns SugarNativeType codes as integers.
 * ToBoolean normalises flag values, and GetEnum fetches a module's option list over the connection
 * supplied at construction. SetLinks walks a relationships JSON object and attaches foreign-key
 * and index entries to an EntityDefinition: first where the module is the child side, then where
 * it is the parent side, then fixed links for a few named modules.
 */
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

  internal sealed partial class SugarSchemaBuilder : SchemaObjectCache
  {
    /// <summary>
    /// The connection supplied by the constructor; GetEnum reads option lists through it.
    /// </summary>
    private SugarConnection connection;

    #region  SugarSchemaBuilder

    internal SugarSchemaBuilder(SugarConnection connection, INameMapper context)
      : base(context)
    {
      this.connection = connection;
    }

    #endregion SugarSchemaBuilder

    #region Restrictions
    /// <summary>
    /// Maps field type names from the metadata to SugarNativeType members. Lookups use the default
    /// case-sensitive comparer, so "Int" would not match "int". Several keys share one member:
    /// "user_name" and "username" both give UserName, and "tinyint", "smallint" and
    /// "mailchimprating" all give Int. Because of this, the mapping cannot be inverted to recover
    /// the original name.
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
    /// The module names sit in a HashSet with the default comparer, so membership tests are exact
    /// and case-sensitive; "home" would not match "Home".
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
    /// Pairs a module name, or null, with a field name. A list is used rather than a dictionary, so
    /// the same module key can appear with many fields, and any search is a linear scan.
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
    /// Returns true unconditionally, in line with the case-sensitive comparers used by the lookup
    /// tables in this class.
    /// </summary>
    protected internal override bool IsCaseSensitive()
    {
      return true;
    }

    /// <summary>
    /// Converts a metadata flag to bool. The strings "0" and "1" and the ints 0 and 1 are handled
    /// first because Convert.ToBoolean throws FormatException for the strings "0" and "1".
    /// Everything else goes to Convert.ToBoolean: "true" or "False" parse in any letter case, other
    /// nonzero numbers give true, null gives false, and a string such as "yes" throws.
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
    /// Requests the resource at "/{module}/enum/{optionsName}"; for example, module "M" and options
    /// "opts" give "/M/enum/opts". Each NamedValue gets the display text as Name and the key as
    /// Value. Entries whose text is null or empty are dropped.
    /// </summary>
    private NamedValue[] GetEnum(string module, string optionsName)
    {
      JToken value = connection.GetResource(string.Format("/{0}/enum/{1}", module, optionsName));
      // A missing resource gives an empty array. An empty object, an empty array or any other kind
      // of token leaves r null, and the method then returns null, so callers must handle both
      // results.
      if (value == null)
        return new NamedValue[0];
      List<NamedValue> r = null;

      // In the object form, each property name is the option key and the property's value is its
      // text.
      if (value is JObject)
      {
        if (((JObject)value).Count > 0)
        {
          r = new List<NamedValue>();

          IEnumerable<JProperty> enums = ((JObject)value).Properties();
          foreach (JProperty prop in enums)
          {
            NamedValue ev = new NamedValue();
            ev.Name = (string)prop.Value;
            ev.Value = prop.Name;
            if (!string.IsNullOrEmpty(ev.Name))
              r.Add(ev);
          }
        }
      }
      else if (value is JArray)
      {
        if (((JArray)value).Count > 0)
        {
          r = new List<NamedValue>();

          // i counts only plain array elements, not object elements, and it is incremented before
          // the empty check. For ["", "Low", {"2":"High"}], the empty string uses index 0 and is
          // dropped, "Low" gets Value "1", and "High" gets Value "2" from its property name.
          int i = 0;
          foreach (JToken it in (JArray)value)
          {
            if (it is JObject)
            {
              if (((JObject)it).Count > 0)
              {
                // Only the first property of an object element is read; any further properties are
                // ignored.
                JProperty prop = ((JObject)it).Properties().First();

                NamedValue ev = new NamedValue();
                ev.Name = (string)prop.Value;
                ev.Value = prop.Name;
                if (!string.IsNullOrEmpty(ev.Name))
                  r.Add(ev);
              }
            }
            else
            {
              NamedValue ev = new NamedValue();
              ev.Name = (string)it;
              ev.Value = i.ToString();
              i++;
              if (!string.IsNullOrEmpty(ev.Name))
                r.Add(ev);
            }
          }
        }
      }
      // If the object or array had entries but every text was empty, r is an empty list and an
      // empty array is returned rather than null.
      if (r == null)
        return null;
      return r.ToArray();
    }
    #endregion

    #region Link
    /// <summary>
    /// Adds relationship entries to sugarType from obj, whose properties are relationships keyed by
    /// name. Each entry stores the local column in ReferencedTable, the other module's name in
    /// ParentColumn and the other module's column in ReferencedColumn. The order of the steps
    /// decides the order in which keys and indexes are added to the definition.
    /// </summary>
    private void SetLinks(EntityDefinition sugarType, JObject obj)
    {
      SetLinksOneToMany(sugarType, obj);

      SetLinksOneToManyFromModule(sugarType, obj);

      // For these five modules, modified_user_id and created_by each get a unique key when the
      // column is present. The key is named "{module}_users_{column}", for example
      // "Roles_users_created_by", and points at Users.id.
      if ((sugarType.Name == "WorkFlow" || sugarType.Name == "TaxRates" || sugarType.Name == "Roles" || sugarType.Name == "ContractTypes" || sugarType.Name == "ACLRoles"))
      {
        if (sugarType.HasTable("modified_user_id"))
        {
          ColumnMetadata src = sugarType.GetTable("modified_user_id");
          ForeignKeyInfo link = sugarType.AddUniqueKey(string.Format("{0}_{1}_{2}", sugarType.Name.ToString(), "users", "modified_user_id"));
          link.ReferencedTable = src;
          link.ParentColumn = "Users";
          link.ReferencedColumn = "id";
        }

        if (sugarType.HasTable("created_by"))
        {
          ColumnMetadata src = sugarType.GetTable("created_by");
          ForeignKeyInfo link = sugarType.AddUniqueKey(string.Format("{0}_{1}_{2}", sugarType.Name.ToString(), "users", "created_by"));
          link.ReferencedTable = src;
          link.ParentColumn = "Users";
          link.ReferencedColumn = "id";
        }
      }

      // Trackers gets two links: user_id to Users.id and team_id to Teams.id.
      if (sugarType.Name == "Trackers")
      {
        ColumnMetadata id = sugarType.GetTable("user_id");
        ForeignKeyInfo link = sugarType.AddUniqueKey(string.Format("{0}_{1}_{2}", sugarType.Name.ToString(), "users", "user_id"));
        link.ReferencedTable = id;
        link.ParentColumn = "Users";
        link.ReferencedColumn = "id";

        id = sugarType.GetTable("team_id");
        link = sugarType.AddUniqueKey(string.Format("{0}_{1}_{2}", sugarType.Name.ToString(), "teams", "team_id"));
        link.ReferencedTable = id;
        link.ParentColumn = "Teams";
        link.ReferencedColumn = "id";
      }

      // Accounts and Contacts share the name "accounts_contacts". On Accounts it is an index from
      // id to Contacts.account_id; on Contacts it is a unique key from account_id back to
      // Accounts.id.
      if (sugarType.Name == "Accounts")
      {
        ColumnMetadata id = sugarType.GetTable("id");
        ForeignKeyInfo link = sugarType.AddIndex("accounts_contacts");
        link.ReferencedTable = id;
        link.ParentColumn = "Contacts";
        link.ReferencedColumn = "account_id";
      }

      // The mirror of the Accounts entry above, added with AddUniqueKey instead of AddIndex.
      if (sugarType.Name == "Contacts")
      {
        ColumnMetadata account_id = sugarType.GetTable("account_id");
        ForeignKeyInfo link = sugarType.AddUniqueKey("accounts_contacts");
        link.ReferencedTable = account_id;
        link.ParentColumn = "Accounts";
        link.ReferencedColumn = "id";
      }
    }

    /// <summary>
    /// Adds unique keys for relationships in which sugarType is the right-hand module and the
    /// left-hand key is id, meaning the module holds a column that points at another module's id.
    /// Two passes cover the plain one-to-many entries and the many-to-many entries whose true type
    /// is one-to-many.
    /// </summary>
    private void SetLinksOneToMany(EntityDefinition sugarType, JObject obj)
    {
      ColumnMetadata id = null;
      // _hash is tested first so that the && short-circuits before its value is indexed; indexing
      // a value that is not an object would throw. Keys that are missing read as null and fail the
      // comparisons.
      JProperty[] oneToManys = obj.Properties().Where(o =>
                  o.Name != "_hash"
                  && (string)o.Value["relationship_type"] == "one-to-many"
                  && (string)o.Value["rhs_module"] == sugarType.Name
                  && (string)o.Value["lhs_key"] == "id"
                  ).ToArray();

      foreach (JProperty tok in oneToManys)
      {
        // Relationships whose left-hand module fails Contains are skipped.
        if (Contains((string)tok.Value["lhs_module"]))
        {
          string name = (string)tok.Value["name"];
          // Two relationships use a fixed local column instead of rhs_key. Quotes with
          // taxrate_quotes uses id, and Opportunities with accounts_opportunities uses account_id,
          // matching the account_id set on the Accounts side in SetLinksOneToManyFromModule.
          if (sugarType.Name == "Quotes" && name == "taxrate_quotes")
            id = sugarType.GetTable("id");
          else if (sugarType.Name == "Opportunities" && name == "accounts_opportunities")
            id = sugarType.GetTable("account_id");
          else
            id = sugarType.GetTable((string)tok.Value["rhs_key"]);

          // CampaignLog's target_id gets no link; SetLinksOneToManyFromModule skips the same
          // column from the parent side.
          if (sugarType.Name == "CampaignLog" && id.Name == "target_id")
            continue;

          // The key is named after the relationship and its Suffix repeats that name.
          // ReferencedColumn is lhs_key, which the filter has already fixed to "id".
          ForeignKeyInfo link = sugarType.AddUniqueKey((string)tok.Value["name"]);
          link.Suffix = name;
          link.ReferencedTable = id;
          link.ParentColumn = (string)tok.Value["lhs_module"];
          link.ReferencedColumn = (string)tok.Value["lhs_key"];
        }
      }


      // The second pass takes many-to-many entries whose true_relationship_type is one-to-many.
      // Here the local column comes from join_key_lhs instead of rhs_key.
      oneToManys = obj.Properties().Where(o =>
                 o.Name != "_hash"
                  && (string)o.Value["relationship_type"] == "many-to-many"
                  && (string)o.Value["true_relationship_type"] == "one-to-many"
                  && (string)o.Value["rhs_module"] == sugarType.Name
                  && (string)o.Value["lhs_key"] == "id"
                  ).ToArray();

      foreach (JProperty tok in oneToManys)
      {
        // Unlike the first pass, this pass requires the local column to exist, which HasTable
        // checks before GetTable is called.
        if (Contains((string)tok.Value["lhs_module"]) && sugarType.HasTable((string)tok.Value["join_key_lhs"]))
        {
          id = sugarType.GetTable((string)tok.Value["join_key_lhs"]);
          if (sugarType.Name == "CampaignLog" && id.Name == "target_id")
            continue;

          ForeignKeyInfo link = sugarType.AddUniqueKey((string)tok.Value["name"]);
          link.Suffix = (string)tok.Value["name"];
          link.ReferencedTable = id;
          link.ParentColumn = (string)tok.Value["lhs_module"];
          link.ReferencedColumn = (string)tok.Value["lhs_key"];
        }
      }
    }

    /// <summary>
    /// The parent-side counterpart of SetLinksOneToMany. For one-to-many relationships in which
    /// sugarType is the left-hand module keyed on id, it adds an index on the local id column that
    /// points at the child module's column.
    /// </summary>
    private void SetLinksOneToManyFromModule(EntityDefinition sugarType, JObject obj)
    {
      ColumnMetadata id = null;
      JProperty[] oneToManys = obj.Properties().Where(o =>
                  o.Name != "_hash"
                  && (string)o.Value["relationship_type"] == "one-to-many"
                  && (string)o.Value["lhs_module"] == sugarType.Name
                  && (string)o.Value["lhs_key"] == "id"
                  ).ToArray();

      foreach (JProperty tok in oneToManys)
      {
        if (!Contains((string)tok.Value["rhs_module"]))
          continue;

        // The pair CampaignLog with target_id is skipped, matching the skip on the child side.
        if (!((string)tok.Value["rhs_module"] == "CampaignLog" && (string)tok.Value["rhs_key"] == "target_id"))
        {
          id = sugarType.GetTable((string)tok.Value["lhs_key"]);

          ForeignKeyInfo link = sugarType.AddIndex((string)tok.Value["name"]);
          string name = (string)tok.Value["name"];

          link.Suffix = name;
          link.ReferencedTable = id;
          link.ParentColumn = (string)tok.Value["rhs_module"];
          // For Accounts with accounts_opportunities, the reference is to account_id instead of
          // rhs_key, matching the column that SetLinksOneToMany picks for the Opportunities side.
          link.ReferencedColumn = sugarType.Name == "Accounts" && name == "accounts_opportunities" ? ("account_id") : (string)tok.Value["rhs_key"];
        }
      }
    }

    #endregion

    /// <summary>
    /// Converts a metadata type name to its SugarNativeType as an int; for example, "tinyint" gives
    /// the value of Int. An unknown name such as "bigint" throws NotImplementedException naming it,
    /// or returns -1 when throws is false. A null name makes TryGetValue throw
    /// ArgumentNullException.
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
