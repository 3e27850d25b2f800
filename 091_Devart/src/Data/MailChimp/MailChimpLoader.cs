/*
 * Turns rows written through SetValue and CommitRow into MailChimp API requests and sends them in
 * batches. Initialize must run first: it resolves the client and table schema, checks the mode and
 * columns, and creates the pending-value dictionary, the request list and the transaction list.
 * SetValue stores one row's values in PendingValues, keyed by column metadata. CommitRow turns
 * them into one ApiRequestSettings through SendRow and calls SendBatch once the queued requests
 * reach BatchSize. Close flushes the last row and any queued requests, then checks _transactions
 * for entries that did not succeed.
 */
#pragma warning disable
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using System.Text;
using System.Drawing;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.Data;
using System.Runtime.CompilerServices;
using Devart.Common.Devart.Data.SqlShim1294312;
using Devart.Data;
using Devart.Data.Expressions;
using Devart.Data.MailChimp;

namespace Devart.Data.MailChimp
{
	[ToolboxBitmap(typeof(MailChimpLoader), "Images.MailChimpLoader.bmp")]
	[Designer("Devart.Data.MailChimp.Design.MailChimpLoaderDesigner, Devart.Data.MailChimp.Design")]
	[DesignerSerializer("Devart.Data.MailChimp.Design.MailChimpLoaderSerializer, Devart.Data.MailChimp.Design", "System.ComponentModel.Design.Serialization.CodeDomSerializer, System.Design")]
	[LocalizedDescription("DbLoader_Description")]
	internal sealed partial class MailChimpLoader : DbLoaderBase
	{
		internal List<ApiFieldInfo> Columns;

		internal MailChimpConnection Client;

		internal Dictionary<ColumnMetadata, object> PendingValues;

		internal List<ApiRequestSettings> Requests;

		/// <summary>
		/// Applied by the full constructor, and applied again when TableName is set to ListMembers
		/// while BatchSize is 1.
		/// </summary>
		private int defaultBatchSize = 500;

		public MailChimpLoader() : this(string.Empty)
		{
		}

		public MailChimpLoader(string cmdText) : this(cmdText, (MailChimpConnection3)null)
		{
		}

		public MailChimpLoader(string cmdText, MailChimpConnection3 connection) : base(cmdText, (LoaderConnectionOptions)connection)
		{
			// Runs after the base constructor, so this value replaces whatever batch size the base
			// set.
			base.BatchSize = this.defaultBatchSize;
		}

		public new MailChimpConnection3 Connection
		{
			get
			{
				return (MailChimpConnection3)base.Connection;
			}

			set
			{
				// Checked before assignment because Initialize resolves Client and _entity from
				// this connection.
				this.ThrowIfOpen("Connection");
				base.Connection = value;
			}
		}

		public new string TableName
		{
			get
			{
				return base.TableName;
			}

			set
			{
				this.ThrowIfOpen("TableName");
				base.TableName = value;
                // The match ignores case, so with BatchSize 1, setting "listmembers" raises it
                // back to 500; other tables keep their batch size.
                if(String.Equals("ListMembers", value, StringComparison.OrdinalIgnoreCase) && this.BatchSize == 1)
                   base.BatchSize = this.defaultBatchSize;
			}
		}

		public override void Initialize()
		{
			// Calling Initialize again while open does nothing and keeps the current state.
			if (this._isOpened)
			{
				return;
			}

			this.CheckConnection();
			this.CheckTableName();
			this.Client = (MailChimpConnection)this.Connection.GetInnerConnection().GetClient();
			this._entity = this.Client.Schema.FindTable(this.TableName);

			if (this._entity.Name == "Campaigns" || this._entity.Name == "StaticSegmentMembers")
				throw new InvalidOperationException(String.Format("MailChimpLoader component does not support '{0}' table.", this._entity.Name));

			if (this.Mode == LoaderMode.Upsert)
				throw new InvalidOperationException(String.Format("MailChimpLoader component does not support '{0}' mode.", this.Mode.ToString()));

			this.ValidateOptions(this._entity, this.Mode);

			// With no explicit columns, the default set is used; explicit columns are checked
			// against the entity instead.
			if (this._columns.Count == 0)
				this.InitDefaultColumns();
			else
				this.ValidateColumnAbility();

            // Every primary field must be among the loaded columns, not only the first one that
            // SendRow uses as the key.
            if (Mode == LoaderMode.Update || Mode == LoaderMode.Delete)
                foreach (ColumnMetadata column in this._entity.Fields.Where(x => x.Primary))
                {
                    if (!this._columns.Contains(column.Name))
                        throw new InvalidOperationException(String.Format("Key field '{0}' is required to update, and delete operations.", column.Name));
                }

			// Columns follows _columns index by index, so the ordinal passed to SetValue selects
			// the matching ApiFieldInfo.
			this.Columns = new List<ApiFieldInfo>();
			for (int i = 0; i < this._columns.Count; i++)
			{
				var col = this._entity.GetTable(this._columns[i].Name);
				this.Columns.Add((ApiFieldInfo)col);
			}

			this.PendingValues = new Dictionary<ColumnMetadata, object>();
			this.Requests = new List<ApiRequestSettings>();
			this._transactions = new List<DelimitedValueSource>();
			this._isOpened = true;
			this._isInitialized = true;
		}

		public override void SetValue(int ordinal, object value)
		{
			this.EnsureOpen();
			// With three columns, only ordinals 0 to 2 are accepted.
			if (ordinal < 0 || ordinal >= this._columns.Count)
				throw new IndexOutOfRangeException(string.Format(ResourceMessages.GetString("DbLoader_ColunmWithIndexDoesNotExist"), ordinal.ToString()));

			// Setting the same column twice in one row keeps the last value.
			if (this.PendingValues.ContainsKey(this.Columns[ordinal]))
				this.PendingValues[this.Columns[ordinal]] = value;
			else
				this.PendingValues.Add(this.Columns[ordinal], value);
		}

		public override void CommitRow()
		{
			this.EnsureOpen();
			// Each commit queues at most one request; with BatchSize 500, the 500th queued request
			// triggers SendBatch.
			this.SendRow();

			if (this.Requests.Count >= this.BatchSize)
				this.SendBatch();
		}

		public override void Close()
		{
			if (!this._isOpened)
				return;
			// Cleared before flushing, so a second Close returns at once even if this flush
			// throws.
			this._isOpened = false;

			try
			{
				this.SendRow();
				if (this.Requests.Count > 0)
					this.SendBatch();

				// The successful count passed on is the total minus the failures, so 10
				// transactions with 2 failures gives 8.
				var errors = this._transactions.Where(x => !x.Success).ToArray();
				if (errors.Length > 0)
					throw new RequestUri(this._transactions.Count - errors.Length, errors);
			}
			catch (Exception ex)
			{
				// RequestUri passes through unchanged; any other exception is wrapped with the
				// localized close-failed message as its inner exception.
				if (ex is RequestUri)
					throw;
				throw new Exception(ResourceMessages.GetString("SqlShimLoader_CloseFailed"), ex);
			}
		}

		private void SendRow()
		{
			// An empty row queues no request, but the dictionary is still replaced at the end.
			if (this.PendingValues.Count > 0)
			{
				// The first primary field is the key; First throws if the entity has no primary
				// field.
				var entityKey = (ApiFieldInfo)this._entity.Fields.First(x => x.Primary);
				if (this.Mode == LoaderMode.Update || this.Mode == LoaderMode.Delete)
				{
					if (!this.PendingValues.ContainsKey(entityKey))
						throw new InvalidOperationException(String.Format("A value for the '{0}' field must be specified for update and delete operations.", entityKey.Name));
					if (this.PendingValues[entityKey] == null || this.PendingValues[entityKey] == DBNull.Value)
						throw new InvalidOperationException(String.Format("A value for the '{0}' field must be specified for update and delete operations.", entityKey.Name));
				}
				else
				{
					// On insert, a field with a non-empty default fills a value that is missing,
					// null or DBNull.
					foreach (ApiFieldInfo property in this._entity.Fields)
					{
						if (property.HasDefault && !String.IsNullOrEmpty(property.DefaultValue))
						{
							if (!this.PendingValues.ContainsKey(property))
								this.PendingValues.Add(property, property.DefaultValue);
							else if (PendingValues[property] == null || PendingValues[property] == DBNull.Value)
								PendingValues[property] = property.DefaultValue;
						}
					}
				}

				// Insert maps to POST, Update to PATCH, and any other mode to DELETE.
				ApiRequestSettings transaction = new ApiRequestSettings(Mode == LoaderMode.Insert ? "POST" : Mode == LoaderMode.Update ? "PATCH" : "DELETE");
				if (Mode != LoaderMode.Insert && this._entity.Name == "ListMembers")
				{
					var keyValue = (string)this.PendingValues[entityKey];
					transaction.Tag = keyValue;

					// For ListMembers the key must hold at least two '$'-separated parts: the list
					// id first, then a unique email id. Tag keeps the original composite key.
					var keyValues = keyValue.Split('$');

					if (keyValues.Length < 2)
						throw new MailChimpException(string.Format("The property value '{0}' has not valid format.", keyValue), null);

					var emailHash = (ApiFieldInfo)this._entity.GetTable("EmailHash");
					var email = (ApiFieldInfo)this._entity.GetTable("Email");
					var listId = (ApiFieldInfo)this._entity.GetTable("ListId");

					// The key is then replaced by the member id, taken from EmailHash, else from
					// the MD5 of the lowercased Email, else looked up by GET.
					if (PendingValues.ContainsKey(emailHash) && !String.IsNullOrEmpty((string)PendingValues[emailHash]))
						PendingValues[entityKey] = (string)PendingValues[emailHash];
					else if (PendingValues.ContainsKey(email) && !String.IsNullOrEmpty((string)PendingValues[email]))
						PendingValues[entityKey] = ComputeMd5Hash(((string)PendingValues[email]).ToLowerInvariant());
					else
					{ 
						// For "abc$def" this requests lists/abc/members?unique_email_id=def; if no
						// member comes back, the key stays composite.
						var request = new ApiRequestSettings("GET");
						request.Uri.Append("lists/");
						request.Uri.AppendValue(keyValues[0], DbType.String, null);
						request.Uri.Append("/members?unique_email_id=");
						request.Uri.AppendValue(keyValues[1], DbType.String, null);

						var response = this.Client.ExecuteRequest(request, null);
						if (response["members"].Count() > 0)
							PendingValues[entityKey] = response["members"][0]["id"];
					}

					// listId
					if (!this.PendingValues.ContainsKey(listId))
						PendingValues.Add(listId, keyValues[0]);
					else
						PendingValues[listId] = keyValues[0];
				}
				
				//add condition properties to uri
				var fieldMap = ((ApiTableInfo)this._entity).BuildFieldMap();
				// Each mapped parent field adds "<parent api name>/<value>/" before the table
				// name, so it nests the resource path.
				foreach (var mapping in fieldMap)
				{
					var uriProp = this.PendingValues.FirstOrDefault(x => x.Key == mapping.Key);

					transaction.Uri.Append(mapping.Value.TableApiName);
					transaction.Uri.Append("/");
					transaction.Uri.AppendValue(uriProp.Value, DbType.String, null);
					transaction.Uri.Append("/");
				}

				transaction.Uri.Append(((ApiTableInfo)this._entity).TableApiName);
				if (Mode != LoaderMode.Insert)
				{
					transaction.Uri.Append("/");
					var value = this.PendingValues[entityKey];
					// Tables other than ListMembers use the plain key value as the tag.
					if (transaction.Tag == null) transaction.Tag = value;
					transaction.Uri.AppendValue(value, DbType.String, null);
				}
				if (Mode != LoaderMode.Delete)
				{
					// The body leaves out primary fields, the ListMembers EmailHash and any field
					// already placed in the URI; DELETE gets no body.
					var contentValues = this.PendingValues
						.Where(x => !x.Key.Primary
							&& !(this._entity.Name == "ListMembers" && x.Key.Name == "EmailHash")
							&& !fieldMap.Any(m => m.Key == x.Key))
						.Select(x => new KeyValuePair<ApiFieldInfo, SqlNode>((ApiFieldInfo)x.Key, new SqlConstant(x.Value)));
					RequestFactory.RequestCompiler.AppendGroupedValues(transaction, contentValues, null, Mode != LoaderMode.Insert);
				}
				this.Requests.Add(transaction);
			}

			// Reset on every call, so values never carry over to the next row.
			this.PendingValues = new Dictionary<ColumnMetadata, object>();
		}

		/// <summary>
		/// Returns lowercase hex, two characters per byte, so the 16-byte MD5 gives 32 characters;
		/// callers lowercase Email first.
		/// </summary>
		public static string ComputeMd5Hash(string input)
		{ 
			using (System.Security.Cryptography.MD5 md5Hash = System.Security.Cryptography.MD5.Create())
			{
				byte[] data = System.Text.Encoding.UTF8.GetBytes(input);
				byte[] hash = md5Hash.ComputeHash(data);

				System.Text.StringBuilder sBuilder = new System.Text.StringBuilder();

				for (int i = 0; i < hash.Length; i++)
					sBuilder.Append(hash[i].ToString("x2"));

				return sBuilder.ToString();
			}
		}
	}
}
