#pragma warning disable 1591
namespace Devart.SytaTor.UI.Editors
{
	using System;
	using System.ComponentModel;
	using System.Drawing;
	using System.Windows.Forms;

	using DevExpress.Utils;

	using DevExpress.XtraEditors;
	using DevExpress.XtraEditors.Controls;
	using DevExpress.XtraEditors.Mask;
	using DevExpress.XtraEditors.Registrator;
	using DevExpress.XtraEditors.Repository;
	using DevExpress.XtraEditors.ViewInfo;
	using DevExpress.XtraEditors.Popup;

	using Devart.Shell;
	using Devart.Shell.Common;
	using Devart.Shell.Common.Utils;

	using Devart.Common;
	using DevExpress.Data.Mask;
	using System.Data.SqlTypes;

	/// <summary>
	/// Represents a repository item, which fully represents <c>DateTimeEdit</c> editor.
	/// </summary>
	[Obsolete("Use DevExpress.XtraEditors.DateEdit instead or create custom editor")]
	public class RepositoryItemDateTimeEdit : RepositoryItemCustomDateEdit
	{
		/// <summary>
		/// A value of -1 leaves the format's own fractional-second precision unchanged.
		/// </summary>
		private int precisionOverride = -1;

		/// <summary>
		/// Gets the information on a particular editor.
		/// </summary>
		protected override DevExpress.XtraEditors.Registrator.EditorClassInfo EditorClassInfo
		{
			get
			{
				return CustomEditInfo.DateTimeInfo;
			}
		}

		/// <summary>
		/// Gets an editor type name for the current repositoryItem.
		/// </summary>
		public override string EditorTypeName
		{
			get
			{
				return "DateTimeEdit";
			}
		}

		public int PrecisionOverride
		{
			get { return precisionOverride; }
			set
			{
				if (precisionOverride != value)
				{
					precisionOverride = value;
					// Reapplies the current mask so the new precision takes effect at once.
					SetFormats(Mask.EditMask);
				}
			}
		}

		/// <summary>
		/// Sets the repository dateTime edit formats for input, display and editing.
		/// </summary>
		/// <param name="format">The format string.</param>
		public override void SetFormats(string format)
		{
			// A one-letter standard format such as "F" is expanded to the culture's first matching
			// pattern so precision can be overridden on a full pattern.
			if (format.Length == 1)
				format = System.Globalization.DateTimeFormatInfo.CurrentInfo.GetAllDateTimePatterns(format[0])[0];

			string newFormat = DateTimeUtils.OverridePrecision(precisionOverride, format);

			try
			{
				base.SetFormats(newFormat);
			}
			catch (Exception e)
			{
				// The original, override and resulting formats go into the message to show which
				// step produced a bad format.
				throw new FormatException(string.Format("Failed to set format: {0}, override: {1}, overridden: {2}", 
					format, precisionOverride, newFormat), e);
			}
		}

		/// <summary>
		/// Returns the default format string for the current culture.
		/// </summary>
		/// <returns>A string value that represents the default date time string.</returns>
		protected override string GetDefaultFormat()
		{
			return System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.FullDateTimePattern;
		}

		/// <summary>
		/// Converts a specified object to a System.DateTime structure.
		/// </summary>
		/// <param name="val">An object to be converted.</param>
		/// <returns>A structure that represents the converted object.</returns>
		public DateTime ToDateTime(object val)
		{
			return ConvertToDateTime(val);
		}

		public virtual bool IsValueRepresentable(object val)
		{
			if (IsNullValue(val))
				return true; //val is null, but representable

			object o2 = null;
			var converter = MiscUtils.GetConverter(val.GetType(), typeof(DateTime));
			if (converter != null)
			{
				try
				{
					// An out-of-range conversion means the value lies beyond what DateTime can
					// hold, so it cannot be shown.
					o2 = converter.ConvertTo(val, typeof(DateTime));
				}
				catch (ArgumentOutOfRangeException)
				{
					return false;
				}
			}

			// Both the original value and its DateTime conversion must format without throwing.
			if (!HasToStringWorks(val))
				return false;

			if (o2 != null && !(HasToStringWorks(o2)))
				return false;

			return true;
		}

		/// <summary>
		/// Gets the textual representation of the editValue parameter.
		/// </summary>
		/// <param name="editValue">The object that represents value to be displayed.</param>
		/// <returns>A string representation of editValue.</returns>
		public override string GetDisplayText(object editValue)
		{
			// Unrepresentable values show a fixed message instead of throwing while painting.
			if (!IsValueRepresentable(editValue))
				return ControlsSR.UnrepresentableValue;

			DateTime d = DateTime.Now;
			// A plain null returns null so the view info falls back to its base text; other null
			// kinds show NullText.
			if (editValue == null)
				return null;

			if (IsNullValue(editValue))
				return NullText;

			if (editValue.GetType() != typeof(DateTime))
			{
				if (editValue.ToString() == String.Empty)
					return string.Empty;

				var converter = MiscUtils.GetConverter(editValue.GetType(), typeof(DateTime));
				if (converter != null)
					d = (DateTime)converter.ConvertTo(editValue, typeof(DateTime));
				else
				{
					string str = editValue.ToString();
					// Without a converter, text that parses as a date is reformatted; otherwise
					// the raw text is shown as-is.
					if (DateTime.TryParse(str, out d))
						return base.GetDisplayText(d);
					else
						return str;
				}
			}
			else
				d = (DateTime)editValue;

			return base.GetDisplayText(d);
		}

		/// <summary>
		/// Returns true if the specified value is null.
		/// </summary>
		/// <param name="editValue">The value to test.</param>
		/// <returns>True, if the value is null, false otherwise.</returns>
		protected override bool IsNullValue(object editValue)
		{
			INullable nullable = editValue as INullable;
			// Database nulls arrive as DBNull or as SqlTypes values whose IsNull is true, so all
			// count as null.
			return editValue == null || editValue == System.DBNull.Value || (nullable != null && nullable.IsNull);
		}

		/// <summary>
		/// Converts a specified object to a System.DateTime structure.
		/// </summary>
		/// <param name="val">An object to be converted.</param>
		/// <returns>A System.DateTime.</returns>
		protected override DateTime ConvertToDateTime(object val)
		{
			if (!(val is DateTime) && !IsNullValue(val) && val.ToString() != String.Empty)
			{
				var converter = MiscUtils.GetConverter(val.GetType(), typeof(DateTime));
				if (converter != null)
				{
					try
					{
						return (DateTime)converter.ConvertTo(val, typeof(DateTime));
					}
					catch (ArgumentOutOfRangeException)
					{
						// Out-of-range values map to DateTime.MinValue rather than throwing.
						return DateTime.MinValue; //standard
					}
				}

				DateTime result;
				if (DateTime.TryParse(val.ToString(), out result))
					return result;
			}

			return base.ConvertToDateTime(val);
		}

		private bool HasToStringWorks(object val)
		{
			if (val is DateTime || (DateTimeUtils.IsDateTimeOffsetSupported && DateTimeUtils.IsDateTimeOffset(val.GetType())))
			{
				try
				{
					// Formatting a date or offset can throw ArgumentOutOfRangeException for values
					// the current calendar cannot express.
					val.ToString();
				}
				catch (ArgumentOutOfRangeException)
				{
					return false;
				}
			}
			return true;
		}
	}

	/// <summary>
	/// Represents the DateTime editor. 
	/// </summary>
	[Obsolete("Use DevExpress.XtraEditors.DateEdit instead or create custom editor")]
	public class DateTimeEdit : CustomDateEdit
	{
		protected virtual bool IgnoreMask
		{
			// Grid parsing needs one uniform lookup of values, so the mask is not used.
			get
			{ //нужно единообразно искать значения при парсинге грида
				return true;
			}
		}

		/// <summary>
		/// Creates a pop-up window specific for the editor.
		/// </summary>
		/// <returns>A pop-up windows.</returns>
		protected override PopupBaseForm CreatePopupForm()
		{
			return new PopupDateTimeEditForm(this);
		}

		/// <summary>
		/// Gets the class information associated with a particular editor.
		/// </summary>
		protected override DevExpress.XtraEditors.Registrator.EditorClassInfo EditorClassInfo
		{
			get
			{
				return CustomEditInfo.DateTimeInfo;
			}
		}

		protected override DevExpress.Data.Mask.MaskManager CreateMaskManager(MaskProperties mask)
		{
			//this is a "hack" to workaround DateTimeMaskManager exception breaking a grid filter.
			return new CustomMaskManager(mask.EditMask, false, System.Globalization.CultureInfo.CurrentCulture, true);
		}

		protected override void UpdateMaskBoxDisplayText()
		{
			// Non-DateTime values such as offsets or database types are converted for the mask
			// box; a null is entered as MinValue with the null display text.
			if (MaskBox != null && !(EditValue is DateTime) && ((RepositoryItemDateTimeEdit)Properties).IsValueRepresentable(EditValue))
			{
				var newValue = MiscUtils.IsNull(EditValue) ? null : (object)((RepositoryItemDateTimeEdit)Properties).ToDateTime(EditValue);
				// The text is taken from the original value, so type-specific display such as an
				// offset suffix is kept.
				var newText = Properties.GetDisplayText(newValue == null ? (object)DateTime.MinValue : EditValue);
				if (newValue == null)
					newValue = DateTime.MinValue;
				MaskBox.SetEditValue(newValue, newText, false);
				return;
			}
			base.UpdateMaskBoxDisplayText();
		}
	}

	/// <summary>
	/// A pop-up form class for a <c>DataTimeEdit</c> editor.
	/// Implements the <c>DevExpress.XtraEditors.Popup.PopupDateEditForm</c> class.
	/// </summary>
	[Obsolete("Use DevExpress.XtraEditors.DateEdit instead or create custom editor")]
	public class PopupDateTimeEditForm : PopupCustomDateEditForm
	{
		/// <summary>
		/// Pop-up window for time vallues
		/// </summary>
		protected TimeEditor edTime;

		/// <summary>
		/// Initializes a new instance of the PopupCustomDateEditForm class using the 
		/// specified owner editor.
		/// </summary>
		/// <param name="ownerEdit">An owner editor to be used within a new pop-up windows.</param>
		public PopupDateTimeEditForm(DateTimeEdit ownerEdit)
			: base(ownerEdit)
		{
			edTime = new TimeEditor(ownerEdit.Properties.EditFormat.FormatString);
			edTime.EditValue = ownerEdit.DateTime;
			edTime.TabStop = false;

			SuspendLayout();
			Controls.Add(edTime);
			ResumeLayout();
		}

		public override void ShowPopupForm()
		{
			// An empty editor opens on the current date and time.
			DateTime editDateTime = MiscUtils.IsNull(OwnerEdit.EditValue) ? DateTime.Now : OwnerEdit.DateTime;

			edTime.EditValue = editDateTime;

			base.ShowPopupForm();
			// The popup widens by the measured width of the fractional-second digits so they fit
			// beside the time field.
			this.Width = this.Width + edTime.FractionalPartLength;
			Calendar.ResetState(OwnerEdit.EditValue, editDateTime);
			Enabled = !OwnerEdit.Properties.ReadOnly;

			// Focus moves to the popup so key input reaches it at once.
			UnsafeNativeMethods.SetFocus(this.Handle);
		}

		/// <summary>
		/// Gets a value to be set to the owner editor when the pop-up window
		/// is closed using the OK button or the Enter key.
		/// </summary>
		public override object ResultValue
		{
			get
			{
				object result = MiscUtils.IsNull(base.ResultValue) ? Calendar.DateTime : base.ResultValue;
				// When the time was changed in the time editor, the calendar's date is used as the
				// base instead of the base result.
				if (OwnerEdit.DateTime.TimeOfDay != ((DateTime)(edTime.EditValue)).TimeOfDay)
					result = Calendar.DateTime;
				if (result is DateTime)
				{
					DateTime dt = (DateTime)result;
					// Subtracting the time of day leaves midnight, and the time editor's time of
					// day is then added.
					dt = dt.Add(dt.TimeOfDay.Negate());
					return dt.Add(((DateTime)(edTime.EditValue)).TimeOfDay);
				}
				return result;
			}
		}

		protected override void UpdateControlPositionsCore()
		{
			Calendar.Location = ViewInfo.ContentRect.Location;
			Calendar.Size = Calendar.CalcBestSize();
		}

		private void OnOk(object sender, EventArgs e)
		{
			edTime.EditValue = Calendar.DateTime;
			OwnerEdit.EditValue = ResultValue;
		}
	}

	/// <summary>
	/// The <c>DateTimeEdit's</c> ViewInfo class.
	/// </summary>
	public class DateTimeEditViewInfo : DateEditViewInfo
	{
		/// <summary>
		/// Initializes a new instance of the <c>DateTimeEditViewInfo</c> class with the specified owner editor.
		/// </summary>
		/// <param name="item">An editor for which to create a ViewInfo class.</param>
		public DateTimeEditViewInfo(RepositoryItem item)
			: base(item)
		{
		}

		public override bool ShowErrorIcon
		{
			get
			{
				return !((RepositoryItemDateTimeEdit)Item).IsValueRepresentable(EditValue);
			}
		}

		protected override string GetDisplayText()
		{
			string tmp = this.Item.GetDisplayText(EditValue);
			if (tmp == null)
				return base.GetDisplayText();
			else
				return tmp;
		}

		public override bool AllowAnimation
		{
			get
			{
				if (this.Item.LookAndFeel == null || this.ActiveLookAndFeel.UseWindowsXPTheme) return false;
				return base.AllowAnimation;
			}
		}
	}

	/// <summary>
	/// Represents a time editor.
	/// </summary>
	public class TimeEditor : TimeEdit
	{
		protected string dateTimeformat;

		/// <summary>
		/// Initializes a new instance of the TimeEditor class.
		/// </summary>
		public TimeEditor()
		{
			dateTimeformat = System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.FullDateTimePattern;
		}

		/// <summary>
		/// Initializes a new instance of the TimeEditor class with the specified format.
		/// </summary>
		/// <param name="format">The format of the TimeEditor.</param>
		public TimeEditor(string format)
		{
			dateTimeformat = format;
		}

		private int fractionalPartLength;

		/// <summary>
		/// Gets the length of the fractional part after the decimal point.
		/// </summary>
		public int FractionalPartLength
		{
			get
			{
				return fractionalPartLength;
			}

			private set
			{
				fractionalPartLength = value;
			}
		}

		public void ProcessKeyDown(KeyEventArgs e)
		{
			base.OnKeyDown(e);
		}

		protected override void OnCreateControl()
		{
			base.OnCreateControl();

			FractionalPartLength = 0;

			if (!String.IsNullOrEmpty(dateTimeformat))
			{
				int startIndex = dateTimeformat.IndexOf('f');
				if (startIndex > -1)
				{
					int endIndex = dateTimeformat.LastIndexOf('f');
					// The fraction length runs from the first to the last 'f' in the owner format,
					// so "ss.fff" yields "HH:mm:ss.fff".
					Properties.EditMask = "HH:mm:ss." + dateTimeformat.Substring(startIndex, endIndex - startIndex + 1);

					using (Graphics formGraphics = Graphics.FromHwnd(Handle))
					{
						// Measures one digit fewer than the fraction length (the point counts
						// instead), plus one pixel.
						FractionalPartLength = (int)formGraphics.MeasureString("." + new string('9', endIndex - startIndex), Font).Width + 1;
					}
				}
			}
		}

		protected override DevExpress.Data.Mask.MaskManager BaseCreateMaskManager(MaskProperties patchedMask)
		{
			//this is a "hack" to workaround DateTimeMaskManager exception breaking a grid filter.
			return new CustomMaskManager(Properties.EditMask, false, System.Globalization.CultureInfo.CurrentCulture, true);
		}
	}

	#region DateTimeOffset

	/// <summary>
	/// Represents a repository item, which fully represents <c>DateTimeOffsetEdit</c> editor.
	/// </summary>
	public class RepositoryItemDateTimeOffsetEdit : RepositoryItemDateTimeEdit
	{

		/// <summary>
		/// Gets the information on a particular editor.
		/// </summary>
		protected override EditorClassInfo EditorClassInfo
		{
			get
			{
				return CustomEditInfo.DateTimeOffsetInfo;
			}
		}

		public override string GetDisplayText(FormatInfo format, object editValue)
		{
			if (!IsValueRepresentable(editValue))
				return ControlsSR.UnrepresentableValue;
			if (editValue is DateTimeOffset)
				return base.GetDisplayText(format, ((DateTimeOffset)editValue).DateTime) + " " + ((DateTimeOffset)editValue).ToString("%K");
			else
				return base.GetDisplayText(format, editValue);
		}

		public override string GetDisplayText(object editValue)
		{
			if (!IsValueRepresentable(editValue))
				return ControlsSR.UnrepresentableValue;
			if (editValue is DateTimeOffset)
				return base.GetDisplayText(((DateTimeOffset)editValue).DateTime) + " " + ((DateTimeOffset)editValue).ToString("%K");
			else
				return base.GetDisplayText(editValue);
		}

		protected override MaskProperties CreateMaskProperties()
		{
			return new MaskProperties();
		}
	}

	/// <summary>
	/// An editor used to provide an ability to enter a valid date in a control.
	/// Implements the <c>DevExpress.XtraEditors.DateEdit</c> class.
	/// </summary>
	public class DateTimeOffsetEdit : DateTimeEdit
	{
		/// <summary>
		/// Gets the class information associated with a particular editor.
		/// </summary>
		protected override EditorClassInfo EditorClassInfo
		{
			get
			{
				return CustomEditInfo.DateTimeOffsetInfo;
			}
		}

		protected internal virtual DateTimeOffset? DateTimeOffset
		{
			get
			{
				if (MiscUtils.IsNull(EditValue) || !((RepositoryItemDateTimeOffsetEdit)Properties).IsValueRepresentable(EditValue))
					return new DateTimeOffset(DateTime.Now);
				try
				{
					return ((DateTimeOffset)EditValue);
				}
				catch
				{
					return null;
				}
			}
		}

		/// <summary>
		/// Creates a pop-up window specific for the editor.
		/// </summary>
		/// <returns>A pop-up windows.</returns>
		protected override PopupBaseForm CreatePopupForm()
		{
			return new PopupDateTimeOffsetEditForm(this);
		}

		protected override object ExtractParsedValue(DevExpress.XtraEditors.Controls.ConvertEditValueEventArgs e)
		{
			// The parsed value is returned unchanged so a DateTimeOffset is not forced into a
			// DateTime.
			return e.Value;
		}
	}

	/// <summary>
	/// A pop-up form class for a <c>DateTimeOffsetEdit</c> editor.
	/// Implements the <c>DevExpress.XtraEditors.Popup.PopupDateEditForm</c> class.
	/// </summary>
	public class PopupDateTimeOffsetEditForm : PopupDateTimeEditForm
	{
		LabelControl offsetLabel = new LabelControl();
		OffsetEdit offsetEdit = new OffsetEdit();
		SimpleButton plusMinusButton = new SimpleButton();

		/// <summary>
		/// Initializes a new instance of the PopupDateTimeOffsetEditForm class using the 
		/// specified owner editor.
		/// </summary>
		/// <param name="ownerEdit">An owner editor to be used within a new pop-up windows.</param>
		public PopupDateTimeOffsetEditForm(DateTimeEdit ownerEdit)
			: base(ownerEdit)
		{
			offsetLabel.Text = ControlsSR.Offset;
			plusMinusButton.Text = "+";

			this.Controls.Add(offsetLabel);
			this.Controls.Add(offsetEdit);
			this.Controls.Add(plusMinusButton);
		}

		protected override Size CalcFormSizeCore()
		{
			Size result = base.CalcFormSizeCore();
			// Extra height makes room for the offset row under the calendar.
			result.Height = result.Height + 27;
			return result;
		}

		protected override void ResetState()
		{
			base.ResetState();

			DateTimeOffset? value = ((DateTimeOffsetEdit)OwnerEdit).DateTimeOffset;
			if (value == null)
			{
				offsetEdit.EditValue = null;
				plusMinusButton.Text = "+";
			}
			else if (value.Value.Offset < TimeSpan.Zero)
			{
				// The offset editor holds only a magnitude; the sign lives in the button text.
				offsetEdit.EditValue = value.Value.Offset.Negate();
				plusMinusButton.Text = "-";
			}
			else
			{
				offsetEdit.EditValue = value.Value.Offset;
				plusMinusButton.Text = "+";
			}
		}

		protected override void OnShown(System.EventArgs e)
		{
			base.OnShown(e);
			offsetLabel.AutoSize = true;
			offsetEdit.Location = new Point(Calendar.Left + edTime.Left, offsetLabel.Top - 3);
			offsetEdit.Size = edTime.Size;
			plusMinusButton.Size = new Size(offsetEdit.Height, offsetEdit.Height);
			// The click handler is added here, and this runs on every OnShown, so repeated shows
			// attach it again.
			plusMinusButton.Click += new EventHandler(OnPlusMinusButtonClick);

			plusMinusButton.Left = offsetEdit.Left - 21;
			plusMinusButton.Top = offsetEdit.Top;
		}

		public override object ResultValue
		{
			get
			{
				try
				{
					DateTime dtValue;
					if (base.ResultValue is DateTime)
						dtValue = (DateTime)base.ResultValue;
					else
						dtValue = Calendar.DateTime;
					// The sign comes from the button text: "+" keeps the magnitude and "-" negates
					// it, so 5:30 with "-" gives -05:30.
					TimeSpan offset = (this.plusMinusButton.Text == "+") ? this.offsetEdit.Time.TimeOfDay : this.offsetEdit.Time.TimeOfDay.Negate();
					return DateTimeUtils.GetDateTimeOffset(dtValue, offset);
				}
				catch (Exception)
				{
					ServiceManager.HandleException(this, new MessageException(ControlsSR.EnteredValueNotSupported));
					// A combination that cannot form an offset is reported, and the previous value
					// is kept.
					return OldEditValue;
				}
			}
		}

		private void OnPlusMinusButtonClick(object sender, EventArgs e)
		{
			plusMinusButton.Text = plusMinusButton.Text == "+" ? "-" : "+";
		}
	}

	/// <summary>
	/// Represents a time editor.
	/// </summary>
	public class OffsetEdit : TimeEdit
	{
		public OffsetEdit()
		{
			Properties.EditMask = "t";
			Properties.Mask.EditMask = "t";
			// Trailing zeros and then a colon are trimmed from the shown text, so "5:00" shows as
			// "5".
			Properties.FormatEditValue += (s, a) => a.Value = Convert.ToString(a.Value).TrimEnd(new[] { '0' }).TrimEnd(new[] { ':' });
		}

		protected override MaskManager CreateMaskManager(MaskProperties mask)
		{
			return new OffsetMaskManager();
		}
	}

	public class OffsetMaskManager : DateTimeMaskManagerCore
	{
		public OffsetMaskManager()
			: base("t", false, System.Globalization.CultureInfo.CurrentCulture, true)
		{
			this.fFormatInfo = new OffsetMaskFormatInfo();
		}
	}

	public class OffsetMaskFormatInfo : DateTimeMaskFormatInfo
	{
		public OffsetMaskFormatInfo()
			: base("t", System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat)
		{
			// The hour element is swapped for one limited to 0..14, covering the range of offset
			// hours.
			this.innerList[0] = new HoursSpanFormatElement14();
		}
	}

	public class HoursSpanFormatElement14 : DateTimeMaskFormatElement_H24
	{
		public HoursSpanFormatElement14()
			: base("H", System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat)
		{
		}

		public override DevExpress.Data.Mask.DateTimeElementEditor CreateElementEditor(DateTime editedDateTime)
		{
			// Hours range 0 to 14; a single "H" mask allows one digit, otherwise at least two.
			return new DateTimeNumericRangeElementEditor(editedDateTime.Hour, 0, 14, this.Mask.Length == 1 ? 1 : 2, 2);
		}
	}


	#endregion

	#region TimeSpan

	/// <summary>
	/// Represents a repository item, which fully represents <c>TimeSpanEdit</c> editor.
	/// </summary>
	public class RepositoryItemTimeSpanEdit : DevExpress.XtraEditors.Repository.RepositoryItemTimeEdit
	{
		/// <summary>
		/// Gets the information on a particular editor.
		/// </summary>
		protected override EditorClassInfo EditorClassInfo
		{
			get
			{
				return CustomEditInfo.TimeSpanInfo;
			}
		}

		/// <summary>
		/// Gets an editor type name for the current repositoryItem.
		/// </summary>
		public override string EditorTypeName
		{
			get
			{
				return "TimeSpanEdit";
			}
		}

		public override bool IsNeededKey(System.Windows.Forms.Keys keyData)
		{
			// Up and Down stay with the editor so they step the time span instead of moving the
			// grid's focus.
			if (keyData == Keys.Up || keyData == Keys.Down)
				return true;

			return base.IsNeededKey(keyData);
		}
	}

	#endregion
}
#pragma warning restore 1591
