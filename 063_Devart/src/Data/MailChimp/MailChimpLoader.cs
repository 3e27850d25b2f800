/*
 * Loads rows into MailChimp through the DmlLoader base class, with its own batching for the
 * ListMembers table; other tables are passed to the base implementation. For ListMembers, Open
 * finds which columns hold Id and ListId. SetValue fills the current row, and NextRow files that
 * row into a buffer under the list id it targets, or under an "Error:"-prefixed message. Once
 * BatchSize rows have gathered, ExecuteBatch sends one request per list group and turns each
 * failed row, or each item in the service's answer, into a LoaderResult. Rows with no ListId value
 * are matched to a list through an Id-to-ListId map read by a SELECT over ListMembers.
 * ExecuteBatch clears the buffer and the current row, so rows must be written between Open and
 * Close.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.Data;
using System.Drawing;
using System.Drawing.Design;
using System.Linq;
using System.Text;
using Devart.Common;
using Newtonsoft.Json.Linq;

namespace Devart.Data.MailChimp
{
    [ToolboxBitmap(typeof(MailChimpLoader), "Images.MailChimpLoader.bmp")]
    [DesignerSerializer("Devart.Data.MailChimp.Design.MailChimpLoaderSerializer, Devart.Data.MailChimp.Design", "System.ComponentModel.Design.Serialization.CodeDomSerializer, System.Design")]
    [Designer("Devart.Data.MailChimp.Design.MailChimpLoaderDesigner, Devart.Data.MailChimp.Design")]
    [GuiClass("DbLoader_Description")]
    public sealed class MailChimpLoader : DmlLoader
    {
        /// <summary>
        /// Empty table name; the target table can be set later through TableName while the loader
        /// is closed.
        /// </summary>
        public MailChimpLoader() : this(String.Empty)
        {
        }

        public MailChimpLoader(string tableName) : this(tableName, null)
        {
        }

        /// <param name="tableName">The name of the target table for the operation.</param>
        /// <param name="connection">A MailChimpConnection object that represents the connection to a MailChimp.</param>
        public MailChimpLoader(string tableName, MailChimpConnection connection) : base(tableName, connection)
        {
            // For ListMembers a batch size still at 1 is raised to 200, so rows are grouped into
            // batch calls instead of one request per row; any other batch size the caller set is
            // kept.
            if (string.Equals("ListMembers", tableName, StringComparison.OrdinalIgnoreCase) && BatchSize == 1)
                BatchSize = 200;
        }

        /// <summary>
        /// Gets or sets the name of the target table for the operation.
        /// </summary>
        
        /// <value>
        /// The name of a target table for performing the DML operation.
        /// </value>
        [GuiClass("DbLoader_TableName")]
        [Editor("Devart.Data.MailChimp.Design.MailChimpTableNameEditor, Devart.Data.MailChimp.Design", typeof(UITypeEditor))]
        [RefreshProperties(RefreshProperties.Repaint)]
        [Category("Data")]        
        public string TableName
        {
            get { return base.TableName; }
            set
            {
                // The table can only change while the loader is closed, because Open resolves
                // column indices and the Id/ListId map from it.
                EnsureClosed("TableName");
                base.TableName = value;
                // Repeats the constructor's BatchSize rule, so a loader created empty and named
                // ListMembers afterwards also batches 200 rows at a time.
                if (string.Equals("ListMembers", value, StringComparison.OrdinalIgnoreCase) && BatchSize == 1)
                    BatchSize = 200;
            }
        }

        [Editor("Devart.Data.MailChimp.Design.MailChimpConnectionEditor, Devart.Data.MailChimp.Design", typeof(UITypeEditor))]
        [MergableProperty(false)]
        [TypeConverter("Devart.Common.Design.ParentTypeConverter, Devart.Data.Design")]
        [RefreshProperties(RefreshProperties.Repaint)]        
        [Category("Behavior")]
        [GuiClass("DbLoader_Connection")]
        public MailChimpConnection Connection
        {
            get { return (MailChimpConnection)(SqlShimConnection)base.Connection; }
            set
            {
                // Like TableName, the connection cannot change while open, since Open takes the
                // service from it.
                EnsureClosed("Connection");
                base.Connection = value;
            }
        }

        /// <summary>
        /// Rows waiting to be sent, each paired with its batch key: either a MailChimp list id or
        /// an "Error:"-prefixed message that ExecuteBatch reports as a failed result.
        /// </summary>
        private List<KeyValuePair<string, Dictionary<IMetadataField, object>>> buffer;
        /// <summary>
        /// Column ordinal of the ListId field in mdFields, or -1 when the loaded columns do not
        /// include it.
        /// </summary>
        private int listIdIndex = -1;
        /// <summary>
        /// Column ordinal of the Id field, or -1 when absent; Open requires it for Update and
        /// Delete.
        /// </summary>
        private int idIndex = -1;
        /// <summary>
        /// Maps a member Id to its ListId, so rows without a ListId value can still be grouped by
        /// list. Unknown Ids are added with an "Error:" text as the value.
        /// </summary>
        private Dictionary<string, string> keyColumnsMap;

        /// <summary>
        /// Resets the buffer and, for ListMembers, checks which key columns are present before any
        /// row is accepted.
        /// </summary>
        public override void Open()
        {
            base.Open();
            buffer = new List<KeyValuePair<string, Dictionary<IMetadataField, object>>>();
            service = (MailChimpService)Connection.InternalConnection.Service;
            if (string.Equals(mdObject.Name, "ListMembers"))
            {
                // FirstOrDefault returns null when the metadata has no such field, and then
                // neither index is set.
                IMetadataField metadataIdField = mdObject.Fields.FirstOrDefault(x => x.Name == "Id");
                IMetadataField metadataListIdField = mdObject.Fields.FirstOrDefault(x => x.Name == "ListId");
                // mdFields maps a column ordinal to its metadata field, so the key found here is
                // the index later used in mdFields[i].
                foreach (KeyValuePair<int,IMetadataField> pair in mdFields)
                {
                    if (pair.Value == metadataIdField)
                        idIndex = pair.Key;
                    if (pair.Value == metadataListIdField)
                        listIdIndex = pair.Key;
                }
                // Update and Delete need the Id column.
                if ((Mode == LoaderMode.Update || Mode == LoaderMode.Delete) && idIndex == -1)
                    throw new InvalidOperationException(String.Format("The Id field is required for update and delete operations."));
                // Without a ListId column, Insert and Upsert cannot know the target list and fail
                // at once. Update and Delete instead load the Id-to-ListId map now, because every
                // row will need it.
                if (listIdIndex == -1)
                {
                    if (Mode == LoaderMode.Insert || Mode == LoaderMode.Upsert)
                    {
                        throw new InvalidOperationException(String.Format("The ListId field is required for the insert operation."));
                    }
                    ReadKeyColumnsMap();
                }
            }
        }
       
        /// <summary>
        /// For ListMembers the finished row goes to the buffer rather than to the base loader, and
        /// a full buffer is flushed right away.
        /// </summary>
        public override void NextRow()
        {
            CheckOpen();
            if (string.Equals(mdObject.Name, "ListMembers"))
            {
                AddCurectRowToBuffer();
                // With BatchSize 200, the 200th row triggers ExecuteBatch and rows 1 to 200 are
                // sent together.
                if (buffer.Count >= BatchSize)
                {
                    ExecuteBatch();
                }
                // A new dictionary is needed because the buffer still holds the old one by
                // reference.
                currentRow = new Dictionary<IMetadataField, object>();
            }
            else
            {
                base.NextRow();
            }
        }

        public override void Close()
        {
            // A row filled by SetValue but not yet committed by NextRow is added here, so Execute
            // can send it along with the rest of the buffer. An empty current row is skipped.
            if (mdObject != null && string.Equals(mdObject.Name, "ListMembers") && currentRow.Count > 0)
            {
                AddCurectRowToBuffer();
            }
                
            base.Close();
        }

        /// <summary>
        /// Values are kept per metadata field rather than per ordinal, so ExecuteBatch can look up
        /// fields by name. Setting the same column twice keeps the last value.
        /// </summary>
        public override void SetValue(int i, object value)
        {
            CheckOpen();
            if (i < 0 || i >= Columns.Count) throw new IndexOutOfRangeException(String.Format(CommonResources.GetString("DbLoader_ColunmWithIndexDoesNotExist"), i.ToString()));
            if (currentRow.ContainsKey(mdFields[i]))
                currentRow[mdFields[i]] = value;
            else
                currentRow.Add(mdFields[i], value);
        }

        /// <summary>
        /// Decides which list a row belongs to and stores the list id or an error key with the row.
        /// Update and Delete rows are checked for a usable Id first.
        /// </summary>
        private void AddCurectRowToBuffer()
        {
            // Update and Delete rows with no Id, a null Id or a DBNull Id stop the load with an
            // exception instead of becoming a failed result.
            if (Mode == LoaderMode.Update || Mode == LoaderMode.Delete)
            {
                if (!currentRow.ContainsKey(mdFields[idIndex]))
                    throw new InvalidOperationException(String.Format("A value for the Id field must be specified for update and delete operations."));
                if (currentRow[mdFields[idIndex]] == null || currentRow[mdFields[idIndex]] == DBNull.Value)
                    throw new InvalidOperationException(String.Format("A value for the Id field must be specified for update and delete operations."));
                // When the row gives no usable ListId, the list must come from the Id-to-ListId
                // map. That map is loaded lazily here when Open did not need it.
                if (!(listIdIndex != -1 && currentRow.ContainsKey(mdFields[listIdIndex]) && currentRow[mdFields[listIdIndex]] != null && currentRow[mdFields[listIdIndex]] != DBNull.Value))
                {
                    if (keyColumnsMap == null)
                        ReadKeyColumnsMap();
                    string id = currentRow[mdFields[idIndex]].ToString();
                    // An Id absent from the map gets an "Error:" entry. The lookups below then
                    // succeed, and the row ends up as a failed result, e.g. Id "abc" gives the key
                    // "Error:The value 'abc' for the Id field is invalid.".
                    if (!keyColumnsMap.ContainsKey(id))
                        keyColumnsMap.Add(id, String.Format("Error:The value '{0}' for the Id field is invalid.", id));
                }
                    
            }
            
                
            if (listIdIndex != -1)
            {
                if (currentRow.ContainsKey(mdFields[listIdIndex]) && currentRow[mdFields[listIdIndex]] != null && currentRow[mdFields[listIdIndex]] != DBNull.Value)
                {
                    buffer.Add(new KeyValuePair<string, Dictionary<IMetadataField, object>>((string)currentRow[mdFields[listIdIndex]].ToString(), currentRow));
                }
                else
                {
                    // Insert and Upsert cannot look a list up by Id, so a missing ListId becomes
                    // an error key. Update and Delete use the map, which the block above has
                    // already filled for this Id.
                    if (Mode == LoaderMode.Insert || Mode == LoaderMode.Upsert)
                    {
                        buffer.Add(new KeyValuePair<string, Dictionary<IMetadataField, object>>("Error:The value for the ListID field is invalid.", currentRow));
                    }
                    else
                    {
                        buffer.Add(new KeyValuePair<string, Dictionary<IMetadataField, object>>(keyColumnsMap[currentRow[mdFields[idIndex]].ToString()], currentRow));
                    }
                }
            }
            else
            {
                // With no ListId column only Update and Delete reach this point, since Open
                // rejects Insert and Upsert, and ReadKeyColumnsMap has already run.
                buffer.Add(new KeyValuePair<string, Dictionary<IMetadataField, object>>(keyColumnsMap[currentRow[mdFields[idIndex]].ToString()], currentRow));
            }
        }

        /// <summary>
        /// Runs a SELECT of every list member through the same connection to build the Id-to-ListId
        /// map.
        /// </summary>
        private void ReadKeyColumnsMap()
        {
            keyColumnsMap = new Dictionary<string, string>();
            MailChimpCommand command = new MailChimpCommand("SELECT Id, ListId from ListMembers", Connection);
            using (MailChimpDataReader reader = command.ExecuteReader())
            {
                while (reader.Read())
                {
                    // Dictionary.Add throws on a repeated key, so each member Id must appear only
                    // once in the result.
                    keyColumnsMap.Add(reader.GetString(0), reader.GetString(1));               
                }
            }
        }

        /// <summary>
        /// For ListMembers only the rows left in the buffer, fewer than BatchSize, are sent here;
        /// an empty buffer sends nothing.
        /// </summary>
        protected override void Execute()
        {
            if (string.Equals(mdObject.Name, "ListMembers"))
            {
                if (buffer.Count > 0) 
                    ExecuteBatch();
            }
            else
            {
                base.Execute();
            }
        }

        /// <summary>
        /// Sends the buffered rows, one service call per distinct batch key, and adds a
        /// LoaderResult for each row or answer item. Updates that carry a Status value are applied
        /// through separate subscribe and unsubscribe calls.
        /// </summary>
        private void ExecuteBatch()
        {
            Dictionary<string, List<string>> subscribeMembersByListId = new Dictionary<string, List<string>>();
            Dictionary<string, List<string>> unsubscribeMembersByListId = new Dictionary<string, List<string>>();

            IMetadataField metadataStatusField = mdObject.GetField("Status");
            bool statusColumnExist = mdFields.Any(f => f.Value.Name == "Status");
            IMetadataField metadataIdField = mdObject.GetField("Id");
            // On Update with a Status column, member Ids are sorted by list into those to
            // subscribe and those to unsubscribe. The match is case-insensitive, and any other
            // status value is ignored.
            if (Mode == LoaderMode.Update && statusColumnExist)
            {
                foreach (IGrouping<string, KeyValuePair<string, Dictionary<IMetadataField, object>>> group in buffer.GroupBy(k => k.Key))
                {
                    foreach (KeyValuePair<string, Dictionary<IMetadataField, object>> pair in group)
                    {
                        object statusValue;
                        if (pair.Value.TryGetValue(metadataStatusField, out statusValue))
                        {
                            if (string.Equals(statusValue as string, "subscribed", StringComparison.OrdinalIgnoreCase))
                            {
                                if (!subscribeMembersByListId.ContainsKey(group.Key))
                                {
                                    subscribeMembersByListId.Add(group.Key, new List<string>());
                                }
                                subscribeMembersByListId[group.Key].Add((string)pair.Value[metadataIdField]);
                            }
                            if (string.Equals(statusValue as string, "unsubscribed", StringComparison.OrdinalIgnoreCase))
                            {
                                if (!unsubscribeMembersByListId.ContainsKey(group.Key))
                                {
                                    unsubscribeMembersByListId.Add(group.Key, new List<string>());
                                }
                                unsubscribeMembersByListId[group.Key].Add((string)pair.Value[metadataIdField]);
                            }
                        }
                    }
                }
            }
            // Rows are grouped by key again, so each list gets one batch request.
            foreach (IGrouping<string, KeyValuePair<string, Dictionary<IMetadataField, object>>> batch in buffer.GroupBy(k => k.Key))
            {
                // Error groups are never sent. Each row becomes a failure, and Substring(6) strips
                // the six-character "Error:" prefix from the message.
                if (string.IsNullOrEmpty(batch.Key) || batch.Key.StartsWith("Error:"))
                {
                    foreach (KeyValuePair<string, Dictionary<IMetadataField, object>> pair in batch)
                    {
                        LoaderResult result = new LoaderResult();
                        result.ErrorText = String.IsNullOrEmpty(batch.Key) ? "The value for the ListID field is invalid." : batch.Key.Substring(6);
                        result.Success = false;
                        object id;
                        if (pair.Value.TryGetValue(metadataIdField, out id))
                        {
                            result.Id = id;
                        }
                        results.Add(result);
                    }
                    continue;
                }
                // Members being re-subscribed are handled first, one lists/subscribe call each,
                // before the batch request for the list.
                if (subscribeMembersByListId.ContainsKey(batch.Key))
                {
                    SubscribeListMembers(batch.Key, subscribeMembersByListId[batch.Key]);
                }

                // Stays true only while no row of this group has been put into the batch. In that
                // case the batch call is skipped and only the status calls take effect.
                bool statusMembersOnly = Mode == LoaderMode.Update && statusColumnExist;
                Parameters parameters = new Parameters();
                MailChimpQuery query = new MailChimpQuery();
                query.BeginObject();

                parameters.Add(":apikey", DbType.String);   
                query.AppendPropertyName("apikey");
                query.AppendPlaceholder(parameters.GetOrdinal(":apikey"));

                // Insert, Update and Upsert all go through batch-subscribe; only Delete uses
                // batch-unsubscribe.
                if (Mode == LoaderMode.Insert || Mode == LoaderMode.Update || Mode == LoaderMode.Upsert)
                {
                    query.MethodUrl = "lists/batch-subscribe";

                }
                else
                {
                    query.MethodUrl = "lists/batch-unsubscribe";
                }
                
                query.AppendPropertyName("id");
                query.AppendValue(batch.Key, DbType.String);

                if (Mode != LoaderMode.Delete)
                {
                    query.AppendPropertyName("double_optin");
                    query.AppendValue(false, DbType.Boolean);

                    query.AppendPropertyName("update_existing");
                    // update_existing is false only for Insert, so Update and Upsert may change
                    // members that already exist.
                    query.AppendValue(Mode == LoaderMode.Insert ? false : true, DbType.Boolean);
                }
                else
                {
                    // Delete removes the member from the list entirely and sends no goodbye or
                    // notification mail.
                    query.AppendPropertyName("delete_member");
                    query.AppendValue(true, DbType.Boolean);

                    query.AppendPropertyName("send_goodbye");
                    query.AppendValue(false, DbType.Boolean);

                    query.AppendPropertyName("send_notify");
                    query.AppendValue(false, DbType.Boolean);
                }
                JArray batchData = new JArray();
                foreach (KeyValuePair<string, Dictionary<IMetadataField, object>> pair in batch)
                {
                    JObject jBatchElement = new JObject();
                    // On Update with a Status column, a row is sent in the batch only if it also
                    // carries EmailType or merge variables. Otherwise its status call is the whole
                    // change.
                    bool statusIncorrect = Mode == LoaderMode.Update && statusColumnExist;
                    // Delete identifies a member only by its leid. A row without an Id value is
                    // sent as an empty object.
                    if (Mode == LoaderMode.Delete)
                    {
                        object id;
                        if (pair.Value.TryGetValue(metadataIdField, out id))
                        {
                            jBatchElement.Add("leid", new JValue(id));
                        }
                    }
                    else
                    {
                        JObject subObject = new JObject();
                        // Update addresses the member by leid alone; other modes also send the
                        // email address.
                        if (Mode != LoaderMode.Update)
                        {
                            object email;
                            if (pair.Value.TryGetValue(mdObject.GetField("Email"), out email))
                            {
                                subObject.Add("email", new JValue(email));
                            }
                        }
                        object id1;
                        if (pair.Value.TryGetValue(metadataIdField, out id1))
                        {
                            subObject.Add("leid", new JValue(id1));
                        }
                        jBatchElement.Add("email",subObject);
                        
                        // Insert cannot set the unsubscribed status directly. Such members are
                        // subscribed by the batch, and their email addresses are queued for a
                        // batch-unsubscribe afterwards.
                        if (Mode == LoaderMode.Insert && statusColumnExist)
                        {
                            object status;
                            if (pair.Value.TryGetValue(metadataStatusField, out status))
                            {
                                if (string.Equals((string)status, "unsubscribed", StringComparison.OrdinalIgnoreCase))
                                {
                                    if (!unsubscribeMembersByListId.ContainsKey(batch.Key))
                                    {
                                        unsubscribeMembersByListId.Add(batch.Key, new List<string>());
                                    }
                                    unsubscribeMembersByListId[batch.Key].Add((string)pair.Value[mdObject.GetField("Email")]);
                                }
                            }
                        }

                        object email_type;
                        if (pair.Value.TryGetValue(mdObject.GetField("EmailType"), out email_type))
                        {
                            // An EmailType value is a real change, so the row is sent even on a
                            // status-only update.
                            statusIncorrect = false;
                            jBatchElement.Add("email_type", new JValue(email_type==null?"":email_type));
                        }

                        JObject mergeVarsObject = new JObject();
                        // Outside Insert, an email value goes into merge_vars, where it can
                        // replace the member's current address.
                        if (Mode != LoaderMode.Insert)
                        {
                            object email;
                            if (pair.Value.TryGetValue(mdObject.GetField("email"), out email))
                            {
                                mergeVarsObject.Add("email", new JValue(email==null?"":email));
                            }
                        }
                        object ipOpt;
                        if (pair.Value.TryGetValue(mdObject.GetField("IpOpt"), out ipOpt))
                        {
                            mergeVarsObject.Add("ip_opt", new JValue(ipOpt == null ? "" : ipOpt));
                        }
                        object timeStampOpt;
                        if (pair.Value.TryGetValue(mdObject.GetField("TimestampOpt"), out timeStampOpt))
                        {
                            mergeVarsObject.Add("timestamp_opt", new JValue(timeStampOpt == null ? "" : timeStampOpt));
                        }
                        object lang;
                        if (pair.Value.TryGetValue(mdObject.GetField("Language"), out lang))
                        {
                            mergeVarsObject.Add("mc_language", new JValue(lang == null ? "" : lang));
                        }
                        // Fields whose parent is "merges" are sent under their API names.
                        // Object-typed values are parsed as JSON text, and null becomes an empty
                        // string.
                        foreach (KeyValuePair<IMetadataField, object> nestedPair in pair.Value.Where(p => ((MailChimpMetadataField)p.Key).ParentFieldName == "merges"))
                        {
                            MailChimpMetadataField metaField = (MailChimpMetadataField)nestedPair.Key;
                            if (metaField.NativeType == MailChimpMetadataFieldType.Object && nestedPair.Value != null)
                                mergeVarsObject.Add(metaField.ApiName, JObject.Parse(nestedPair.Value.ToString()));
                            else
                                mergeVarsObject.Add(metaField.ApiName, new JValue(nestedPair.Value == null ? "" : nestedPair.Value));
                        }
                        JObject locationObject = new JObject();
                        // "geo" fields are collected into mc_location, which is added only when at
                        // least one such field was set.
                        foreach (KeyValuePair<IMetadataField, object> nestedPair in pair.Value.Where(p => ((MailChimpMetadataField)p.Key).ParentFieldName == "geo"))
                        {
                            locationObject.Add(((MailChimpMetadataField)nestedPair.Key).ApiName, new JValue(nestedPair.Value == null ? "" : nestedPair.Value));
                        }
                        if (locationObject.Count > 0)
                            mergeVarsObject.Add("mc_location", locationObject);
                        if (mergeVarsObject.Count > 0)
                        {
                            jBatchElement.Add("merge_vars", mergeVarsObject);
                            statusIncorrect = false;
                        }
                    }
                    // Any row that makes it into the batch also means the batch call must be made.
                    if (!statusIncorrect)
                    {
                        statusMembersOnly = false;
                        batchData.Add(jBatchElement);
                    }
                }
                
                query.AppendPropertyName("batch");
                query.AppendValue(batchData, DbType.String);
                query.EndObject();

                JToken jResult = null;
                try
                {
                    // The call is skipped when every row of this Update group only changed Status,
                    // so jResult stays null and the status branch below reports results.
                    if (!statusMembersOnly)
                    {
                        jResult = ((IMailChimpService)service).Execute(query, parameters);
                    }
                }
                catch (MailChimpException ex)
                {
                    // An invalid list id fails every row of this group but lets the other groups
                    // go on. Any other MailChimp error ends the whole batch.
                    if (ex.Message.StartsWith("Invalid MailChimp List ID"))
                    {
                        foreach (KeyValuePair<string, Dictionary<IMetadataField, object>> pair in batch)
                        {
                            LoaderResult result = new LoaderResult();
                            result.ErrorText = ex.Message;
                            result.Success = false;
                            object id;
                            if (pair.Value.TryGetValue(metadataIdField, out id))
                            {
                                result.Id = id;
                            }
                            results.Add(result);
                        }
                        // Skipping to the next group also skips that group's queued unsubscribe
                        // call.
                        continue;
                    }
                    else
                    {
                        throw;
                    }
                }
                
                // The unsubscribe runs after the batch-subscribe, so members inserted as
                // unsubscribed exist before they are unsubscribed.
                if (unsubscribeMembersByListId.ContainsKey(batch.Key))
                {
                    UnsubscribeListMembers(batch.Key, unsubscribeMembersByListId[batch.Key]);
                }

                // When the batch was sent, results come from the service's answer rather than from
                // the buffered rows, so their number follows the answer.
                if (!statusMembersOnly)
                {
                    if (Mode != LoaderMode.Delete)
                    {
                        JArray adds = jResult["adds"] as JArray;
                        if (adds != null)
                        {
                            foreach (JToken token in adds)
                            {
                                LoaderResult result = new LoaderResult();
                                result.Id = token["leid"];
                                result.Success = true;
                                results.Add(result);
                            }
                        }
                        JArray updates = jResult["updates"] as JArray;
                        if (updates != null)
                        {
                            foreach (JToken token in updates)
                            {
                                LoaderResult result = new LoaderResult();
                                result.Id = token["leid"];
                                result.Success = true;
                                results.Add(result);
                            }
                        }
                    }
                    else
                    {
                        // The unsubscribe answer gives only a count, so each success gets an empty
                        // Id.
                        int success_count = (int)jResult["success_count"];
                        for (int i = 0; i < success_count; i++)
                        {
                            LoaderResult result = new LoaderResult();
                            result.Id = "";
                            result.Success = true;
                            results.Add(result);
                        }
                    }
                    // Each error item in the answer is a failure; its leid is used as the Id when
                    // the answer includes one.
                    JArray errors = jResult["errors"] as JArray;
                    if (errors != null)
                    {
                        foreach (JToken token in errors)
                        {
                            LoaderResult result = new LoaderResult();
                            result.ErrorText = (string)token["error"];
                            result.Success = false;
                            JToken emailToken = token["email"];
                            if (emailToken != null && emailToken["leid"] != null)
                            {
                                result.Id = emailToken["leid"];
                            }
                            results.Add(result);
                        }
                    }
                }
                else
                {
                    // Status-only groups report one success per Id that was unsubscribed or
                    // subscribed by the separate calls.
                    if (unsubscribeMembersByListId.ContainsKey(batch.Key))
                    {
                        foreach (string id in unsubscribeMembersByListId[batch.Key])
                        {
                            LoaderResult result = new LoaderResult();
                            result.Id = id;
                            result.Success = true;
                            results.Add(result);
                        }
                    }
                    if (subscribeMembersByListId.ContainsKey(batch.Key))
                    {
                        foreach (string id in subscribeMembersByListId[batch.Key])
                        {
                            LoaderResult result = new LoaderResult();
                            result.Id = id;
                            result.Success = true;
                            results.Add(result);
                        }
                    }
                }
            }
            // The buffer and current row are reset so the next NextRow starts a new batch.
            buffer.Clear();
            currentRow = new Dictionary<IMetadataField, object>();
        }

        /// <summary>
        /// Unsubscribes the given members from one list in a single batch call and keeps them on
        /// the list (delete_member is false). The service's answer is not read, and errors
        /// propagate to ExecuteBatch.
        /// </summary>
        private void UnsubscribeListMembers(string listId, List<string> ids)
        {
            Parameters parameters = new Parameters();
            parameters.Add(":apikey", DbType.String);
            MailChimpQuery query = new MailChimpQuery();
            query.MethodUrl = "lists/batch-unsubscribe";
            query.BeginObject();
            query.AppendPropertyName("apikey");
            query.AppendPlaceholder(parameters.GetOrdinal(":apikey"));

            query.AppendPropertyName("id");
            query.AppendValue(listId, DbType.String);

            query.AppendPropertyName("delete_member");
            query.AppendValue(false, DbType.Boolean);

            query.AppendPropertyName("send_goodbye");
            query.AppendValue(false, DbType.Boolean);

            query.AppendPropertyName("send_notify");
            query.AppendValue(false, DbType.Boolean);

            JArray batchData = new JArray();
            foreach (string id in ids)
            {
                JObject jBatchElement = new JObject();
                batchData.Add(jBatchElement);
                // On Insert the queued values are email addresses, since new rows have no leid
                // yet; otherwise they are member Ids.
                if (Mode == LoaderMode.Insert)
                {
                    jBatchElement.Add("email", new JValue(id));
                }
                else
                {
                    jBatchElement.Add("leid", new JValue(id));
                }
            }
                    
            query.AppendPropertyName("batch");
            query.AppendValue(batchData, DbType.String);
            query.EndObject();
            ((IMailChimpService)service).Execute(query, parameters);
        }

        /// <summary>
        /// Re-subscribes members one request at a time, each addressed by leid, with no double
        /// opt-in.
        /// </summary>
        private void SubscribeListMembers(string listId, List<string> ids)
        {
            foreach (string id in ids)
            {
                Parameters parameters = new Parameters();
                parameters.Add(":apikey", DbType.String);
                MailChimpQuery query = new MailChimpQuery();
                query.MethodUrl = "lists/subscribe";
                query.BeginObject();
                query.AppendPropertyName("apikey");
                query.AppendPlaceholder(parameters.GetOrdinal(":apikey"));
                query.AppendPropertyName("id");
                query.AppendValue(listId, DbType.String);
                query.AppendPropertyName("double_optin");
                query.AppendValue(false, DbType.Boolean);

                query.AppendPropertyName("update_existing");
                query.AppendValue(true, DbType.Boolean);

                query.AppendPropertyName("email");
                query.BeginObject();
                query.AppendPropertyName("leid");
                query.AppendValue(id, DbType.String);
                query.EndObject();
                query.EndObject();
                try
                {
                    ((IMailChimpService)service).Execute(query, parameters);
                }
                catch (MailChimpException ex)
                {
                    // A member who is already subscribed is not an error here, so that message is
                    // swallowed and the loop goes on. Any other failure stops the batch.
                    if (!ex.Message.EndsWith(" is already subscribed to the list."))
                        throw;
                }
            }
        }
    }
}
