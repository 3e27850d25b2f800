/*
 * Extends the JSON template writer for Marketo objects. SQL expression nodes become literal text
 * or parameter placeholders. Array-column values are parsed as JSON objects, optionally merged
 * with a named structure type, and emitted as text. NullMode decides whether an empty object is
 * dropped.
 */
using System;
using Devart.Data.Expressions;
using Newtonsoft.Json.Linq;

namespace Devart.Data.Marketo
{
	internal class MarketoJsonWriter : JsonTemplateWriter
	{
		private MarketoObject m_object;

		public MarketoJsonWriter(MarketoObject a_object, JsonMode a_mode)
		{
			m_object = a_object;
			NullMode = a_mode;
		}

		public JsonMode NullMode { get; private set; }

		public void AppendParameter(SqlParameter a_sqlparam, ColumnDefinition a_column, IParameterCollection a_fields)
		{
			// The parameter's index by name in the field collection becomes the placeholder
			// position.
			int word = a_fields.IndexOf(a_sqlparam.Name);
			AddPlaceholder(word, a_column, null);
		}

		public void AppendConstant(SqlConstant a_sqlconst)
		{
			// The constant's text is appended as is, with no JSON quoting.
			AppendText(a_sqlconst.Value.ToString());
		}

		public void AppendNode(SqlNode a_node, ColumnDefinition a_column, IParameterCollection a_fields)
		{
			switch (a_node.Type)
			{
				case SqlNodeType.Constant:
					this.AppendConstant(a_node as SqlConstant);
					return;
				case SqlNodeType.Parameter:
					this.AppendParameter(a_node as SqlParameter, a_column, a_fields);
					return;
			}
			throw new NotImplementedException("Append(SqlNode) only for SqlConstant and SqlParameter");
		}

		protected override string FormatArrayPlaceholder(ArrayPlaceholder a_wordoffsetattr, object a_value)
		{
			// Unlike the base writer, which yields "[]", empty input yields null here; in Empty
			// mode an empty object {} does as well.
			if (a_value is DBNull || String.IsNullOrEmpty(a_value as string)) return null;

			MarketoFieldMetadata attr = a_wordoffsetattr.Descriptor as MarketoFieldMetadata;

			JObject namedvaluepairs = null;

			try
			{
				namedvaluepairs = JObject.Parse((string)a_value);
				if (this.NullMode == JsonMode.Empty && namedvaluepairs.Count == 0) return null;

				// The structure is looked up by StructureType through the object's context before
				// merging.
				if (String.IsNullOrEmpty(attr.StructureType) == false)
				{
					MarketoObject structure = m_object.GetContext().GetObject2(attr.StructureType);

					namedvaluepairs = JsonStructureMerger.MergeStructure(namedvaluepairs, structure);
				}
			}
			catch (Exception)
			{
				throw new FormatException(string.Format(Strings.ExcJsonFormat, attr.Name));
			}

			// This check runs only after a successful parse, so a non-array field throws
			// NotImplementedException rather than FormatException.
			if (false == attr.IsArrayType) throw new NotImplementedException("Wrong combination field - placeholder");

			return namedvaluepairs.ToString();
		}

	}
}
