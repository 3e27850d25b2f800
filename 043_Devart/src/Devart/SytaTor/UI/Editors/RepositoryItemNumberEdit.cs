/*
 * Repository item for numeric entry. It right-aligns text, converts input to a configured CLR
 * number type and formats float and double for display. When an option group and name are given,
 * it follows that option through ServiceManager.Options. An option value of "R" turns on
 * round-trip display, which uses "R" for float and "G17" for double. Assign copies this
 * configuration and resubscribes, and Dispose unsubscribes. ConvertToProviderValue is shared by
 * parsing here, by TextEditWithSafeValidation and by ProviderValueConverterHandler.
 */
using System;
using DevExpress.Data.Filtering;
using DevExpress.Data.Filtering.Helpers;
using DevExpress.Utils;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Drawing;
using DevExpress.XtraEditors.Registrator;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraEditors.ViewInfo;
using Devart.Shell;
using Devart.Shell.Common.Utils;

namespace Devart.SytaTor.UI.Editors
{
    public class RepositoryItemNumberEdit : RepositoryItemTextEdit, IProviderValueConverter,
        IFilterClauseTypeProvider
    {
        /// <summary>
        /// True when the configured option equals "R". It is recomputed whenever that option group
        /// changes.
        /// </summary>
        private bool isValueRoundTrip;

        private string optionGroup;

        private string optionName;

        /// <summary>
        /// Target type for conversion. It is null after the parameterless constructor, and
        /// ConvertToProviderValue dereferences it for any non-null input.
        /// </summary>
        private Type numberType;

        private TypeCode typeCode;

        #region ctor

        public RepositoryItemNumberEdit() : this(null, null, null, TypeCode.Empty)
        {
        }

        /// <summary>
        /// The option is read immediately and then followed, but only when both names are
        /// non-empty.
        /// </summary>
        public RepositoryItemNumberEdit(string optionGroupName = null, string formatOptionName = null,
            Type numberType = null, TypeCode typeCode = TypeCode.Empty)
        {
            Appearance.TextOptions.HAlignment = HorzAlignment.Far;
            optionGroup = optionGroupName;
            optionName = formatOptionName;
            this.numberType = numberType;
            TypeCode = typeCode;
            if (!string.IsNullOrEmpty(optionGroupName) && !string.IsNullOrEmpty(formatOptionName))
            {
                CheckIsValueRoundTrip(true);
            }
        }

        #endregion ctor

        public override HorzAlignment DefaultAlignment => HorzAlignment.Far;

        public TypeCode TypeCode
        {
            get { return typeCode; }
            set { typeCode = value; }
        }

        public FilterColumnClauseClass ClauseType => FilterColumnClauseClass.Generic;

        #region Overriden

        protected override EditorClassInfo EditorClassInfo => CustomEditInfo.NumberEditInfo;

        /// <summary>
        /// With an owner editor, the display format applies to non-null values and otherwise defers
        /// to the base. Without an owner, it always applies.
        /// </summary>
        protected override bool IsUseDisplayFormat
        {
            get
            {
                if (OwnerEdit != null)
                {
                    return !MiscUtils.IsNull(OwnerEdit.EditValue) || base.IsUseDisplayFormat;
                }

                return true;
            }
        }

        /// <summary>
        /// The item must be a RepositoryItemNumberEdit; the cast throws otherwise.
        /// </summary>
        public override void Assign(RepositoryItem item)
        {
            base.Assign(item);
            var item2 = (RepositoryItemNumberEdit)item;
            optionGroup = item2.optionGroup;
            optionName = item2.optionName;

            TypeCode = item2.TypeCode;
            numberType = item2.numberType;
            // Assign detaches any earlier handler before subscribing again, so only one handler
            // stays attached.
            CheckIsValueRoundTrip(false);
            if (!string.IsNullOrEmpty(optionGroup) && !string.IsNullOrEmpty(optionName))
            {
                CheckIsValueRoundTrip(true);
            }
        }

        /// <summary>
        /// In round-trip mode, the view info gets the custom format G17 whatever the number type.
        /// </summary>
        public override BaseEditViewInfo CreateViewInfo()
        {
            BaseEditViewInfo baseEditViewInfo = base.CreateViewInfo();
            if (isValueRoundTrip)
            {
                baseEditViewInfo.Format.FormatType = FormatType.Custom;
                baseEditViewInfo.Format.FormatString = "G17";
            }

            return baseEditViewInfo;
        }

        /// <summary>
        /// Null values and values already of numberType pass through unchanged. Otherwise the
        /// value's string form is used, and an empty string gives null. When MiscUtils supplies a
        /// converter, the string is parsed by it; otherwise Convert.ChangeType is tried. For
        /// example, a long 5 with numberType int and no converter becomes int 5. Only
        /// InvalidCastException is rewrapped; other failures, such as a format error, propagate.
        /// </summary>
        public object ConvertToProviderValue(object clrValue)
        {
            if (MiscUtils.IsNull(clrValue) || numberType.IsAssignableFrom(clrValue.GetType()))
            {
                return clrValue;
            }

            var strValue = clrValue.ToString();
            if (string.IsNullOrEmpty(strValue))
            {
                return null;
            }

            var converter = MiscUtils.GetConverter(numberType, typeof(string));
            if (converter == null)
            {
                try
                {
                    return Convert.ChangeType(clrValue, numberType);
                }
                catch (InvalidCastException e)
                {
                    throw new NotSupportedException(
                        $"Conversion from {clrValue.GetType()} is not supported", e);
                }
            }

            return converter.ConvertFromString(strValue);
        }

        /// <summary>
        /// Only Single and Double get custom text, and the format argument is ignored for them. For
        /// example, double 0.1 shows as 0.1 with "G" and as 0.10000000000000001 with "G17". Other
        /// types and failed conversions fall back to the base.
        /// </summary>
        public override string GetDisplayText(FormatInfo format, object editValue)
        {
            if (MiscUtils.IsNull(editValue))
            {
                return base.GetDisplayText(format, editValue);
            }

            try
            {
                switch (TypeCode)
                {
                    case TypeCode.Single:
                        float f = Convert.ToSingle(editValue);
                        return f.ToString(isValueRoundTrip ? "R" : "G");
                    case TypeCode.Double:
                        double n = Convert.ToDouble(editValue);
                        return n.ToString(isValueRoundTrip ? "G17" : "G");
                }

                return base.GetDisplayText(format, editValue);
            }
            catch
            {
                return base.GetDisplayText(format, editValue);
            }
        }

        /// <summary>
        /// Converts only when formatted editing is allowed and not locked. Otherwise the raw value
        /// is returned as unhandled.
        /// </summary>
        protected override object DoParseEditValue(object val, out bool handled)
        {
            handled = AllowFormatEditValue && !LockFormatParse;
            return !handled ? val : ConvertToProviderValue(val);
        }

        protected override bool IsNullValue(object editValue)
        {
            return MiscUtils.IsNull(editValue);
        }

        /// <summary>
        /// Unsubscribes before base disposal so the options service no longer references this item.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            CheckIsValueRoundTrip(false);
            base.Dispose(disposing);
        }

        /// <summary>
        /// Connecting subscribes and reads the option at once. Disconnecting is skipped when no
        /// options service exists.
        /// </summary>
        private void CheckIsValueRoundTrip(bool connect)
        {
            if (connect)
            {
                ServiceManager.Options.OptionsChanged += Options_OptionsChanged;
                RefreshOptions();
            }
            else
            {
                if (ServiceManager.Options != null)
                {
                    ServiceManager.Options.OptionsChanged -= Options_OptionsChanged;
                }
            }
        }

        /// <summary>
        /// Only changes in this item's own option group trigger a refresh.
        /// </summary>
        private void Options_OptionsChanged(object sender, OptionsChangedEventArgs e)
        {
            if (e.OptionGroupId == optionGroup)
            {
                RefreshOptions();
            }
        }

        private void RefreshOptions()
        {
            // OnLookAndFeelChanged makes editors using this item redraw with the new format.
            isValueRoundTrip = ServiceManager.Options.GetValue(optionGroup, optionName).ToString() == "R";
            OnLookAndFeelChanged(this, EventArgs.Empty);
        }

        #endregion Overriden
    }
}
