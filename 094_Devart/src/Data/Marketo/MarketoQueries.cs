/*
 * Builds HTTP request bodies for Marketo write commands from SQL insert and update statements.
 * MarketoInsertQuery writes a JSON envelope whose header picks an action from Mode, then fills its
 * input array with records rendered by a writer whose template is laid out once in the
 * constructor, with placeholders bound to parameter indexes. MarketoStandardQuery instead turns
 * column values into form fields plus an optional content payload and wraps them in a multipart
 * body. That body's boundary is a per-instance GUID, which GetMethodName also reports. Batch
 * output exists only on the JSON path.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using Devart.Data.Expressions;
namespace Devart.Data.Marketo
{
	internal class MarketoInsertQuery : MarketoCommandBase
	{
		/// <summary>
		/// Request text under construction; each stream call replaces it with a new builder, so
		/// nothing from an earlier call is carried over.
		/// </summary>
		private StringBuilder emo;
		/// <summary>
		/// Record template built against Mode; ConfigureWriter fills it once, and every later
		/// render reuses it.
		/// </summary>
		private MarketoJsonWriter emn;
		/// <summary>
		/// Opens the JSON object, writes the action for Mode and leaves the input array open for
		/// AppendFooter to close; for example, Upsert on Leads gives
		/// {"action":"createOrUpdate","lookupField":"id","input":[ .
		/// </summary>
		private void AppendHeader(StringBuilder builder)
		{
			bool isLeads = GetObject().Name == "Leads";
			builder.Append('{');
			switch (this.Mode)
			{
				case JsonMode.InsertOnly:
					builder.AppendFormat("\"{0}\":\"{1}\"", "action", "createOnly");
					break;
				// Empty mode writes updateOnly; Leads are matched through lookupField id, other
				// objects through dedupeBy idField.
				case JsonMode.Empty:
				{
					builder.AppendFormat("\"{0}\":\"{1}\"", "action", "updateOnly");
					builder.Append(',');
					if (isLeads)
						builder.AppendFormat("\"{0}\":\"{1}\"", "lookupField", "id");
					else
						builder.AppendFormat("\"{0}\":\"{1}\"", "dedupeBy", "idField");
					break;
				}
				case JsonMode.Upsert:
				{
					builder.AppendFormat("\"{0}\":\"{1}\"", "action", "createOrUpdate");
					if (isLeads)
					{
						builder.Append(',');
						builder.AppendFormat("\"{0}\":\"{1}\"", "lookupField", "id");
					}
					break;
				}
			}
			// This comma is appended after the switch whatever case ran.
			builder.Append(',');
			builder.Append("\"input\":[");
		}
		public MarketoInsertQuery(MarketoObject context, SqlUpdate update, IParameterCollection parameters, MarketoUpdateMode connection) : base(context, update, parameters, connection)
		{
			emo = new StringBuilder();
			emn = new MarketoJsonWriter(context, Mode);
			// Parameter indexes are resolved here against the constructor's collection, so later
			// calls must supply values in the same positions.
			ConfigureWriter(parameters);
		}
		public MarketoInsertQuery(MarketoObject context, SqlInsert insert, IParameterCollection parameters, bool bulk = false) : base(context, insert, parameters, bulk)
		{
			emo = new StringBuilder();
			emn = new MarketoJsonWriter(context, Mode);
			ConfigureWriter(parameters);
		}
		public override Stream GetRequestStream(IParameterCollection parameters)
		{
			emo = new StringBuilder();
			AppendHeader(emo);
			// Exactly one record is rendered, so the input array holds a single element.
			emo.Append((string)emn.Render(parameters));
			AppendFooter(emo);
			string request = emo.ToString();
			return new MemoryStream(RequestBody.Utf8.GetBytes(request));
		}
		public override Stream GetBatchStream(IReadOnlyParameterCollection source, out int count)
		{
			emo = new StringBuilder();
			count = 0;
			AppendHeader(emo);
			// Each pass renders one record from source, with a separating comma before every
			// record after the first, while source.IsReadOnly() returns true.
			while (source.IsReadOnly())
			{
				if (count > 0)
					emo.Append(',');
				emo.Append((string)emn.Render(source));
				count++;
				// Caps the batch at GetObject().Priority records; with Priority 300 the loop stops
				// after the 300th record, and with Priority 0 it stops after the first, since
				// count is already 1.
				if (count >= GetObject().Priority)
					break;
			}
			AppendFooter(emo);
			string request = emo.ToString();
			return new MemoryStream(RequestBody.Utf8.GetBytes(request));
		}
		private void AppendFooter(StringBuilder builder)
		{
			builder.Append("]}");
		}
		/// <summary>
		/// Complex columns come first, grouped by ParentName into nested objects, then flat
		/// columns; VirtualFK columns are left out of both passes.
		/// </summary>
		private void ConfigureWriter(IParameterCollection parameters)
		{
			emn.WriteStartObject();
			foreach (var group in
				from i in columnValues
				where !i.Key.VirtualFK && i.Key.IsComplex
				group i by i.Key.ParentName
				into j
				select j)
			{
				emn.WritePropertyName(group.Key);
				emn.WriteStartObject();
				foreach (var entry in group)
				{
					int index = parameters.IndexOf((entry.Value as SqlParameter).Name);
					// Empty mode names the property from ApiUpdateName and adds a placeholder;
					// other modes use WriteRecordField with ApiInsertName, each falling back to
					// ApiName.
					if (Mode == JsonMode.Empty)
					{
						emn.WritePropertyName(entry.Key.ApiUpdateName ?? entry.Key.ApiName);
						emn.AddPlaceholder(index, entry.Key);
					}
					else
						emn.WriteRecordField(index, entry.Key, entry.Key.ApiInsertName ?? entry.Key.ApiName);
				}
				emn.WriteEndObject();
			}
			foreach (var entry in from i in columnValues where !i.Key.VirtualFK && !i.Key.IsComplex select i)
			{
				MarketoFieldMetadata field = entry.Key;
				int index = parameters.IndexOf((entry.Value as SqlParameter).Name);
				// Array fields take their name by the same mode rule but get an array placeholder
				// typed by StructureType.
				if (field.IsArrayType)
				{
					emn.WritePropertyName((Mode != JsonMode.Empty) ? field.ApiInsertName ?? field.ApiName : field.ApiUpdateName ?? field.ApiName);
					emn.AddArrayPlaceholder(index, field, field.StructureType);
					continue;
				}
				if (Mode == JsonMode.Empty)
				{
					emn.WritePropertyName(field.ApiUpdateName ?? field.ApiName);
					emn.AddPlaceholder(index, field);
				}
				else
					emn.WriteRecordField(index, field, field.ApiInsertName ?? field.ApiName);
			}
			emn.WriteEndObject();
		}
		public override MarketoBatchMode ResultMode
		{
			get { return MarketoBatchMode.UpperMarketoId; }
		}
		public override string GetMethodName()
		{
			return ColumnPairWrapper.JsonContentType;
		}
	}
	internal class MarketoStandardQuery : MarketoCommandBase
	{
		/// <summary>
		/// Multipart boundary of 32 hex digits from a GUID in "N" format, fixed for the life of the
		/// instance.
		/// </summary>
		private string emu;
		/// <summary>
		/// Walks the columns in order and skips VirtualFK ones; content columns go to the out
		/// parameters instead of the field list, and complex columns are deferred with their
		/// position; mimeType stays text/html unless a mimeType column sets it.
		/// </summary>
		private List<KeyValuePair<string, string>> CollectFormFields(IParameterCollection parameters, out byte[] content, out string contentField, out string fileName, out string mimeType)
		{
			var fields = new List<KeyValuePair<string, string>>();
			var complexFields = new List<KeyValuePair<int, MarketoFieldMetadata>>();
			content = null;
			contentField = null;
			fileName = null;
			mimeType = "text/html";
			for (int position = 0; position < columnValues.Count; position++)
			{
				var entry = columnValues[position];
				var field = entry.Key;
				int index = parameters.IndexOf((columnValues[position].Value as SqlParameter).Name);
				if (!field.VirtualFK)
				{
					if (field.IsComplex)
					{
						complexFields.Add(new KeyValuePair<int, MarketoFieldMetadata>(position, field));
						continue;
					}
					var fieldName = field.ApiInsertName ?? field.ApiName;
					switch (field.NativeType)
					{
						case MarketoNativeType.BinaryContent:
							// Binary content accepts either a base64 string or a byte array.
							if (parameters[index].Value is string)
								content = Convert.FromBase64String((string)parameters[index].Value);
							else
								content = (byte[])parameters[index].Value;
							contentField = fieldName;
							continue;
						case MarketoNativeType.StringContent:
							// A null or DBNull value leaves content null but still records
							// contentField.
							if (parameters[index].Value != null && parameters[index].Value != DBNull.Value)
								content = Encoding.UTF8.GetBytes(parameters[index].Value as string);
							contentField = fieldName;
							continue;
					}
					switch (fieldName)
					{
						// The name column sets fileName and then falls through to be added as an
						// ordinary field too; a null name throws.
						case "name":
						{
							var nameValue = parameters[index].Value;
							if (nameValue == null)
								throw new MarketoException(Strings.MarketoNameCantBeNull);
							fileName = nameValue.ToString();
							break;
						}
						case "mimeType":
						{
							var mimeTypeValue = parameters[index].Value;
							mimeType = mimeTypeValue.ToString();
							break;
						}
					}
					string value = parameters[index].Value != null ? parameters[index].Value.ToString() : string.Empty;
					fields.Add(new KeyValuePair<string, string>(fieldName, value));
				}
			}
			// Each ParentName group becomes one form field holding a JSON object of its members.
			foreach (var group in from i in complexFields group i by i.Value.ParentName into j select j)
			{
				var json = new Newtonsoft.Json.Linq.n();
				foreach (var item in group)
				{
					((Newtonsoft.Json.Linq.JObject)json).Add(new Newtonsoft.Json.Linq.JProperty(item.Value.ApiInsertName ?? item.Value.ApiName, parameters[item.Key].Value));
				}
				// Line breaks are stripped so the JSON value sits on one line.
				var text = json.ToString().Replace("\n", string.Empty).Replace("\r", string.Empty);
				fields.Add(new KeyValuePair<string, string>(group.Key, text));
			}
			return fields;
		}
		public MarketoStandardQuery(MarketoObject context, SqlUpdate update, IParameterCollection parameters, MarketoUpdateMode connection) : base(context, update, parameters, connection)
		{
			emu = Guid.NewGuid().ToString("N");
		}
		public MarketoStandardQuery(MarketoObject context, SqlInsert insert, IParameterCollection parameters) : base(context, insert, parameters, false)
		{
			emu = Guid.NewGuid().ToString("N");
		}
		public override Stream GetRequestStream(IParameterCollection parameters)
		{
			byte[] binaryContent;
			string contentField;
			string fileName;
			string mimeType;
			var request = CollectFormFields(parameters, out binaryContent, out contentField, out fileName, out mimeType);
			if (GetObject().Name == "Files")
			{
				int folderPropertyIndex = -1;
				folderPropertyIndex = request.FindIndex(p => p.Key == "folder");
				if (folderPropertyIndex >= 0)
				{
					var savedFolder = request[folderPropertyIndex];
					// Every closing brace is replaced, so {"id":5} becomes {"id":5,
					// "type":"Folder"}.
					string value = savedFolder.Value.Replace("}", ", \"type\":\"Folder\"}");
					request[folderPropertyIndex] = new KeyValuePair<string, string>(request[folderPropertyIndex].Key, value);
				}
			}
			return new MarketoMultipartContent(binaryContent, contentField, fileName, emu, request, mimeType);
		}
		public override Stream GetBatchStream(IReadOnlyParameterCollection source, out int count)
		{
			// Multipart requests carry one record only, so bulk use throws.
			throw new NotImplementedException("form/data query does not support bulk operation");
		}
		public override string GetHttpMethod()
		{
			return "POST";
		}
		public override string GetMethodName()
		{
			// This boundary must match the one passed to MarketoMultipartContent in
			// GetRequestStream, and both come from emu.
			return string.Format("multipart/form-data; boundary={0}", emu);
		}
		public override MarketoBatchMode ResultMode
		{
			get { return MarketoBatchMode.MarketoDateTime; }
		}
	}
}
