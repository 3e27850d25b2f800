/*
 * Loads rows into the list-members table through batched list API calls; every other table goes
 * through the base loader unchanged. SetValue collects a row's values in CurrentValues, and AddRow
 * or FlushPendingRow has ValidateRowStart file that row in _jsonBatch under its list id, or under
 * an "Error:" key when no list id is known. Flush groups the queued rows by that key and sends one
 * batch-subscribe or batch-unsubscribe request per list. It then turns the response into per-row
 * success or failure records in _batchExceptions. BeginLoad must run first, because it resolves
 * the Id and ListId column positions and can preload the Id-to-list map that row filing needs.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using Devart.Data.MailChimp;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using Devart.Common.Devart.Data.SqlShim1294312;
using Devart.Common;
using System.Drawing;
namespace Devart.Data.MailChimpV2
{
	/// <summary>
	/// Loader component for the list API tables; member rows are grouped per list and sent as
	/// batches, with results gathered per row.
	/// </summary>
	[Designer("Devart.Data.MailChimp.Design.MailChimpLoaderDesigner, Devart.Data.MailChimp.Design"), LocalizedDescription("DbLoader_Description"), ToolboxBitmap(typeof(MailChimpListLoader), "Images.MailChimpLoader.bmp"), DesignerSerializer("Devart.Data.MailChimp.Design.MailChimpLoaderSerializer, Devart.Data.MailChimp.Design", "System.ComponentModel.Design.Serialization.CodeDomSerializer, System.Design")]
	internal sealed class MailChimpListLoader : LoaderBase
	{
		public MailChimpListLoader()
			: this(string.Empty)
		{
		}

		public MailChimpListLoader(string tableName)
			: this(tableName, null)
		{
		}

		/// <summary>
		/// For the list-members table a batch count of 1 is raised to 200, so members go out in
		/// bulk; any other batch count is kept as given.
		/// </summary>
		public MailChimpListLoader(string tableName, MailChimpConnection3 connection)
			: base(tableName, connection)
		{
			if (string.Equals("ListMembers", tableName, StringComparison.OrdinalIgnoreCase) && base.BatchCount == 1)
			{
				base.BatchCount = 200;
			}
		}

		/// <summary>
		/// The setter is rejected once loading has started, because the session and column mappings
		/// are taken from the connection in BeginLoad.
		/// </summary>
		public new MailChimpConnection3 Connection
		{
			get
			{
				return (MailChimpConnection3)base.Connection;
			}
			set
			{
				ValidateNotInitialized("Connection");
				base.Connection = value;
			}
		}

		public new string TableName
		{
			get
			{
				return base.TableName;
			}
			// Assigning the members table here raises a batch count of 1 to 200, the same as the
			// constructor does, so the default holds whichever way the table is set.
			set
			{
				ValidateNotInitialized("TableName");
				base.TableName = value;
				if (string.Equals("ListMembers", value, StringComparison.OrdinalIgnoreCase) && base.BatchCount == 1)
				{
					base.BatchCount = 200;
				}
			}
		}

		/// <summary>
		/// Positions in _mappings of the Id and ListId columns; -1 means the column is not mapped.
		/// </summary>
		private int _idIndex = -1;
		private int _listIdIndex = -1;

		/// <summary>
		/// Queued member rows, each keyed by its list id or by an "Error:"-prefixed message that
		/// Flush reports as a failed row.
		/// </summary>
		private List<KeyValuePair<string, Dictionary<ColumnMetadata, object>>> _jsonBatch;
		/// <summary>
		/// Maps a member Id to its list id, or to an "Error:" message for an Id that was not found;
		/// it stays null until ReadListIds runs.
		/// </summary>
		private Dictionary<string, string> _existingIds;

		/// <summary>
		/// Finds which mapped indexes hold Id and ListId and enforces the mode rules: Update and
		/// Delete need Id, Insert and Upsert need ListId. When ListId is not mapped, every member's
		/// list id is read up front, because each row must be filed under a list.
		/// </summary>
		public override void BeginLoad()
		{
			base.BeginLoad();
			_jsonBatch = new List<KeyValuePair<string, Dictionary<ColumnMetadata, object>>>();
			apiSession = (MailChimpConnection)Connection.ConnectionAgent.Session;
			if (string.Equals(Metadata.Name, "ListMembers"))
			{
				var idColumn = Metadata.Fields.FirstOrDefault(c => c.Name == "Id");
				var listIdColumn = Metadata.Fields.FirstOrDefault(c => c.Name == "ListId");
				foreach (var mapping in _mappings)
				{
					if (mapping.Value == idColumn)
						_idIndex = mapping.Key;
					if (mapping.Value == listIdColumn)
						_listIdIndex = mapping.Key;
				}
				if ((Mode == LoaderMode.Update || Mode == LoaderMode.Delete) && _idIndex == -1)
					throw new InvalidOperationException(string.Format("The Id field is required for update and delete operations."));
				if (_listIdIndex == -1)
				{
					if (Mode == LoaderMode.Insert || Mode == LoaderMode.Upsert)
						throw new InvalidOperationException(string.Format("The ListId field is required for the insert operation."));
					ReadListIds();
				}
			}
		}

		/// <summary>
		/// For members, AddRow files the row built so far and sends the batch once it reaches
		/// BatchCount; with 200, adding the 200th row sends all 200. A fresh dictionary then starts
		/// the next row.
		/// </summary>
		public override void AddRow()
		{
			ValidateLoading();
			if (string.Equals(Metadata.Name, "ListMembers"))
			{
				ValidateRowStart();
				if (_jsonBatch.Count >= BatchCount)
					Flush();
				CurrentValues = new Dictionary<ColumnMetadata, object>();
			}
			else
				base.AddRow();
		}

		/// <summary>
		/// Files a row that has values but was never closed by AddRow, so it joins the final batch;
		/// an empty row is not filed.
		/// </summary>
		public override void FlushPendingRow()
		{
			if (Metadata != null && string.Equals(Metadata.Name, "ListMembers") && CurrentValues.Count > 0)
				ValidateRowStart();
			base.FlushPendingRow();
		}

		/// <summary>
		/// Values are stored by the column that the index maps to, so setting the same index twice
		/// in one row keeps only the last value.
		/// </summary>
		public override void SetValue(int index, object value)
		{
			this.ValidateLoading();
			if (((index < 0) || (index >= Columns.Count)))
				throw new IndexOutOfRangeException(string.Format(ResourceMessages.GetString("DbLoader_ColunmWithIndexDoesNotExist"), index.ToString()));
			if (CurrentValues.ContainsKey(_mappings[index]))
				CurrentValues[_mappings[index]] = value;
			else
				CurrentValues.Add(_mappings[index], value);
		}

		/// <summary>
		/// Chooses the batch key for the current row. A non-empty ListId value is used as the key.
		/// Without one, Update and Delete look the Id up in _existingIds, and Insert and Upsert get
		/// an error key.
		/// </summary>
		private void ValidateRowStart()
		{
			if (Mode == LoaderMode.Update || Mode == LoaderMode.Delete)
			{
				if (!CurrentValues.ContainsKey(_mappings[_idIndex]) || (CurrentValues[_mappings[_idIndex]] == null) || (CurrentValues[_mappings[_idIndex]] == DBNull.Value))
					throw new InvalidOperationException("A value for the Id field must be specified for update and delete operations.");
				// The list id has to come from the lookup. An Id missing from the lookup is stored
				// with an error message, so the lookup below always finds an entry and the row
				// fails at Flush rather than here.
				if (_listIdIndex == -1 || !CurrentValues.ContainsKey(_mappings[_listIdIndex]) || (CurrentValues[_mappings[_listIdIndex]] == null) || (CurrentValues[_mappings[_listIdIndex]] == DBNull.Value))
				{
					if (_existingIds == null)
						ReadListIds();
					string leId = CurrentValues[_mappings[_idIndex]].ToString();
					if (!_existingIds.ContainsKey(leId))
						_existingIds.Add(leId, string.Format("Error:The value '{0}' for the Id field is invalid.", leId));
				}
			}
			// When ListId is unmapped, only Update or Delete reach this point, because BeginLoad
			// throws for Insert and Upsert; the Id lookup is therefore always filled.
			if (_listIdIndex != -1)
			{
				if (!CurrentValues.ContainsKey(_mappings[_listIdIndex]) || (CurrentValues[_mappings[_listIdIndex]] == null) || (CurrentValues[_mappings[_listIdIndex]] == DBNull.Value))
				{
					if (Mode == LoaderMode.Insert || Mode == LoaderMode.Upsert)
						_jsonBatch.Add(new KeyValuePair<string, Dictionary<ColumnMetadata, object>>("Error:The value for the ListID field is invalid.", CurrentValues));
					else
						_jsonBatch.Add(new KeyValuePair<string, Dictionary<ColumnMetadata, object>>(_existingIds[CurrentValues[_mappings[_idIndex]].ToString()], CurrentValues));
				}
				else
					_jsonBatch.Add(new KeyValuePair<string, Dictionary<ColumnMetadata, object>>(CurrentValues[_mappings[_listIdIndex]].ToString(), CurrentValues));
			}
			else
				_jsonBatch.Add(new KeyValuePair<string, Dictionary<ColumnMetadata, object>>(_existingIds[CurrentValues[_mappings[_idIndex]].ToString()], CurrentValues));
		}

		/// <summary>
		/// Queries every member's Id and ListId through the connection to build the Id-to-list map;
		/// an Id that appears twice makes Dictionary.Add throw.
		/// </summary>
		private void ReadListIds()
		{
			_existingIds = new Dictionary<string, string>();
			var command = new MailChimpCommand("SELECT Id, ListId from ListMembers", Connection);
			using (DataReader reader = command.OpenReader())
			{
				while (reader.Read())
				{
					_existingIds.Add(reader.GetString(0), reader.GetString(1));
				}
			}
		}

		/// <summary>
		/// Sends any rows still queued for members; an empty queue sends nothing.
		/// </summary>
		protected override void SubmitBatches()
		{
			if (string.Equals(Metadata.Name, "ListMembers"))
			{
				if (_jsonBatch.Count <= 0)
				{
					return;
				}
				Flush();
			}
			else
				base.SubmitBatches();
		}

		/// <summary>
		/// In Update mode with a mapped Status column, first sorts member Ids per list by a status
		/// of subscribed or unsubscribed, ignoring case. The per-list request below then leaves out
		/// rows that carry no other field to send.
		/// </summary>
		private void Flush()
		{
			Dictionary<string, List<string>> subscribedPerListId = new Dictionary<string, List<string>>();
			Dictionary<string, List<string>> unsubscribedPerListId = new Dictionary<string, List<string>>();
			ColumnMetadata statusColumn = Metadata.GetTable("Status");
			bool hasStatusMapping = _mappings.Any(c => c.Value.Name == "Status");
			ColumnMetadata idColumn = Metadata.GetTable("Id");
			if (Mode == LoaderMode.Update)
			{
				if (hasStatusMapping)
				{
					foreach (var keyValuePair in _jsonBatch.GroupBy(c => c.Key))
					{
						foreach (var mergeFields in keyValuePair)
						{
							object status;
							if (mergeFields.Value.TryGetValue(statusColumn, out status))
							{
								if (string.Equals(status as string, "subscribed", StringComparison.OrdinalIgnoreCase))
								{
									if (!subscribedPerListId.ContainsKey(keyValuePair.Key))
										subscribedPerListId.Add(keyValuePair.Key, new List<string>());

									subscribedPerListId[keyValuePair.Key].Add((string)mergeFields.Value[idColumn]);
								}
								if (string.Equals(status as string, "unsubscribed", StringComparison.OrdinalIgnoreCase))
								{
									if (!unsubscribedPerListId.ContainsKey(keyValuePair.Key))
										unsubscribedPerListId.Add(keyValuePair.Key, new List<string>());

									unsubscribedPerListId[keyValuePair.Key].Add((string)mergeFields.Value[idColumn]);
								}
							}
						}
					}
				}
			}

			// One request per list key. Keys that are empty or start with "Error:" are not sent;
			// each of their rows becomes a failure record instead.
			foreach (var keyValuePair in _jsonBatch.GroupBy(c => c.Key))
			{
				if (string.IsNullOrEmpty(keyValuePair.Key) || keyValuePair.Key.StartsWith("Error:"))
				{
					foreach (var mergeFields in keyValuePair)
					{
						DelimitedValueSource ex = new DelimitedValueSource();
						// Removes the six-character "Error:" prefix, so "Error:The value 'x' for
						// the Id field is invalid." is reported as "The value 'x' for the Id field
						// is invalid.".
						ex.Exception = string.IsNullOrEmpty(keyValuePair.Key) ? "The value for the ListID field is invalid." : keyValuePair.Key.Substring(6);
						ex.IsSuccess = false;
						object leId;
						if (mergeFields.Value.TryGetValue(idColumn, out leId))
							ex.ReferenceValue = leId;
						_batchExceptions.Add(ex);
					}
					continue;
				}
				// Starts true only for Update with a Status mapping; any row that adds an email
				// type or merge vars clears it, and the request is sent only if it is false.
				bool jsonIsEmpty = ((Mode == LoaderMode.Update) && hasStatusMapping);
				ParameterCollection parameters = new ParameterCollection();
				ApiRequestConfig param = new ApiRequestConfig();

				param.Init();

				// The apikey argument is bound to the ":apikey" entry of the parameter collection
				// by its index.
				parameters.Add(":apikey", DbType.String, null);
				param.Add("apikey");
				param.Assign(parameters.IndexOf(":apikey"), null, null);

				// Insert, Update and Upsert share batch-subscribe; only Delete uses
				// batch-unsubscribe.
				if (Mode == LoaderMode.Insert || Mode == LoaderMode.Update || Mode == LoaderMode.Upsert)
					param.MethodUrl = "lists/batch-subscribe";
				else
					param.MethodUrl = "lists/batch-unsubscribe";

				param.Add("id");
				param.Assign(keyValuePair.Key, DbType.String, null);

				// No double opt-in is requested. update_existing is false only for Insert, so
				// Upsert and Update change members that already exist.
				if (Mode != LoaderMode.Delete)
				{
					param.Add("double_optin");
					param.Assign(false, DbType.Boolean, null);
					param.Add("update_existing");
					param.Assign(Mode != LoaderMode.Insert, DbType.Boolean, null);
				}
				else
				{
					param.Add("delete_member");
					param.Assign(true, DbType.Boolean, null);
					param.Add("send_goodbye");
					param.Assign(false, DbType.Boolean, null);
					param.Add("send_notify");
					param.Assign(false, DbType.Boolean, null);
				}
				Newtonsoft.Json.Linq.JArray jArray = new Newtonsoft.Json.Linq.JArray();
				foreach (var batchPair in keyValuePair)
				{
					Newtonsoft.Json.Linq.JObject batchObj = new Newtonsoft.Json.Linq.JObject();
					bool emailJsonIsEmpty = ((Mode == LoaderMode.Update) && hasStatusMapping);
					// A delete entry names the member only by its leid, taken from the Id column.
					if (Mode == LoaderMode.Delete)
					{
						object leId;
						if (batchPair.Value.TryGetValue(idColumn, out leId))
							batchObj.Add("leid", new Newtonsoft.Json.Linq.JValue(leId));
					}
					else
					{
						Newtonsoft.Json.Linq.JObject emailObj = new Newtonsoft.Json.Linq.JObject();
						// Outside Update the member is identified by email; in Update only the
						// leid is used, and a mapped email is sent among the merge vars below so
						// it can change.
						if ((Mode != LoaderMode.Update))
						{
							object email;
							if (batchPair.Value.TryGetValue(Metadata.GetTable("Email"), out email))
								emailObj.Add("email", new Newtonsoft.Json.Linq.JValue(email));
						}
						object leId;
						if (batchPair.Value.TryGetValue(idColumn, out leId))
							emailObj.Add("leid", new Newtonsoft.Json.Linq.JValue(leId));
						batchObj.Add("email", emailObj);

						// An Insert row with status unsubscribed is still subscribed by this
						// batch; its email is queued for a follow-up unsubscribe call on the same
						// list.
						if (Mode == LoaderMode.Insert)
						{
							object status;
							if (hasStatusMapping && batchPair.Value.TryGetValue(statusColumn, out status) && string.Equals((string)status, "unsubscribed", StringComparison.OrdinalIgnoreCase))
							{
								if (!unsubscribedPerListId.ContainsKey(keyValuePair.Key))
									unsubscribedPerListId.Add(keyValuePair.Key, new List<string>());
								unsubscribedPerListId[keyValuePair.Key].Add((string)batchPair.Value[Metadata.GetTable("Email")]);
							}
						}
						object emailType;
						if (batchPair.Value.TryGetValue(Metadata.GetTable("EmailType"), out emailType))
						{
							emailJsonIsEmpty = false;
							batchObj.Add("email_type", new Newtonsoft.Json.Linq.JValue(emailType == null ? "" : emailType));
						}
						Newtonsoft.Json.Linq.JObject mergeFieldObj = new Newtonsoft.Json.Linq.JObject();
						if (Mode != LoaderMode.Insert)
						{
							object email;
							if (batchPair.Value.TryGetValue(Metadata.GetTable("email"), out email))
								mergeFieldObj.Add("email", new Newtonsoft.Json.Linq.JValue(email == null ? "" : email));
						}
						object ipOpt;
						if (batchPair.Value.TryGetValue(Metadata.GetTable("IpOpt"), out ipOpt))
							mergeFieldObj.Add("ip_opt", new Newtonsoft.Json.Linq.JValue(ipOpt == null ? "" : ipOpt));
						object timestampOpt;
						if (batchPair.Value.TryGetValue(Metadata.GetTable("TimestampOpt"), out timestampOpt))
							mergeFieldObj.Add("timestamp_opt", new Newtonsoft.Json.Linq.JValue(timestampOpt == null ? "" : timestampOpt));
						object language;
						if (batchPair.Value.TryGetValue(Metadata.GetTable("Language"), out language))
							mergeFieldObj.Add("mc_language", new Newtonsoft.Json.Linq.JValue(language == null ? "" : language));
						// Columns whose parent field is "merges" go into merge_vars under their
						// API name; DynamicJsonObject values must parse as JSON objects, or the
						// whole load fails with an error naming the property and table.
						foreach (var mergeField in from c in batchPair.Value where ((MailChimpField)c.Key).ParentFieldName == "merges" select c)
						{
							MailChimpField columnProperty = (MailChimpField)mergeField.Key;
							if (columnProperty.NativeType == MCDbType.DynamicJsonObject && mergeField.Value != null)
							{
								try
								{
									mergeFieldObj.Add(columnProperty.ApiName, Newtonsoft.Json.Linq.JObject.Parse(mergeField.Value.ToString()));
									continue;
								}
								catch (Newtonsoft.Json.JsonReaderException)
								{
									throw new MailChimpException(string.Format("The value for property '{0}' of table '{1}' is not valid. The value must have a valid JSON object format.", columnProperty.Name, Metadata.Name), null);
								}
							}
							mergeFieldObj.Add(columnProperty.ApiName, new Newtonsoft.Json.Linq.JValue(mergeField.Value == null ? "" : mergeField.Value));
						}
						// Columns under "geo" are nested as mc_location, which is added only when
						// at least one was set.
						Newtonsoft.Json.Linq.JObject locationObj = new Newtonsoft.Json.Linq.JObject();
						foreach (var geoField in from c in batchPair.Value where ((MailChimpField)c.Key).ParentFieldName == "geo" select c)
						{
							MailChimpField columnProperty = (MailChimpField)geoField.Key;
							locationObj.Add(columnProperty.ApiName, new Newtonsoft.Json.Linq.JValue(geoField.Value == null ? "" : geoField.Value));
						}
						if (locationObj.Count > 0)
							mergeFieldObj.Add("mc_location", locationObj);
						if (mergeFieldObj.Count > 0)
						{
							batchObj.Add("merge_vars", mergeFieldObj);
							emailJsonIsEmpty = false;
						}
					}
					if (!emailJsonIsEmpty)
					{
						jsonIsEmpty = false;
						jArray.Add(batchObj);
					}
				}
				param.Add("batch");
				param.Assign(jArray, DbType.String, null);
				param.Prepare();

				Newtonsoft.Json.Linq.JToken result = null;
				try
				{
					if (!jsonIsEmpty)
						result = ((MailChimpConnection)apiSession).SendRequest(param, parameters);
				}
				catch (MailChimpException ex)
				{
					// An invalid list id fails only this group: each of its rows gets a failure
					// record and the next list continues. Any other error is rethrown and leaves
					// _jsonBatch uncleared.
					if (ex.Message.StartsWith("Invalid MailChimp List ID"))
					{
						foreach (var batchPair in keyValuePair)
						{
							DelimitedValueSource batchException = new DelimitedValueSource();
							batchException.Exception = ex.Message;
							batchException.IsSuccess = false;
							object leId;
							if (batchPair.Value.TryGetValue(idColumn, out leId))
								batchException.ReferenceValue = leId;
							_batchExceptions.Add(batchException);
						}
						continue;
					}
					else
						throw;
				}
				// Runs after the batch request, so members subscribed by it can then be
				// unsubscribed; it also runs when no batch was sent.
				if (unsubscribedPerListId.ContainsKey(keyValuePair.Key))
					Unsubscribe(keyValuePair.Key, unsubscribedPerListId[keyValuePair.Key]);
				if (!jsonIsEmpty)
				{
					// Subscribe responses list added and updated members, and each yields a
					// success record carrying its leid.
					if (Mode != LoaderMode.Delete)
					{
						Newtonsoft.Json.Linq.JArray addedArray = result["adds"] as Newtonsoft.Json.Linq.JArray;
						if (addedArray != null)
						{
							foreach (Newtonsoft.Json.Linq.JToken added in addedArray)
							{
								DelimitedValueSource batchException = new DelimitedValueSource();
								batchException.ReferenceValue = added["leid"];
								batchException.IsSuccess = true;
								_batchExceptions.Add(batchException);
							}
						}
						Newtonsoft.Json.Linq.JArray updatedArray = result["updates"] as Newtonsoft.Json.Linq.JArray;
						if (updatedArray != null)
						{
							foreach (Newtonsoft.Json.Linq.JToken updated in updatedArray)
							{
								DelimitedValueSource batchException = new DelimitedValueSource();
								batchException.ReferenceValue = updated["leid"];
								batchException.IsSuccess = true;
								_batchExceptions.Add(batchException);
							}
						}
					}
					else
					{
						// A delete response reports only a success count, so those success records
						// carry an empty reference value.
						int successCount = (int)result["success_count"];
						for (int index = 0; index < successCount; index++)
						{
							DelimitedValueSource batchException = new DelimitedValueSource();
							batchException.ReferenceValue = "";
							batchException.IsSuccess = true;
							_batchExceptions.Add(batchException);
						}
					}
					// Each reported error becomes a failure record with the leid from its email
					// object when one is present.
					Newtonsoft.Json.Linq.JArray errorArray = result["errors"] as Newtonsoft.Json.Linq.JArray;
					if (errorArray != null)
					{
						foreach (Newtonsoft.Json.Linq.JToken token in errorArray)
						{
							DelimitedValueSource batchException = new DelimitedValueSource();
							batchException.Exception = (string)token["error"];
							batchException.IsSuccess = false;
							Newtonsoft.Json.Linq.JToken emailToken = token["email"];
							if (emailToken != null && emailToken["leid"] != null)
								batchException.ReferenceValue = emailToken["leid"];
							_batchExceptions.Add(batchException);
						}
					}
					continue;
				}
				// Reached only when no request was sent, which happens in Update with only Status
				// to change. Each Id collected for this list is recorded as a success.
				if (unsubscribedPerListId.ContainsKey(keyValuePair.Key))
				{
					foreach (string email in unsubscribedPerListId[keyValuePair.Key])
					{
						DelimitedValueSource batchException = new DelimitedValueSource();
						batchException.ReferenceValue = email;
						batchException.IsSuccess = true;
						_batchExceptions.Add(batchException);
					}
				}
				if (subscribedPerListId.ContainsKey(keyValuePair.Key))
				{
					foreach (string email in subscribedPerListId[keyValuePair.Key])
					{
						DelimitedValueSource batchException = new DelimitedValueSource();
						batchException.ReferenceValue = email;
						batchException.IsSuccess = true;
						_batchExceptions.Add(batchException);
					}
				}
			}
			// Cleared after every group, so the next batch starts empty; CurrentValues is also
			// replaced so that a filed row is not reused.
			_jsonBatch.Clear();
			CurrentValues = new Dictionary<ColumnMetadata, object>();
		}

		/// <summary>
		/// Sends batch-unsubscribe for one list and keeps the members, with no goodbye or
		/// notification. In Insert mode the strings are emails; otherwise they are leids.
		/// </summary>
		private void Unsubscribe(string id, List<string> emails)
		{
			ParameterCollection parameters = new ParameterCollection();
			ApiRequestConfig param = new ApiRequestConfig();
			parameters.Add(":apikey", DbType.String, null);
			param.MethodUrl = "lists/batch-unsubscribe";
			param.Init();
			param.Add("apikey");
			param.Assign(parameters.IndexOf(":apikey"), null, null);
			param.Add("id");
			param.Assign(id, DbType.String, null);
			param.Add("delete_member");
			param.Assign(false, DbType.Boolean, null);
			param.Add("send_goodbye");
			param.Assign(false, DbType.Boolean, null);
			param.Add("send_notify");
			param.Assign(false, DbType.Boolean, null);
			Newtonsoft.Json.Linq.JArray jArray = new Newtonsoft.Json.Linq.JArray();
			foreach (string email in emails)
			{
				Newtonsoft.Json.Linq.JObject emailObj = new Newtonsoft.Json.Linq.JObject();
				jArray.Add(emailObj);
				if (Mode == LoaderMode.Insert)
					emailObj.Add("email", new Newtonsoft.Json.Linq.JValue(email));
				else
					emailObj.Add("leid", new Newtonsoft.Json.Linq.JValue(email));
			}
			param.Add("batch");
			param.Assign(jArray, DbType.String, null);
			param.Prepare();
			((MailChimpConnection)apiSession).SendRequest(param, parameters);
		}
	}
}
