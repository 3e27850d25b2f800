/*
 * Decodes and encodes one column or parameter slot in an OCI row buffer. It overrides the base
 * reader only for native types whose slot holds an OCI handle or descriptor pointer instead of
 * inline data: LOB locators, result-set statements, timestamp and interval descriptors, and
 * object, collection, XML, AnyData and REF handles. It also converts float and integer forms to
 * OracleNumber through OCI calls. Each getter checks NativeType or ProviderType and either wraps
 * the pointer at the start offset or falls back to the base class. WriteValue stores handles or
 * newly allocated descriptors into the slot, and FreeDescriptor releases the timestamp and
 * interval descriptors. When nochain is set, the byte just before a slot is read as a flag and
 * then cleared.
 */
using System;
using System.Runtime.InteropServices;
using Devart.Common;

namespace Devart.Data.Oracle
{
    /// <summary>
    /// Keeps no per-row state: every decoder takes the row buffer and offset as arguments. The only
    /// fields are the session's OCI entry points, its handles and the isSimple flag, which is
    /// computed once.
    /// </summary>
    internal sealed class OciNativeValueReader : DataReaderBase
    {
        #region constants
        /// <summary>
        /// Native type codes matched against NativeType; case labels below use these or the bare
        /// numbers 246, 247 and 248 as they stand.
        /// </summary>
        private const int SqltNum = 2;
        private const int SqltInt = 3;
        private const int SqltFlt = 4;
        private const int SqltVnu = 6;
        private const int SqltBFloat = 21;
        private const int SqltBDouble = 22;
        private const int SqltOpaque = 58;
        private const int SqltLvb = 95;
        private const int SqltIBFloat = 100;
        private const int SqltIBDouble = 101;
        private const int SqltNty = 108;
        private const int SqltRef = 110;
        private const int SqltClob = 112;
        private const int SqltBlob = 113;
        private const int SqltBFile = 114;
        private const int SqltCFile = 115;
        private const int SqltRSet = 116;
        private const int SqltNco = 122;
        private const int SqltTimeStamp = 187;
        private const int SqltTimeStampTz = 188;
        private const int SqltIntervalYm = 189;
        private const int SqltIntervalDs = 190;
        private const int SqltTimeStampLtz = 232;

        /// <summary>
        /// Descriptor type codes passed to OCIDescriptorAlloc and OCIDescriptorFree. WriteValue and
        /// FreeDescriptor each map the timestamp and interval native types to these codes, so both
        /// mappings must agree for a descriptor to be freed with the type it was allocated with.
        /// </summary>
        private const int DtypeIntervalYm = 62;
        private const int DtypeIntervalDs = 63;
        private const int DtypeTimeStamp = 68;
        private const int DtypeTimeStampTz = 69;
        private const int DtypeTimeStampLtz = 70;

        /// <summary>
        /// Column type codes compared with TimesTenType when the server is TimesTen, in GetValue
        /// and GetDataTypeName.
        /// </summary>
        private const int TtTinyInt = 32001;
        private const int TtSmallInt = 32002;
        private const int TtInteger = 32003;
        private const int TtBigInt = 32004;
        private const int TtBinary = 32005;
        private const int TtVarBinary = 32006;

        /// <summary>
        /// Error number of the OracleException that WriteValue throws for timestamp and interval
        /// values when the session's server version is below MinTimestampServerVersion.
        /// </summary>
        private const int UnsupportedTypeError = 3115;
        private const int MinTimestampServerVersion = 9000000;
        #endregion constants

        #region fields
        /// <summary>
        /// False for the native types whose slot holds a handle or descriptor; GetDateTime and
        /// GetOracleString test it to skip pointer handling for inline types.
        /// </summary>
        private readonly bool isSimple;
        /// <summary>
        /// OCI function table of the command's session; every native call made here goes through
        /// it.
        /// </summary>
        private OciApi ocidrv;
        /// <summary>
        /// Environment handle of the session, passed to descriptor allocation, interval setting and
        /// the raw size and pointer calls.
        /// </summary>
        private readonly HandleRef lenv;
        /// <summary>
        /// Error handle of the session, passed to the number conversion and interval calls whose
        /// results go through Check.
        /// </summary>
        private readonly HandleRef lerrh;

        #endregion fields

        #region constructor

        /// <summary>
        /// The encoding, handles and OCI table all come from command.GetSession(), so the reader is
        /// bound to that session.
        /// </summary>
        public OciNativeValueReader(OciCommand command, int i, int rowmult, Type _AccessorType, OracleTypeInfo _typeInfo) :
            base(command, i, rowmult, _AccessorType, command.GetSession().GetEncoding(), _typeInfo)
        {
            this.lenv = command.GetSession().GetEnvironmentHandle();
            this.lerrh = command.GetSession().GetErrorHandle();

            ocidrv = command.GetSession().GetOciApi();

            // Classifies the type once so decoders can test a bool. The list covers the
            // handle-based types, including 247 and 248, but not the interval or raw types, which
            // other methods test on their own.
            int type = this.NativeType;
            switch (type)
            {
                case SqltOpaque:
                case SqltNty:
                case SqltRef:
                case SqltClob:
                case SqltBlob:
                case SqltBFile:
                case SqltCFile:
                case SqltRSet:
                case SqltNco:
                case SqltTimeStamp:
                case SqltTimeStampTz:
                case SqltTimeStampLtz:
                case 247:
                case 248:
                    isSimple = false;
                    break;
                default:
                    isSimple = true;
                    break;
            }
        }

        #endregion constructor

        #region DECODERS

        public override byte GetByte(byte[] ba, int start, int len)
        {
            return base.GetByte(ba, start, len);
        }

        /// <summary>
        /// Timestamp types store a descriptor pointer at start, which OracleTimeStampValue converts
        /// using the connection. Every other type, including non-timestamp handle types, falls
        /// through to the base decoder.
        /// </summary>
        public override DateTime GetDateTime(byte[] ba, int start, int len)
        {
            if (!isSimple)
            {
                int ntype = this.NativeType;
                switch (ntype)
                {
                    case SqltTimeStamp:
                    case SqltTimeStampTz:
                    case SqltTimeStampLtz:
                        return OracleTimeStampValue.ToDateTime(NativeBuffer.ReadIntPtr(ba, start), this.GetConnection());
                }
            }

            return base.GetDateTime(ba, start, len);
        }

        public override TimeSpan GetTimeSpan(byte[] ba, int start, int len)
        {
            return base.GetTimeSpan(ba, start, len);
        }

        public override decimal GetDecimal(byte[] ba, int start, int len)
        {
            return base.GetDecimal(ba, start, len);
        }

        /// <summary>
        /// When the client is not the native one, the target type is decimal and the slot is a
        /// NUMBER form, the bytes are decoded with DecimalReader and narrowed to double. Any
        /// exception there is swallowed and the base decoder is tried instead.
        /// </summary>
        public override double GetDouble(byte[] ba, int start, int len)
        {
            if (!IsNativeClient && Type == typeof(decimal))
            {
                if (this.NativeType == SqltVnu || this.NativeType == SqltNum)
                {
                    try
                    {
                        return (double)DecimalReader.Read(ba, start);
                    }
                    catch { }
                }
            }
            return base.GetDouble(ba, start, len);
        }

        /// <summary>
        /// Same decimal path as GetDouble, narrowed to float, with the same fallback to the base
        /// decoder on failure.
        /// </summary>
        public override float GetFloat(byte[] ba, int start, int len)
        {
            if (!IsNativeClient && Type == typeof(decimal))
            {
                if (this.NativeType == SqltVnu || this.NativeType == SqltNum)
                {
                    try
                    {
                        return (float)DecimalReader.Read(ba, start);
                    }
                    catch { }
                }
            }
            return base.GetFloat(ba, start, len);
        }

        /// <summary>
        /// Year-month intervals are returned as a total month count. For this native type
        /// GetOracleIntervalDs wraps the descriptor in a DateTimeValue, and the count is then cast
        /// to short.
        /// </summary>
        public override short GetInt16(byte[] ba, int start, int len)
        {
            int ntype = this.NativeType;
            if (ntype == SqltIntervalYm)
            {
                return (short)this.GetOracleIntervalDs(ba, start, len).GetTotalMonths();
            }
            return base.GetInt16(ba, start, len);
        }

        /// <summary>
        /// Same month count as GetInt16, cast to int.
        /// </summary>
        public override int GetInt32(byte[] ba, int start, int len)
        {
            int ntype = this.NativeType;
            if (ntype == SqltIntervalYm)
            {
                return (int)this.GetOracleIntervalDs(ba, start, len).GetTotalMonths();
            }
            return base.GetInt32(ba, start, len);
        }

        /// <summary>
        /// Same month count as GetInt16, returned without narrowing.
        /// </summary>
        public override long GetInt64(byte[] ba, int start, int len)
        {
            int ntype = this.NativeType;
            if (ntype == SqltIntervalYm)
            {
                return this.GetOracleIntervalDs(ba, start, len).GetTotalMonths();
            }
            return base.GetInt64(ba, start, len);
        }

        /// <summary>
        /// Only the result-set type is decoded here: its slot holds a statement handle, which
        /// becomes a new OciStatement on the connection. All other types go to the base decoder.
        /// </summary>
        public override IOciStatement GetOracleString(byte[] ba, int start, bool nochain)
        {
            if (isSimple)
                return base.GetOracleString(ba, start, nochain);

            int ntype = this.NativeType;
            if (ntype == SqltRSet)
            {
                // decalzero is passed to OciStatement. It stays true unless nochain is set and the
                // byte before the slot is already 0. That byte is then cleared, so a second
                // nochain read of the same slot gets false.
                bool decalzero = true;
                if (nochain)
                {
                    if (ba[start - 1] == 0)
                        decalzero = false;
                    ba[start - 1] = 0;
                }

                IntPtr mstmt = NativeBuffer.ReadIntPtr(ba, start);
                return new OciStatement(this.GetConnection(), mstmt, decalzero);
            }

            return base.GetOracleString(ba, start, nochain);
        }

        public override OracleBinaryValue GetOracleBinary(byte[] ba, int start, int len)
        {
            return base.GetOracleBinary(ba, start, len);
        }

        public override OracleDateValue GetOracleTimeStampTz(byte[] ba, int start, int len)
        {
            return base.GetOracleTimeStampTz(ba, start, len);
        }

        /// <summary>
        /// Timestamp descriptors are wrapped together with ProviderType, so the wrapper knows which
        /// of the three timestamp kinds it holds.
        /// </summary>
        public override OracleTimeStampValue GetOracleTimeStamp(byte[] ba, int start, int len)
        {
            int ntype = this.NativeType;
            switch (ntype)
            {
                case SqltTimeStamp:
                case SqltTimeStampTz:
                case SqltTimeStampLtz:
                    return new OracleTimeStampValue(NativeBuffer.ReadIntPtr(ba, start), this.ProviderType, this.GetConnection());
                default:
                    return base.GetOracleTimeStamp(ba, start, len);
            }
        }

        /// <summary>
        /// A day-second native type is wrapped into a DecimalValue from its descriptor pointer;
        /// other types go to the base decoder.
        /// </summary>
        public override DecimalValue GetOracleIntervalYm(byte[] ba, int start, int len)
        {
            int ntype = this.NativeType;
            if (ntype == SqltIntervalDs)
                return new DecimalValue(NativeBuffer.ReadIntPtr(ba, start), this.GetConnection());

            return base.GetOracleIntervalYm(ba, start, len);
        }

        /// <summary>
        /// A year-month native type is wrapped into a DateTimeValue from its descriptor pointer;
        /// GetInt16, GetInt32 and GetInt64 also use this path for month counts.
        /// </summary>
        public override DateTimeValue GetOracleIntervalDs(byte[] ba, int start, int len)
        {
            int ntype = this.NativeType;
            if (ntype == SqltIntervalYm)
                return new DateTimeValue(NativeBuffer.ReadIntPtr(ba, start), this.GetConnection());

            return base.GetOracleIntervalDs(ba, start, len);
        }

        /// <summary>
        /// LOB and file types hold a locator pointer at start. The pointer is wrapped in a
        /// LobStreamBase with the duration from GetOciDurationForLob.
        /// </summary>
        public override ConvertedValue GetOracleLob(byte[] ba, int start, bool nochain, bool hasValue)
        {
            int ntype = this.NativeType;
            switch (ntype)
            {
                case SqltClob:
                case SqltBlob:
                case SqltBFile:
                case SqltCFile:
                    {
                        // Without nochain the flag comes from hasValue. With nochain it comes from
                        // the byte before the slot, which is then cleared, so the next nochain
                        // read of the slot sees false.
                        bool decalzero = hasValue;
                        if (nochain)
                        {
                            decalzero = ba[start - 1] != 0;
                            ba[start - 1] = 0;
                        }

                        IntPtr loc = NativeBuffer.ReadIntPtr(ba, start);
                        short charsetId = 0;
                        // The CLOB and CFILE codes get charset id 1000 when the session is Unicode
                        // or ForceUnicode is set; all other cases keep 0.
                        if ((this.GetConnection().GetSession().IsUnicode() || OracleIdentifierUtils.ForceUnicode)
                            && (this.NativeType == SqltClob || this.NativeType == SqltCFile))
                            charsetId = 1000;

                        return new LobStreamBase(this.GetConnection(), loc, charsetId, this.GetOciDurationForLob(), decalzero);
                    }
                default:
                    return base.GetOracleLob(ba, start, nochain, hasValue);
            }
        }

        /// <summary>
        /// Converts binary float, double and integer slots to OracleNumber through OCI, writing
        /// into a new 22-byte buffer. For example, an SqltInt slot holding 5 is read as an Int32
        /// and converted by OCINumberFromInt. A non-zero result goes to Check before the buffer is
        /// wrapped.
        /// </summary>
        public override OracleNumber GetOracleNumber(byte[] ba, int start, int len)
        {
            int ntype = this.NativeType;
            switch (ntype)
            {
                case SqltFlt:
                case SqltBDouble:
                case SqltIBDouble:
                    {
                        // Code SqltFlt is read as an 8-byte double here, the same way as the
                        // binary double codes.
                        double real = EndianBitConverter.ToDouble(ba, start);
                        byte[] number = new byte[22];
                        Check(ocidrv.OCINumberFromReal(lerrh, ref real, Marshal.SizeOf(typeof(double)), number));
                        return new OracleNumber(number);
                    }
                case SqltBFloat:
                case SqltIBFloat:
                    {
                        float real = EndianBitConverter.ToSingle(ba, start);
                        byte[] number = new byte[22];
                        Check(ocidrv.OCINumberFromReal(lerrh, ref real, Marshal.SizeOf(typeof(float)), number));
                        return new OracleNumber(number);
                    }
                case SqltInt:
                case 246:
                    {
                        int integer = EndianBitConverter.ToInt32(ba, start);
                        byte[] number = new byte[22];
                        // The size argument is the 4 bytes of int from Marshal.SizeOf; the value 2
                        // is passed as it stands.
                        Check(ocidrv.OCINumberFromInt(lerrh, ref integer, Marshal.SizeOf(typeof(int)), 2, number));
                        return new OracleNumber(number);
                    }
                default:
                    return base.GetOracleNumber(ba, start, len);
            }
        }

        public override OracleIntervalText GetIntervalText(byte[] ba, int start, int len)
        {
            return base.GetIntervalText(ba, start, len);
        }

        /// <summary>
        /// The object, collection, XML and AnyData getters share ComplexObjectSwitch. The
        /// previously returned value is cast and passed in, so it can be reused when the slot still
        /// points at the same handle. Any other ProviderType goes to the base decoder.
        /// </summary>
        public override IObjectValue GetOracleObject(byte[] ba, int start, bool nochain, IObjectValue previous)
        {
            if (this.ProviderType == OracleDbType.Object)
                return (IObjectValue)ComplexObjectSwitch(ba, start, nochain, (ObjectValue)previous);

            return base.GetOracleObject(ba, start, nochain, previous);
        }

        public override NodeFlags GetOracleCollection(byte[] ba, int start, bool nochain, NodeFlags previous)
        {
            OracleDbType dbType = this.ProviderType;
            if (dbType == OracleDbType.Array || dbType == OracleDbType.Table)
                return (NodeFlags)ComplexObjectSwitch(ba, start, nochain, (ArrayCollection)previous);

            return base.GetOracleCollection(ba, start, nochain, previous);
        }

        public override global::OracleXmlValue GetOracleXml(byte[] ba, int start, bool nochain, global::OracleXmlValue previous)
        {
            if (this.ProviderType == OracleDbType.Xml)
                return (OracleXmlValue)ComplexObjectSwitch(ba, start, nochain, (XmlTypeValue)previous);

            return base.GetOracleXml(ba, start, nochain, previous);
        }

        public override AnyDataValueBase GetOracleAnyData(byte[] ba, int start, bool nochain, AnyDataValueBase previous)
        {
            if (this.ProviderType == OracleDbType.AnyData)
                return (AnyDataValueBase)ComplexObjectSwitch(ba, start, nochain, (AnyDataValue)previous);

            return base.GetOracleAnyData(ba, start, nochain, previous);
        }

        public override LobHandle GetOracleRef(byte[] ba, int start, bool nochain, LobHandle previous)
        {
            if (this.ProviderType == OracleDbType.Ref)
            {
                IntPtr refHandle = NativeBuffer.ReadIntPtr(ba, start);
                // Reuses the previous wrapper when its handle equals the one in the slot;
                // otherwise a new RefValue is built, with its last argument set to !nochain.
                if (previous != null && ((RefValue)previous).GetHandle().Handle == refHandle)
                    return previous;

                return new RefValue(refHandle, this.TypeInfo, this.GetConnection(), !nochain);
            }
            return base.GetOracleRef(ba, start, nochain, previous);
        }

        /// <summary>
        /// Writes a value into the slot for the handle-based types and leaves inline types to the
        /// base. In every case handled here, a null value clears or zeroes the slot.
        /// </summary>
        public override void WriteValue(byte[] ba, int start, object value)
        {
            int ntype = this.NativeType;
            switch (ntype)
            {
                case SqltClob:
                case SqltBlob:
                case SqltBFile:
                case SqltCFile:
                    {
                        // A LobStreamBase contributes its locator. Any other non-null value is
                        // unboxed as an IntPtr, so it must already be a boxed locator pointer.
                        if (value != null && value != DBNull.Value)
                        {
                            LobStreamBase lob = value as LobStreamBase;
                            if (lob != null)
                            {
                                NativeBuffer.WriteIntPtr(ba, start, lob.GetLocator());
                                return;
                            }
                            NativeBuffer.WriteIntPtr(ba, start, (IntPtr)value);
                            return;
                        }
                        NativeBuffer.Clear(ba, start);
                        return;
                    }

                case SqltRSet:
                    {
                        // Only null clears the slot here; any other value is cast to OciStatement
                        // and its handle is stored.
                        if (value != null)
                        {
                            OciStatement statement = (OciStatement)value;
                            NativeBuffer.WriteIntPtr(ba, start, statement.GetHandle());
                            return;
                        }
                        NativeBuffer.Clear(ba, start);
                        return;
                    }

                case SqltIntervalYm:
                    {
                        // Interval and timestamp writes need a server version of at least
                        // MinTimestampServerVersion; older servers get an OracleException with
                        // UnsupportedTypeError.
                        if (this.GetConnection().GetSession().GetServerVersion() < MinTimestampServerVersion)
                            throw new OracleException(UnsupportedTypeError, ResourceLookup.GetString("UnsupportedDataType"));

                        if (value != null)
                        {
                            DateTimeValue interval = (DateTimeValue)value;
                            IntPtr descriptor;
                            // A new descriptor is allocated and set to zero from an OCINumber
                            // built from the integer 0. It then gets the year and month of the
                            // DateTimeValue, and its pointer stays allocated in the slot until
                            // FreeDescriptor is called.
                            Check(ocidrv.OCIDescriptorAlloc(lenv, out descriptor, DtypeIntervalYm, 0u, 0u));
                            int zero = 0;
                            byte[] number = new byte[22];
                            Check(ocidrv.OCINumberFromInt(lerrh, ref zero, 4, 0, number));
                            Check(ocidrv.OCIIntervalFromNumber(lenv, lerrh, descriptor, number));
                            Check(ocidrv.OCIIntervalSetYearMonth(lenv, lerrh, interval.GetYears(), interval.GetMonths(), descriptor));
                            NativeBuffer.WriteIntPtr(ba, start, descriptor);
                            return;
                        }
                        NativeBuffer.Clear(ba, start);
                        return;
                    }

                case SqltIntervalDs:
                    {
                        if (this.GetConnection().GetSession().GetServerVersion() < MinTimestampServerVersion)
                            throw new OracleException(UnsupportedTypeError, ResourceLookup.GetString("UnsupportedDataType"));

                        if (value != null)
                        {
                            DecimalValue interval = (DecimalValue)value;
                            IntPtr descriptor;
                            // Same sequence for day-second intervals: days, hours, minutes,
                            // seconds and nanoseconds are taken from the DecimalValue.
                            Check(ocidrv.OCIDescriptorAlloc(lenv, out descriptor, DtypeIntervalDs, 0u, 0u));
                            int zero = 0;
                            byte[] number = new byte[22];
                            Check(ocidrv.OCINumberFromInt(lerrh, ref zero, 4, 0, number));
                            Check(ocidrv.OCIIntervalFromNumber(lenv, lerrh, descriptor, number));
                            Check(ocidrv.OCIIntervalSetDaySecond(lenv, lerrh, interval.GetDays(), interval.GetHours(),
                                interval.GetMinutes(), interval.GetSeconds(), interval.GetNanoseconds(), descriptor));
                            NativeBuffer.WriteIntPtr(ba, start, descriptor);
                            return;
                        }
                        NativeBuffer.Clear(ba, start);
                        return;
                    }

                case SqltTimeStamp:
                case SqltTimeStampTz:
                case SqltTimeStampLtz:
                    {
                        if (this.GetConnection().GetSession().GetServerVersion() < MinTimestampServerVersion)
                            throw new OracleException(UnsupportedTypeError, ResourceLookup.GetString("UnsupportedDataType"));

                        if (value != null)
                        {
                            OracleTimeStampValue timeStamp = (OracleTimeStampValue)value;
                            // Maps the native timestamp code to its descriptor type;
                            // FreeDescriptor repeats the same mapping.
                            int datetimeType = 0;
                            switch (this.NativeType)
                            {
                                case SqltTimeStamp:
                                    datetimeType = DtypeTimeStamp;
                                    break;
                                case SqltTimeStampTz:
                                    datetimeType = DtypeTimeStampTz;
                                    break;
                                case SqltTimeStampLtz:
                                    datetimeType = DtypeTimeStampLtz;
                                    break;
                            }

                            IntPtr descriptor;
                            Check(ocidrv.OCIDescriptorAlloc(lenv, out descriptor, datetimeType, 0u, 0u));

                            // If construction throws, the descriptor is freed before rethrowing,
                            // so a failed write leaves no allocated descriptor behind. On success
                            // the slot keeps the descriptor.
                            try
                            {
                                byte[] timeZone = null;
                                int timeZoneLength = 0;
                                // The time zone text is encoded with the session encoding and
                                // passed only for TimeStampTZ values; otherwise a null array with
                                // length 0 is passed.
                                if (timeStamp.GetDbType() == OracleDbType.TimeStampTZ)
                                {
                                    timeZone = this.GetConnection().GetSession().GetEncoding().GetBytes(timeStamp.GetTimeZone());
                                    timeZoneLength = timeZone.Length;
                                }

                                // Components are narrowed as they are passed: year to short, month
                                // through second to byte, and fraction to uint.
                                Check(ocidrv.OCIDateTimeConstruct(lenv, lerrh, descriptor, (short)timeStamp.GetYear(),
                                    (byte)timeStamp.GetMonth(), (byte)timeStamp.GetDay(), (byte)timeStamp.GetHour(),
                                    (byte)timeStamp.GetMinute(), (byte)timeStamp.GetSecond(), (uint)timeStamp.GetFraction(),
                                    timeZone, (uint)timeZoneLength));
                            }
                            catch
                            {
                                ocidrv.OCIDescriptorFree(descriptor, datetimeType);
                                throw;
                            }
                            NativeBuffer.WriteIntPtr(ba, start, descriptor);
                            return;
                        }
                        NativeBuffer.Clear(ba, start);
                        return;
                    }

                case SqltOpaque:
                case SqltNty:
                case SqltNco:
                case 247:
                case 248:
                    {
                        // Complex types use two pointer-sized slots: the object handle, then its
                        // indicator handle. A null or DBNull value writes a zero object pointer
                        // and ComplexValue.NullIndicator.
                        if (value == null || value == DBNull.Value)
                        {
                            NativeBuffer.WriteIntPtr(ba, start, IntPtr.Zero);
                            NativeBuffer.WriteIntPtr(ba, start + IntPtr.Size, ComplexValue.NullIndicator);
                            return;
                        }

                        ComplexValue complex = (ComplexValue)value;
                        NativeBuffer.WriteIntPtr(ba, start, complex.GetObjectHandle().Handle);
                        NativeBuffer.WriteIntPtr(ba, start + IntPtr.Size, complex.GetIndicatorHandle().Handle);
                        return;
                    }

                // A REF slot holds only the handle; null and DBNull write zero.
                case SqltRef:
                    {
                        if (value == null || value == DBNull.Value)
                        {
                            NativeBuffer.WriteIntPtr(ba, start, IntPtr.Zero);
                            return;
                        }

                        RefValue reference = (RefValue)value;
                        NativeBuffer.WriteIntPtr(ba, start, reference.GetHandle().Handle);
                        return;
                    }

                default:
                    base.WriteValue(ba, start, value);
                    return;
            }
        }

        /// <summary>
        /// On TimesTen, an integer native type is decoded according to TimesTenType, returning
        /// byte, short, int or long. Other TimesTen codes and all other servers use the base
        /// GetValue.
        /// </summary>
        public override object GetValue(byte[] ba, int start, int len)
        {
            if (this.GetConnection().GetServerType() == OracleServerType.TimesTen && this.NativeType == SqltInt)
            {
                switch (this.TimesTenType)
                {
                    case TtTinyInt:
                        return base.GetByte(ba, start, len);
                    case TtSmallInt:
                        return base.GetInt16(ba, start, len);
                    case TtInteger:
                        return base.GetInt32(ba, start, len);
                    case TtBigInt:
                        return base.GetInt64(ba, start, len);
                }
            }
            return base.GetValue(ba, start, len);
        }

        #endregion DECODERS

        #region convert

        /// <summary>
        /// Values with the SqltLvb code hold an OCI raw handle. Its size and data pointer come from
        /// OCIRawSize and OCIRawPtr, and the bytes are copied into a managed array before wrapping.
        /// </summary>
        protected override object GetRawBytes(byte[] ba, int start)
        {
            int ntype = this.NativeType;
            if (ntype == SqltLvb)
            {
                IntPtr raw = NativeBuffer.ReadIntPtr(ba, start);

                byte[] bytes = new byte[ocidrv.OCIRawSize(lenv, raw)];
                Marshal.Copy(ocidrv.OCIRawPtr(lenv, raw), bytes, 0, bytes.Length);
                return new OracleBinaryValue(bytes);
            }
            return base.GetRawBytes(ba, start);
        }

        /// <summary>
        /// Builds the wrapper for an object, collection, XML or AnyData slot; the first pointer is
        /// the value handle. It returns null for a zero handle or an unsupported ProviderType. It
        /// returns pval unchanged when pval already wraps the same handle, so repeated reads of an
        /// unchanged slot reuse one wrapper.
        /// </summary>
        private ComplexValue ComplexObjectSwitch(byte[] ba, int start, bool nochain, ComplexValue pval)
        {
            IntPtr addr = NativeBuffer.ReadIntPtr(ba, start);
            if (addr == IntPtr.Zero)
                return null;
            if (pval != null && pval.GetHandle() == addr)
                return pval;

            // The type-info pointer is read from the pointer-sized slot that follows the handle.
            IntPtr tinfo = NativeBuffer.ReadIntPtr(ba, start + IntPtr.Size);

            ComplexValue objectArg = null;
            bool attached = true;
            // With nochain, objects and collections are always created detached. XML and AnyData
            // stay attached only when the byte before the slot is non-zero.
            if (nochain)
            {
                switch (this.TypeInfo.ProviderType)
                {
                    case OracleDbType.Array:
                    case OracleDbType.Object:
                    case OracleDbType.Table:
                        attached = false;
                        break;
                    default:
                        if (ba[start - 1] == 0)
                            attached = false;
                        break;
                }
            }

            switch (this.TypeInfo.ProviderType)
            {
                case OracleDbType.Array:
                    objectArg = new ArrayCollection(new HandleRef(this.TypeInfo, addr),
                        tinfo, this.TypeInfo, this.GetConnection(), false, attached);
                    break;

                case OracleDbType.Object:
                    objectArg = new ObjectValue(new HandleRef(this.TypeInfo, addr),
                        tinfo, this.TypeInfo, this.GetConnection(), false, attached);
                    break;

                case OracleDbType.Table:
                    objectArg = new TableCollection(new HandleRef(this.TypeInfo, addr),
                        tinfo, this.TypeInfo, this.GetConnection(), false, attached);
                    break;

                case OracleDbType.Xml:
                    objectArg = new XmlTypeValue(new HandleRef(this.TypeInfo, addr),
                        tinfo, this.GetConnection(), attached);
                    break;

                case OracleDbType.AnyData:
                    objectArg = new AnyDataValue(new HandleRef(this.TypeInfo, addr),
                        tinfo, this.GetConnection(), false, attached);
                    break;

                default:
                    return null;
            }

            // Clears the byte before the slot only when a wrapper was created attached under
            // nochain. A later nochain read that builds a new wrapper therefore creates it
            // detached.
            if (nochain && attached && objectArg != null)
                ba[start - 1] = 0;

            return objectArg;
        }

        #endregion convert

        /// <summary>
        /// Zero means success; any other OCI result is handed to the session's CheckError.
        /// </summary>
        private void Check(int result)
        {
            if (result != 0)
                this.GetConnection().GetSession().CheckError(result);
        }

        /// <summary>
        /// TimesTen columns report a TimesTen name when TimesTenType matches one of the listed
        /// codes. Named object, REF and the other listed handle types report the user type name
        /// from TypeInfo, and everything else uses the base name.
        /// </summary>
        public override string GetDataTypeName()
        {
            if (this.GetConnection().GetServerType() == OracleServerType.TimesTen)
            {
                switch (this.TimesTenType)
                {
                    case TtTinyInt:
                        return "TT_TINYINT";

                    case TtSmallInt:
                        return "TT_SMALLINT";

                    case TtInteger:
                        return "TT_INTEGER";

                    case TtBigInt:
                        return "TT_BIGINT";

                    case TtBinary:
                        return "BINARY";

                    case TtVarBinary:
                        return "VARBINARY";
                }
            }

            switch (this.NativeType)
            {
                case SqltNty:
                case SqltRef:
                case SqltNco:
                case 247:
                case 248:
                    return this.TypeInfo.GetTypeName();
            }
            return base.GetDataTypeName();
        }

        /// <summary>
        /// The reader's context is the OciCommand passed to the constructor; the name is used as it
        /// stands.
        /// </summary>
        public OciCommand GetConnection() { return (OciCommand)this.Context; }

        /// <summary>
        /// Releases the descriptor that WriteValue allocated for timestamp and interval types.
        /// Other types return at once, and a zero pointer in the slot is skipped.
        /// </summary>
        internal void FreeDescriptor(byte[] ba, int start)
        {
            switch (this.NativeType)
            {
                case SqltTimeStamp:
                case SqltTimeStampTz:
                case SqltIntervalYm:
                case SqltIntervalDs:
                case SqltTimeStampLtz:
                    break;
                default:
                    return;
            }

            IntPtr tsHandle = NativeBuffer.ReadIntPtr(ba, start);
            if (tsHandle != IntPtr.Zero)
            {
                int datetimeType = 0;
                switch (this.NativeType)
                {
                    case SqltTimeStamp:
                        datetimeType = DtypeTimeStamp;
                        break;
                    case SqltTimeStampTz:
                        datetimeType = DtypeTimeStampTz;
                        break;
                    case SqltTimeStampLtz:
                        datetimeType = DtypeTimeStampLtz;
                        break;
                    case SqltIntervalDs:
                        datetimeType = DtypeIntervalDs;
                        break;
                    case SqltIntervalYm:
                        datetimeType = DtypeIntervalYm;
                        break;
                }

                // Uses the same native-to-descriptor mapping as WriteValue, so the free call gets
                // the type the descriptor was allocated with.
                Check(this.ocidrv.OCIDescriptorFree(tsHandle, datetimeType));
            }
        }
    }
}
