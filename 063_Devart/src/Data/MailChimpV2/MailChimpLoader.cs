/*
 * Loads rows into a list-member table through batched MailChimp API calls, and hands every other
 * table to the base DmlLoader. For ListMembers, SetValue fills currentRow and NextRow moves it
 * into buffer under a list id key. ExecuteBatch runs when buffer reaches BatchSize, and Execute
 * sends whatever remains. Rows without a list id borrow one from keyColumnsMap, which
 * ReadKeyColumnsMap fills by querying every Id/ListId pair; rows that can't be resolved get an
 * "Error:" key and become failed results without a request. Open must run first, because it
 * creates buffer and finds the Id and ListId column indexes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using System.Data.Common;
using System.Drawing;
using Newtonsoft.Json.Linq;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;

using Devart.Common;
using Devart.Data.MailChimp;

namespace Devart.Data.MailChimpV2
{
  /// <summary>
  /// The designer attributes name their types by string, so this assembly needs no compile-time
  /// reference to the design assembly.
  /// </summary>
  [ToolboxBitmap(typeof(MailChimpLoader), "Images.MailChimpLoader.bmp")]
  [Designer("Devart.Data.MailChimp.Design.MailChimpLoaderDesigner, Devart.Data.MailChimp.Design")]
  [DesignerSerializer("Devart.Data.MailChimp.Design.MailChimpLoaderSerializer, Devart.Data.MailChimp.Design", "System.ComponentModel.Design.Serialization.CodeDomSerializer, System.Design")]
  [ResDescription("DbLoader_Description")]
  public sealed class MailChimpLoader : DmlLoader
  {
    public MailChimpLoader()
      : this(string.Empty) {
    }

    /// <summary>
    /// Passes a null connection, which can be assigned later through Connection.
    /// </summary>
    public MailChimpLoader(string tableName)
      : this(tableName, null) {
    }

    /// <summary>
    /// -1 means the column is not among the loader's columns; Open sets them by matching mdFields
    /// entries against the Id and ListId metadata fields.
    /// </summary>
    private int listIdIndex = -1, idIndex = -1;
    /// <summary>
    /// Rows waiting to be sent. Key is the target list id, or an "Error:"-prefixed message when
    /// none could be resolved; ExecuteBatch groups by this key and clears the list.
    /// </summary>
    List<KeyValuePair<string, Dictionary<IMetadataField, object>>> buffer;
    /// <summary>
    /// Maps member Id to ListId. AddCurectRowToBuffer also stores "Error:" texts here for unknown
    /// ids, so later lookups by that Id return an error key instead of throwing.
    /// </summary>
    Dictionary<string, string> keyColumnsMap;
    public MailChimpLoader(string tableName, MailChimpConnection connection)
      : base(tableName, connection) {
      // For ListMembers a batch size of 1 is raised to 200, so up to 200 rows share one request
      // per list; any other size is kept.
      if (string.Equals("ListMembers", tableName, StringComparison.OrdinalIgnoreCase) && (base.BatchSize == 1)) {
        base.BatchSize = 200;
      }
    }

    [Editor("Devart.Data.MailChimp.Design.MailChimpConnectionEditor, Devart.Data.MailChimp.Design", "System.Drawing.Design.UITypeEditor, System.Drawing")]
    [TypeConverter("Devart.Common.Design.ParentTypeConverter, Devart.Data.Design")]
    [RefreshProperties(RefreshProperties.Repaint)]
    [MergableProperty(false)]
    [Category("Behavior")]
    [ResDescription("DbLoader_Connection")]
    public new MailChimpConnection Connection {
      get { return (MailChimpConnection)base.Connection; }
      set {
        EnsureClosed("Connection");
        base.Connection = value;
      }
    }

    [Editor("Devart.Data.MailChimp.Design.MailChimpTableNameEditor, Devart.Data.MailChimp.Design", "System.Drawing.Design.UITypeEditor, System.Drawing")]
    [RefreshProperties(RefreshProperties.Repaint)]
    [Category("Data")]
    [ResDescription("DbLoader_TableName")]
    public new string TableName {
      get { return base.TableName; }
      set {
        EnsureClosed("TableName");
        base.TableName = value;
        // Same rule as the constructor, so naming the table after construction also gets the
        // 200-row batch.
        if (string.Equals("ListMembers", value, StringComparison.OrdinalIgnoreCase) && (base.BatchSize == 1)) {
          base.BatchSize = 200;
        }
      }
    }

    public override void Open() {
      // base.Open runs first because mdObject and mdFields are read below; buffer is created fresh
      // for this session.
      base.Open();
      buffer = new List<KeyValuePair<string, Dictionary<IMetadataField, object>>>();
      service = (MailChimpService)Connection.InternalConnection.Service;
      if (string.Equals(mdObject.Name, "ListMembers")) {
        var memberIdField = mdObject.Fields.FirstOrDefault(x => x.Name == "Id");
        var listIdField = mdObject.Fields.FirstOrDefault(x => x.Name == "ListId");
        // mdFields maps column ordinal to metadata field, and comparing by reference against the
        // fields of mdObject finds which ordinals hold Id and ListId.
        foreach (KeyValuePair<int, IMetadataField> pair in mdFields) {
          if (pair.Value == memberIdField)
            idIndex = pair.Key;
          if (pair.Value == listIdField) {
            listIdIndex = pair.Key;
          }
        }
        // Update and Delete identify members by Id, so that column is mandatory. With no ListId
        // column, Insert and Upsert have no list to target, while the other modes load the whole
        // Id-to-ListId map once here.
        if ((Mode == LoaderMode.Update || Mode == LoaderMode.Delete) && idIndex == -1) {
          throw new InvalidOperationException(String.Format("The Id field is required for update and delete operations."));
        } else if (listIdIndex == -1) {
          if (Mode == LoaderMode.Insert || Mode == LoaderMode.Upsert) {
            throw new InvalidOperationException(String.Format("The ListId field is required for the insert operation."));
          }
          ReadKeyColumnsMap();
        }
      }
    }

    public override void NextRow() {
      // A new dictionary is assigned, not a cleared one, because buffer entries hold the previous
      // row dictionary by reference. With BatchSize 200, the 200th buffered row triggers
      // ExecuteBatch.
      CheckOpen();
      if (string.Equals(mdObject.Name, "ListMembers")) {
        AddCurectRowToBuffer();
        if (this.buffer.Count >= this.BatchSize) {
          ExecuteBatch();
        }
        this.currentRow = new Dictionary<IMetadataField, object>();
      } else {
        base.NextRow();
      }
    }

    public override void Close() {
      // A row filled by SetValue without a closing NextRow is buffered before base.Close runs; the
      // mdObject check covers a loader that never resolved its table.
      if ((this.mdObject != null) && string.Equals(mdObject.Name, "ListMembers") && (this.currentRow.Count > 0)) {
        AddCurectRowToBuffer();
      }
      base.Close();
    }

    /// <summary>
    /// Values are keyed by metadata field, so setting the same column twice keeps the last value.
    /// </summary>
    public override void SetValue(int i, object value) {
      CheckOpen();
      // Valid ordinals are 0 to Columns.Count - 1; with 3 columns, i = 3 throws.
      if (0 > i || i >= Columns.Count) {
        throw new IndexOutOfRangeException(string.Format(ResourceStrings.GetString("DbLoader_ColunmWithIndexDoesNotExist"), i.ToString()));
      } else if (currentRow.ContainsKey(mdFields[i])) {
        currentRow[mdFields[i]] = value;
      } else {
        currentRow.Add(mdFields[i], value);
      }
    }

    /// <summary>
    /// Picks the buffer key for currentRow in this order: the row's own non-null ListId, then the
    /// list looked up in keyColumnsMap by Id, then an error text.
    /// </summary>
    void AddCurectRowToBuffer() {
      if (Mode == LoaderMode.Update || Mode == LoaderMode.Delete) {
        // A missing or null/DBNull Id throws at once, unlike a bad list id, which becomes a failed
        // result later.
        if (!currentRow.ContainsKey(mdFields[idIndex])) {
          throw new InvalidOperationException(String.Format("A value for the Id field must be specified for update and delete operations."));
        }
        if (currentRow[mdFields[idIndex]] == null || currentRow[mdFields[idIndex]] == DBNull.Value) {
          throw new InvalidOperationException(String.Format("A value for the Id field must be specified for update and delete operations."));
        }
        // The map is loaded on first need when this row gives no list id; when no ListId column
        // exists, Open has already loaded it.
        if (listIdIndex == -1 || !currentRow.ContainsKey(mdFields[listIdIndex]) || currentRow[mdFields[listIdIndex]] == null || currentRow[mdFields[listIdIndex]] == DBNull.Value) {
          if (this.keyColumnsMap == null) {
            this.ReadKeyColumnsMap();
          }
          var id = currentRow[mdFields[idIndex]].ToString();
          // Unknown ids get an error entry so the lookups below find a key. For example, Id "abc"
          // absent from the map gives the key "Error:The value 'abc' for the Id field is invalid."
          if (!keyColumnsMap.ContainsKey(id)) {
            keyColumnsMap.Add(id, $"Error:The value '{id}' for the Id field is invalid.");
          }
        }
      }
      if (listIdIndex != -1) {
        if (currentRow.ContainsKey(mdFields[listIdIndex]) && (currentRow[mdFields[listIdIndex]] != null) && (currentRow[mdFields[listIdIndex]] != DBNull.Value)) {
          buffer.Add(new KeyValuePair<string, Dictionary<IMetadataField, object>>(currentRow[mdFields[listIdIndex]].ToString(), currentRow));
        } else {
          // Insert and Upsert have no Id-based fallback and get a fixed error key; the other
          // branch relies on the Id checked and mapped above.
          if (Mode == LoaderMode.Insert || Mode == LoaderMode.Upsert) {
            buffer.Add(new KeyValuePair<string, Dictionary<IMetadataField, object>>("Error:The value for the ListID field is invalid.", currentRow));
          } else {
            buffer.Add(new KeyValuePair<string, Dictionary<IMetadataField, object>>(keyColumnsMap[currentRow[mdFields[idIndex]].ToString()], currentRow));
          }
        }
      } else {        
        // Reached only without a ListId column, where Open has thrown for Insert and Upsert and
        // loaded the map for other modes.
        buffer.Add(new KeyValuePair<string, Dictionary<IMetadataField, object>>(keyColumnsMap[currentRow[mdFields[idIndex]].ToString()], currentRow));
      }
    }

    void ReadKeyColumnsMap()
    {
      keyColumnsMap = new Dictionary<string, string>();
      // Reads all members over the same connection. A duplicate Id in the result would make
      // Dictionary.Add throw.
      var cmd = new MailChimpCommand("SELECT Id, ListId from ListMembers", this.Connection);
      using (var reader = cmd.ExecuteReader()) {
        while (reader.Read()) {
          keyColumnsMap.Add(reader.GetString(0), reader.GetString(1));
        }
      }
    }

    protected override void Execute() {
      // For ListMembers only the leftover rows are sent; an empty buffer sends nothing.
      if (string.Equals(mdObject.Name, "ListMembers")) {
        if (buffer.Count > 0) {
          ExecuteBatch();
        }
      } else {
        base.Execute();
      }
    }

    /// <summary>
    /// Sends buffer as one request per list key and appends one or more LoaderResult entries for
    /// the rows of each group, then clears buffer and currentRow.
    /// </summary>
    void ExecuteBatch() {
      Dictionary<string, List<string>> groupSubscribeIds = new Dictionary<string, List<string>>();
      Dictionary<string, List<string>> groupUnsubscribeIds = new Dictionary<string, List<string>>();
      var statusColumn = mdObject.GetField("Status");
      var statusColumnExists = mdFields.Any(f => f.Value.Name == "Status");
      var memberIdColumn = mdObject.GetField("Id");
      // In Update mode with a Status column, status changes are collected first. Subscribes are
      // sent before each group's batch and unsubscribes after it, keyed by member Id.
      if (Mode == LoaderMode.Update && statusColumnExists) {
        foreach (var group in this.buffer.GroupBy(k => k.Key)) {
          foreach (var member in group) {
            object status;
            if (member.Value.TryGetValue(statusColumn, out status)) {
              if (string.Equals(status as string, "subscribed", StringComparison.OrdinalIgnoreCase)) {
                if (!groupSubscribeIds.ContainsKey(group.Key)) {
                  groupSubscribeIds.Add(group.Key, new List<string>());
                }
                groupSubscribeIds[group.Key].Add((string)member.Value[memberIdColumn]);
              }
              if (string.Equals(status as string, "unsubscribed", StringComparison.OrdinalIgnoreCase)) {
                if (!groupUnsubscribeIds.ContainsKey(group.Key)) {
                  groupUnsubscribeIds.Add(group.Key, new List<string>());
                }
                groupUnsubscribeIds[group.Key].Add((string)member.Value[memberIdColumn]);
              }
            }
          }
        }
      }
      foreach (var group in this.buffer.GroupBy(k => k.Key)) {
        // Error groups send nothing and give one failed result per row. The text is the key minus
        // its 6-character "Error:" prefix, so "Error:Bad id" becomes "Bad id"; an empty key gets a
        // fixed message.
        if (string.IsNullOrEmpty(group.Key) || group.Key.StartsWith("Error:")) {
          foreach (var member in group) {
            LoaderResult result = new LoaderResult();
            result.ErrorText = string.IsNullOrEmpty(group.Key) ? "The value for the ListID field is invalid." : group.Key.Substring(6);
            result.Success = false;
            object memberId;
            if (member.Value.TryGetValue(memberIdColumn, out memberId)) {
              result.Id = memberId;
            }
            results.Add(result);
          }
          continue;
        }
        if (groupSubscribeIds.ContainsKey(group.Key)) {
          SubscribeListMembers(group.Key, groupSubscribeIds[group.Key]);
        }

        // Starts true only for Update with a Status column, and turns false once any member adds
        // an email type or merge vars. If it stays true, no batch request is made and results come
        // from the status lists.
        bool noChanges = Mode == LoaderMode.Update && statusColumnExists;
        Parameters parameters = new Parameters();
        MailChimpQuery query = new MailChimpQuery();
        JArray batch = new JArray();

        query.BeginObject();
        parameters.Add(":apikey", DbType.String);
        query.AppendPropertyName("apikey");
        query.AppendPlaceholder(parameters.GetOrdinal(":apikey"));

        // Insert, Update and Upsert use batch-subscribe with update_existing set for all but
        // Insert; Delete uses batch-unsubscribe with delete_member set.
        if (Mode == LoaderMode.Insert || Mode == LoaderMode.Update || Mode == LoaderMode.Upsert)
          query.MethodUrl = "lists/batch-subscribe";
        else
          query.MethodUrl = "lists/batch-unsubscribe";

        query.AppendPropertyName("id");
        query.AppendValue(group.Key, DbType.String);

        if (Mode != LoaderMode.Delete) {
          query.AppendPropertyName("double_optin"); query.AppendValue(false, DbType.Boolean);
          query.AppendPropertyName("update_existing"); query.AppendValue(Mode != LoaderMode.Insert, DbType.Boolean);
        } else {
          query.AppendPropertyName("delete_member"); query.AppendValue(true, DbType.Boolean);
          query.AppendPropertyName("send_goodbye"); query.AppendValue(false, DbType.Boolean);
          query.AppendPropertyName("send_notify"); query.AppendValue(false, DbType.Boolean);
        }

        var enumerator = group.GetEnumerator();
        while (enumerator.MoveNext()) {
          var member = enumerator.Current;

          JObject operationData = new JObject();

          // Outside Update-with-Status this is false, so every member goes into the batch; inside
          // it, a member is sent only if it carries an email type or merge vars.
          bool emailNotPresent = (Mode == LoaderMode.Update && statusColumnExists);
          // Delete identifies members by leid only.
          if (Mode == LoaderMode.Delete) {
            object memberId;
            if (member.Value.TryGetValue(memberIdColumn, out memberId)) {
              operationData.Add("leid", new JValue(memberId));
            }
          } else {
            JObject emailObject = new JObject();
            // Update identifies members by leid; a new Email value goes into merge_vars below, not
            // into the email object.
            if (Mode != LoaderMode.Update) {
              object email;
              if (member.Value.TryGetValue(mdObject.GetField("Email"), out email)) {
                emailObject.Add("email", new JValue(email));
              }
            }
            object memberId;
            if (member.Value.TryGetValue(memberIdColumn, out memberId)) {
              emailObject.Add("leid", new JValue(memberId));
            }
            operationData.Add("email", emailObject);
            // On Insert a row with status "unsubscribed" is still subscribed by the batch, then
            // unsubscribed after it by email, which UnsubscribeListMembers sends for Insert.
            if (Mode == LoaderMode.Insert && statusColumnExists) {
              object status;
              if (member.Value.TryGetValue(statusColumn, out status)) {
                if (string.Equals((string)status, "unsubscribed", StringComparison.OrdinalIgnoreCase)) {
                  if (!groupUnsubscribeIds.ContainsKey(group.Key)) {
                    groupUnsubscribeIds.Add(group.Key, new List<string>());
                  }
                  groupUnsubscribeIds[group.Key].Add((string)member.Value[mdObject.GetField("Email")]);
                }
              }
            }
            object emailType;
            if (member.Value.TryGetValue(mdObject.GetField("EmailType"), out emailType)) {
              emailNotPresent = false;
              // Null becomes an empty string, and the same applies to the merge values below.
              operationData.Add("email_type", new JValue(emailType == null ? "" : emailType));
            }

            JObject mergeVars = new JObject();
            if (Mode != LoaderMode.Insert) {
              object email;
              if (member.Value.TryGetValue(mdObject.GetField("email"), out email)) {
                mergeVars.Add("email", new JValue(email == null ? "" : email));
              }
            }
            object ipOpt;
            if (member.Value.TryGetValue(mdObject.GetField("IpOpt"), out ipOpt)) {
              mergeVars.Add("ip_opt", new JValue(ipOpt == null ? "" : ipOpt));
            }
            object timestampOpt;
            if (member.Value.TryGetValue(mdObject.GetField("TimestampOpt"), out timestampOpt)) {
              mergeVars.Add("timestamp_opt", new JValue(timestampOpt == null ? "" : timestampOpt));
            }
            object mcLanguage;
            if (member.Value.TryGetValue(mdObject.GetField("Language"), out mcLanguage)) {
              mergeVars.Add("mc_language", new JValue(mcLanguage == null ? "" : mcLanguage));
            }
            // Fields whose ParentFieldName is "merges" go under their ApiName. NativeType 7 values
            // are parsed as a JSON object, and a parse failure becomes a MailChimpException naming
            // the field and table.
            foreach (KeyValuePair<IMetadataField, object> pair in member.Value.Where(p => ((MailChimpMetadataField)p.Key).ParentFieldName == "merges")) {
              var mergeField = (MailChimpMetadataField)pair.Key;
              if (mergeField.NativeType == 7 && pair.Value != null) {
                try {
                  mergeVars.Add(mergeField.ApiName, JObject.Parse(pair.Value.ToString()));
                } catch (Newtonsoft.Json.JsonReaderException) {
                  throw new MailChimpException(string.Format("The value for property '{0}' of table '{1}' is not valid. The value must have a valid JSON object format.", mergeField.Name, mdObject.Name), null);
                }
              } else {
                mergeVars.Add(mergeField.ApiName, new JValue(pair.Value == null ? "" : pair.Value));
              }
            }
            JObject mcLocation = new JObject();
            // Fields under "geo" are collected into mc_location, which is added only when at least
            // one such field is present.
            foreach (KeyValuePair<IMetadataField, object> pair in member.Value.Where(p => ((MailChimpMetadataField)p.Key).ParentFieldName == "geo")) {
              mcLocation.Add(((MailChimpMetadataField)pair.Key).ApiName, new JValue(pair.Value == null ? "" : pair.Value));
            }
            if (mcLocation.Count > 0) {
              mergeVars.Add("mc_location", mcLocation);
            }
            if (mergeVars.Count > 0) {
              operationData.Add("merge_vars", mergeVars);
              emailNotPresent = false;
            }
          }
          if (!emailNotPresent) {
            noChanges = false;
            batch.Add(operationData);
          }
        }

        query.AppendPropertyName("batch");
        query.AppendValue(batch, DbType.String);
        query.EndObject();

        JToken json = null;
        try {
          // json stays null when noChanges holds, which is why the result block below is guarded
          // by the same flag.
          if (!noChanges) json = ((IMailChimpService)service).Execute(query, parameters);
        } catch (MailChimpException ex) {
          // An invalid list id fails every row of this group and moves to the next group, also
          // skipping its unsubscribes. Any other error propagates and leaves buffer uncleared.
          if (ex.Message.StartsWith("Invalid MailChimp List ID")) {
            foreach (var member in group) {
              LoaderResult result = new LoaderResult();
              result.ErrorText = ex.Message;
              result.Success = false;
              object memberId;
              if (member.Value.TryGetValue(memberIdColumn, out memberId)) {
                result.Id = memberId;
              }
              results.Add(result);
            }
            continue;
          }
          throw;
        }
        // Runs after the batch, so members subscribed on Insert already exist when they are
        // unsubscribed.
        if (groupUnsubscribeIds.ContainsKey(group.Key)) {
          UnsubscribeListMembers(group.Key, groupUnsubscribeIds[group.Key]);
        }

        if (!noChanges) {
          if (Mode != LoaderMode.Delete) {
            // adds and updates each yield one success result carrying the member leid.
            JArray adds = json["adds"] as JArray;
            if (adds != null) {
              foreach (var add in adds) {
                LoaderResult result = new LoaderResult();
                result.Id = add["leid"];
                result.Success = true;
                results.Add(result);
              }
            }
            JArray updates = json["updates"] as JArray;
            if (updates != null) {
              foreach (var update in updates) {
                LoaderResult result = new LoaderResult();
                result.Id = update["leid"];
                result.Success = true;
                results.Add(result);
              }
            }
          } else {
            // Delete replies carry only success_count, so those results have an empty Id.
            int successCount = (int)json["success_count"];
            for (int i = 0; i < successCount; i++) {
              LoaderResult result = new LoaderResult();
              result.Id = "";
              result.Success = true;
              results.Add(result);
            }
          }

          // Each entry in the reply's errors array becomes a failed result, with the leid attached
          // when the reply includes one.
          JArray errors = json["errors"] as JArray;
          if (errors != null) {
            foreach (var error in errors) {
              LoaderResult result = new LoaderResult();
              result.ErrorText = (string)error["error"];
              result.Success = false;
              var email = error["email"];
              if (email != null && email["leid"] != null) {
                result.Id = email["leid"];
              }
              results.Add(result);
            }
          }
        } else {
          // With no batch sent, each member whose status was changed is reported as a success.
          if (groupUnsubscribeIds.ContainsKey(group.Key)) {
            foreach (var memberId in groupUnsubscribeIds[group.Key]) {
              LoaderResult result = new LoaderResult();
              result.Id = memberId;
              result.Success = true;
              results.Add(result);
            }
          }
          if (groupSubscribeIds.ContainsKey(group.Key)) {
            foreach (var memberId in groupSubscribeIds[group.Key]) {
              LoaderResult result = new LoaderResult();
              result.Id = memberId;
              result.Success = true;
              results.Add(result);
            }
          }
        }
      }
      // Reached only when no exception escaped, so after a propagated error the rows stay in
      // buffer.
      this.buffer.Clear();
      this.currentRow = new Dictionary<IMetadataField, object>();
    }

    /// <summary>
    /// One batch-unsubscribe for the list without deleting members; ids are emails on Insert and
    /// leids otherwise, matching how ExecuteBatch filled the list.
    /// </summary>
    void UnsubscribeListMembers(string listId, List<string> ids) {
      Parameters parameters = new Parameters();
      parameters.Add(":apikey", DbType.String);
      MailChimpQuery query = new MailChimpQuery();
      JArray batch = new JArray();
      query.MethodUrl = "lists/batch-unsubscribe";
      query.BeginObject();
      query.AppendPropertyName("apikey");
      query.AppendPlaceholder(parameters.GetOrdinal(":apikey"));
      query.AppendPropertyName("id");
      query.AppendValue(listId, DbType.String);
      query.AppendPropertyName("delete_member"); query.AppendValue(false, DbType.Boolean);
      query.AppendPropertyName("send_goodbye"); query.AppendValue(false, DbType.Boolean);
      query.AppendPropertyName("send_notify"); query.AppendValue(false, DbType.Boolean);

      foreach (var id in ids) {
        JObject member = new JObject();
        batch.Add(member);
        if (Mode == LoaderMode.Insert) {
          member.Add("email", new JValue(id));
        } else {
          member.Add("leid", new JValue(id));
        }
      }
      query.AppendPropertyName("batch");
      query.AppendValue(batch, DbType.String);
      query.EndObject();

      ((IMailChimpService)service).Execute(query, parameters);
    }
    /// <summary>
    /// One lists/subscribe call per id with update_existing set; an "already subscribed" reply is
    /// ignored so such members don't stop the load, while other errors propagate.
    /// </summary>
    void SubscribeListMembers(string listId, List<string> ids) {
      foreach (var id in ids) {
        Parameters parameters = new Parameters();
        parameters.Add(":apikey", DbType.String);
        MailChimpQuery query = new MailChimpQuery();
        query.MethodUrl = "lists/subscribe";
        query.BeginObject();
        query.AppendPropertyName("apikey");
        query.AppendPlaceholder(parameters.GetOrdinal(":apikey"));
        query.AppendPropertyName("id");
        query.AppendValue(listId, DbType.String);
        query.AppendPropertyName("double_optin"); query.AppendValue(false, DbType.Boolean);
        query.AppendPropertyName("update_existing"); query.AppendValue(true, DbType.Boolean);
        query.AppendPropertyName("email");
        query.BeginObject();
        query.AppendPropertyName("leid"); query.AppendValue(id, DbType.String);
        query.EndObject();
        query.EndObject();
        try {
          ((IMailChimpService)service).Execute(query, parameters);
        } catch (MailChimpException ex) {
          if (!ex.Message.EndsWith(" is already subscribed to the list.")) {
            throw;
          }
        }
      }
    }
  }
}
