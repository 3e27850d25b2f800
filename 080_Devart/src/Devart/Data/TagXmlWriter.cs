/*
 * Builds indented XML text by appending literal markup and registering placeholder nodes through
 * the inherited ParameterCollection2 members, then turns each node into XML in RenderPlaceholder,
 * reading its value from an IParameterCollection at render time. Callers drive writing through a
 * state machine: start an element, add attributes, close the header, add content or nested
 * elements, then EndTag. A stack of open tag names, each paired with the state that was current
 * before it opened, lets EndTag restore the enclosing state. _padLength tracks indentation in
 * steps of two spaces and is shared by the start and end methods and by nodes that capture an
 * indent when they are added.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;

namespace Devart.Data
{
    internal class TagXmlWriter : ParameterCollection2
    {
        /// <summary>
        /// Current writer state; every public write method checks it and throws
        /// InvalidOperationException when the call is out of order.
        /// </summary>
        private WriterState _state;
        /// <summary>
        /// Open tags in nesting order; each entry holds the qualified tag name and the state to
        /// return to when that tag is ended.
        /// </summary>
        private List<KeyValuePair<string, WriterState>> _tagsListStack;
        /// <summary>
        /// Starts at -2 so the first WriteStartElement raises it to 0, leaving a top-level element
        /// unindented; each nested level adds two spaces.
        /// </summary>
        private int _padLength = -2;

        public TagXmlWriter() : base()
        {
            _state = WriterState.Idle;
            _tagsListStack = new List<KeyValuePair<string, WriterState>>();
        }

        #region Overrides

        protected override string FormatValue(object value, DbType dbType, ColumnMetadata field)
        {
            // Every value this writer emits, whether attribute, element text or rendered
            // placeholder, is first formatted by the base class and then passed through
            // ToXmlSafeString.
            return DataUtilities.ToXmlSafeString(base.FormatValue(value, dbType, field), true);
        }

        /// <summary>
        /// Dispatches on the runtime type of the placeholder. TypedElementValue derives from
        /// ElementValue, so it must be tested first or the ElementValue branch would take it; types
        /// not matched here fall through to the base implementation.
        /// </summary>
        protected override string RenderPlaceholder(ParameterPlaceholder valuesObject, IParameterCollection values)
        {
            if (valuesObject is XmlElement2)
                return RenderElement((XmlElement2)valuesObject, values, "");

            if (valuesObject is TypedElementValue)
            {
                TypedElementValue tagToken = (TypedElementValue)valuesObject;

                // The first two strings use ValueDbType, while the third is formatted with the
                // placeholder's own metadata DbType, so all three comparisons below are between
                // formatted strings.
                string valueFieldValue = FormatValue(values[tagToken.ValueOrdinal].Value, tagToken.ValueDbType, tagToken.GetMetadata());
                string valueValue = FormatValue(tagToken.CustomValue, tagToken.ValueDbType, tagToken.GetMetadata());
                string valueObjectValue = FormatValue(values[valuesObject.GetPosition()].Value, valuesObject.GetMetadata().DbType, valuesObject.GetMetadata());

                // Without InvertMatch, the element renders when the value at ValueOrdinal equals
                // CustomValue and, if UseCustomValue is set, CompareValue equals this
                // placeholder's formatted value. With InvertMatch it renders when either
                // comparison fails. Example: InvertMatch false, UseCustomValue false, both
                // formatted as "A" gives a match and goes to RenderValueElement.
                if (((!tagToken.InvertMatch) && (string.Equals(valueFieldValue, valueValue))
                    && ((!tagToken.UseCustomValue) || (object.Equals(tagToken.CompareValue, valueObjectValue))))
                    || (tagToken.InvertMatch) && ((!string.Equals(valueFieldValue, valueValue))
                    || ((tagToken.UseCustomValue) && (!object.Equals(tagToken.CompareValue, valueObjectValue)))))
                    return RenderValueElement(tagToken, values);

                // With no match, WritesXsiType decides whether the element is still written from
                // the placeholder's own default value or left out as an empty string.
                if (tagToken.WritesXsiType)
                {
                    if ((tagToken.GetValue() == null) || (tagToken.GetValue() is DBNull))
                        return string.Format("<{0} xsi:nil=\"true\" />", tagToken.GetElementName());
                    else
                        return string.Format("<{0} xsi:type=\"{1}\">{2}</{0}>", tagToken.GetElementName(),
                            GetXsdType(valuesObject.GetMetadata()), FormatValue(tagToken.GetValue(),
                            valuesObject.GetMetadata().DbType, valuesObject.GetMetadata()));
                }
                else
                    return "";
            }

            if (valuesObject is ElementValue)
                return RenderValueElement((ElementValue)valuesObject, values);

            // The embedded writer renders against the same value collection, and its result is
            // converted with ToString.
            if (valuesObject is EmbeddedWriterNode)
                return ((EmbeddedWriterNode)valuesObject).GetWriter().GetValue(values).ToString();

            if (valuesObject is ColumnValueNode)
            {
                // Only a null reference suppresses the element; DBNull is not tested here and goes
                // on to formatting.
                if (values[valuesObject.GetPosition()].Value == null)
                    return "";

                var token = ((ColumnValueNode)valuesObject);

                string value = FormatValue(values[token.GetPosition()].Value, values[token.GetPosition()].DbType, token.GetMetadata());
                // An array of n nulls mapped to " " and joined yields n spaces, so an indent of 2
                // produces four leading spaces; the element ends with a newline.
                string part1 = string.Format("{3}<{0}>{1}</{0}>{2}", token.GetColumnName(),
                    value, Environment.NewLine,
                    String.Join("", Enumerable.Select(new string[token.GetIndent() + 2], (s) => (" ")).ToArray()));

                return part1;
            }

            if (valuesObject is RenderableNode)
                return ((RenderableNode)valuesObject).RenderContent(values);

            if (valuesObject is ElementGroup)
                return ((ElementGroup)valuesObject).RenderGroup(values);

            return base.RenderPlaceholder(valuesObject, values);
        }

        /// <summary>
        /// Takes the value at the placeholder's position, falling back to the placeholder's default
        /// when that is null or DBNull. If both are empty it writes an xsi:nil element; otherwise
        /// it writes the formatted value with an xsi:type from GetXsdType, e.g. an Int32 field
        /// named Qty gives &lt;Qty xsi:type="xsd:integer"&gt;…&lt;/Qty&gt;.
        /// </summary>
        protected virtual string RenderValueElement(ElementValue valuesObject, IParameterCollection values)
        {
            object fieldValue = values[valuesObject.GetPosition()].Value;
            if ((fieldValue == null) || (fieldValue is DBNull))
                fieldValue = valuesObject.GetValue();

            if ((fieldValue == null) || (fieldValue is DBNull))
                return string.Format("<{0} xsi:nil=\"true\" />", valuesObject.GetElementName());
            else
                return string.Format("<{0} xsi:type=\"{1}\">{2}</{0}>", valuesObject.GetElementName(),
                    GetXsdType(valuesObject.GetMetadata()), FormatValue(fieldValue, valuesObject.GetMetadata().DbType, valuesObject.GetMetadata()));
        }

        /// <summary>
        /// Renders an XmlElement2 tree recursively; s is the indentation prefix and grows by two
        /// spaces per level.
        /// </summary>
        protected virtual string RenderElement(XmlElement2 valuesObject, IParameterCollection values, string s = "")
        {
            // A subtree with no values anywhere produces no output at all.
            if (IsEmptyElement(valuesObject, values))
                return "";

            StringBuilder builder = new StringBuilder();

            builder.Append(s + "<");
            if (!string.IsNullOrEmpty(valuesObject.TagPrefix))
                builder.Append(valuesObject.TagPrefix + ":");
            builder.Append(valuesObject.TagName);

            foreach (ElementAttribute attr in valuesObject.Attributes)
            {
                // Attribute values fall back to DefaultValue when null or DBNull; the attribute is
                // dropped only when that fallback is null as well.
                object fieldValue = values[attr.Index].Value;
                if ((fieldValue == null) || (fieldValue is DBNull))
                    fieldValue = attr.DefaultValue;

                if (fieldValue != null)
                    builder.AppendFormat(" {0}=\"{1}\"", attr.Name, FormatValue(fieldValue, attr.MetadataField.DbType, attr.MetadataField));
            }

            // Static attributes are written on every rendered element, formatted with no metadata.
            foreach (StaticAttribute attr in valuesObject.StaticAttributes)
            {
                builder.AppendFormat(" {0}=\"{1}\"", attr.GetName(), FormatValue(attr.GetValue(), attr.GetDbType(), null));
            }

            // Self-closing form is used only when the element has no value position and every
            // child is empty; an element bound to a position always gets an open and close tag.
            if ((valuesObject.GetPosition() == -1) && (valuesObject.Nodes.Count(new Func<XmlElement2, bool>((tag => !IsEmptyElement(tag, values)))) == 0))
            {
                builder.AppendLine(" />");
                return builder.ToString();
            }
            else
                builder.Append(" >");

            // A bound element puts its formatted value directly after the opening tag; an unbound
            // one breaks the line so children start on their own lines.
            if (valuesObject.GetPosition() >= 0)
            {
                object fieldValue = values[valuesObject.GetPosition()].Value;
                if ((fieldValue == null) || (fieldValue is DBNull))
                    fieldValue = valuesObject.GetValue();

                builder.Append(FormatValue(fieldValue, valuesObject.GetMetadata().DbType, valuesObject.GetMetadata()));
            }
            else
                builder.Append(Environment.NewLine);

            foreach (XmlElement2 node in valuesObject.Nodes)
            {
                // Children are rendered two spaces deeper; s is appended after each child, so
                // after the last one it indents the closing tag.
                string res = RenderElement(node, values, s + "  ");
                if (!string.IsNullOrEmpty(res))
                    builder.Append(res);
                builder.Append(s);
            }

            builder.Append("</");
            if (!string.IsNullOrEmpty(valuesObject.TagPrefix))
                builder.Append(valuesObject.TagPrefix + ":");
            builder.Append(valuesObject.TagName);

            builder.AppendLine(">");

            return builder.ToString();
        }

        /// <summary>
        /// An element counts as non-empty if its own bound value, any attribute value or any child
        /// subtree is not null. DBNull counts as present here, and default values are not
        /// consulted.
        /// </summary>
        protected virtual bool IsEmptyElement(XmlElement2 valuesObject, IParameterCollection values)
        {
            if ((valuesObject.GetPosition() != -1) && (values[valuesObject.GetPosition()].Value != null))
                return false;

            if (valuesObject.Attributes.Any(new Func<ElementAttribute, bool>((item => !(values[item.Index].Value == null)))))
                return false;

            if (valuesObject.Nodes.Any(new Func<XmlElement2, bool>((item => !IsEmptyElement(item, values)))))
                return false;

            return true;
        }

        /// <summary>
        /// Maps the field's DbType to the XML Schema type name written in xsi:type. DbType values
        /// not listed, such as Currency, VarNumeric and DateTimeOffset, fall to xsd:string.
        /// </summary>
        protected virtual string GetXsdType(ColumnMetadata field)
        {
            switch (field.DbType)
            {
                case DbType.AnsiString:
                case DbType.Guid:
                case DbType.Object:
                case DbType.String:
                case DbType.AnsiStringFixedLength:
                case DbType.StringFixedLength:
                case DbType.Xml:
                    return "xsd:string";
                case DbType.Boolean:
                    return "xsd:boolean";
                case DbType.Decimal:
                    return "xsd:decimal";
                case DbType.Single:
                    return "xsd:float";
                case DbType.Double:
                    return "xsd:double";
                case DbType.Date:
                    return "xsd:date";
                case DbType.DateTime:
                case DbType.DateTime2:
                    return "xsd:dateTime";
                case DbType.Time:
                    return "xsd:time";
                case DbType.Binary:
                    return "xsd:base64Binary";
                case DbType.Byte:
                    return "xsd:byte";
                case DbType.Int32:
                    return "xsd:integer";
                case DbType.Int64:
                    return "xsd:long";
                case DbType.Int16:
                    return "xsd:short";
                case DbType.SByte:
                    return "xsd:unsignedByte";
                case DbType.UInt32:
                    return "xsd:unsignedInt";
                case DbType.UInt64:
                    return "xsd:unsignedLong";
                case DbType.UInt16:
                    return "xsd:unsignedShort";
                default:
                    return "xsd:string";
            }
        }

        #endregion

        #region Write tag methods

        /// <summary>
        /// Block elements are followed by CloseTagHeader and nested content on new lines.
        /// </summary>
        public void StartBlockElement(string name, string prefix = "")
        {
            WriteStartElement(name, prefix);
            _state = WriterState.BlockTagOpen;
        }

        /// <summary>
        /// Inline elements are followed by CloseTagHeader and a single WriteValue on the same line.
        /// </summary>
        public void StartInlineElement(string name, string prefix = "")
        {
            WriteStartElement(name, prefix);
            _state = WriterState.InlineTagOpen;
        }

        /// <summary>
        /// Empty elements take attributes and are finished by EndTag writing "/&gt;" with no header
        /// close.
        /// </summary>
        public void StartEmptyElement(string name, string prefix = "")
        {
            WriteStartElement(name, prefix);
            _state = WriterState.EmptyTagOpen;
        }

        private void WriteStartElement(string name, string prefix)
        {
            // Elements may start only at top level or inside an open block; starting one inside an
            // inline element or an unclosed header throws.
            if ((_state != WriterState.Idle) && (_state != WriterState.ContentBlock))
                throw new InvalidOperationException("Can not start a tag.");

            _padLength += 2;

            string tagName = string.IsNullOrEmpty(prefix) ? name : prefix + ":" + name;

            // The state before this tag is pushed so EndTag can restore it, e.g. ContentBlock when
            // nested inside a block element.
            _tagsListStack.Add(new KeyValuePair<string, WriterState>(tagName, _state));
            // Writes the indent and "<name" without ">" so attributes can still be appended.
            AppendText(String.Join("", Enumerable.Select(new string[_padLength], (s) => (" ")).ToArray()) + "<" + tagName);
        }

        public void EndTag()
        {
            // A tag whose header is still open (block or inline) must go through CloseTagHeader
            // before it can be ended.
            if ((_state != WriterState.InlineContent) && (_state != WriterState.ContentBlock) && (_state != WriterState.EmptyTagOpen))
                throw new InvalidOperationException("Can not end a tag.");

            if (_tagsListStack.Count > 0)
            {
                KeyValuePair<string, WriterState> item = _tagsListStack[_tagsListStack.Count - 1];

                if (_state == WriterState.ContentBlock)
                {
                    // Only block content puts the closing tag on its own indented line; inline
                    // content closes directly after the value.
                    AppendText(String.Join("", Enumerable.Select(new string[_padLength], (s) => (" ")).ToArray()));
                }

                if (_state == WriterState.EmptyTagOpen)
                    AppendText(@"/>" + Environment.NewLine);
                else
                    AppendText(string.Format("</{0}>", item.Key) + Environment.NewLine);

                _state = item.Value;
                _tagsListStack.RemoveAt(_tagsListStack.Count - 1);
            }
            else
                _state = WriterState.Idle;

            // Example: one element moves the pad from -2 to 0 and back to -2; at -2 it is not
            // lowered further.
            if (_padLength >= 0)
                _padLength -= 2;
        }

        public void CloseTagHeader()
        {
            if ((_state != WriterState.BlockTagOpen) && (_state != WriterState.InlineTagOpen))
                throw new InvalidOperationException("Can not close a tag header.");

            AppendText(">");
            // Block headers end with a newline so child elements start on a fresh line; inline
            // headers do not.
            if (_state == WriterState.BlockTagOpen)
            {
                AppendText(Environment.NewLine);
                _state = WriterState.ContentBlock;
            }
            else
                _state = WriterState.InlineContent;
        }

        public void WriteAttribute(string name, object value, DbType dbType = DbType.String, ColumnMetadata field = null)
        {
            if ((_state != WriterState.BlockTagOpen) && (_state != WriterState.InlineTagOpen) && (_state != WriterState.EmptyTagOpen))
                throw new InvalidOperationException("Can not add an attribute.");

            AppendText(" ");
            AppendText(name);
            AppendText("=");
            // The value is formatted and written now, not deferred to rendering.
            AppendText("\"" + FormatValue(value, dbType, field) + "\"");
        }

        public void WriteIntAttribute(string name, int value, ColumnMetadata field = null)
        {
            if ((_state != WriterState.BlockTagOpen) && (_state != WriterState.InlineTagOpen) && (_state != WriterState.EmptyTagOpen))
                throw new InvalidOperationException("Can not add an attribute.");

            AppendText(" ");
            AppendText(name);
            AppendText("=\"");
            // Calls the base AddPlaceholder directly because the override below rejects tag-header
            // states; the int is passed as the placeholder's index, so the attribute text is
            // filled in at render time.
            base.AddPlaceholder(value, field, null);
            AppendText("\"");
        }

        public void WriteValue(object value, DbType dbType = DbType.String, ColumnMetadata field = null)
        {
            if (_state != WriterState.InlineContent)
                throw new InvalidOperationException("Can not add a tag value.");

            AppendText(FormatValue(value, dbType, field));
        }

        public override ParameterPlaceholder AddPlaceholder(int attrIdx, ColumnMetadata field = null, object value = null)
        {
            // Placeholders are allowed only as element content, not in an open header.
            if ((_state != WriterState.InlineContent) && (_state != WriterState.ContentBlock))
                throw new InvalidOperationException("Can not add a tag value.");

            return base.AddPlaceholder(attrIdx, field, value);
        }

        /// <summary>
        /// The element name falls back to field.Name, so field must be non-null when valueTag is
        /// null or empty. The node renders later through RenderValueElement.
        /// </summary>
        public void AddValueElement(int attrIdx, ColumnMetadata field, string valueTag = null, object defaultValue = null)
        {
            if (_state != WriterState.ContentBlock)
                throw new InvalidOperationException("Can not add a tag value.");

            var token = new ElementValue(attrIdx, field, defaultValue);
            token.SetElementName(string.IsNullOrEmpty(valueTag) ? field.Name : valueTag);
            
            Register(token);

            // The newline makes the next content item start on its own line.
            this.AppendText(Environment.NewLine);
        }

        /// <summary>
        /// Returns the token so the caller can set its match properties before rendering.
        /// </summary>
        public TypedElementValue AddTypedValueElement(int attrIdx, ColumnMetadata field, string valueTag, object defaultValue = null)
        {
            if (_state != WriterState.ContentBlock)
                throw new InvalidOperationException("Can not add a tag value.");

            var token = new TypedElementValue(attrIdx, field, defaultValue);
            token.SetElementName(string.IsNullOrEmpty(valueTag) ? field.Name : valueTag);
            
            Register(token);

            this.AppendText(Environment.NewLine);

            return token;
        }

        /// <summary>
        /// Unlike the other content adders, this performs no state check.
        /// </summary>
        public void AddEmbeddedWriter(ParameterCollection2 writer)
        {
            Register(new EmbeddedWriterNode(writer));

            this.AppendText(Environment.NewLine);
        }

        public void AddColumnValue(int attrIndex, ColumnMetadata field, string tagName)
        {
            if (_state != WriterState.ContentBlock)
                throw new InvalidOperationException("Can not add a tag value.");

            // The current indent is captured now; no newline is appended because rendering the
            // node supplies its own.
            Register(new ColumnValueNode(attrIndex, field, tagName, (_padLength < 0 ? 0 : _padLength)));
        }

        public ElementGroup BeginGroup(string tagName)
        {
            if (_state != WriterState.ContentBlock)
                throw new InvalidOperationException("Can not add a tag value.");

            // The group indent is two spaces deeper than the current element, or 2 at top level.
            // Items added to the returned group after this call still render, since rendering
            // happens later.
            ElementGroup token = new ElementGroup(this, tagName, (_padLength < 0 ? 2 : _padLength + 2), true);

            Register(token);

            return token;
        }

        public void AddRenderable(RenderableNode value)
        {
            if (_state != WriterState.ContentBlock)
                throw new InvalidOperationException("Can not add a tag value.");

            Register(value);

            this.AppendText(Environment.NewLine);
        }

        public void WriteNullElement(string tagName)
        {
            if (_state != WriterState.ContentBlock)
                throw new InvalidOperationException("Can not add a null value.");

            // The empty element pushes ContentBlock and EndTag restores it, so the caller stays in
            // the enclosing block.
            StartEmptyElement(tagName, "");

            WriteAttribute("xsi:nil", (object)"true", DbType.String, null);

            EndTag();
        }

        #endregion

        #region Public types

        /// <summary>
        /// Placeholder rendered as a whole element whose name is set separately from the field.
        /// </summary>
        public class ElementValue : ParameterPlaceholder
        {
            private string _elementName;

            public ElementValue(int attrIdx)
                : base(attrIdx)
            {
            }

            public ElementValue(int attrIdx, ColumnMetadata field, object defaultValue = null)
                : base(attrIdx, field, defaultValue)
            {
            }

            public string GetElementName()
            {
                return _elementName;
            }

            public void SetElementName(string name)
            {
                _elementName = name;
            }
        }

        /// <summary>
        /// Adds the matching options read by RenderPlaceholder to decide whether the element is
        /// written.
        /// </summary>
        internal class TypedElementValue : ElementValue
        {
            public bool InvertMatch { get; set; }
            public bool WritesXsiType { get; set; }
            public int ValueOrdinal { get; set; }
            public DbType ValueDbType { get; set; }
            public object CustomValue { get; set; }
            public bool UseCustomValue { get; set; }
            public object CompareValue { get; set; }

            public TypedElementValue(int attrIdx)
                : base(attrIdx)
            {
            }

            public TypedElementValue(int attrIdx, ColumnMetadata field, object defaultValue = null)
                : base(attrIdx, field, defaultValue)
            {
            }
        }

        public class EmbeddedWriterNode : ParameterPlaceholder
        {
            private ParameterCollection2 _writer;

            public EmbeddedWriterNode(ParameterCollection2 writer)
                : base(-1)
            {
                _writer = writer;
            }

            public ParameterCollection2 GetWriter()
            {
                return _writer;
            }
        }

        /// <summary>
        /// Node of an element tree; a position of -1 means the element has no text value of its own
        /// and only attributes and children.
        /// </summary>
        public class XmlElement2 : ParameterPlaceholder
        {
            public XmlElement2(string tagName, string tagPrefix = "")
                : this(-1, tagName, null, null, tagPrefix)
            {
            }

            public XmlElement2(int attrIdx, string tagName, ColumnMetadata field, object defaultValue = null, string tagPrefix = "")
                : base(attrIdx, field, defaultValue)
            {
                this.TagName = tagName;
                this.TagPrefix = tagPrefix;

                this.Attributes = new List<ElementAttribute>();
                this.StaticAttributes = new List<StaticAttribute>();
                this.Nodes = new List<XmlElement2>();
            }

            #region Properties

            public string TagPrefix { get; set; }
            public string TagName { get; set; }

            public List<ElementAttribute> Attributes { get; private set; }
            public List<StaticAttribute> StaticAttributes { get; private set; }
            public List<XmlElement2> Nodes { get; private set; }

            #endregion
        }

        /// <summary>
        /// Attribute whose value is read from the collection at Index when rendered.
        /// </summary>
        public class ElementAttribute
        {
            public ElementAttribute(int attrIdx, string name, ColumnMetadata field = null, object defaultValue = null)
            {
                this.Index = attrIdx;
                this.Name = name;
                this.MetadataField = field;
                this.DefaultValue = defaultValue;
            }

            #region Properties

            public string Name { get; set; }
            public int Index { get; private set; }
            public ColumnMetadata MetadataField { get; private set; }
            public object DefaultValue { get; private set; }

            #endregion
        }

        /// <summary>
        /// Attribute with a fixed value known when the tree is built.
        /// </summary>
        public class StaticAttribute
        {
            private string _name;
            private object _value;
            private DbType _dbType;

            public StaticAttribute(string name, object value = null, DbType valueType = DbType.String)
            {
                this.SetName(name);
                this._value = value;
                this._dbType = valueType;
            }

            public string GetName()
            {
                return _name;
            }

            public void SetName(string name)
            {
                _name = name;
            }

            public object GetValue()
            {
                return _value;
            }

            public DbType GetDbType()
            {
                return _dbType;
            }
        }

        /// <summary>
        /// Element written from one collection value with an indent captured when it was added.
        /// </summary>
        internal class ColumnValueNode : ParameterPlaceholder
        {
            private string _columnName;
            private int _indent;

            internal ColumnValueNode(int attrIdx, ColumnMetadata field, string columnName, int indent = 0)
                : base(attrIdx, field, null)
            {
                this.SetColumnName(columnName);
                this.SetIndent(indent);
            }

            public string GetColumnName()
            {
                return _columnName;
            }

            public void SetColumnName(string columnName)
            {
                _columnName = columnName;
            }

            public int GetIndent()
            {
                return _indent;
            }

            public void SetIndent(int indent)
            {
                _indent = indent;
            }
        }

        /// <summary>
        /// Named group of column values and nested groups; the whole group is omitted when it has
        /// no text and all its values are null.
        /// </summary>
        internal class ElementGroup : ParameterPlaceholder
        {
            private TagXmlWriter _writer;
            private List<ParameterPlaceholder> _items;
            private bool _printNewLineAfter;
            private StringBuilder _text;

            public string GroupName { get; private set; }
            public int Indent { get; private set; }

            internal ElementGroup(TagXmlWriter writer, string name, int indent, bool printNewLineAfter)
                : base(-1)
            {
                this._writer = writer;
                this.GroupName = name;
                this.Indent = indent;
                this._printNewLineAfter = printNewLineAfter;
                this._items = new List<ParameterPlaceholder>();
            }

            public void AddValue(int attrIdx, ColumnMetadata field, string columnName)
            {
                ColumnValueNode node = new ColumnValueNode(attrIdx, field, columnName, this.Indent + 2);
                _items.Add(node);
            }

            public ElementGroup AddGroup(string name)
            {
                ElementGroup group = new ElementGroup(_writer, name, this.Indent + 2, false);
                _items.Add(group);
                return group;
            }

            /// <summary>
            /// Each call prefixes Indent + 2 spaces; successive calls are concatenated with no line
            /// break between them, and the text is written before the group's items.
            /// </summary>
            public void AppendText(string text)
            {
                if (_text == null)
                {
                    _text = new StringBuilder(String.Join("", Enumerable.Select(new string[this.Indent + 2], (s) => (" ")).ToArray()) + text);
                    return;
                }

                _text.Append(String.Join("", Enumerable.Select(new string[this.Indent + 2], (s) => (" ")).ToArray()) + text);
            }

            public virtual string RenderGroup(IParameterCollection values)
            {
                StringBuilder builder = new StringBuilder();

                if (_text != null && _text.Length > 0)
                    builder.AppendLine(_text.ToString());

                foreach (ParameterPlaceholder item in _items)
                {
                    if (item is ColumnValueNode)
                    {
                        // Null values are skipped; each written value carries an xsi:type and is
                        // indented by its stored indent, which is the group's Indent + 2.
                        if (values[item.GetPosition()].Value != null)
                        {
                            string value1 = _writer.FormatValue(values[item.GetPosition()].Value, values[item.GetPosition()].DbType, item.GetMetadata());

                            builder.AppendLine(string.Format("{3}<{0} xsi:type=\"{1}\">{2}</{0}>", ((ColumnValueNode)item).GetColumnName(), _writer.GetXsdType(item.GetMetadata()), value1, String.Join("", Enumerable.Select(new string[((ColumnValueNode)item).GetIndent()], (s) => (" ")).ToArray())));
                        }
                    }
                    else
                    {
                        string res = ((ElementGroup)item).RenderGroup(values);
                        // Nested groups that render empty are dropped.
                        if (res != "")
                            builder.AppendLine(res);
                    }
                }

                // No text and no written values means the group produces nothing, so its tags are
                // not written either.
                if (builder.Length == 0)
                    return String.Empty;

                // Example: group Addr with indent 2 and one value gives "  <Addr>", the value
                // lines, then "  </Addr>"; the builder already ends with a newline, and a trailing
                // newline is added only for top-level groups.
                return string.Format("{3}<{0}>{2}{1}{3}</{0}>{4}", GroupName, builder, Environment.NewLine, String.Join("", Enumerable.Select(new string[Indent], (s) => (" ")).ToArray()), (this._printNewLineAfter ? Environment.NewLine : String.Empty));
            }
        }

        /// <summary>
        /// Base for custom nodes that produce their own markup from the collection; it has no value
        /// position.
        /// </summary>
        internal abstract class RenderableNode : ParameterPlaceholder
        {
            public abstract string RenderContent(IParameterCollection values);

            public RenderableNode()
                : base(-1)
            {
            }
        }

        /// <summary>
        /// Idle and ContentBlock allow new elements; the TagOpen states allow attributes; the
        /// Content states allow values and EndTag.
        /// </summary>
        private enum WriterState : int
        {
            Idle = 0,
            BlockTagOpen = 1,
            InlineTagOpen = 2,
            EmptyTagOpen = 3,
            ContentBlock = 4,
            InlineContent = 5,
        }

        #endregion
    }
}
