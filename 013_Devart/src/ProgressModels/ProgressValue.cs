/*
 * Pairs a phase with an integer progress amount and orders values by phase first, then by
 * progress. Conversions through IConvertible act on the progress integer, while ToString with a
 * provider formats the phase instead.
 */
using System.Configuration;
using System;

namespace ProgressModels
{
    internal struct ProgressValue : System.IComparable, System.IConvertible
    {
        private ProgressPhase phase;

        public ProgressPhase GetPhase()
        {
            return phase;
        }

        public void SetPhase(ProgressPhase value)
        {
            phase = value;
        }

        /// <summary>
        /// The attribute declares 1 to 100, but the setter stores any int unchanged, so a value set
        /// here or through the constructor can be outside that range.
        /// </summary>
        [IntegerValidatorAttribute(MinValue=1, MaxValue=100)]
        public int Progress
        {
            get
            {
                return progress;
            }
            set
            {
                progress = value;
            }
        }

        public int CompareTo(object obj)
        {
            // The as-cast gives no value for null or for any object that is not a boxed
            // ProgressValue, and CompareTo then returns 1, which places this value after that
            // object.
            System.Nullable<ProgressValue> other = obj as System.Nullable<ProgressValue>;

            if (!other.HasValue)            
            {
                return 1;
            }
            {
                int result;

                {
                    // Phase decides the order and progress only breaks ties: for the same phase at
                    // 90 and at 40, this comparison gives 0, and then 90.CompareTo(40) returns a
                    // positive number.
                    ProgressPhase p;p = GetPhase();
                    result = p.CompareTo(other.Value.GetPhase());
                }
                if (result != 0)
                {
                    return result;
                }
                {
                    int t;t =
                    Progress;
                    return t.CompareTo(other.Value.Progress);
                }
            }
        }

        /// <summary>
        /// Reports Int32, the type that the To* conversions below convert from.
        /// </summary>
        public System.TypeCode GetTypeCode()
        {
            return Progress.GetTypeCode();
        }

        /// <summary>
        /// Each conversion boxes Progress and applies Int32's own IConvertible rules, so ToBoolean
        /// gives true for any nonzero progress and ToDateTime throws InvalidCastException.
        /// </summary>
        public bool ToBoolean(System.IFormatProvider provider)
        {
            return ((System.IConvertible)Progress).ToBoolean(provider);
        }

        public byte ToByte(System.IFormatProvider provider)
        {
            return ((System.IConvertible)Progress).ToByte(provider);
        }

        public char ToChar(System.IFormatProvider provider)
        {
            return ((System.IConvertible)Progress).ToChar(provider);
        }

        public System.DateTime ToDateTime(System.IFormatProvider provider)
        {
            return ((System.IConvertible)Progress).ToDateTime(provider);
        }

        public decimal ToDecimal(System.IFormatProvider provider)
        {
            return ((System.IConvertible)Progress).ToDecimal(provider);
        }

        public double ToDouble(System.IFormatProvider provider)
        {
            return ((System.IConvertible)Progress).ToDouble(provider);
        }

        public short ToInt16(System.IFormatProvider provider)
        {
            return ((System.IConvertible)Progress).ToInt16(provider);
        }

        public int ToInt32(System.IFormatProvider provider)
        {
            return ((System.IConvertible)Progress).ToInt32(provider);
        }

        public long ToInt64(System.IFormatProvider provider)
        {
            return ((System.IConvertible)Progress).ToInt64(provider);
        }

        public sbyte ToSByte(System.IFormatProvider provider)
        {
            return ((System.IConvertible)Progress).ToSByte(provider);
        }

        public float ToSingle(System.IFormatProvider provider)
        {
            return ((System.IConvertible)Progress).ToSingle(provider);
        }

        /// <summary>
        /// Unlike the other conversions, this formats the phase and ignores Progress.
        /// </summary>
        public System.String ToString(System.IFormatProvider provider)
        {
            return GetPhase().ToString(provider);
        }

        public object ToType(System.Type conversionType, System.IFormatProvider provider)
        {
            return ((System.IConvertible)Progress).ToType(conversionType, provider);
        }

        public ushort ToUInt16(System.IFormatProvider provider)
        {
            return ((System.IConvertible)Progress).ToUInt16(provider);
        }

        public uint ToUInt32(System.IFormatProvider provider)
        {
            return ((System.IConvertible)Progress).ToUInt32(provider);
        }

        public ulong ToUInt64(System.IFormatProvider provider)
        {
            return ((System.IConvertible)Progress).ToUInt64(provider);
        }
        private int progress;

        /// <summary>
        /// Calling this() first zeroes both fields, which lets the struct constructor call SetPhase
        /// and the Progress setter before every field has been assigned.
        /// </summary>
        public ProgressValue(ProgressPhase phase, int progress) : this()
        {
            SetPhase(phase);
            Progress = progress;
        }
    }
}
