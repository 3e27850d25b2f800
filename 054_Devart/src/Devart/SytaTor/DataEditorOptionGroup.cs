/*
 * Holds the data editor's persisted settings as public fields: grid row colors, print flags, page
 * lengths, view modes and data-window behavior. Each field carries PersistentAttribute and a
 * DefaultValue that names the same value as its initializer. Color fields also carry
 * ColorDataConvertor and give their default as a color name string. DataEditorGeneralOptions gets
 * an instance through StartEditGroup("DataEditor") and reads and writes nine of these fields; it
 * touches none of the rest.
 */
using Devart.Shell; using Devart.Shell.Common.OptionGroup;
namespace Devart.SytaTor
{
	using System;
	using System.ComponentModel;
	using System.Drawing;

    /// <summary>
    /// Internal, so only code in this assembly can cast an option group to this type.
    /// </summary>
    internal sealed class DataEditorOptionGroup : OptionGroup
    {
        // Saved members
        [PersistentAttribute()]
		[TypeConverter(typeof(ColorDataConvertor))]
		[DefaultValue("LightYellow")]
        public Color OddRowBackColor = Color.LightYellow;
        /// <summary>
        /// To change a default, update both the DefaultValue string and the initializer; here both
        /// name ControlText.
        /// </summary>
        [PersistentAttribute()]
		[TypeConverter(typeof(ColorDataConvertor))]
		[DefaultValue("ControlText")]
        public Color OddRowForeColor = SystemColors.ControlText;
        [PersistentAttribute()]
		[TypeConverter(typeof(ColorDataConvertor))]
		[DefaultValue("Window")]
		public Color EvenRowBackColor = SystemColors.Window;
        [PersistentAttribute()]
		[TypeConverter(typeof(ColorDataConvertor))]
		[DefaultValue("ControlText")]
        public Color EvenRowForeColor = SystemColors.ControlText;
        /// <summary>
        /// Both focused-row colors default to Transparent, while the focused-cell pair defaults to
        /// the Highlight system colors.
        /// </summary>
        [PersistentAttribute()]
		[TypeConverter(typeof(ColorDataConvertor))]
		[DefaultValue("Transparent")]
        public Color FocusedRowBackColor = Color.Transparent;
        [PersistentAttribute()]
		[TypeConverter(typeof(ColorDataConvertor))]
		[DefaultValue("Transparent")]
        public Color FocusedRowForeColor = Color.Transparent;
        [PersistentAttribute()]
		[TypeConverter(typeof(ColorDataConvertor))]
		[DefaultValue("Highlight")]
        public Color FocusedCellBackColor = SystemColors.Highlight;
        [PersistentAttribute()]
		[TypeConverter(typeof(ColorDataConvertor))]
		[DefaultValue("HighlightText")]
        public Color FocusedCellForeColor = SystemColors.HighlightText;
        [PersistentAttribute()]
		[TypeConverter(typeof(ColorDataConvertor))]
		[DefaultValue("Highlight")]
        public Color SelectedRowBackColor = SystemColors.Highlight;
        [PersistentAttribute()]
		[TypeConverter(typeof(ColorDataConvertor))]
		[DefaultValue("HighlightText")]
        public Color SelectedRowForeColor = SystemColors.HighlightText;
        [PersistentAttribute()]
		[TypeConverter(typeof(ColorDataConvertor))]
		[DefaultValue("InactiveCaption")]
        public Color InactiveRowBackColor = SystemColors.InactiveCaption;
        [PersistentAttribute()]
		[TypeConverter(typeof(ColorDataConvertor))]
		[DefaultValue("InactiveCaptionText")]
        public Color InactiveRowForeColor = SystemColors.InactiveCaptionText;

        [PersistentAttribute()]
		[DefaultValue(true)]
        public bool PrintVerticalLines = true;
        [PersistentAttribute()]
		[DefaultValue(true)]
        public bool PrintHorizontalLines = true;
        [PersistentAttribute()]
		[DefaultValue(true)]
        public bool PrintCardCaptions = true;
        [PersistentAttribute()]
		[DefaultValue(true)]
        public bool PrintEmptyFields = true;
        [PersistentAttribute()]
		[DefaultValue(true)]
        public bool AutoWidth = true;
        [PersistentAttribute()]
		[DefaultValue("G")]
        public String DateEditFormat = "G";
        /// <summary>
        /// This is the page length the general options page edits, shown there as "100"; its
        /// validator accepts 0 up to int.MaxValue.
        /// </summary>
        [PersistentAttribute()]
		[DefaultValue(100)]
        public int DefaultPageLength = 100;
        [PersistentAttribute()]
		[DefaultValue(true)]
        public bool ShowTableDataView = true;
        [PersistentAttribute()]
		[DefaultValue(true)]
        public bool RedirectToDataWindow = true;
        /// <summary>
        /// A separate field from DefaultPageLength with the same default of 100; the general
        /// options page never writes it.
        /// </summary>
        [PersistentAttribute()]
		[DefaultValue(100)]
        public int PageLength = 100;

        [PersistentAttribute()]
		[DefaultValue(false)]
        public bool PrintSelectedCards = false;
        [PersistentAttribute()]
		[DefaultValue(false)]
        public bool BestFitColumns = false;
        [PersistentAttribute()]
		[DefaultValue(false)]
        public bool ActivateDataWindow = false;
        [PersistentAttribute()]
		[DefaultValue(false)]
        public bool DefaultPaginalMode = false;
        [PersistentAttribute()]
		[DefaultValue(false)]
        public bool DefaultCachedUpdates = false;
        /// <summary>
        /// Of the Default* flags, the general options page writes DefaultPaginalMode,
        /// DefaultCachedUpdates and DefaultAutoSearchMode, but not DefaultCardViewMode.
        /// </summary>
        [PersistentAttribute()]
		[DefaultValue(false)]
        public bool DefaultCardViewMode = false;
        [PersistentAttribute()]
		[DefaultValue(false)]
        public bool DefaultAutoSearchMode = false;
        [PersistentAttribute()]
		[DefaultValue(false)]
        public bool ShowDataView = false;
        /// <summary>
        /// AutoSearchMode, CachedUpdatesMode, PaginalMode and CardViewMode are fields distinct from
        /// their Default* counterparts, and the general options page sets none of them.
        /// </summary>
        [PersistentAttribute()]
		[DefaultValue(false)]
        public bool AutoSearchMode = false;
        [PersistentAttribute()]
		[DefaultValue(false)]
        public bool CachedUpdatesMode = false;
        [PersistentAttribute()]
		[DefaultValue(false)]
        public bool ObserverMode = false;
        [PersistentAttribute()]
		[DefaultValue(false)]
        public bool PaginalMode = false;
        [PersistentAttribute()]
		[DefaultValue(false)]
        public bool CardViewMode = false;
    }
}
