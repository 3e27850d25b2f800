/*
 * Builds the relative URI for a Marketo request from a SQL statement's column values. There is one
 * constructor per statement kind (select, insert, update, delete), plus a plain form that uses
 * only the entity name. Each constructor appends parts in a fixed order: a leading separator, the
 * custom-objects and parent-id prefix from AddWhereClauseIfNeed, the entity segment (either by
 * name, or by key plus id), the JSON suffix and, for select and delete, the parent filter pairs.
 * AddWhereClauseIfNeed stores parentFilter and AppendParentFilter reads it back, so they must run
 * in that order.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Devart.Data.Expressions;

namespace Devart.Data.Marketo
{
	internal class MarketoUriBuilder : QueryStringBuilder
	{
		private MarketoObject entity;
		/// <summary>
		/// Lazy query pairing the parent's filterable fields with their value nodes. It is null
		/// unless the entity has a parent, and it is evaluated only when AppendParentFilter
		/// enumerates it, so FindNodeExact runs at that point rather than at assignment.
		/// </summary>
		private IEnumerable<KeyValuePair<MarketoFieldMetadata, SqlNode>> parentFilter;
		/// <summary>
		/// Set to true by CreateParentUri and AddSubUriPathWithId whenever they write a key-plus-id
		/// segment instead of the bare source name.
		/// </summary>
		private bool contentOnly;

		public bool ContentOnly { get { return contentOnly; } set { contentOnly = value; } }

		public void WriteContentElement() { AppendText("content"); }

		/// <summary>
		/// Delete path: the key value is looked up only for SingleEntity objects, so every other
		/// kind gets the bare source name from AddSubUriPathWithId. The delete verb follows another
		/// separator unless the object is MultipleEntities.
		/// </summary>
		public MarketoUriBuilder(MarketoObject entity, ColumnValueCollector wrapper, SqlDelete sqlDelete, IParameterCollection parameters)
		{
			this.entity = entity;

			AppendPathSeparator();

			MarketoFieldMetadata mdPrimaryColumn = entity.FindKeyField();
			SqlNode nameParameter = null;
			if (mdPrimaryColumn != null && entity.FieldKind == AccessMode.SingleEntity)
				nameParameter = wrapper.FindNodeIgnoreCase(mdPrimaryColumn);

			AddWhereClauseIfNeed(entity, wrapper, parameters);
			AddSubUriPathWithId(entity, mdPrimaryColumn, nameParameter, parameters);

			if (entity.FieldKind != AccessMode.MultipleEntities)
			{
				AppendPathSeparator();
				AppendDeleteVerb();
			}

			AppendJsonSuffix();
			AppendParentFilter(parameters);
		}

		/// <summary>
		/// Appends nothing and leaves entity null.
		/// </summary>
		public MarketoUriBuilder()
		{
		}

		public MarketoUriBuilder(MarketoObject entity)
		{
			this.entity = entity;

			// Rejects objects that have a parent, because this form has no column values to supply
			// the parent id segment.
			if (!string.IsNullOrEmpty(entity.ParentName))
				throw new Exception("MarketoUri() Simple URI can't be used with depended entity");

			AppendPathSeparator();

			AppendText(entity.SourceName);

			AppendJsonSuffix();
		}

		/// <summary>
		/// Select path: for a labelled object, the parent is the labelled object and the link is
		/// the first field related to it, matched exactly. Otherwise the object is its own parent
		/// and its key field is matched ignoring case.
		/// </summary>
		public MarketoUriBuilder(MarketoObject entity, ColumnValueCollector wrapper, SqlSelect sqlSelect, IParameterCollection parameters)
		{
			this.entity = entity;

			AppendPathSeparator();

			MarketoObject parentEntity = null;
			SqlNode parentFkNameParameter = null;
			MarketoFieldMetadata parentFk = null;
			if (entity.HasLabel)
			{
				parentEntity = entity.GetContext().GetObject2(entity.Label);
				// First throws InvalidOperationException if no field relates to the labelled
				// parent.
				parentFk = System.Linq.Enumerable.First<MarketoFieldMetadata>(entity.GetFieldsByRelatedObject(parentEntity.Name));
				parentFkNameParameter = wrapper.FindNodeExact(parentFk);
			}
			else
			{
				parentEntity = entity;
				parentFk = entity.FindKeyField();
				// With no key field the node stays null, so CreateParentUri takes the name branch
				// before it would dereference parentFk.
				if (parentFk != null)
					parentFkNameParameter = wrapper.FindNodeIgnoreCase(parentFk);
			}

			AddWhereClauseIfNeed(entity, wrapper, parameters);
			CreateParentUri(parentEntity, parentFk, parentFkNameParameter, parameters);

			AppendJsonSuffix();
			AppendParentFilter(parameters);
		}

		/// <summary>
		/// Insert always addresses the collection by source name after any prefix, and appends no
		/// parent filter.
		/// </summary>
		public MarketoUriBuilder(MarketoObject entity, ColumnValueCollector wrapper, SqlInsert sqlInsert, IParameterCollection parameters)
		{
			this.entity = entity;

			AppendPathSeparator();

			AddWhereClauseIfNeed(entity, wrapper, parameters);
			AppendText(entity.SourceName);

			AppendJsonSuffix();
		}

		public MarketoUriBuilder(MarketoObject entity, ColumnValueCollector wrapper, SqlUpdate sqlUpdate, IParameterCollection parameters, MarketoUpdateMode queryType)
		{
			this.entity = entity;

			AppendPathSeparator();

			MarketoFieldMetadata mdPrimaryColumn = entity.FindKeyField();
			SqlNode nameParameter = null;
			if (mdPrimaryColumn != null)
				nameParameter = wrapper.FindNodeIgnoreCase(mdPrimaryColumn);

			AddWhereClauseIfNeed(entity, wrapper, parameters);

			// A mode not listed here writes no entity segment, leaving only the prefix and the
			// JSON suffix.
			switch (queryType)
			{
				case MarketoUpdateMode.CreateObj:
					AppendText(entity.SourceName);
					break;
				case MarketoUpdateMode.CreateSubObj:
					AddSubUriPathWithId(entity, mdPrimaryColumn, nameParameter, parameters);
					break;
				case MarketoUpdateMode.PopObjUri:
					AddSubUriPathWithId(entity, mdPrimaryColumn, nameParameter, parameters);
					AppendPathSeparator();
					AppendText("content");
					break;
			}

			AppendJsonSuffix();
		}

		/// <summary>
		/// Writes key plus id only when a value node exists, the object is not hidden, the link
		/// field is a primary or foreign key, and the object is synced; otherwise it writes the
		/// source name. Its entity parameter is the parent picked by the select constructor, not
		/// the field.
		/// </summary>
		private void CreateParentUri(MarketoObject entity, MarketoFieldMetadata parentFk, SqlNode parentFkParameter, IParameterCollection parameters)
		{
			if (parentFkParameter != null && !entity.IsHidden && (parentFk.IsPrimaryKey || parentFk.IsForeignKey) && entity.IsSynced)
			{
				AppendText(entity.SourceKey);
				AppendPathSeparator();
				AppendNode(parentFkParameter, parentFk, parameters);
				ContentOnly = true;
				return;
			}
			AppendText(entity.SourceName);
		}

		/// <summary>
		/// Needs a value node, a visible object and a non-empty SourceKey, so a hidden object
		/// always gets SourceName.
		/// </summary>
		private void AddSubUriPathWithId(MarketoObject entity, MarketoFieldMetadata mdPrimaryColumn, SqlNode nameParameter, IParameterCollection parameters)
		{
			if (nameParameter != null && !entity.IsHidden && !string.IsNullOrEmpty(entity.SourceKey))
			{
				AppendText(entity.SourceKey);
				AppendPathSeparator();
				AppendNode(nameParameter, mdPrimaryColumn, parameters);
				ContentOnly = true;
				return;
			}
			AppendText(entity.SourceName);
		}

		/// <summary>
		/// For each pair, writes the FilterName through AppendNamedValue with an empty value, then
		/// appends the node's value. Writes nothing when parentFilter is null.
		/// </summary>
		private void AppendParentFilter(IParameterCollection parameters)
		{
			if (parentFilter != null)
			{
				foreach (KeyValuePair<MarketoFieldMetadata, SqlNode> pair in parentFilter)
				{
					AppendNamedValue(pair.Key.FilterName, string.Empty);
					AppendNode(pair.Value, pair.Key, parameters);
				}
			}
		}

		/// <summary>
		/// Writes the prefix shared by all statement kinds: the custom-objects path for hidden
		/// objects, then, for a child object, the parent's SourceKey and first parent field value,
		/// each followed by a separator. Throws when any parent field is missing from the column
		/// values.
		/// </summary>
		private void AddWhereClauseIfNeed(MarketoObject entity, ColumnValueCollector wrapper, IParameterCollection parameters)
		{
			if (entity.IsHidden)
			{
				AppendCustomObjectsPath();
				AppendPathSeparator();
			}

			if (!string.IsNullOrEmpty(entity.ParentName))
			{
				IEnumerable<MarketoFieldMetadata> parentFields = entity.GetFieldsByRelatedObject(entity.ParentName);
				if (!wrapper.ContainsAllFields(parentFields))
					throw new Exception("CreateParentUri() Parent FK not set");

				// Fields without a FilterName are left out of the filter but still count in the
				// check above.
				this.parentFilter = parentFields
					.Where(field => !string.IsNullOrEmpty(field.FilterName))
					.Select(field => new { Key = field, Value = wrapper.FindNodeExact(field) })
					.Select(pair => new KeyValuePair<MarketoFieldMetadata, SqlNode>(pair.Key, pair.Value));
				MarketoObject parentEntity = entity.GetContext().GetObject2(entity.ParentName);
				AppendText(parentEntity.SourceKey);
				AppendPathSeparator();
				// Only the first parent field supplies the path id; other parent fields reach the
				// URI only through the filter pairs.
				MarketoFieldMetadata parentFk = System.Linq.Enumerable.First<MarketoFieldMetadata>(parentFields);
				SqlNode parentFkParameter = wrapper.FindNodeExact(parentFk);
				AppendNode(parentFkParameter, parentFk, parameters);
				AppendPathSeparator();
			}
		}
	}
}
