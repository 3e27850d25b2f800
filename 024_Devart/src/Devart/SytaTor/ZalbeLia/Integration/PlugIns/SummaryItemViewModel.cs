/*
 * Turns one aggregate result into display text, a tooltip, a color and a font style for a summary
 * cell. SetResult takes the value and error from a SummaryResult, passes them to GetSummaryResult,
 * and copies the outputs into the bindable properties, putting Caption in front of the tooltip.
 * Update reads the colors and the red tooltip template from the visual style, and the constructor
 * calls it first, so the colors exist before any result is set. Call Update again to pick up new
 * colors. Negative numbers get the error color, and a missing value shows NaN with a tooltip
 * chosen by the error kind.
 */
using System;
using System.Data.SqlTypes;
using System.Drawing;
using System.Globalization;
using Devart.SytaTor.SqlServer;
using Devart.Shell;

namespace Devart.SytaTor.ZalbeLia.Integration.PlugIns
{
	public class SummaryItemViewModel
	{
		private const string RedColoredFormatString = "<b>{0}</b>";

		private const string DateFormat = "yyyy-MM-dd";

		private const string DateTimeFormat = "yyyy-MM-dd HH:mm:ss.fff";

		private const string DateTimeOffsetFormat = "yyyy-MM-dd HH:mm:ss.fff zzz";

		private const string TimeSpanFormat = "hh\\:mm\\:ss\\.fff";

		private const string TimeSpanWithDaysFormat = "d\\:hh\\:mm\\:ss\\.fff";

		private const string NaNString = "NaN";

		private static readonly TimeSpan OneDayInterval = new TimeSpan(1, 0, 0, 0);

		/// <summary>
		/// Theme colors cached by Update. GetSummaryResult picks normalForeground for ordinary
		/// values, errorForeground for negative numbers and normalBoldForeground for NaN.
		/// </summary>
		private Color normalForeground;

		private Color normalBoldForeground;

		private Color errorForeground;

		/// <summary>
		/// Tooltip template for negative values, with its {0} slot still open, built by Update from
		/// errorForeground.
		/// </summary>
		private string redColoredFormatString;

		private object calculatedResult;

		private string text;

		private string textTooltip;

		private Color textForeColor;

		private FontStyle textFontStyleDelta;

		private string summaryDescription;

		private string formatString;

		public object Result
		{
			get
			{
				return calculatedResult;
			}
			private set
			{
				calculatedResult = value;
			}
		}

		public string Caption
		{
			get
			{
				return summaryDescription;
			}
			set
			{
				summaryDescription = value;
			}
		}

		internal string FormatString
		{
			get
			{
				return formatString;
			}
			set
			{
				formatString = value;
			}
		}

		public virtual string Text
		{
			get
			{
				return text;
			}
			set
			{
				text = value;
			}
		}

		public virtual string Tooltip
		{
			get
			{
				return textTooltip;
			}
			set
			{
				textTooltip = value;
			}
		}

		public virtual Color ForeColor
		{
			get
			{
				return textForeColor;
			}
			set
			{
				textForeColor = value;
			}
		}

		/// <summary>
		/// Bold for every real value and Regular for NaN, as set by GetSummaryResult.
		/// </summary>
		public virtual FontStyle FontStyleDelta
		{
			get
			{
				return textFontStyleDelta;
			}
			set
			{
				textFontStyleDelta = value;
			}
		}

		public SummaryItemViewModel()
		{
			// Default pattern for numeric text: 3.14159 shows as 3.14 and 2.0 as 2. The current
			// culture applies because no format provider is passed.
			formatString = "0.##";
			Update();
		}

		/// <summary>
		/// Passing typeof(double) as requiredType makes the value be read as a double before any
		/// runtime type test. Set Caption before this call, because the tooltip is built from its
		/// current value.
		/// </summary>
		internal void SetResult(SummaryResult result, Type requiredType = null)
		{
			calculatedResult = result.Value;
			GetSummaryResult(calculatedResult, result.Error, requiredType, out var text, out var foreColor, out var fontStyleDelta, out var tooltip);
			ForeColor = foreColor;
			FontStyleDelta = fontStyleDelta;
			Tooltip = Caption + tooltip;
			Text = text;
		}

		public void Update()
		{
			normalForeground = ServiceManager.VisualStyle.GetColor(SkinColors.UIText);
			errorForeground = ServiceManager.VisualStyle.GetColor(SkinColors.ErrorBackground);
			normalBoldForeground = ServiceManager.VisualStyle.GetColor(SkinColors.CommandDocumentValid);
			// Passing "{0}" as the first argument keeps the placeholder in the template. A color
			// of 200, 30, 30 yields <b><color=200, 30, 30>{0}</color></b>, which is filled later
			// with the value text.
			redColoredFormatString = string.Format(CultureInfo.InvariantCulture, "<b><color={1}>{0}</color></b>", "{0}", RgbToString(errorForeground));
			Result = calculatedResult;
		}

		private static string RgbToString(Color color)
		{
			return $"{color.R}, {color.G}, {color.B}";
		}

		private void GetSummaryResult(object item, SummaryErrorType error, Type requiredType, out string text, out Color foreColor, out FontStyle fontStyleDelta, out string tooltip)
		{
			// A null value shows NaN, and the error picks the tooltip message. Any error not
			// listed falls back to the NaN message.
			if (item == null)
			{
				switch (error)
				{
				case SummaryErrorType.Nan:
					tooltip = ZalbeLiaAddinSR.AggregatesNan;
					break;
				case SummaryErrorType.UnsupportedType:
					tooltip = ZalbeLiaAddinSR.AggregatesUnsupportedType;
					break;
				case SummaryErrorType.Overflow:
					tooltip = ZalbeLiaAddinSR.AggregatesOverflow;
					break;
				default:
					tooltip = ZalbeLiaAddinSR.AggregatesNan;
					break;
				}
				text = "NaN";
				foreColor = normalBoldForeground;
				fontStyleDelta = FontStyle.Regular;
				return;
			}
			bool isNegative = false;
			fontStyleDelta = FontStyle.Bold;
			// Checked before the runtime type tests, so a required double overrides them.
			if (requiredType == typeof(double))
			{
				double requiredDouble = (double)item;
				isNegative = requiredDouble < 0.0;
				text = requiredDouble.ToString(FormatString);
			}
			else if (item is long)
			{
				long longValue = (long)item;
				isNegative = longValue < 0;
				text = longValue.ToString(FormatString);
			}
			else if (item is double)
			{
				double doubleValue = (double)item;
				isNegative = doubleValue < 0.0;
				text = doubleValue.ToString(FormatString);
			}
			else if (item is decimal)
			{
				decimal decimalValue = (decimal)item;
				isNegative = decimalValue < 0m;
				text = decimalValue.ToString(FormatString);
			}
			else if (item is DateTime)
			{
				DateTime dateTime = (DateTime)item;
				// A value exactly at 00:00:00.000 shows only its date part. Any other time also
				// shows hours through milliseconds.
				text = ((dateTime.Hour == 0 && dateTime.Minute == 0 && dateTime.Second == 0 && dateTime.Millisecond == 0) ? dateTime.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture) : dateTime.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture));
			}
			else if (item is SqlDateTime)
			{
				SqlDateTime sqlDateTime = (SqlDateTime)item;
				string formatted = ((sqlDateTime.Value.Hour == 0 && sqlDateTime.Value.Minute == 0 && sqlDateTime.Value.Second == 0 && sqlDateTime.Value.Millisecond == 0) ? sqlDateTime.Value.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture) : sqlDateTime.Value.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture));
				text = formatted;
			}
			else if (item is DateTimeOffset)
			{
				DateTimeOffset dateTimeOffset = (DateTimeOffset)item;
				text = dateTimeOffset.ToString("yyyy-MM-dd HH:mm:ss.fff zzz", CultureInfo.InvariantCulture);
			}
			else if (item is TimeSpan)
			{
				TimeSpan timeSpan = (TimeSpan)item;
				// The day part appears only from one day on: 90 minutes prints 01:30:00.000, while
				// 26 hours prints 1:02:00:00.000.
				text = ((timeSpan >= OneDayInterval) ? timeSpan.ToString("d\\:hh\\:mm\\:ss\\.fff", CultureInfo.InvariantCulture) : timeSpan.ToString("hh\\:mm\\:ss\\.fff", CultureInfo.InvariantCulture));
			}
			else if (!(item is string stringValue))
			{
				text = item.ToString();
			}
			else
			{
				// For strings the text is the string's length, so abc shows as 3.
				text = stringValue.Length.ToString();
			}
			// Only the long, double and decimal branches can set isNegative, so dates, times and
			// strings always take the normal color.
			if (isNegative)
			{
				foreColor = errorForeground;
				tooltip = string.Format(CultureInfo.InvariantCulture, redColoredFormatString, text);
			}
			else
			{
				foreColor = normalForeground;
				tooltip = string.Format(CultureInfo.InvariantCulture, "<b>{0}</b>", text);
			}
		}
	}
}
