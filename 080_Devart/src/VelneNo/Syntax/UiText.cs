/*
 * Collects the fixed interface text of the scheme editor dialogs as public static strings:
 * captions, tab and group titles, field labels, button and menu text, and messages. The fields are
 * not const or readonly, so any of them can be replaced at runtime, and later readers see the new
 * text. Nothing here builds or formats text itself.
 */
namespace VelneNo.Syntax
{
	/// <summary>
	/// Holds no instance state. All members are static.
	/// </summary>
	internal class UiText
	{
		#region Constructors

		/// <summary>
		/// Creating an instance gives access to nothing beyond the static fields.
		/// </summary>
		public UiText()
		{
		}

		#endregion Constructors

		#region SchemeEditor

		/// <summary>
		/// The same text also appears in SchemeBuilderTitle. The two are separate fields and can be
		/// changed independently.
		/// </summary>
		public static string SchemeBuilderCaption = "Syntax Scheme Builder";
		public static string SchemeEditorCaption = "Syntax Scheme Editor";

		#endregion SchemeEditor

		#region TabPage
        #region General
        /// <summary>
        /// Each group and its tab carry identical text but have separate fields, so a group title
        /// can differ from its tab label.
        /// </summary>
        public static string GeneralGroup = "General";
        public static string StylesGroup = "Styles";
        public static string StatesGroup = "States";
        public static string GeneralTab = "General";
        public static string StylesTab = "Styles";
        public static string StatesTab = "States";
		#endregion General

		#endregion TabPage

        #region General

        public static string AuthorLabel = "Author:";
        public static string SchemeNameLabel = "Scheme Name:";
        public static string DescriptionHeader = "Description";
        public static string CopyrightLabel = "Copyright:";
		#endregion General

		#region Styles

		public static string StylePropertiesGroup = "Style Properties";

        /// <summary>
        /// Several sections use their own "Name:" and "Description:" fields so each dialog's label
        /// can be changed on its own.
        /// </summary>
        public static string NameLabel = "Name:";
        public static string DescriptionLabel = "Description:";
        public static string ForeColorLabel = "Fore Color:";
        public static string BackColorLabel = "Back Color:";
        public static string FontStylesGroup = "Font Styles";
        public static string BoldText = "Bold";
        public static string ItalicText = "Italic";
        public static string UnderlineText = "Underline";
        public static string StrikeOutText = "StrikeOut";  
        public static string PlainTextLabel = "Plain Text";
        /// <summary>
        /// A fixed mixed-case sample string, unrelated to any style's name.
        /// </summary>
        public static string SampleText = "AaBbYyZz";
        #endregion Styles

        #region States

        public static string StatePropertiesGroup = "State Properties";

        public static string StateNameLabel = "Name:";
        public static string StateDescriptionLabel = "Description:";
        public static string CaseSensitiveLabel = "Case Sensitive";
        #endregion States

        #region General (Source Editor)
        public static string BlockPropertiesGroup = "Block Properties";
        public static string BlockNameLabel = "Name:";
        public static string BlockDescriptionHeader = "Description";
        public static string LeaveStateLabel = "Leave State:";
        public static string StyleLabel = "Style:";
        public static string ExpressionsLabel = "Expressions:";
        #endregion General (Source Editor)

        #region ResSet

        public static string ReswordSetPropertiesGroup = "Resword Set Properties";
        public static string ReswordSetNameLabel = "Name:";
        public static string ReswordStyleLabel = "Resword Style:";

        public static string ReswordsGroup = "Reswords";
        public static string LoadButton = "Load";
        public static string SaveButton = "Save";
        public static string ClearButton = "Clear";
        #endregion ResSet

        #region Buttons

        /// <summary>
        /// The ampersand marks O as the keyboard access key when Windows Forms shows this text on a
        /// button.
        /// </summary>
        public static string OkButton = "&OK";
        public static string CancelButton = "Cancel";

		#endregion Buttons

		#region ContextMenu

		public static string SchemeBuilderTitle = "Syntax Scheme Builder";
		public static string ReswordNodeText = "Resword";
		public static string StyleNodeText = "Style";
		public static string StateNodeText = "State";
		public static string SyntaxBlockNodeText = "Syntax Block";
        public static string ReswordSetNodeText = "Resword Set";
        public static string AddButton = "Add";
        public static string EditButton = "Edit";
        public static string DeleteButton = "Delete";

		#endregion ContextMenu

		#region Dialog

        /// <summary>
        /// Default text placed in new list items. There are separate fields for reswords and for
        /// expressions.
        /// </summary>
        public static string NewReswordText = "NewResword";
        public static string NewExpressionText = "NewExpression";

		#endregion Dialog

        #region Messages

        /// <summary>
        /// These take composite format arguments. For example,
        /// String.Format(LeaveStateEmptyMessage, "Main", 3) yields "State Main, Syntax block 3 :
        /// LeaveState is empty".
        /// </summary>
        public static string LeaveStateEmptyMessage = "State {0}, Syntax block {1} : LeaveState is empty";
        public static string StyleEmptyMessage = "State {0}, Syntax block {1} : Style is empty";
        /// <summary>
        /// Needs a third argument, {2}, for the resword set, on top of the state and the block.
        /// </summary>
        public static string ReswordStyleEmptyMessage = "State {0}, Syntax block {1}, ReswordSet {2} : ReswordStyle is empty";
        public static string ExitWithoutChangesQuestion = "Exit without changes?";
        public static string ConfirmationCaption = "Confirmation";
        public static string SchemeIncompleteCaption = "Scheme is incomplete";
        /// <summary>
        /// A yes/no question. SchemeIncompleteCaption is its matching title.
        /// </summary>
        public static string SchemeIncompleteQuestion = "Scheme is incomplete. Save changes?";
        #endregion Messages
    }
}
