/*
 * Builds the text labels placed at the bottom-right of an operation shape that name the table and
 * index it uses, and shortens them when they do not fit. Build turns one object type into a single
 * label (table or index) or into two (table at the given offset, index at offset plus increment).
 * Each label's text joins the parts as "schema.name alias" and leaves out any that are missing.
 * FormatText measures that text against a width; when it would be cut, it replaces the text with
 * GetReducedText, which trims each part on its own and marks trimmed parts with "...]".
 */
using System;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using Devart.Diagram;
using Devart.SytaTor.SqlServer.Profiler.Models;

namespace Devart.SytaTor.SqlServer.Profiler
{
    internal class ObjectTypeCommentModel:OperationTextCommentModel
    {
        #region Fields
        /// <summary>
        /// A null schema or alias is stored as an empty string so GetReducedText can read its
        /// length; the displayed text is composed from the original nulls.
        /// </summary>
        private string schema;
        private string subject;
        private string alias;
        #endregion

        #region Constructors

        private ObjectTypeCommentModel(OperationModel holderModel, int offset, string schema, string subject, string alias = null) :
            base(holderModel, ShapeAlignStyle.BottomRight, offset)
        {
            this.schema = schema == null ? String.Empty : schema;
            this.subject = subject;
            this.alias = alias == null ? String.Empty : alias;
            if (schema == null)
            {
                if (alias == null)
                    Text = subject;
                else
                    Text = String.Format("{0} {1}", subject, alias);
            }
            else
            {
                if (alias == null)
                    Text = String.Format("{0}.{1}", schema, subject);
                else
                    Text = String.Format("{0}.{1} {2}", schema, subject, alias);
            }
        }
        #endregion

        #region Static
        
        /// <summary>
        /// Empty strings count as absent. With no table, the result is one label holding the index
        /// name. With no index, it is one table label with schema and alias when present. With
        /// both, it is a table label at offset and an index label without schema or alias at offset
        /// + increment.
        /// </summary>
        public static ObjectTypeCommentModel[] Build(OperationModel holder, Models.ObjectType objectType, int offset, int increment)
        {
            ObjectTypeCommentModel[] result;
            if (String.IsNullOrEmpty(objectType.Table))
                result = new ObjectTypeCommentModel[] {	new ObjectTypeCommentModel(holder, offset, null, objectType.Index, null)	};
            else if (String.IsNullOrEmpty(objectType.Index))
            {
                if (String.IsNullOrEmpty(objectType.Alias))
                    result = new ObjectTypeCommentModel[] { new ObjectTypeCommentModel(holder, offset, String.IsNullOrEmpty(objectType.Schema) ? null : objectType.Schema, objectType.Table, null) };
                else
                    result = new ObjectTypeCommentModel[] { new ObjectTypeCommentModel(holder, offset, String.IsNullOrEmpty(objectType.Schema) ? null : objectType.Schema, objectType.Table, objectType.Alias) };
            }
            else
            {
                if (String.IsNullOrEmpty(objectType.Schema))
                {
                    if (String.IsNullOrEmpty(objectType.Alias))
                        result = new ObjectTypeCommentModel[] {	
                        new ObjectTypeCommentModel(holder, offset, null, objectType.Table, null),
                        new ObjectTypeCommentModel(holder, offset + increment, null, objectType.Index, null)	
                    };
                    else
                        result = new ObjectTypeCommentModel[] {	
                        new ObjectTypeCommentModel(holder, offset, null, objectType.Table, objectType.Alias),
                        new ObjectTypeCommentModel(holder, offset + increment, null, objectType.Index, null)	
                    };
                }
                else
                {
                    if (String.IsNullOrEmpty(objectType.Alias))
                        result = new ObjectTypeCommentModel[] {	
                        new ObjectTypeCommentModel(holder, offset, objectType.Schema, objectType.Table, null),
                        new ObjectTypeCommentModel(holder, offset + increment, null, objectType.Index, null)	
                    };
                    else
                        result = new ObjectTypeCommentModel[] {	
                        new ObjectTypeCommentModel(holder, offset, objectType.Schema, objectType.Table, objectType.Alias),
                        new ObjectTypeCommentModel(holder, offset + increment, null, objectType.Index, null)	
                    };
                }
            }
            return result;
        }
        #endregion

        #region Properties

        /// <summary>
        /// Set once FormatText has shortened the text and never cleared.
        /// </summary>
        public bool TextFormatted { get; private set; }
        #endregion

        #region Methods

        public void FormatText(int width)
        {
            // Copied because MeasureText with ModifyString writes the ellipsis-shortened result
            // into the string it receives, which must not be Text's own instance.
            string text = String.Copy(Text);
            TextRenderer.MeasureText(text, Font, new Size(width, Font.Height), TextFormatFlags.ModifyString | TextFormatFlags.EndEllipsis);
            // The first '\0' marks where the shortened text ends, and its index is taken as the
            // number of characters that fit. A result of -1 means the whole text fit, and nothing
            // changes.
            int maximum = text.IndexOf('\0');
            if (maximum > 0)
            {
                TextFormatted = true;
                Text = GetReducedText(maximum, schema, subject, alias); ;
            }
        }
        #endregion

        #region Private
        /// <summary>
        /// Works within freeSpace characters. Each length counts its separator (the dot after the
        /// schema, the space before the alias), and each failed size reserves room for a "...]"
        /// marker once that part is cut. Each pass removes one character: subject and schema
        /// alternate while both exceed 4, then the alias is cut. Names of 5 characters or fewer are
        /// never cut. Example: "dbo", "VeryLongTableName", no alias, 12: the subject shrinks to 4
        /// because 4 + 4 &lt;= 12 - 4, giving "dbo.Very...]".
        /// </summary>
        private string GetReducedText(int freeSpace, string schema, string subject2, string alias)
        {
            int schemaLength = schema.Length;
            int failedSchemaSize = 0;
            bool canReduceSchema = schema.Length > 5;
            int subjectSize = subject2.Length;
            bool canReduceSubject = subject2.Length > 5;
            int failedSubjectSize = 0;
            int aliasLength = alias.Length;
            int failedAliasSize = 0;
            bool canReduceAlias = alias.Length > 5;
            
            // The subject is cut first unless the schema can be cut.
            bool subjectFirstReduce = !canReduceSchema || schemaLength == 0;

            if (schemaLength > 0 && subjectSize > 0)
                ++schemaLength;
            if (subjectSize > 0 && aliasLength > 0)
                ++subjectSize;

            do
            {
                if (canReduceSubject & subjectFirstReduce && subjectSize > 4)
                {
                    --subjectSize;
                    // 5 reserves the marker plus the space when an alias follows; 4 reserves the
                    // marker alone.
                    failedSubjectSize = aliasLength > 0 ? 5 : 4;
                    if (canReduceSchema && schemaLength > 4)
                        subjectFirstReduce = !subjectFirstReduce;
                }
                else if (canReduceSchema && schemaLength > 4)
                {
                    --schemaLength;
                    failedSchemaSize = 5;
                    if (canReduceSubject && subjectSize > 4)
                        subjectFirstReduce = !subjectFirstReduce;
                }
                else if (canReduceAlias && aliasLength > 4)
                {
                    --aliasLength;
                    failedAliasSize = 4;
                }
                else if (schemaLength > 0 && aliasLength > 0)
                {
                    // Drops the schema and gives its room, reserve included, to the alias. If that
                    // is more than the alias needs, the alias is shown whole and the subject is
                    // restored to full length plus its space, so cutting restarts on the subject.
                    aliasLength += schemaLength + failedSchemaSize;
                    schemaLength = failedSchemaSize = 0;
                    if (aliasLength > alias.Length)
                    {
                        aliasLength = alias.Length;
                        subjectSize = subject2.Length + 1;
                        failedSubjectSize = 0;
                        subjectFirstReduce = canReduceSubject;
                    }
                }
                else if (subjectSize > 0 && aliasLength > 0)
                {
                    // Last resort: the subject is dropped and its room goes to the alias, capped
                    // at the alias length.
                    aliasLength += subjectSize + failedSubjectSize;
                    subjectSize = failedSubjectSize = 0;
                    if (aliasLength > alias.Length)
                        aliasLength = alias.Length;
                }
                else
                    break;
            } while (schemaLength + subjectSize + aliasLength >
              freeSpace - (failedSchemaSize + failedSubjectSize + failedAliasSize));

            // Rebuilds the text from the computed lengths; each part is either whole or its first
            // characters followed by "...]".
            var builder = new StringBuilder();

            if (schemaLength > 0)
            {
                if (schemaLength >= schema.Length)
                    builder.Append(schema);
                else
                {
                    for (int i = 0; i < schemaLength; ++i)
                        builder.Append(schema[i]);
                    builder.Append('.').Append('.').Append('.').Append(']');
                }
                builder.Append('.');
            }
            if (subjectSize > 0)
            {
                if (subjectSize >= subject2.Length)
                    builder.Append(subject2);
                else
                {
                    for (int i = 0; i < subjectSize; ++i)
                        builder.Append(subject2[i]);
                    builder.Append('.').Append('.').Append('.').Append(']');
                }
                if (aliasLength > 0)
                    builder.Append(' ');
            }
            // With no alias both lengths are zero, so an empty string is appended.
            if (aliasLength == alias.Length)
                builder.Append(alias);
            else
            {
                for (int i = 0; i < aliasLength; ++i)
                    builder.Append(alias[i]);
                builder.Append('.').Append('.').Append('.').Append(']');
            }
            
            return builder.ToString();
        }
        #endregion
    }
}
