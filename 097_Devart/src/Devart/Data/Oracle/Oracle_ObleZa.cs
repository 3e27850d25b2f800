namespace Devart.Data.Oracle
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Globalization;

    /// <summary>
    /// Each constant is a lookup key, not display text. The value must match an entry name in the
    /// resource table read through the ResourceLookup base, so renaming a value breaks the lookup
    /// while renaming the field does not.
    /// </summary>
    internal class OracleErrorMessages : Devart.Common.ResourceLookup
    {
        internal const string InvalidConnectMode = "InvalidConnectMode";
        internal const string CanNotFoundOracleHome = "CanNotFoundOracleHome";
        internal const string NETNetworkError = "NETNetworkError";
        internal const string NETUnknownError = "NETUnknownError";
        internal const string NETInvalidSID = "NETInvalidSID";
        internal const string NETInvalidServiceName = "NETInvalidServiceName";
        internal const string NETConnectionWasRefused = "NETConnectionWasRefused";
        internal const string NETConnectionWasRefusedWithError = "NETConnectionWasRefusedWithError";
        internal const string NETInternalError = "NETInternalError";
        internal const string NetUnsupportedDataType = "NetUnsupportedDataType";
        internal const string UnsupportedDataType = "UnsupportedDataType";
        internal const string BufferOffsetNotNegative = "BufferOffsetNotNegative";
        internal const string FieldOffsetNotNegative = "FieldOffsetNotNegative";
        internal const string LengthNotNegative = "LengthNotNegative";
        internal const string CanNotCopyToNULLBFILE = "CanNotCopyToNULLBFILE";
        internal const string CanNotOpenNULLLOB = "CanNotOpenNULLLOB";
        internal const string CanNotModifyNULLBFILE = "CanNotModifyNULLBFILE";
        internal const string CanNotReadClosedBFILE = "CanNotReadClosedBFILE";
        internal const string NeedOCI9Interface = "NeedOCI9Interface";
        internal const string ItersGreater1 = "ItersGreater1";
        internal const string ItersLess65535 = "ItersLess65535";
        internal const string ValueCannotBeNull = "ValueCannotBeNull";
        internal const string YouMustSetupNamePasswordServer = "YouMustSetupNamePasswordServer";
        internal const string CanNotGetPointerFromNULL = "CanNotGetPointerFromNULL";
        internal const string YouCallMethodWhenOCILoaded = "YouCallMethodWhenOCILoaded";
        internal const string CanNotLoadOciFromHome = "CanNotLoadOciFromHome";
        internal const string CanNotLoadOracleClient = "CanNotLoadOracleClient";
        internal const string OciInvalidHandle = "OciInvalidHandle";
        internal const string OciNoData = "OciNoData";
        internal const string OciNotInitialized = "OciNotInitialized";
        internal const string CanNotFindTnsnames = "CanNotFindTnsnames";
        internal const string CanNotObtainOracleClientFromRegistry32 = "CanNotObtainOracleClientFromRegistry32";
        internal const string CanNotObtainOracleClientFromRegistry64 = "CanNotObtainOracleClientFromRegistry64";
        internal const string Ora01005 = "ORA01005";
        internal const string Ora01036 = "ORA01036";
        internal const string Ora01843 = "ORA01843";
        internal const string Ora01850 = "ORA01850";
        internal const string Ora01851 = "ORA01851";
        internal const string Ora01852 = "ORA01852";
        internal const string Ora01867 = "ORA01867";
        internal const string Ora01870 = "ORA01870";
        internal const string Ora01873 = "ORA01873";
        internal const string Ora03106 = "ORA03106";
        internal const string Ora03113 = "ORA03113";
        internal const string Ora03114 = "ORA03114";
        internal const string Ora03134 = "ORA03134";
        internal const string Ora12154 = "ORA12154";
        internal const string Ora12505 = "ORA12505";
        internal const string Ora12514 = "ORA12514";
        internal const string Ora12518 = "ORA12518";
        internal const string Ora12541 = "ORA12541";
        internal const string Ora12545 = "ORA12545";
        internal const string Ora12561 = "ORA12561";
        internal const string Ora12564 = "ORA12564";
        internal const string Ora12571 = "ORA12571";
        internal const string Ora12648 = "ORA12648";
        internal const string Ora12649 = "ORA12649";
        internal const string Ora12650 = "ORA12650";
        internal const string Ora12651 = "ORA12651";
        internal const string Ora12656 = "ORA12656";
        internal const string Ora12657 = "ORA12657";
        internal const string Ora12660 = "ORA12660";
        internal const string Ora24338 = "ORA24338";
        internal const string Ora24344 = "ORA24344";
        internal const string Ora24372 = "ORA24372";
        internal const string DataTypeDoesNotSupportedByOracleLoader = "DataTypeDoesNotSupportedByOracleLoader";
        internal const string CanNotConvertValueToColumnDataType = "CanNotConvertValueToColumnDataType";
        internal const string ColumnWithIndexDoesNotExist = "ColumnWithIndexDoesNotExist";
        internal const string ColumnWithNameDoesNotExist = "ColumnWithNameDoesNotExist";
        /// <summary>
        /// This value starts with a lowercase letter, unlike its field name, and must keep that
        /// exact casing to match its resource entry.
        /// </summary>
        internal const string LoaderErr = "loaderErr";
        internal const string CallOpenFirst = "CallOpenFirst";
        internal const string TableNamePropertyNotInited = "TableNamePropertyNotInited";
        internal const string InvalidDataTypeForOracleLob = "InvalidDataTypeForOracleLob";
        internal const string CanNotAppendToNULLOracleLob = "CanNotAppendToNULLOracleLob";
        internal const string CanNotCopyToNULLLOB = "CanNotCopyToNULLLOB";
        internal const string CanNotEraseFromNULLLOB = "CanNotEraseFromNULLLOB";
        internal const string InvalidSeekOriginValue = "InvalidSeekOriginValue";
        internal const string CanNotSeekBeyondLOBLength = "CanNotSeekBeyondLOBLength";
        internal const string CanNotChangeNULLLOBLength = "CanNotChangeNULLLOBLength";
        internal const string CanNotWriteToBFILE = "CanNotWriteToBFILE";
        internal const string BufferOffCcanNotBeGreaterBufferLength = "BufferOffCcanNotBeGreaterBufferLength";
        internal const string CanNotChangeBFILELength = "CanNotChangeBFILELength";
        internal const string CanNotWriteToNULLLOB = "CanNotWriteToNULLLOB";
        internal const string CountCanNotBeNegative = "CountCanNotBeNegative";
        internal const string ValueLengthMustBe22 = "ValueLengthMustBe22";
        internal const string ValueWasLargeOrSmallForInt32 = "ValueWasLargeOrSmallForInt32";
        internal const string ValueWasLargeOrSmallForInt64 = "ValueWasLargeOrSmallForInt64";
        internal const string TypeNameNotDef = "TypeNameNotDef";
        internal const string CanNotConvert = "CanNotConvert";
        internal const string PackgeNameNotInit = "PackgeNameNotInit";
        internal const string ParameterValueTypeNotArray = "ParameterValueTypeNotArray";
        internal const string ParameterValueIsNull = "ParameterValueIsNull";
        internal const string ArrayLengthCanNotBeLess0 = "ArrayLengthCanNotBeLess0";
        internal const string ObjectTypeNameMustBeSpecified = "ObjectTypeNameMustBeSpecified";
        internal const string ArgumentItersMustBeEqualToArrayLength = "ArgumentItersMustBeEqualToArrayLength";
        internal const string InvalidDestinationType = "InvalidDestinationType";
        internal const string WrongTypeArgument = "WrongTypeArgument";
        internal const string PassedArgumentNotValidSecurityElement = "PassedArgumentNotValidSecurityElement";
        internal const string InvalidSecurityXMLVersion = "InvalidSecurityXMLVersion";
        internal const string ObjectDoesNotExist = "ObjectDoesNotExist";
        internal const string CannotReceiveRecordType = "CannotReceiveRecordType";
        internal const string TableOfRecordIsNotSupported = "TableOfRecordIsNotSupported";
        internal const string YearIsOutOfRange = "YearIsOutOfRange";
        internal const string MonthIsOutOfRange = "MonthIsOutOfRange";
        internal const string DayIsOutOfRange = "DayIsOutOfRange";
        internal const string HourIsOutOfRange = "HourIsOutOfRange";
        internal const string MinuteIsOutOfRange = "MinuteIsOutOfRange";
        internal const string SecondIsOutOfRange = "SecondIsOutOfRange";
        internal const string NanosecondIsOutOfRange = "NanosecondIsOutOfRange";
        internal const string ArrayTypeCodeNotSuppotred = "ArrayTypeCodeNotSuppotred";
        internal const string ValueTypeNotSuppotred = "ValueTypeNotSuppotred";
        internal const string OraArrayNotSupportAttributes = "OraArrayNotSupportAttributes";
        internal const string OraArrayNotSupportInsert = "OraArrayNotSupportInsert";
        internal const string WrongParameterSize = "WrongParameterSize";
        internal const string VarNameNotDef = "VarNameNotDef";
        internal const string InternalOracleClientError = "InternalOracleClientError";
        internal const string TimeoutError = "TimeoutError";
        internal const string ParamValueTooLong = "ParamValueTooLong";

        public OracleErrorMessages()
        {
        }
    }

#if ORACLE_SCRIPT // the script's statement and parameter descriptions on Devart.Common's obfuscated cl, ck and x, which no file holds; only the left-out OracleScript uses them
    /// <summary>
    /// This is a typed view over the untyped list held by the base class. Every member forwards to
    /// base.List, so the base's ordering and duplicate rules apply unchanged.
    /// </summary>
    internal class ColumnDescriptorCollection : Devart.Common.cl, IEnumerable<ColumnDescriptor>, IEnumerable, ICollection<ColumnDescriptor>, IList<ColumnDescriptor>
    {
        public ColumnDescriptorCollection()
        {
        }

        /// <summary>
        /// The getter casts, so an item of another type put into base.List directly throws
        /// InvalidCastException here rather than at insertion.
        /// </summary>
        public ColumnDescriptor this[int index]
        {
            get
            {
                return (ColumnDescriptor) base.List[index];
            }
            set
            {
                base.List[index] = value;
            }
        }

        /// <summary>
        /// This returns the index the base list assigned to the new column, which lets callers keep
        /// that position as the column's slot.
        /// </summary>
        public int AddColumn(ColumnDescriptor column)
        {
            return base.List.Add(column);
        }

        public void Insert(int index, ColumnDescriptor value)
        {
            base.List.Insert(index, value);
        }

        public int IndexOf(ColumnDescriptor value)
        {
            return base.List.IndexOf(value);
        }

        public bool Contains(ColumnDescriptor value)
        {
            return base.List.Contains(value);
        }

        public void RemoveColumn(ColumnDescriptor column)
        {
            base.List.Remove(column);
        }

        public void CopyTo(ColumnDescriptor[] array, int index)
        {
            base.List.CopyTo(array, index);
        }

        void ICollection<ColumnDescriptor>.Add(ColumnDescriptor item)
        {
            this.AddColumn(item);
        }

        /// <summary>
        /// The generic Remove reports whether the item was in the list.
        /// </summary>
        bool ICollection<ColumnDescriptor>.Remove(ColumnDescriptor item)
        {
            if (!this.Contains(item))
            {
                return false;
            }
            this.RemoveColumn(item);
            return true;
        }

        bool ICollection<ColumnDescriptor>.IsReadOnly =>
            base.List.IsReadOnly;

        /// <summary>
        /// Generic enumeration wraps the base enumerator so foreach yields ColumnDescriptor without
        /// casting at each call site.
        /// </summary>
        IEnumerator<ColumnDescriptor> IEnumerable<ColumnDescriptor>.GetEnumerator() =>
            new TypedEnumerator(base.GetEnumerator());

        /// <summary>
        /// This adapts a non-generic enumerator to IEnumerator&lt;ColumnDescriptor&gt;. It owns the
        /// wrapped enumerator once constructed.
        /// </summary>
        private class TypedEnumerator : IEnumerator<ColumnDescriptor>, IDisposable, IEnumerator
        {
            private IEnumerator enumerator;

            public TypedEnumerator(IEnumerator enumerator)
            {
                this.enumerator = enumerator;
            }

            public ColumnDescriptor Current =>
                ((ColumnDescriptor) this.enumerator.Current);

            object IEnumerator.Current =>
                this.enumerator.Current;

            /// <summary>
            /// Dispose can be called more than once. After the first call the field is null and
            /// later calls do nothing. MoveNext, Current and Reset after Dispose throw
            /// NullReferenceException.
            /// </summary>
            public void Dispose()
            {
                if (this.enumerator != null)
                {
                    // Non-generic enumerators need not implement IDisposable, so disposal is
                    // conditional.
                    IDisposable disposable = this.enumerator as IDisposable;
                    if (disposable != null)
                    {
                        disposable.Dispose();
                    }
                    this.enumerator = null;
                }
            }

            public bool MoveNext() =>
                this.enumerator.MoveNext();

            public void Reset()
            {
                this.enumerator.Reset();
            }
        }
    }

    /// <summary>
    /// This is a column description that adds the server-side type to the shape fields kept by the
    /// base class.
    /// </summary>
    internal class ColumnDescriptor : Devart.Common.ck
    {
        private readonly ih columnType;

        internal ColumnDescriptor(g0 owner, int ordinal, int size, int precision, int scale, string name, Devart.Common.cm kind, ih columnType) : base(owner, ordinal, size, precision, scale, name, kind)
        {
            this.columnType = columnType;
        }

        public ih ColumnType =>
            this.columnType;

        /// <summary>
        /// This casts whatever the base method returns, so that object must be an OracleDataReader
        /// or the call throws InvalidCastException.
        /// </summary>
        public OracleDataReader ToParameter() =>
            ((OracleDataReader) this.c());
    }

    /// <summary>
    /// This is a parameter description that carries the server type next to the name, ordinal and
    /// size data held by the base class.
    /// </summary>
    internal class ParameterDescriptor : Devart.Common.x
    {
        private readonly ih dataType;

        internal ParameterDescriptor(string name, int ordinal, int size, int precision, int scale, Devart.Common.cm kind, ih dataType) : base(name, ordinal, size, precision, scale, kind)
        {
            this.dataType = dataType;
        }

        /// <summary>
        /// The value is stored in the base field, so reads through the base class and through this
        /// property see the same object. The getter cast throws if the base field holds another
        /// type.
        /// </summary>
        public OracleDataReader Value
        {
            get
            {
                return (OracleDataReader) base.byl;
            }
            set
            {
                base.byl = value;
            }
        }

        public ih DataType =>
            this.dataType;
    }
#endif

    /// <summary>
    /// One network address from a connect descriptor. Port is kept as text exactly as it was read,
    /// with no numeric parsing.
    /// </summary>
    internal class AddressEntry
    {
        public string Protocol;
        public string Host;
        public string Port;
    }

    /// <summary>
    /// One connect descriptor with its alias and service identifiers. Addresses starts empty, never
    /// null, so it can be iterated without a check.
    /// </summary>
    internal class DescriptionEntry
    {
        public List<AddressEntry> Addresses = new List<AddressEntry>();
        public string Alias;
        public string ServiceName;
        public string InstanceName;
    }

    internal class DescriptionList : List<DescriptionEntry>
    {
        /// <summary>
        /// This flattens every TCP address of every descriptor into connection parameters. A
        /// descriptor with several TCP addresses yields one entry per address, each repeating that
        /// descriptor's alias, service and instance names. Order follows descriptor order, then
        /// address order.
        /// </summary>
        public List<ConnectParams> GetTcpAddresses()
        {
            List<ConnectParams> list = new List<ConnectParams>();
            for (int i = 0; i < base.Count; i++)
            {
                for (int j = 0; j < base[i].Addresses.Count; j++)
                {
                    // The protocol match ignores case, so "tcp" and "TCP" both qualify. A null
                    // Protocol throws NullReferenceException here.
                    if (base[i].Addresses[j].Protocol.ToUpper() == "TCP")
                    {
                        ConnectParams item = new ConnectParams();
                        item.Text1 = base[i].Addresses[j].Host;
                        item.Text2 = base[i].Addresses[j].Port;
                        item.Text3 = base[i].Alias;
                        item.Text4 = base[i].ServiceName;
                        item.Text5 = base[i].InstanceName;
                        list.Add(item);
                    }
                }
            }
            return list;
        }
    }

    /// <summary>
    /// This keeps a strong reference to Value and only a weak reference to Target. The native
    /// buffer can therefore be collected while this holder is alive, and Target then reads as null.
    /// </summary>
    internal class WeakValueHolder
    {
        private object value;
        private WeakReference target;

        public WeakValueHolder(object value)
        {
            this.value = value;
        }

        public object Value
        {
            get
            {
                return this.value;
            }
            set
            {
                this.value = value;
            }
        }

        public Devart.Common.NativeBuffer Target
        {
            get
            {
                // Target is null both when it was never set and when the buffer has been
                // collected, so callers must check it on every read.
                return ((this.target == null) ? null : ((Devart.Common.NativeBuffer) this.target.Target));
            }
            set
            {
                // Each set allocates a new WeakReference. Assigning null stores a weak reference
                // to null, which reads back as null.
                this.target = new WeakReference(value);
            }
        }
    }

    internal class VarCharConverter : OracleDbTypeConverter
    {
        public VarCharConverter()
        {
            this.DbType = OracleDbType.VarChar;
        }
    }

    /// <summary>
    /// This is the base converter for the server's value types. Subclasses only set DbType, and
    /// ConvertFrom chooses the parser from that value. Types without a case fall through to
    /// TypeConverter, which throws NotSupportedException for unsupported input.
    /// </summary>
    internal class OracleDbTypeConverter : TypeConverter
    {
        protected OracleDbType DbType;

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            if (value != null)
            {
                // A non-string input leaves str null, and that null is passed to the parser for
                // the case.
                string str = value as string;
                switch (this.DbType)
                {
                    case OracleDbType.Char:
                    case OracleDbType.VarChar:
                        return new OracleIntervalText(str);

                    case OracleDbType.Number:
                        return OracleNumber.Parse(str);

                    case OracleDbType.TimeStamp:
                    case OracleDbType.TimeStampLTZ:
                    case OracleDbType.TimeStampTZ:
                        // When this flag is clear, the three timestamp kinds are tried in a fixed
                        // order and the first that parses wins. The order matters: with the time
                        // zone kind first, text that carries a zone offset keeps it.
                        if (!OracleIdentifierUtils.ckt)
                        {
                            OracleDbType[] typeArray = new OracleDbType[] { OracleDbType.TimeStampTZ, OracleDbType.TimeStamp, OracleDbType.TimeStampLTZ };
                            for (int i = 0; i < 3; i++)
                            {
                                OracleDbType t = typeArray[i];
                                try
                                {
                                    return OracleTimeStampValue.Parse(str, t);
                                }
                                catch
                                {
                                }
                            }
                            // When every attempt fails, this repeats the time zone parse outside
                            // any try block so its exception reaches the caller.
                            return OracleTimeStampValue.Parse(str, OracleDbType.TimeStampTZ);
                        }
                        return OracleTimeStampValue.Parse(str, this.DbType);

                    case OracleDbType.IntervalDS:
                        if (!OracleIdentifierUtils.ckt)
                        {
                            return DecimalValue.Parse(str);
                        }
                        return DecimalValue.Parse(str);

                    case OracleDbType.IntervalYM:
                        if (!OracleIdentifierUtils.ckt)
                        {
                            return DateTimeValue.Parse(str);
                        }
                        return DateTimeValue.Parse(str);

                    case OracleDbType.Date:
                        return OracleDateValue.Parse(str);

                    case OracleDbType.Raw:
                        return OracleBinaryValue.Parse(str);

                    case OracleDbType.Ref:
                        return new RefAttributeValue(str);

                    case OracleDbType.Xml:
                        return new XmlAttributeValue(str);
                }
            }
            return base.ConvertFrom(context, culture, value);
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            // Any non-null value goes to text. IFormattable values use the supplied culture with
            // an empty format, which is their general form.
            if ((destinationType == typeof(string)) && (value != null))
            {
                IFormattable formattable = value as IFormattable;
                if (formattable != null)
                {
                    return formattable.ToString("", culture);
                }
                return value.ToString();
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }

        /// <summary>
        /// String input is always accepted, whatever the DbType.
        /// </summary>
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            if (sourceType == typeof(string))
            {
                return true;
            }
            return base.CanConvertFrom(context, sourceType);
        }

        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            if (destinationType == typeof(string))
            {
                return true;
            }
            return base.CanConvertTo(context, destinationType);
        }
    }

    internal class NumberConverter : OracleDbTypeConverter
    {
        public NumberConverter()
        {
            this.DbType = OracleDbType.Number;
        }
    }

    internal class TimeStampTzConverter : OracleDbTypeConverter
    {
        public TimeStampTzConverter()
        {
            this.DbType = OracleDbType.TimeStampTZ;
        }
    }

    internal class IntervalDsConverter : OracleDbTypeConverter
    {
        public IntervalDsConverter()
        {
            this.DbType = OracleDbType.IntervalDS;
        }
    }

    internal class IntervalYmConverter : OracleDbTypeConverter
    {
        public IntervalYmConverter()
        {
            this.DbType = OracleDbType.IntervalYM;
        }
    }

    internal class RefConverter : OracleDbTypeConverter
    {
        public RefConverter()
        {
            this.DbType = OracleDbType.Ref;
        }
    }

    /// <summary>
    /// This adds DateTime conversion in both directions on top of the text handling of the base
    /// converter.
    /// </summary>
    internal class DateConverter : OracleDbTypeConverter
    {
        public DateConverter()
        {
            this.DbType = OracleDbType.Date;
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            // This calls GetType on value, so value must not be null.
            if (value.GetType() == typeof(DateTime))
            {
                return new OracleDateValue((DateTime) value);
            }
            return base.ConvertFrom(context, culture, value);
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if ((destinationType == typeof(DateTime)) && (value != null))
            {
                // The value is cast directly, so it must be the date value type this converter
                // produces.
                return ((OracleDateValue) value).ToDateTime();
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }

        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            if (sourceType == typeof(DateTime))
            {
                return true;
            }
            return base.CanConvertFrom(context, sourceType);
        }

        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            if (destinationType == typeof(DateTime))
            {
                return true;
            }
            return base.CanConvertTo(context, destinationType);
        }
    }

    /// <summary>
    /// This adds byte array conversion. Text is parsed with the same parser the base class uses for
    /// Raw.
    /// </summary>
    internal class RawConverter : OracleDbTypeConverter
    {
        public RawConverter()
        {
            this.DbType = OracleDbType.Raw;
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            string str = value as string;
            if (str != null)
            {
                return OracleBinaryValue.Parse(str);
            }
            byte[] buffer = value as byte[];
            if (buffer != null)
            {
                // The byte array is passed to the value's constructor as is.
                return new OracleBinaryValue(buffer);
            }
            return base.ConvertFrom(context, culture, value);
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if ((destinationType == typeof(byte[])) && (value != null))
            {
                // The value is cast directly, so it must be the binary value type this converter
                // produces.
                return ((OracleBinaryValue) value).GetValue();
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }

        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            if (sourceType == typeof(byte[]))
            {
                return true;
            }
            return base.CanConvertFrom(context, sourceType);
        }

        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            if (destinationType == typeof(byte[]))
            {
                return true;
            }
            return base.CanConvertTo(context, destinationType);
        }
    }

    /// <summary>
    /// There is no Clob case in the base switch, so text input falls through to
    /// TypeConverter.ConvertFrom.
    /// </summary>
    internal class ClobConverter : OracleDbTypeConverter
    {
        public ClobConverter()
        {
            this.DbType = OracleDbType.Clob;
        }
    }

    internal class XmlConverter : OracleDbTypeConverter
    {
        public XmlConverter()
        {
            this.DbType = OracleDbType.Xml;
        }
    }
}
