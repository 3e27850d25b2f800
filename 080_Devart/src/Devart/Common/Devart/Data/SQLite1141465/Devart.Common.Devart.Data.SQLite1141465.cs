/*
 * Converts loosely typed values to bool, int or string. ConnectionHelper.a is called on each value
 * first. Strings given to ParseBoolean are matched against word pairs, and all other values go
 * through IConvertible with a null format provider. A failed IConvertible conversion is wrapped in
 * an InvalidOperationException, whose message comes from ErrorMessages.a with the key
 * "ConvertFailed", the value's type and the target type.
 */
namespace Devart.Common.Devart.Data.SQLite1141465 {
    using System;
    internal sealed class ConvertHelper {
        private ConvertHelper() {
        }
        /// <summary>
        /// Strings are checked against "true"/"yes" and "false"/"no" through ConnectionHelper.a,
        /// first as given and then trimmed. Text that matches none of them goes to bool.Parse,
        /// whose FormatException is not wrapped. Non-strings such as the int 1 use
        /// IConvertible.ToBoolean; a value without IConvertible throws InvalidCastException, which
        /// is caught and wrapped.
        /// </summary>
        internal static bool ParseBoolean(object value) {
            global::Devart.Common.ConnectionHelper.a(value, "value");
            string text = value as string;
            bool mismatch = text == null;
            if (!mismatch) {
                mismatch = !global::Devart.Common.ConnectionHelper.a(text, "true") && !global::Devart.Common.ConnectionHelper.a(text, "yes");
                if (!mismatch) return true;
                else {
                    mismatch = !global::Devart.Common.ConnectionHelper.a(text, "false") && !global::Devart.Common.ConnectionHelper.a(text, "no");
                    if (!mismatch) return false;
                    else {
                        string trimmed = text.Trim();
                        mismatch = !global::Devart.Common.ConnectionHelper.a(trimmed, "true") && !global::Devart.Common.ConnectionHelper.a(trimmed, "yes");
                        if (!mismatch) return true;
                        else {
                            mismatch = !global::Devart.Common.ConnectionHelper.a(trimmed, "false") && !global::Devart.Common.ConnectionHelper.a(trimmed, "no");
                            if (!mismatch) return false;
                            else return bool.Parse(text);
                        }
                    }
                }
            } else {
                bool result;
                try {
                    result = ((IConvertible)value).ToBoolean(null);
                } catch (Exception ex) {
                    throw new InvalidOperationException(ErrorMessages.a("ConvertFailed", value.GetType(), typeof(bool)), ex);
                }
                return result;
            }
        }
        /// <summary>
        /// The null provider means the current culture applies. The string "12" gives 12, while a
        /// long above int.MaxValue raises OverflowException, which is wrapped.
        /// </summary>
        internal static int ToInteger(object value) {
            global::Devart.Common.ConnectionHelper.a(value, "value");
            int result;
            try {
                result = ((IConvertible)value).ToInt32(null);
            } catch (Exception ex) {
                throw new InvalidOperationException(ErrorMessages.a("ConvertFailed", value.GetType(), typeof(int)), ex);
            }
            return result;
        }
        /// <summary>
        /// With the current culture, the double 1.5 may come out as "1,5" on hosts whose decimal
        /// separator is a comma.
        /// </summary>
        internal static string ToText(object value) {
            global::Devart.Common.ConnectionHelper.a(value, "value");
            string result;
            try {
                result = ((IConvertible)value).ToString(null);
            } catch (Exception ex) {
                throw new InvalidOperationException(ErrorMessages.a("ConvertFailed", value.GetType(), typeof(string)), ex);
            }
            return result;
        }
    }
}
