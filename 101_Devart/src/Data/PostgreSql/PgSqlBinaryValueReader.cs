/*
 * Decodes PostgreSQL binary-format column values from a byte buffer into .NET and provider types,
 * overriding the base PgSqlField decoding for integers, floats, numerics, dates and times,
 * intervals, geometric shapes, network addresses, bit strings, ranges, arrays and composite rows.
 * Every decoder takes the buffer, the value's start position and its byte length, and reads
 * multi-byte fields as big-endian. It does this through IPAddress.NetworkToHostOrder, through
 * ReadBigEndianInt32, or by reversing a copied byte range with PgSqlUtils.GetReversedBytes before
 * handing it to BitConverter. GetValue, GetString and the other public getters switch on FieldType
 * and route to the protected parsers. Containers such as arrays, ranges and rows call back into
 * the scalar parsers, and arrays do so through a fresh reader per element. The integerDateTimes
 * flag given at construction decides, for every time value, whether the 8-byte field is an integer
 * count of microseconds or a double of seconds.
 */
using System;
using System.Data;
using System.Data.Common;
using System.IO;
using System.Net;
using System.Text;
using System.Globalization;
using System.Collections;
using System.Runtime.InteropServices;
using Devart.Data.PostgreSql;
using Devart.Common;

namespace Devart.Data.PostgreSql {
    /// <summary>
    /// The only state added over PgSqlField is integerDateTimes; ParseArray builds a new instance
    /// per element so that the element type, not the array's, drives the FieldType switches.
    /// </summary>
    internal class PgSqlBinaryValueReader : PgSqlField {
        /// <summary>
        /// PgSqlType values with no named member, compared against FieldType in GetInt32,
        /// ReadByteValue and GetInt32Array.
        /// </summary>
        private const PgSqlType OidType = (PgSqlType)26;
        private const PgSqlType Int4OidArrayType = (PgSqlType)30;
        private const PgSqlType OidVectorType = (PgSqlType)10001;

        /// <summary>
        /// When true, time fields are read as Int64 microseconds and divided by 1000000 into
        /// seconds; when false, as a double already in seconds. It is copied into each per-element
        /// reader in ReadArrayElement and into the column fields built in ParseRow.
        /// </summary>
        bool integerDateTimes = false;

        /// <summary>
        /// The remaining flags are forwarded unchanged to PgSqlField; ReadArrayElement and ParseRow
        /// pass the same values on for nested values.
        /// </summary>
        public PgSqlBinaryValueReader(PgSqlConnection connection, PgSqlType pgSqlType, int typeOid, Encoding encoding, bool integerDateTimes, bool hexEncoded, bool useDateTimeOffset, bool reverseByteOrder)
            : base(connection, pgSqlType, typeOid, false, encoding, hexEncoded, useDateTimeOffset, reverseByteOrder) {
            this.integerDateTimes = integerDateTimes;
        }

        /// <summary>
        /// Returns a fresh copy of v3 bytes starting at v2. A negative v3, such as the NULL length
        /// -1, or a null buffer yields null, and a v3 of 0 yields an empty array.
        /// </summary>
        public override byte[] GetBytes(byte[] buf, int v2, int v3) {
            if (v3 < 0 || buf == null)
                return null;
            byte[] array = new byte[v3];
            Buffer.BlockCopy(buf, v2, array, 0, v3);
            return array;
        }

        public override void CopyBytes(byte[] buf, int srcOffset, byte[] target, int targetOffset, int length) {
            Buffer.BlockCopy(buf, srcOffset, target, targetOffset, length);
        }

        /// <summary>
        /// Only 4-byte integer and OidType columns are decoded here as big-endian; every other type
        /// falls back to the base conversion.
        /// </summary>
        public override int GetInt32(byte[] val, int position, int length) {
            PgSqlType fieldType = this.FieldType;
            if (fieldType == PgSqlType.Int || fieldType == OidType) {
                return GetInt32Value(val, position, length);
            } else {
                return base.GetInt32(val, position, length);
            }
        }

        /// <summary>
        /// Reads the value at its wire width (4, 2 or 8 bytes) and narrows it with Convert.ToByte,
        /// which throws OverflowException outside 0..255, so a stored 300 fails rather than
        /// wrapping.
        /// </summary>
        public override byte ReadByteValue(byte[] val, int position, int length) {
            PgSqlType fieldType = this.FieldType;
            if (fieldType == PgSqlType.Int || fieldType == OidType) {
                return Convert.ToByte(GetInt32Value(val, position, length));
            } else if (fieldType == PgSqlType.SmallInt) {
                return Convert.ToByte(GetInt16Value(val, position, length));
            } else if (fieldType == PgSqlType.BigInt) {
                return Convert.ToByte(GetInt64Value(val, position, length));
            } else {
                return base.ReadByteValue(val, position, length);
            }
        }

        /// <summary>
        /// end is captured before length is reused as an element count, so the oid-vector branch
        /// can still bound its reads by the original byte span.
        /// </summary>
        public override int[] GetInt32Array(byte[] val, int position, int length) {
            int end = position + length;
            int[] result = null;
            PgSqlType fieldType = this.FieldType;
            // Each 4-byte big-endian value becomes one element, and the first zero ends the result
            // so only the values before it are returned; for example, values 5, 7, 0, 9 give [5,
            // 7].
            if (fieldType == Int4OidArrayType) {
                length = length / 4;
                result = new int[length];
                for (int i = 0; i < length; i++) {
                    result[i] = IPAddress.NetworkToHostOrder(BitConverter.ToInt32(val, position + i * 4));
                    if (result[i] == 0) {
                        int[] truncated = new int[i];
                        // BlockCopy counts bytes, hence i * 4 for i ints.
                        System.Buffer.BlockCopy(result, 0, truncated, 0, i * 4);
                        return truncated;
                    }
                }
                return result;
            } else if (fieldType == OidVectorType) {
                // A value no longer than the 12-byte header has no count field and is returned as
                // an empty array.
                if (length <= 12)
                    return new int[0];
                // Skips the three leading int32 header fields so that position points at the
                // element count; the += 8 below then skips the count together with the int32 after
                // it.
                position += 12;
                int size = IPAddress.NetworkToHostOrder(System.BitConverter.ToInt32(val, position));
                // Each element takes 8 bytes (a length prefix plus the value), so a count larger
                // than the remaining bytes divided by 8 cannot fit and is rejected before
                // allocation.
                if (size < 0 || size > (end - position - 8) / 8)
                    throw new PgSqlException("Wrong format value");
                result = new int[size];
                position += 8;
                // position < end also stops the loop at the end of the value span, leaving any
                // unfilled slots at 0.
                for (int i = 0; i < size && position < end; i++) {
                    int elementSize = IPAddress.NetworkToHostOrder(System.BitConverter.ToInt32(val, position));
                    position += 4;
                    // Only 4-byte elements are accepted; any other length prefix, including -1,
                    // throws.
                    if (elementSize == 4) {
                        result[i] = IPAddress.NetworkToHostOrder(System.BitConverter.ToInt32(val, position));
                        position += 4;
                    }
                    else {
                        throw new Exception("Element of oid vector has unexpected type.");
                    }
                }
                return result;
            }
            return base.GetInt32Array(val, position, length);
        }

        /// <summary>
        /// Interval columns are decoded as an interval and converted with PgSqlTime.FromInterval;
        /// for other types the first 8 bytes hold the time.
        /// </summary>
        protected override PgSqlTime ParseTime(byte[] val, int position, int length, PgSqlType type) {
            if (this.FieldType == PgSqlType.Interval)
                return PgSqlTime.FromInterval(ParseInterval(val, position, length));

            // The reversal acts on this 8-byte copy, not on val, and its return value is not kept.
            byte[] microseconds = new byte[8];
            System.Buffer.BlockCopy(val, position, microseconds, 0, 8);
            PgSqlUtils.GetReversedBytes(microseconds, 0, 8, false);
            double num = 0;
            // In integer mode, for example, 45296000000 becomes 45296 seconds, and the final line
            // multiplies that back to 45296000000 for PgSqlTime.
            if (integerDateTimes)
                num = BitConverter.ToInt64(microseconds, 0) / 1000000.0;
            else
                num = BitConverter.ToDouble(microseconds, 0);

            // In integer mode num is always a finite quotient, so these infinity checks only fire
            // for double-encoded values.
            if (Double.IsPositiveInfinity(num))
                return PgSqlTime.MaxValue;
            else if (Double.IsNegativeInfinity(num))
                return PgSqlTime.Zero;

            // TimeSpan.MinValue marks the absence of a zone; only a 12-byte value carries a 4-byte
            // zone after the 8-byte time.
            TimeSpan tz = TimeSpan.MinValue;
            if (length == 12) {
                // HostToNetworkOrder performs the same byte swap as NetworkToHostOrder, so the
                // zone is read big-endian. It is then negated, so a stored 3600 becomes an offset
                // of -1 hour.
                int timezone = IPAddress.HostToNetworkOrder(BitConverter.ToInt32(val, 8 + position));
                tz = new TimeSpan(0, 0, -1 * timezone);
            }
            // The cast truncates any fraction below one microsecond that a double-encoded value
            // may carry.
            return new PgSqlTime((long)(num * 1000000), tz);
        }

        /// <summary>
        /// A length of 0 or -1 returns PgSqlTimeStamp.ddb. Date values are 4-byte day counts;
        /// timestamp and timestamptz values are 8-byte times counted from 2000-01-01, with the same
        /// integer/double split as ParseTime.
        /// </summary>
        protected override PgSqlTimeStamp ParseTimestamp(byte[] val, int position, int length, PgSqlType type) {
            if (length == -1 || length == 0)
                return PgSqlTimeStamp.ddb;

            if (type == PgSqlType.Date) {
                if (length != 4)
                    throw new PgSqlException("Wrong format value");

                // The extreme int32 values are mapped to dedicated PgSqlTimeStamp fields instead
                // of being applied as days.
                int days = IPAddress.HostToNetworkOrder(BitConverter.ToInt32(val, position));
                if (days == int.MinValue)
                    return PgSqlTimeStamp.dcz;
                if (days == int.MaxValue)
                    return PgSqlTimeStamp.dcy;

                // The day count, which may be negative, is applied to 2000-01-01 through a(days).
                PgSqlTimeStamp result = new PgSqlTimeStamp(2000, 1, 1);
                return result.a(days);
            }

            byte[] microseconds = new byte[8];
            System.Buffer.BlockCopy(val, position, microseconds, 0, 8);
            PgSqlUtils.GetReversedBytes(microseconds, 0, microseconds.Length, false);
            double num = 0;

            // Int64.MaxValue and Int64.MinValue are turned into infinities so that integer and
            // double encodings share the checks below.
            if (integerDateTimes) {
                long l = BitConverter.ToInt64(microseconds, 0);
                if (l == Int64.MaxValue)
                    num = Double.PositiveInfinity;
                else if (l == Int64.MinValue)
                    num = Double.NegativeInfinity;
                else
                    num = l / 1000000.0;
            }
            else
                num = BitConverter.ToDouble(microseconds, 0);

            if (Double.IsPositiveInfinity(num))
                return PgSqlTimeStamp.dcy;
            else if (Double.IsNegativeInfinity(num))
                return PgSqlTimeStamp.dcz;

            // The seconds in num are applied to 2000-01-01 through d(num); timestamptz values are
            // then shifted by the server time zone.
            PgSqlTimeStamp result2 = new PgSqlTimeStamp(2000, 1, 1);
            result2 = result2.d(num);
            if (type == PgSqlType.TimeStampTZ) {
                DateTime x = result2.c();
                // The offset is looked up for the converted DateTime. When that conversion gives
                // DateTime.MinValue or MaxValue, a DateTime in the year 2000 built from result2's
                // other components is passed to GetOffsetFor instead.
                TimeSpan os = ServerTimeZone.GetOffsetFor(x == DateTime.MinValue || x == DateTime.MaxValue ? new DateTime(2000, result2.e(), result2.f(), result2.i(), result2.j(), result2.k(), result2.l() / 1000) : x);

                // First shift: the offset found for the value before shifting.
                result2 = result2.d(os.TotalSeconds);
                x = result2.c();
                // The offset is looked up again at the shifted time and only the difference is
                // applied. Where the two lookups straddle an offset change, the value ends up with
                // the offset in force at the shifted time; where they agree, the second adjustment
                // is zero.
                TimeSpan os1 = ServerTimeZone.GetOffsetFor(x == DateTime.MinValue || x == DateTime.MaxValue ? new DateTime(2000, result2.e(), result2.f(), result2.i(), result2.j(), result2.k(), result2.l() / 1000) : x);
                result2 = result2.d(os1.TotalSeconds - os.TotalSeconds);
                result2.a(true);
            }
            return result2;
        }

        /// <summary>
        /// Zero or -1 length gives PgSqlInterval.Null. The 16 bytes are reversed as a whole, so the
        /// last int32 of the wire value lands at offset 0 and becomes year, the int32 before it
        /// lands at offset 4 and becomes month, and the leading 8-byte field lands at offset 8.
        /// </summary>
        protected override PgSqlInterval ParseInterval(byte[] val, int position, int length) {
            if (length == -1 || length == 0)
                return PgSqlInterval.Null;

            byte[] val2 = PgSqlUtils.GetReversedBytes(val, position, length, true);
            int month = 0;
            double microseconds = 0;
            int year = BitConverter.ToInt32(val2, 0);
            month = BitConverter.ToInt32(val2, 4);

            // Integer mode divides by 1000000, so the variable holds seconds in both modes; for
            // example, 90000000 becomes 90.
            if (integerDateTimes)
                microseconds = BitConverter.ToInt64(val2, 8) / 1000000.0;
            else
                microseconds = BitConverter.ToDouble(val2, 8);

            // Infinity is only reachable in double mode.
            if (Double.IsPositiveInfinity(microseconds))
                return PgSqlInterval.MaxValue;
            else if (Double.IsNegativeInfinity(microseconds))
                return PgSqlInterval.MinValue;

            return new PgSqlInterval(year, month, microseconds);
        }

        /// <summary>
        /// A length of 0 or -1 returns null before FieldType is consulted; only Row columns go to
        /// ParseRow.
        /// </summary>
        public override PgSqlRow GetRow(byte[] val, int position, int length) {
            if (length == -1 || length == 0) return null;
            PgSqlType fieldType = this.FieldType;
            if (fieldType == PgSqlType.Row) {
                return ParseRow(val, position, length);
            } else {
                return base.GetRow(val, position, length);
            }
        }

        /// <summary>
        /// Wire layout: one closed-flag byte, a 4-byte point count, then 16 bytes per point, x
        /// before y. Zero or -1 length returns PgSqlPath.dcl.
        /// </summary>
        protected override PgSqlPath ParsePath(byte[] val, int position, int length) {
            if (length == -1 || length == 0)
                return PgSqlPath.dcl;

            byte[] val1 = null;
            int size = 0;
            bool isClosed = val[position] != 0;
            size = length - 5;
            // Everything after the flag byte is reversed together, so the count moves to the end
            // at offset size (length - 5), and the points come out in reverse order with y before
            // x.
            val1 = PgSqlUtils.GetReversedBytes(val, position + 1, length - 1, true);
            int pointCount = BitConverter.ToInt32(val1, size);
            // Each point needs 16 bytes, so a count above size / 16 cannot fit and is rejected
            // before allocation.
            if (pointCount < 0 || pointCount > size / 16)
                throw new PgSqlException("Wrong format value");
            PgSqlPoint[] array = new PgSqlPoint[pointCount];
            for (int pointIndex = 0; pointIndex < array.Length; pointIndex++) {
                // Point pointIndex ends 16 * pointIndex bytes before the count in the reversed
                // copy: y is at size - subpos and x is 8 bytes later. For example, one point with
                // length 21 gives size 16, y at 0 and x at 8, and the point is built as (x, y)
                // from lon and lat.
                int subpos = (pointIndex + 1) * 16;
                double lat = BitConverter.ToDouble(val1, size - subpos);
                double lon = BitConverter.ToDouble(val1, size - (subpos - 8));
                array[pointIndex] = new PgSqlPoint(lon, lat);
            }
            return new PgSqlPath(isClosed, array);
        }

        /// <summary>
        /// The four 8-byte doubles are reversed together, so the last wire value is at offset 0;
        /// reading offsets 24, 16, 8 and 0 hands the constructor the values in wire order.
        /// </summary>
        protected override PgSqlLSeg ParseLineSegment(byte[] val, int position, int length) {
            if (length == -1 || length == 0)
                return PgSqlLSeg.dce;

            byte[] val1 = PgSqlUtils.GetReversedBytes(val, position, length, true);
            double upperRightLongitude = BitConverter.ToDouble(val1, 24);
            double upperRightLattitude = BitConverter.ToDouble(val1, 16);
            double lowerLeftLongitude = BitConverter.ToDouble(val1, 8);
            double lowerLeftLatitude = BitConverter.ToDouble(val1, 0);
            return new PgSqlLSeg(upperRightLongitude, upperRightLattitude, lowerLeftLongitude, lowerLeftLatitude);
        }

        /// <summary>
        /// Same whole-range reversal: the three doubles are read from offsets 16, 8 and 0 to
        /// restore wire order.
        /// </summary>
        protected override PgSqlLine ParseLine(byte[] val, int position, int length) {
            if (length == -1 || length == 0)
                return PgSqlLine.NullValue;

            byte[] val1 = PgSqlUtils.GetReversedBytes(val, position, length, true);
            double latitude = BitConverter.ToDouble(val1, 16);
            double longitude = BitConverter.ToDouble(val1, 8);
            double depth = BitConverter.ToDouble(val1, 0);
            return new PgSqlLine(latitude, longitude, depth);
        }

        /// <summary>
        /// PgSqlCircle.dcb is chosen by a null buffer, not by length. Otherwise three reversed
        /// doubles are read from offsets 16, 8 and 0, so the constructor gets them in wire order.
        /// </summary>
        protected override PgSqlCircle ParseCircle(byte[] val, int position, int length) {
            if (val == null)
                return PgSqlCircle.dcb;

            byte[] val1 = PgSqlUtils.GetReversedBytes(val, position, length, true);
            double latitude = BitConverter.ToDouble(val1, 16);
            double longitude = BitConverter.ToDouble(val1, 8);
            double altitude = BitConverter.ToDouble(val1, 0);

            return new PgSqlCircle(latitude, longitude, altitude);
        }

        /// <summary>
        /// PgSqlBox.dby is chosen by a null buffer, not by length. Otherwise four reversed doubles
        /// are read from offsets 24 down to 0, so the constructor gets them in wire order.
        /// </summary>
        protected override PgSqlBox ParseBox(byte[] val, int position, int length) {
            if (val == null)
                return PgSqlBox.dby;

            byte[] val1 = PgSqlUtils.GetReversedBytes(val, position, length, true);
            double latitude = BitConverter.ToDouble(val1, 24);
            double longitude = BitConverter.ToDouble(val1, 16);
            double radius = BitConverter.ToDouble(val1, 8);
            double alpha = BitConverter.ToDouble(val1, 0);

            return new PgSqlBox(latitude, longitude, radius, alpha);
        }

        /// <summary>
        /// Copies the first 6 bytes as they stand; a null buffer or a non-positive length returns
        /// PgSqlMacAddress.c.
        /// </summary>
        protected override PgSqlMacAddress ReadMacAddress(byte[] val, int position, int length) {
            if (val == null || length <= 0)
                return PgSqlMacAddress.c;

            byte[] mac = new byte[6];
            System.Buffer.BlockCopy(val, position, mac, 0, 6);
            return new PgSqlMacAddress(mac);
        }

        /// <summary>
        /// Same as ReadMacAddress but copies 8 bytes.
        /// </summary>
        protected override PgSqlMacAddress ReadMacAddress8(byte[] val, int position, int length) {
            if (val == null || length <= 0)
                return PgSqlMacAddress.c;

            byte[] mac8 = new byte[8];
            System.Buffer.BlockCopy(val, position, mac8, 0, 8);
            return new PgSqlMacAddress(mac8);
        }

        /// <summary>
        /// Byte 1 is the prefix bit count, byte 3 the number of address bytes, and the address
        /// starts at byte 4; bytes 0 and 2 are not read. Both Inet and Cidr values go through here.
        /// </summary>
        protected override PgSqlInet ReadInet(byte[] val, int position, int length) {
            if (val == null || length <= 0)
                return PgSqlInet.d;

            byte bits = val[position + 1];
            byte num_bytes = val[position + 3];

            byte[] buf = new byte[(int)num_bytes];

            System.Buffer.BlockCopy(val, position + 4, buf, 0, buf.Length);

            return new PgSqlInet(buf, bits);
        }

        /// <summary>
        /// Same point decoding as ParsePath but with no closed-flag byte, so the whole value is
        /// reversed and the count sits at offset length - 4.
        /// </summary>
        protected override PgSqlPolygon ParsePolygon(byte[] val, int position, int length) {
            if (length == -1 || length == 0)
                return PgSqlPolygon.dcq;

            byte[] val1 = null;
            int size = 0;
            size = length - 4;
            val1 = PgSqlUtils.GetReversedBytes(val, position, length, true);
            int pointCount = BitConverter.ToInt32(val1, size);
            if (pointCount < 0 || pointCount > size / 16)
                throw new PgSqlException("Wrong format value");
            PgSqlPoint[] list = new PgSqlPoint[pointCount];
            for (int pointIndex = 0; pointIndex < list.Length; pointIndex++) {
                int subpos = (pointIndex + 1) * 16;
                double lat = BitConverter.ToDouble(val1, size - subpos);
                double lon = BitConverter.ToDouble(val1, size - (subpos - 8));
                list[pointIndex] = new PgSqlPoint(lon, lat);
            }
            return new PgSqlPolygon(list);
        }

        protected override PgSqlPoint ParsePoint(byte[] val, int position, int length) {
            if (length == -1 || length == 0)
                return PgSqlPoint.d;

            byte[] val1 = PgSqlUtils.GetReversedBytes(val, position, length, true);
            double latitude = BitConverter.ToDouble(val1, 8);
            double longitude = BitConverter.ToDouble(val1, 0);
            return new PgSqlPoint(latitude, longitude);
        }

        /// <summary>
        /// A length below 1 returns Empty. Flag bits used: 1 returns Zero, 2 and 4 become the
        /// inclusive flags of the lower and upper bound, 8 means only the upper bound follows, and
        /// 16 means only the lower bound follows.
        /// </summary>
        protected override PgSqlInt32Range ParseIntRange(byte[] val, int position, int length) {
            if (length < 1)
                return PgSqlInt32Range.Empty;
            byte flags = val[position];
            if ((flags & 1) == 1)
                return PgSqlInt32Range.Zero;
            // Any bound not present keeps the int32 extreme on its side.
            int lower = Int32.MinValue;
            int upper = Int32.MaxValue;
            if (length != 1) {
                // Each present bound is a 4-byte length and a 4-byte value, and reversing all of
                // them puts the last value first. With one bound its value is at offset 0; with
                // two, the upper value is at 0 and the lower at 8, while offsets 4 and 12 hold the
                // length fields.
                byte[] val1 = PgSqlUtils.GetReversedBytes(val, position + 1, length - 1, true);
                if ((flags & 8) == 8 || (flags & 16) == 16) {
                    if ((flags & 8) == 8)
                        upper = BitConverter.ToInt32(val1, 0);
                    else if ((flags & 16) == 16)
                        lower = BitConverter.ToInt32(val1, 0);
                }
                else {
                    upper = BitConverter.ToInt32(val1, 0);
                    lower = BitConverter.ToInt32(val1, 0 + 8);
                }
            }
            return new PgSqlInt32Range(lower, (flags & 2) == 2, upper, (flags & 4) == 4);
        }

        /// <summary>
        /// Same flag handling as ParseIntRange, with 8-byte bound values.
        /// </summary>
        protected override PgSqlInt64Range ParseBigIntRange(byte[] val, int position, int length) {
            if (length < 1)
                return PgSqlInt64Range.Empty;
            byte flags = val[position];
            if ((flags & 1) == 1)
                return PgSqlInt64Range.Zero;
            long lower = Int64.MinValue;
            long upper = Int64.MaxValue;
            if (length != 1) {
                // Each bound is a 4-byte length plus an 8-byte value, 24 bytes for two. Reversed,
                // the upper value is at 0, the upper length at 8 and the lower value at 12, hence
                // the offset 12 below.
                byte[] val1 = PgSqlUtils.GetReversedBytes(val, position + 1, length - 1, true);
                if ((flags & 8) == 8 || (flags & 16) == 16) {
                    if ((flags & 8) == 8)
                        upper = BitConverter.ToInt64(val1, 0);
                    else if ((flags & 16) == 16)
                        lower = BitConverter.ToInt64(val1, 0);
                }
                else {
                    upper = BitConverter.ToInt64(val1, 0);
                    lower = BitConverter.ToInt64(val1, 0 + 12);
                }
            }
            return new PgSqlInt64Range(lower, (flags & 2) == 2, upper, (flags & 4) == 4);
        }

        /// <summary>
        /// Bounds are variable-length numerics, so nothing is reversed here; each bound's length
        /// prefix is read to find where the next one starts.
        /// </summary>
        protected override PgSqlNumericRange ParseNumericRange(byte[] val, int position, int length) {
            if (length < 1)
                return PgSqlNumericRange.Empty;
            byte flags = val[position];
            if ((flags & 1) == 1)
                return PgSqlNumericRange.Zero;
            // All 96 mantissa bits set with scale 0 gives decimal.MinValue and decimal.MaxValue as
            // the defaults for bounds not present.
            decimal lower = new Decimal(-1, -1, -1, true, 0);
            decimal upper = new Decimal(-1, -1, -1, false, 0);
            if (length != 1) {
                // lowerLength is the length of whichever bound comes first; with a single bound it
                // is that bound's length.
                int lowerLength = GetInt32Value(val, position + 1, 4);
                if ((flags & 8) == 8 || (flags & 16) == 16) {
                    if ((flags & 8) == 8)
                        upper = ReadNumeric(val, position + 5, lowerLength);
                    else if ((flags & 16) == 16)
                        lower = ReadNumeric(val, position + 5, lowerLength);
                }
                else {
                    // For example, a lower length of 10 puts the lower value at position+5 through
                    // position+14, the upper length at position+15 and the upper value from
                    // position+19.
                    int upperLength = GetInt32Value(val, position + 5 + lowerLength, 4);
                    lower = ReadNumeric(val, position + 5, lowerLength);
                    upper = ReadNumeric(val, position + 5 + lowerLength + 4, upperLength);
                }
            }
            return new PgSqlNumericRange(lower, (flags & 2) == 2, upper, (flags & 4) == 4);
        }

        /// <summary>
        /// Same flag and length layout as ParseNumericRange, with each bound decoded by
        /// ParseTimestamp as a plain timestamp; bounds not present keep dcw and dcx.
        /// </summary>
        protected override PgSqlTimestampRange ParseTimestampRange(byte[] val, int position, int length) {
            if (length < 1)
                return PgSqlTimestampRange.Empty;
            byte flags = val[position];
            if ((flags & 1) == 1)
                return PgSqlTimestampRange.Zero;
            PgSqlTimeStamp lower = PgSqlTimeStamp.dcw;
            PgSqlTimeStamp upper = PgSqlTimeStamp.dcx;
            if (length != 1) {
                int lowerLength = GetInt32Value(val, position + 1, 4);
                if ((flags & 8) == 8 || (flags & 16) == 16) {
                    if ((flags & 8) == 8)
                        upper = ParseTimestamp(val, position + 5, lowerLength, PgSqlType.TimeStamp);
                    else if ((flags & 16) == 16)
                        lower = ParseTimestamp(val, position + 5, lowerLength, PgSqlType.TimeStamp);
                }
                else {
                    int upperLength = GetInt32Value(val, position + 5 + lowerLength, 4);
                    lower = ParseTimestamp(val, position + 5, lowerLength, PgSqlType.TimeStamp);
                    upper = ParseTimestamp(val, position + 5 + lowerLength + 4, upperLength, PgSqlType.TimeStamp);
                }
            }
            return new PgSqlTimestampRange(lower, (flags & 2) == 2, upper, (flags & 4) == 4);
        }

        /// <summary>
        /// As ParseTimestampRange, but each bound goes through the timestamptz zone shift in
        /// ParseTimestamp.
        /// </summary>
        protected override PgSqlTimestampTzRange ParseTimestampTZRange(byte[] val, int position, int length) {
            if (length < 1)
                return PgSqlTimestampTzRange.Empty;
            byte flags = val[position];
            if ((flags & 1) == 1)
                return PgSqlTimestampTzRange.Zero;
            PgSqlTimeStamp lower = PgSqlTimeStamp.dcw;
            PgSqlTimeStamp upper = PgSqlTimeStamp.dcx;
            if (length != 1) {
                int lowerLength = GetInt32Value(val, position + 1, 4);
                if ((flags & 8) == 8 || (flags & 16) == 16) {
                    if ((flags & 8) == 8)
                        upper = ParseTimestamp(val, position + 5, lowerLength, PgSqlType.TimeStampTZ);
                    else if ((flags & 16) == 16)
                        lower = ParseTimestamp(val, position + 5, lowerLength, PgSqlType.TimeStampTZ);
                }
                else {
                    int upperLength = GetInt32Value(val, position + 5 + lowerLength, 4);
                    lower = ParseTimestamp(val, position + 5, lowerLength, PgSqlType.TimeStampTZ);
                    upper = ParseTimestamp(val, position + 5 + lowerLength + 4, upperLength, PgSqlType.TimeStampTZ);
                }
            }
            return new PgSqlTimestampTzRange(lower, (flags & 2) == 2, upper, (flags & 4) == 4);
        }

        /// <summary>
        /// Each bound is a 4-byte day count decoded by the Date branch of ParseTimestamp, which
        /// throws for any other length.
        /// </summary>
        protected override PgSqlDateRange ParseDateRange(byte[] val, int position, int length) {
            if (length < 1)
                return PgSqlDateRange.Empty;
            byte flags = val[position];
            if ((flags & 1) == 1)
                return PgSqlDateRange.Zero;
            PgSqlTimeStamp lower = PgSqlTimeStamp.dcw;
            PgSqlTimeStamp upper = PgSqlTimeStamp.dcx;
            if (length != 1) {
                int lowerLength = GetInt32Value(val, position + 1, 4);
                if ((flags & 8) == 8 || (flags & 16) == 16) {
                    if ((flags & 8) == 8)
                        upper = ParseTimestamp(val, position + 5, lowerLength, PgSqlType.Date);
                    else if ((flags & 16) == 16)
                        lower = ParseTimestamp(val, position + 5, lowerLength, PgSqlType.Date);
                }
                else {
                    int upperLength = GetInt32Value(val, position + 5 + lowerLength, 4);
                    lower = ParseTimestamp(val, position + 5, lowerLength, PgSqlType.Date);
                    upper = ParseTimestamp(val, position + 5 + lowerLength + 4, upperLength, PgSqlType.Date);
                }
            }
            return new PgSqlDateRange(lower, (flags & 2) == 2, upper, (flags & 4) == 4);
        }

        /// <summary>
        /// Wire layout: dimension count, a has-nulls flag, the element type OID, two int32s per
        /// dimension, then each element as a 4-byte length followed by its bytes. Zero or -1 length
        /// returns PgSqlArray.Empty.
        /// </summary>
        protected override PgSqlArray ParseArray(byte[] val, int position, int length) {
            if (length == -1 || length == 0)
                return PgSqlArray.Empty;
            int dims = GetInt32Value(val, position, 4);
            position += 4;
            int hasNulls = GetInt32Value(val, position, 4);
            position += 4;
            // The element type OID is cast straight to PgSqlType and drives the dispatch in
            // ReadArrayElement.
            PgSqlType elType = (PgSqlType)GetInt32Value(val, position, 4);
            position += 4;

            // Each dimension needs 8 header bytes after the 12-byte prefix, which bounds dims
            // before any allocation.
            if (dims < 0 || dims > (length - 12) / 8)
                throw new PgSqlException("Wrong format value");

            int[] lbounds = new int[dims];
            int[] ubounds = new int[dims];

            int i;
            // The first int32 of each pair goes into ubounds and is used as that dimension's
            // element count; the second goes into lbounds.
            for (i = 0; i < dims; i++) {
                ubounds[i] = GetInt32Value(val, position, 4);
                position += 4;
                lbounds[i] = GetInt32Value(val, position, 4);
                position += 4;
            }

            // Each element needs at least its 4-byte length, so maxItems bounds the total. The
            // division test rejects a product that would exceed it before multiplying, so nItems
            // cannot overflow. For example, with maxItems 10 and dimensions 3 and 4, the second
            // step fails because 3 > 10 / 4.
            int maxItems = (length - 12 - dims * 8) / 4;
            int nItems = 1;
            // Zero dimensions give no items; a dimension of size 0 also brings nItems to 0.
            if (dims > 0) {
                for (i = 0; i < dims; i++) {
                    if (ubounds[i] < 0 || (ubounds[i] > 0 && nItems > maxItems / ubounds[i]))
                        throw new PgSqlException("Wrong format value");
                    nItems *= ubounds[i];
                }
            }
            else
                nItems = 0;

            object[] items = new object[nItems];
            for (int item = 0; item < nItems; item++) {
                int itemlength = GetInt32Value(val, position, 4);
                position += 4;
                // A length of -1 leaves the slot null and consumes no value bytes.
                if (itemlength != -1) {
                    items[item] = ReadArrayElement(elType, val, position, itemlength);
                    position += itemlength;
                }
            }

            return new PgSqlArray(items, ubounds, lbounds, elType);
        }

        /// <summary>
        /// A new reader typed as the element reuses the overrides above with FieldType set to that
        /// type; it is given the enclosing field's TypeOid, not one for the element.
        /// </summary>
        private object ReadArrayElement(PgSqlType elementType, byte[] val, int position, int length) {
            PgSqlBinaryValueReader reader = new PgSqlBinaryValueReader(Connection, elementType, TypeOid, Encoding, integerDateTimes, HexEncoded, UseDateTimeOffset, ReverseByteOrder);
            switch ((int)elementType) {
                case (int)PgSqlType.Cursor: return new PgSqlCursor(reader.GetRawText(val, position, length), Connection);
                case (int)PgSqlType.SmallInt: return reader.GetInt16Value(val, position, length);
                case (int)PgSqlType.Int: return reader.GetInt32Value(val, position, length);
                case (int)PgSqlType.BigInt: return reader.GetInt64Value(val, position, length);
                case (int)PgSqlType.Float: return reader.GetFloatValue(val, position, length);
                case (int)PgSqlType.Double: return reader.GetDoubleValue(val, position, length);
                case (int)PgSqlType.Numeric: return reader.ReadNumeric(val, position, length);
                case (int)PgSqlType.Money: return reader.ParseMoney(val, position, length);
                case (int)PgSqlType.Bit:
                case (int)PgSqlType.VarBit: return reader.ParseBitArray(val, position, length);
                case (int)PgSqlType.Boolean: return reader.GetBooleanValue(val, position, length);
                case (int)PgSqlType.ByteA: return reader.GetBytesValue(val, position, length);
                case (int)PgSqlType.BpChar: return reader.GetRawString(val, position, length);
                case (int)PgSqlType.Text:
                case (int)PgSqlType.JSON:
                case (int)PgSqlType.XML:
                case (int)PgSqlType.VarChar:
                case (int)PgSqlType.JSONB: return reader.GetRawText(val, position, length);
                case (int)PgSqlType.Box: return reader.ParseBox(val, position, length);
                case (int)PgSqlType.Circle: return reader.ParseCircle(val, position, length);
                case (int)PgSqlType.Lseg: return reader.ParseLineSegment(val, position, length);
                case (int)PgSqlType.Line:
                // Servers whose NormalizedVersion sorts before "09.04" have Line elements decoded
                // as line segments.
                if (Connection.InternalConnection != null && string.Compare(Connection.InternalConnection.NormalizedVersion, "09.04") < 0)
                    return reader.ParseLineSegment(val, position, length);
                else return reader.ParseLine(val, position, length);
                case (int)PgSqlType.Path: return reader.ParsePath(val, position, length);
                case (int)PgSqlType.Point: return reader.ParsePoint(val, position, length);
                case (int)PgSqlType.Polygon: return reader.ParsePolygon(val, position, length);
                case (int)PgSqlType.Cidr:
                case (int)PgSqlType.Inet: return reader.ReadInet(val, position, length);
                case (int)PgSqlType.MacAddr: return reader.ReadMacAddress(val, position, length);
                case (int)PgSqlType.MacAddr8: return reader.ReadMacAddress8(val, position, length);
                case (int)PgSqlType.Int4Range: return reader.ParseIntRange(val, position, length);
                case (int)PgSqlType.Int8Range: return reader.ParseBigIntRange(val, position, length);
                case (int)PgSqlType.NumRange: return reader.ParseNumericRange(val, position, length);
                case (int)PgSqlType.TsRange: return reader.ParseTimestampRange(val, position, length);
                case (int)PgSqlType.TsTzRange: return reader.ParseTimestampTZRange(val, position, length);
                case (int)PgSqlType.DateRange: return reader.ParseDateRange(val, position, length);
                case (int)PgSqlType.Date:
                case (int)PgSqlType.TimeStamp:
                case (int)PgSqlType.TimeStampTZ: return reader.ParseTimestamp(val, position, length, elementType);
                case (int)PgSqlType.Time:
                case (int)PgSqlType.TimeTZ: return reader.ParseTime(val, position, length, elementType);
                case (int)PgSqlType.Interval: return reader.ParseInterval(val, position, length);
                case (int)PgSqlType.Uuid: return reader.GetGuid(val, position, length);
                // Element types not listed go through the element reader's GetValue, and from
                // there to base.GetValue if it does not handle them either.
                default: return reader.GetValue(val, position, length);
            }
        }

        /// <summary>
        /// Servers whose NormalizedVersion sorts before "08.03" send a 4-byte value, later ones 8
        /// bytes; both count hundredths, so 12345 gives 123.45m.
        /// </summary>
        protected override decimal ParseMoney(byte[] val, int position, int length) {
            if (Connection.InternalConnection != null && string.Compare(Connection.InternalConnection.NormalizedVersion, "08.03") < 0)
                return (decimal)this.GetInt32Value(val, position, length) / 100.0m;
            else
                return (decimal)GetInt64Value(val, position, length) / 100.0m;
        }

        /// <summary>
        /// Returns the text form of the parsed value for the types decoded here; Bit and VarBit go
        /// through PgSqlUtils.BitArrayToString, and all other types are left to base.GetString.
        /// </summary>
        public override string GetString(byte[] val, int position, int length) {
            switch ((int)FieldType) {
                case (int)PgSqlType.Box:
                    return ParseBox(val, position, length).ToString();
                case (int)PgSqlType.Circle:
                    return ParseCircle(val, position, length).ToString();
                case (int)PgSqlType.Point:
                    return ParsePoint(val, position, length).ToString();
                case (int)PgSqlType.Lseg:
                    return ParseLineSegment(val, position, length).ToString();
                case (int)PgSqlType.Line:
                    if (Connection.InternalConnection != null && string.Compare(Connection.InternalConnection.NormalizedVersion, "09.04") < 0)
                        return ParseLineSegment(val, position, length).ToString();
                    else return ParseLine(val, position, length).ToString();
                case (int)PgSqlType.Path:
                    return ParsePath(val, position, length).ToString();
                case (int)PgSqlType.Polygon:
                    return ParsePolygon(val, position, length).ToString();
                case (int)PgSqlType.Cidr:
                case (int)PgSqlType.Inet:
                    return ReadInet(val, position, length).ToString();
                case (int)PgSqlType.MacAddr:
                    return ReadMacAddress(val, position, length).ToString();
                case (int)PgSqlType.MacAddr8:
                    return ReadMacAddress8(val, position, length).ToString();
                case (int)PgSqlType.Int4Range:
                    return ParseIntRange(val, position, length).ToString();
                case (int)PgSqlType.Int8Range:
                    return ParseBigIntRange(val, position, length).ToString();
                case (int)PgSqlType.NumRange:
                    return ParseNumericRange(val, position, length).ToString();
                case (int)PgSqlType.TsRange:
                    return ParseTimestampRange(val, position, length).ToString();
                case (int)PgSqlType.TsTzRange:
                    return ParseTimestampTZRange(val, position, length).ToString();
                case (int)PgSqlType.DateRange:
                    return ParseDateRange(val, position, length).ToString();
                case (int)PgSqlType.Array:
                    return ParseArray(val, position, length).ToString();
                case (int)PgSqlType.Bit:
                case (int)PgSqlType.VarBit:
                    return PgSqlUtils.BitArrayToString(ParseBitArray(val, position, length), false);
                case (int)PgSqlType.Interval:
                    return ParseInterval(val, position, length).ToString();
                case (int)PgSqlType.Time:
                case (int)PgSqlType.TimeTZ:
                    return ParseTime(val, position, length, FieldType).ToString();
                case (int)PgSqlType.Date:
                case (int)PgSqlType.TimeStamp:
                case (int)PgSqlType.TimeStampTZ:
                    return ParseTimestamp(val, position, length, FieldType).ToString();
                default: return base.GetString(val, position, length);
            }
        }

        /// <summary>
        /// Geometric, network, range, row and array columns are returned as their ToString() text
        /// rather than as parsed objects; other types are left to base.GetValue.
        /// </summary>
        public override object GetValue(byte[] val, int position, int length) {
            switch ((int)FieldType) {
                case (int)PgSqlType.Path:
                    return ParsePath(val, position, length).ToString();
                case (int)PgSqlType.Box:
                    return ParseBox(val, position, length).ToString();
                case (int)PgSqlType.Circle:
                    return ParseCircle(val, position, length).ToString();
                case (int)PgSqlType.Lseg:
                    return ParseLineSegment(val, position, length).ToString();
                case (int)PgSqlType.Line:
                    if (Connection.InternalConnection != null && string.Compare(Connection.InternalConnection.NormalizedVersion, "09.04") < 0)
                        return ParseLineSegment(val, position, length).ToString();
                    else return ParseLine(val, position, length).ToString();
                case (int)PgSqlType.Point:
                    return ParsePoint(val, position, length).ToString();
                case (int)PgSqlType.Polygon:
                    return ParsePolygon(val, position, length).ToString();
                case (int)PgSqlType.Cidr:
                case (int)PgSqlType.Inet:
                    return ReadInet(val, position, length).ToString();
                case (int)PgSqlType.MacAddr:
                    return ReadMacAddress(val, position, length).ToString();
                case (int)PgSqlType.MacAddr8:
                    return ReadMacAddress8(val, position, length).ToString();
                case (int)PgSqlType.Int4Range:
                    return ParseIntRange(val, position, length).ToString();
                case (int)PgSqlType.Int8Range:
                    return ParseBigIntRange(val, position, length).ToString();
                case (int)PgSqlType.NumRange:
                    return ParseNumericRange(val, position, length).ToString();
                case (int)PgSqlType.TsRange:
                    return ParseTimestampRange(val, position, length).ToString();
                case (int)PgSqlType.TsTzRange:
                    return ParseTimestampTZRange(val, position, length).ToString();
                case (int)PgSqlType.DateRange:
                    return ParseDateRange(val, position, length).ToString();
                case (int)PgSqlType.Row:
                    return ParseRow(val, position, length).ToString();
                case (int)PgSqlType.Array:
                    return ParseArray(val, position, length).ToString();
                default: return base.GetValue(val, position, length);
            }
        }

        /// <summary>
        /// Wire layout: digit-group count, weight, sign and display scale as int16, then that many
        /// base-10000 groups, most significant first. The weight is multiplied by 4 here so that it
        /// counts decimal digits. A group count of zero returns 0 whatever the scale.
        /// </summary>
        protected override decimal ReadNumeric(byte[] val, int position, int length) {
            short ndigits = IPAddress.NetworkToHostOrder(BitConverter.ToInt16(val, position));
            if (ndigits == 0)
                return Decimal.Zero;

            short weight = (short) (IPAddress.NetworkToHostOrder(BitConverter.ToInt16(val, position + 2)) * 4);
            short sign = IPAddress.NetworkToHostOrder(BitConverter.ToInt16(val, position + 4));
            short scale = IPAddress.NetworkToHostOrder(BitConverter.ToInt16(val, position + 6));
            // Reversing the groups puts the least significant group at index 0, each read as a
            // UInt16 from its reversed pair.
            byte[] val1 = PgSqlUtils.GetReversedBytes(val, position + 8, ndigits * 2, true);
            decimal res = new Decimal();

            // Eight or more groups go through text parsing, because groupFactors only has factors
            // for group indexes 0 to 7.
            if (ndigits >= groupFactors.Length) {
                string strval = "";
                int i = 0;
                UInt16 val_ptr = 0;

                for (; i < ndigits; i++) {
                    val_ptr = BitConverter.ToUInt16(val1, i * 2);
                    // Each group is prepended zero-padded to 4 digits.
                    strval = val_ptr.ToString("D4", CultureInfo.InvariantCulture) + strval;
                }
                // The decimal point is placed from the weight, which counts the integer digits.
                int intDigits = weight + 4;

                // With intDigits 0, for example from weight -1, "0." goes before the digits, so a
                // single group 5000 becomes 0.5000. When intDigits reaches past the text, zeros
                // are appended and the value is an integer. Otherwise the point is inserted, so
                // intDigits 4 turns 00123400 into 0012.3400.
                if (intDigits <= 0)
                    strval = "0." + new string('0', -intDigits) + strval;
                else if (intDigits >= strval.Length)
                    strval = strval.PadRight(intDigits, '0');
                else
                    strval = strval.Insert(intDigits, ".");
                
                res = decimal.Parse(strval, CultureInfo.InvariantCulture);

                if (sign != 0)
                    res = decimal.Negate(res);
            }
            else {
                // With fewer than eight groups, res accumulates group i times 10000^i, giving the
                // integer formed by all groups; current ends as the most significant group.
                decimal factor = new Decimal();
                UInt16 current = 0;

                int i = 0;
                for (; i < ndigits; i++) {
                    current = BitConverter.ToUInt16(val1, i * 2);
                    factor = groupFactors[i];

                    factor = decimal.Multiply(factor, current);
                    res = decimal.Add(res, factor);
                }

                // expectedWeight is the number of decimal digits in res: 4 for each lower group
                // plus the digit count of the top group.
                int expectedWeight = (i - 1) * 4;
                if (current >= 1000)
                    expectedWeight += 4;
                else if (current >= 100)
                    expectedWeight += 3;
                else if (current >= 10)
                    expectedWeight += 2;
                else
                    expectedWeight++;

                // expWeight is the weight the top group has when res is read as an integer,
                // (ndigits - 1) * 4, and the gap to the real weight is the power of ten to scale
                // by. For example, 12.34 arrives as groups 12 and 3400 with weight 0: res is
                // 123400, expectedWeight 6 and expWeight 4, so res is divided by 10^4.
                int diffWeightPow = 0, expWeight = (expectedWeight - 1) / 4 * 4;

                if (expWeight < weight) {
                    diffWeightPow = weight - expWeight;
                    // PowersOfTen holds 10^0 to 10^27, so a gap of 28 or more throws before the
                    // array is indexed.
                    if (diffWeightPow >= PowersOfTen.Length) {
                        throw new OverflowException("Value was either too large or too small for a Decimal.");
                    }
                    res = decimal.Multiply(res, PowersOfTen[diffWeightPow]);

                }
                else if (expWeight > weight) {
                    diffWeightPow = expWeight - weight;
                    // Same bound as above, for the dividing direction.
                    if (diffWeightPow >= PowersOfTen.Length) {
                        throw new OverflowException("Decimal's scale value must be between 0 and 28, inclusive.");
                    }
                    res = decimal.Divide(res, PowersOfTen[diffWeightPow]);
                }

                if (sign != 0)
                    res = decimal.Negate(res);

                // Byte 2 of the fourth GetBits element is the decimal's scale.
                int GetScale = BitConverter.GetBytes(decimal.GetBits(res)[3])[2];
                // When the display scale exceeds the computed scale, zeros are appended as text
                // and the string is reparsed so the result keeps them; for example, 12.34 with
                // scale 4 becomes 12.3400.
                if (scale > GetScale) {
                    string strres = res.ToString(CultureInfo.InvariantCulture);

                    if (GetScale == 0)
                        strres += ".";

                    for (int j = 0; j < scale - GetScale; j++)
                        strres += "0";

                    res = decimal.Parse(strres, CultureInfo.InvariantCulture);
                }
            }
            return res;
        }

        /// <summary>
        /// Layout: an int32 bit count followed by the bits packed most significant first.
        /// </summary>
        protected override BitArray ParseBitArray(byte[] val, int position, int length) {
            int size = IPAddress.NetworkToHostOrder(BitConverter.ToInt32(val, position));
            // The byte bound is multiplied in long so a large length cannot overflow it; for
            // example, length 6 allows up to 16 bits.
            if (size < 0 || size > (long)(length - 4) * 8)
                throw new PgSqlException("Wrong format value");

            BitArray result = new BitArray(size, false);
            byte cur = 0;
            int p = 4 + position;
            int bitpos = 0;

            // A new byte is loaded every 8 bits, and its top bit is tested and then shifted out;
            // 10 bits read 2 bytes and ignore the last 6 bits of the second.
            for (int i = 0; i < size; i++) {
                if (bitpos % 8 == 0)
                    cur = val[p++];
                if ((cur & 0x80) > 0)
                    result.Set(i, true);
                cur <<= 1;
                bitpos++;
            }

            return result;
        }

        /// <summary>
        /// Values shorter than 16 bytes return Guid.Empty. The first three Guid fields are read
        /// big-endian and the last 8 bytes in order, matching the Guid constructor's parameters.
        /// </summary>
        protected override Guid GetGuid(byte[] val, int position, int length) {
            byte[] val1 = GetBytesValue(val, position, length);
            if (length < 16)
                return Guid.Empty;
            return new Guid(GetInt32Value(val1, 0, 4), GetInt16Value(val1, 4, 2), GetInt16Value(val1, 6, 2), val1[8], val1[9], val1[10], val1[11], val1[12], val1[13], val1[14], val1[15]);
        }

        /// <summary>
        /// Intervals go through PgSqlInterval, timestamps return GetTime() of the parsed
        /// PgSqlTimeStamp, and all other types are decoded by ParseTime.
        /// </summary>
        protected override TimeSpan GetTimeSpanValue(byte[] val, int position, int length) {
            if (FieldType == PgSqlType.Interval)
                return PgSqlInterval.ToTimeSpan(ParseInterval(val, position, length));
            if (FieldType == PgSqlType.TimeStamp || FieldType == PgSqlType.TimeStampTZ)
                return ParseTimestamp(val, position, length, FieldType).GetTime();
            return PgSqlTime.ToTimeSpan(ParseTime(val, position, length, FieldType));
        }

        /// <summary>
        /// The offset computed alongside the value is discarded.
        /// </summary>
        protected override DateTime GetDateTimeValue(byte[] val, int position, int length) {
            TimeSpan timeSpan;
            return ParseDateTimeWithOffset(val, position, length, out timeSpan);
        }

        /// <summary>
        /// result starts as the server offset for the current time and is only replaced for
        /// timestamptz values.
        /// </summary>
        protected override DateTime ParseDateTimeWithOffset(byte[] val, int position, int length, out TimeSpan result) {
            result = ServerTimeZone.GetOffsetFor(DateTime.Now);
            // Dates are 4-byte day counts from 2000-01-01. A zero length returns
            // DateTime.MinValue, and a count that AddDays cannot represent is clamped to MinValue
            // or MaxValue by its sign.
            if (FieldType == PgSqlType.Date) {
                if (length == 0)
                    return DateTime.MinValue;
                if (length != 4)
                    throw new PgSqlException("Wrong format value");
                
                int days = IPAddress.HostToNetworkOrder(BitConverter.ToInt32(val, position));
                try {
                    return dateBase.AddDays(days);
                }
                catch {
                    if (days < 0)
                        return DateTime.MinValue;
                    else
                        return DateTime.MaxValue;
                }
            }
            else {
                // Timestamptz values read with no TimeZoneSetting start from the Local-kind base,
                // and everything else from the Unspecified one.
                DateTime afDateBase = (FieldType == PgSqlType.TimeStampTZ && string.IsNullOrEmpty(ServerTimeZone.TimeZoneSetting)) ? localDateBase : dateBase;

                byte[] microseconds = new byte[8];
                System.Buffer.BlockCopy(val, position, microseconds, 0, 8);
                PgSqlUtils.GetReversedBytes(microseconds, 0, microseconds.Length, false);
                double num = 0;
                if (integerDateTimes) {
                    long l = BitConverter.ToInt64(microseconds, 0);
                    if (l == Int64.MaxValue)
                        num = Double.PositiveInfinity;
                    else if (l == Int64.MinValue)
                        num = Double.NegativeInfinity;
                    else
                        num = l / 1000000.0;
                }
                else
                    num = BitConverter.ToDouble(microseconds, 0);
                if (Double.IsPositiveInfinity(num))
                    return DateTime.MaxValue;
                else if (Double.IsNegativeInfinity(num))
                    return DateTime.MinValue;
                DateTime value;
                try {
                    // Seconds times 10^7 gives ticks, computed in decimal; for example, 86400.5
                    // seconds adds 864005000000 ticks, giving 2000-01-02 00:00:00.5. An
                    // out-of-range result throws and is clamped by the catch below.
                    value = afDateBase.AddTicks((long)(Convert.ToDecimal(num) * Convert.ToDecimal(10000000)));
                    // Same two-step shift as in ParseTimestamp: the offset is looked up again at
                    // the shifted time and stored in result, and only the difference is applied.
                    if (this.FieldType == PgSqlType.TimeStampTZ) {
                        TimeSpan offset = ServerTimeZone.GetOffsetFor(value);
                        value = value.AddSeconds(offset.TotalSeconds);
                        result = ServerTimeZone.GetOffsetFor(value);
                        value = value.AddSeconds(result.TotalSeconds - offset.TotalSeconds);
                    }
                }
                catch {
                    if (num < 0)
                        return DateTime.MinValue;
                    else
                        return DateTime.MaxValue;
                }
                return value;
            }
        }

        /// <summary>
        /// A 12-byte value carries a 4-byte zone after the time and is built with that offset. An
        /// 8-byte value starts from the Unspecified base, and new DateTimeOffset gives it the local
        /// offset.
        /// </summary>
        protected override DateTimeOffset ParseIntervalOffset(byte[] val, int position, int length) {
            DateTime afDateBase = (length == 12) ? localDateBase : dateBase;
            byte[] microseconds = new byte[8];
            System.Buffer.BlockCopy(val, position, microseconds, 0, 8);
            PgSqlUtils.GetReversedBytes(microseconds, 0, microseconds.Length, false);
            double num = 0;
            if (integerDateTimes) {
                long l = BitConverter.ToInt64(microseconds, 0);
                if (l == Int64.MaxValue)
                    num = Double.PositiveInfinity;
                else if (l == Int64.MinValue)
                    num = Double.NegativeInfinity;
                else
                    num = l / 1000000.0;
            }
            else
                num = BitConverter.ToDouble(microseconds, 0);
            if (Double.IsPositiveInfinity(num))
                return DateTimeOffset.MaxValue;
            else if (Double.IsNegativeInfinity(num))
                return DateTimeOffset.MinValue;
            DateTime value;
            try {
                value = afDateBase.AddTicks((long)(Convert.ToDecimal(num) * Convert.ToDecimal(10000000)));
            }
            catch {
                if (num < 0)
                    return DateTimeOffset.MinValue;
                else
                    return DateTimeOffset.MaxValue;
            }
            if (length == 12) {
                int timezone = IPAddress.HostToNetworkOrder(BitConverter.ToInt32(val, 8 + position));
                // The zone is negated as in ParseTime. SpecifyKind to Unspecified lets
                // DateTimeOffset accept an offset other than the local one for a value built from
                // the Local-kind base.
                return new DateTimeOffset(DateTime.SpecifyKind(value, DateTimeKind.Unspecified), new TimeSpan(0, 0, -1 * timezone));
            }
            return new DateTimeOffset(value);
        }

        /// <summary>
        /// Reversing the 8 bytes turns the big-endian wire value into the order BitConverter reads;
        /// length is not used, as in the other fixed-width readers.
        /// </summary>
        protected override double GetDoubleValue(byte[] val, int position, int length) {
            return BitConverter.ToDouble(PgSqlUtils.GetReversedBytes(val, position, 8, true), 0);
        }

        protected override float GetFloatValue(byte[] val, int position, int length) {
            return BitConverter.ToSingle(PgSqlUtils.GetReversedBytes(val, position, 4, true), 0);
        }

        protected override ulong GetUInt64(byte[] val, int position, int length) {
            return BitConverter.ToUInt64(PgSqlUtils.GetReversedBytes(val, position, 8, true), 0);
        }

        /// <summary>
        /// Always reads 8 bytes from position; length is not used.
        /// </summary>
        protected override long GetInt64Value(byte[] val, int position, int length) {
            return IPAddress.NetworkToHostOrder(BitConverter.ToInt64(val, position));
        }

        /// <summary>
        /// The bytes are reversed into host order, like the other unsigned readers.
        /// </summary>
        protected override uint GetUInt32(byte[] val, int position, int length) {
            return BitConverter.ToUInt32(PgSqlUtils.GetReversedBytes(val, position, 4, true), 0);
        }

        /// <summary>
        /// Delegates to ReadBigEndianInt32, so exactly 4 bytes are read and length is not used.
        /// </summary>
        protected override int GetInt32Value(byte[] val, int position, int length) {
            return ReadBigEndianInt32(val, position);
        }

        protected override ushort GetUInt16(byte[] val, int position, int length) {
            return BitConverter.ToUInt16(PgSqlUtils.GetReversedBytes(val, position, 2, true), 0);
        }

        protected override short GetInt16Value(byte[] val, int position, int length) {
            return IPAddress.NetworkToHostOrder(BitConverter.ToInt16(val, position));
        }

        /// <summary>
        /// Any nonzero byte reads as true.
        /// </summary>
        protected override bool GetBooleanValue(byte[] val, int position, int length) {
            return BitConverter.ToBoolean(val, position);
        }

        /// <summary>
        /// A length of 0 gives an empty array.
        /// </summary>
        protected override byte[] GetBytesValue(byte[] val, int position, int length) {
            byte[] result = new byte[length];
            System.Buffer.BlockCopy(val, position, result, 0, length);
            return result;
        }

        /// <summary>
        /// Layout: a column count, then per column an int32 type OID, an int32 length and the value
        /// bytes. The composite type is looked up in the cache by this field's TypeOid and must be
        /// present.
        /// </summary>
        protected override PgSqlRow ParseRow(byte[] val, int position, int length) {
            if (FieldType != PgSqlType.Row)
                throw new PgSqlException(Devart.Common.Devart.Data.PostgreSql94180.ExceptionMessages.cdt("CannotConvert"));
            PgSqlCompositeType compositeType = PgSqlCompositeType.GetCachedById(TypeOid);
            if (compositeType == null)
                throw new PgSqlException(Devart.Common.Devart.Data.PostgreSql94180.ExceptionMessages.cdt("CannotConvert"));

            int count = GetInt32Value(val, position, 4);
            position += 4;
            PgSqlRow result = new PgSqlRow(compositeType);
            for (int i = 0; i < count; i++) {
                // Columns are matched by position, so the count read from the buffer indexes the
                // cached column list.
                PgSqlColumn column = compositeType.Columns[i];
                // The OID on the wire is skipped; the cached column's OID picks the decoder.
                GetInt32Value(val, position, 4);
                position += 4;
                int valuelen = GetInt32Value(val, position, 4);
                position += 4;
                // A length of -1 (NULL) is stored as null, and no value bytes are consumed.
                if (valuelen >= 0) {
                    // Each column value is decoded by a cached field created for the column's OID
                    // with this reader's settings, and that field's GetValue result is stored.
                    result[column] = PgSqlField.CreateCached(Connection, DataTypeMap.c(column.Oid, Connection), column.Oid, TextFormat, Encoding, integerDateTimes, HexEncoded, UseDateTimeOffset, ReverseByteOrder).GetValue(val, position, valuelen);
                    position += valuelen;
                }
                else {
                    result[column] = null;
                }
            }
            return result;
        }

        /// <summary>
        /// Assembles 4 bytes most significant first, with the top byte shifted by 24 supplying the
        /// sign; 00 00 01 02 gives 258 and FF FF FF FF gives -1.
        /// </summary>
        public static int ReadBigEndianInt32(byte[] val, int position) {
            return val[position + 3] +
                    (val[position + 2] << 8) +
                    (val[position + 1] << 16) +
                    (val[position] << 24);
        }

        /// <summary>
        /// The 2000-01-01 base for dates and timestamps. The Local-kind copy is chosen for
        /// timestamptz values with no TimeZoneSetting and for 12-byte values in
        /// ParseIntervalOffset.
        /// </summary>
        private static DateTime localDateBase = new DateTime(2000, 1, 1, 0, 0, 0, DateTimeKind.Local);
        private static DateTime dateBase = new DateTime(2000, 1, 1, 0, 0, 0);

        /// <summary>
        /// Holds 10000^i for group index i; with eight entries, ReadNumeric switches to the text
        /// path from eight groups up.
        /// </summary>
        private static decimal[] groupFactors = new decimal[8] {
			decimal.One,
			10000m,
			100000000m,
			1000000000000m,
			10000000000000000m,
			100000000000000000000m,
			1000000000000000000000000m,
			10000000000000000000000000000m
		};

        /// <summary>
        /// Holds 10^i for i from 0 to 27, indexed by the weight gap in ReadNumeric.
        /// </summary>
        internal static decimal[] PowersOfTen = new decimal[28] {
			decimal.One,
			10m,
			100m,
			1000m,
			10000m,
			100000m,
			1000000m,
			10000000m,
			100000000m,
			1000000000m,
			10000000000m,
			100000000000m,
			1000000000000m,
			10000000000000m,
			100000000000000m,
			1000000000000000m,
			10000000000000000m,
			100000000000000000m,
			1000000000000000000m,
			10000000000000000000m,
			100000000000000000000m,
			1000000000000000000000m,
			10000000000000000000000m,
			100000000000000000000000m,
			1000000000000000000000000m,
			10000000000000000000000000m,
			100000000000000000000000000m,
			1000000000000000000000000000m
		};
    }
}
