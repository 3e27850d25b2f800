/*
 * Reads the rows of a Salesforce query result page by page. A position moves over the current
 * page's records, and QueryNext with the query locator fetches further pages until the result is
 * done. Each column ordinal pairs a FieldAccessor, which pulls the raw value out of the current
 * sObject, with a ValueConverter chosen by the column's DbType, which turns it into the requested
 * type. Accessors are built once in the constructor: positional ones for aggregate results, and
 * otherwise constant, expression, plain or related-field accessors resolved through owner aliases.
 */
namespace Devart.Data.Salesforce {
    using System;
    using System.Collections.Generic;
    using System.Data;

    using Devart.Data;
    using Devart.Data.Internal.PartnerService;

    internal class SalesforceDataReader : RecordReaderBase, IDataRecord {
        internal SalesforceDataReader(ISalesforceClient client, ColumnInfoCollection context, string[] ownerAliases, QueryResult result)
            : this(client, context, ownerAliases, result, 0) {
        }

        internal SalesforceDataReader(ISalesforceClient client, ColumnInfoCollection context, string[] ownerAliases, QueryResult result, int offset)
            : base(context, offset) {
            this.client = client;
            this.result = result;
            // Position starts at -1, so the first NextResult moves to record 0 before any value is
            // read.
            this.position = -1;
            // A result with no records array counts as an empty page.
            this.count = result.records != null ? result.records.Length : 0;
            this.InitConverters();

            // Aggregate queries are recognised by the type of the first record. They ignore owner
            // aliases and read columns by position.
            if (result.size > 0 && result.records[0].type == "AggregateResult") {
                this.InitAggregateAccessors();
                return;
            }
            this.InitAccessors(ownerAliases);
        }

        internal sObject CurrentRecord {
            get {
                if (this.HasRows) {
                    return null;
                }

                return this.result.records[this.position];
            }
        }

        ISalesforceClient client;

        protected ISalesforceClient Connection {
            get { return this.client; }
        }

        /// <summary>
        /// A next page is requested only while the current result is not done. Null tells
        /// NextResult that no rows remain.
        /// </summary>
        protected virtual QueryResult FetchNextResult(QueryResult previous) {
            if (this.result != null && !this.result.done) {
                return this.client.QueryNext(this.result.queryLocator);
            }

            return null;
        }

        /// <summary>
        /// References are dropped before base disposal runs, so typed getters used afterwards have
        /// no converters.
        /// </summary>
        protected override void DisposeCore(bool disposing) {
            this.client = null;
            this.result = null;
            this.converters = null;
            base.DisposeCore(disposing);
        }

        public override bool IsClosed {
            get {
                if (this.result != null && this.result.records != null) {
                    return this.result.records.Length > 0;
                }

                return false;
            }
        }

        public override bool HasRows {
            get {
                if (this.result != null) {
                    if (this.position < this.count) {
                        return false;
                    }

                    return this.result.done;
                }

                return true;
            }
        }

        /// <summary>
        /// Advances one record and loads the next page when the current one is exhausted. Example:
        /// with a 2-record page, calls move the position from -1 to 0 and then to 1. The third call
        /// reaches 2, fetches a page, and resets to 0 if that page has records. A null page, or one
        /// without records, sets position and count to 0 and returns false.
        /// </summary>
        public override bool NextResult() {
            this.position = this.position + 1;
            if (this.position >= this.count) {
                this.result = this.FetchNextResult(this.result);
                if (this.result == null || this.result.records == null) {
                    this.position = this.count = 0;
                }
                else {
                    this.count = this.result.records.Length;
                    this.position = 0;
                }
            }

            return this.position < this.count;
        }

        /// <summary>
        /// One converter per schema column, indexed by ordinal and built in schema order by
        /// InitConverters.
        /// </summary>
        ValueConverter[] converters;

        /// <summary>
        /// Every typed getter follows the same path: the raw value comes from the ordinal's
        /// accessor on the current record, and that ordinal's converter turns it into the requested
        /// type.
        /// </summary>
        public override bool GetBoolean(int i) {
            return this.converters[i].ToBoolean(this.GetRawValue(i));
        }

        public override byte GetByte(int i) {
            return this.converters[i].ToByte(this.GetRawValue(i));
        }

        /// <summary>
        /// Chunked byte and char reads are not supported and always throw.
        /// </summary>
        public override long GetBytes(int i, long fieldOffset, byte[] buffer, int bufferoffset, int length) {
            throw new NotSupportedException();
        }

        public override char GetChar(int i) {
            return this.converters[i].ToChar(this.GetRawValue(i));
        }

        public override long GetChars(int i, long fieldoffset, char[] buffer, int bufferoffset, int length) {
            throw new NotSupportedException();
        }

        public override DateTime GetDateTime(int i) {
            return this.converters[i].ToDateTime(this.GetRawValue(i));
        }

        public override decimal GetDecimal(int i) {
            return this.converters[i].ToDecimal(this.GetRawValue(i));
        }

        public override double GetDouble(int i) {
            return this.converters[i].ToDouble(this.GetRawValue(i));
        }

        public override float GetFloat(int i) {
            return this.converters[i].ToSingle(this.GetRawValue(i));
        }

        public override Guid GetGuid(int i) {
            return this.converters[i].ToGuid(this.GetRawValue(i));
        }

        public override short GetInt16(int i) {
            return this.converters[i].ToInt16(this.GetRawValue(i));
        }

        public override int GetInt32(int i) {
            return this.converters[i].ToInt32(this.GetRawValue(i));
        }

        public override long GetInt64(int i) {
            return this.converters[i].ToInt64(this.GetRawValue(i));
        }

        public override string GetString(int i) {
            return this.converters[i].ToText(this.GetRawValue(i));
        }

        public override object GetValue(int i) {
            return this.converters[i].ConvertValue(this.GetRawValue(i));
        }

        /// <summary>
        /// Nullness is decided by the ordinal's accessor against the record at the current
        /// position, so a row must be current.
        /// </summary>
        public override bool IsDBNull(int i) {
            FieldAccessor accessor = this.accessors[i];
            return accessor.IsNull(this.result.records[this.position]);
        }

        private object GetRawValue(int ordinal) {
            FieldAccessor accessor = this.accessors[ordinal];
            return accessor.GetValue(this.result.records[this.position]);
        }

        private void InitConverters() {
            this.converters = new ValueConverter[this.Schema.Count];
            for (int i = 0; i < this.Schema.Count; i++) {
                ColumnInfo column = this.Schema[i];
                this.converters[i] = ConverterRegistry.GetConverter(column.DbType);
            }
        }

        /// <summary>
        /// Column i reads slot i. The index starts at -1 and is incremented before use, so the
        /// first column gets 0.
        /// </summary>
        private void InitAggregateAccessors() {
            this.accessors = new FieldAccessor[this.Schema.Count];
            for (int i = 0, index = -1; i < this.Schema.Count; i++) {
                this.accessors[i] = new FieldAccessor(index = index + 1);
            }
        }

        /// <summary>
        /// Builds one accessor per schema column. Constants take no slot, expressions and
        /// alias-less fields take the next top-level slot, and aliased fields become related-field
        /// accessors. A column repeated under the same alias shares one accessor.
        /// </summary>
        private void InitAccessors(string[] ownerAliases) {
            this.accessors = new FieldAccessor[this.Schema.Count];
            var aliasSlots = new Dictionary<string, int>();
            var accessorsByKey = new Dictionary<string, FieldAccessor>();
            for (int i = 0, index = -1; i < this.Schema.Count; i++) {
                ColumnInfo column = this.Schema[i];
                if (column.IsConstant) {
                    this.accessors[i] = new ConstantFieldAccessor(column.Value);
                }
                else {
                    if (column.IsExpression) {
                        this.accessors[i] = new FieldAccessor(index = index + 1);
                    }
                    else {
                        // A missing alias array or entry leaves the alias empty. Aliases and names
                        // are upper-cased, so matching ignores case.
                        string alias = string.Empty;
                        if (!object.Equals(ownerAliases, null) && !object.Equals(ownerAliases[i], null)) {
                            alias = ownerAliases[i].ToUpper();
                        }

                        // The key has the form "ALIAS.NAME". A second "a.Name" column reuses the
                        // first accessor and consumes no new slot.
                        string key = alias + "." + column.Name.ToUpper();
                        FieldAccessor accessor;
                        if (accessorsByKey.TryGetValue(key, out accessor)) {
                            this.accessors[i] = accessor;
                        }
                        else {
                            if (string.IsNullOrEmpty(alias)) {
                                accessor = new FieldAccessor(index = index + 1);
                            }
                            else {
                                // The packed value holds the related object's slot in bits 16 and
                                // up, and its last used field index in the low bits. Example: an
                                // alias first seen when index becomes 3 packs to (3 << 16) | 1,
                                // giving objectIndex 3 and fieldIndex 2. It is stored as (3 << 16)
                                // | 2, so the alias's next field gets 3. Both parts are masked to
                                // 8 bits, so values above 255 wrap.
                                int packed;
                                if (!aliasSlots.TryGetValue(alias, out packed)) {
                                    index = index + 1;
                                    packed = (index << 16) | 1;
                                }

                                int objectIndex = (packed >> 16) & 255,
                                    fieldIndex = (packed & 255) + 1;
                                aliasSlots[alias] = (objectIndex << 16) | fieldIndex;

                                accessor = new RelatedFieldAccessor(objectIndex, fieldIndex);
                            }

                            this.accessors[i] = accessor;
                            accessorsByKey[key] = accessor;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The current page, the position within it, and the number of records on it.
        /// </summary>
        QueryResult result;

        int position;

        int count;

        FieldAccessor[] accessors;
    }
}
