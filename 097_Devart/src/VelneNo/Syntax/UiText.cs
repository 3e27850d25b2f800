/*
 * Gathers the fixed English strings used by the syntax scheme builder and editor dialogs: window
 * and group titles, tab and field labels, button captions, tree node names, default names for new
 * items, and messages for incomplete schemes. Every string is a public static field that is not
 * readonly, so code can assign other text at run time before the dialogs read it.
 */
using System;

namespace VelneNo.Syntax
{
	internal class UiText
	{
		public UiText()
		{
		}

		/// <summary>
		/// The builder title and AppTitle hold the same text but are separate fields, so changing
		/// one leaves the other as it is.
		/// </summary>
		public static string SchemeBuilderTitle = "Syntax Scheme Builder";
		public static string SchemeEditorTitle  = "Syntax Scheme Editor";
		public static string GeneralGroupTitle = "General";
		public static string StylesGroupTitle ="Styles";
		public static string StatesGroupTitle ="States";
		public static string GeneralTabLabel = "General";
		public static string StylesTabLabel = "Styles";
		public static string StatesTabLabel = "States";
		public static string AuthorLabel = "Author:";
		public static string SchemeNameLabel = "Scheme Name:";
		public static string DescriptionHeader = "Description";
		public static string CopyrightLabel = "Copyright:";
		public static string StylePropertiesTitle = "Style Properties";
		public static string NameLabel = "Name:";
		public static string DescriptionLabel = "Description:";
		public static string ForeColorLabel = "Fore Color:";
		public static string BackColorLabel = "Back Color:";
		public static string FontStylesLabel = "Font Styles";
		public static string BoldText = "Bold";
		public static string ItalicText = "Italic";
		public static string UnderlineText = "Underline";
		public static string StrikeOutText = "StrikeOut";
		public static string PlainTextLabel = "Plain Text";
		public static string PreviewSampleText = "AaBbYyZz";
		public static string StatePropertiesTitle = "State Properties";
		/// <summary>
		/// Labels such as Name: and Description: repeat in separate fields for each section, so
		/// each section's text can be changed on its own.
		/// </summary>
		public static string StateNameLabel = "Name:";
		public static string StateDescriptionLabel = "Description:";
		public static string CaseSensitiveLabel = "Case Sensitive";
		public static string BlockPropertiesTitle = "Block Properties";
		public static string BlockNameLabel = "Name:";
		public static string BlockDescriptionHeader = "Description";
		public static string LeaveStateLabel = "Leave State:";
		public static string StyleLabel = "Style:";
		public static string ExpressionsLabel = "Expressions:";
		public static string ReswordSetPropertiesTitle = "Resword Set Properties";
		public static string ReswordSetNameLabel = "Name:";
		public static string ReswordStyleLabel = "Resword Style:";
		public static string ReswordsHeader = "Reswords";
		public static string LoadButtonText = "Load";
		public static string SaveButtonText = "Save";
		public static string ClearButtonText = "Clear";
		/// <summary>
		/// The ampersand marks O as the keyboard access key when Windows Forms draws the button
		/// text; the other button captions have none.
		/// </summary>
		public static string OkButtonText = "&OK";
		public static string CancelButtonText = "Cancel";
		public static string AppTitle = "Syntax Scheme Builder";		
		public static string ReswordNodeText = "Resword";		
		public static string StyleNodeText = "Style";		
		public static string StateNodeText = "State";		
		public static string SyntaxBlockNodeText = "Syntax Block";		
		public static string ReswordSetNodeText = "Resword Set";		
		public static string AddButtonText = "Add";		
		public static string EditButtonText = "Edit";		
		public static String DeleteButtonText = "Delete";		
		public static string NewReswordName = "NewResword";		
		public static string NewExpressionName = "NewExpression";		
		/// <summary>
		/// Format strings for string.Format: {0} takes the state, {1} the syntax block and, in the
		/// resword style message, {2} the resword set.
		/// </summary>
		public static string LeaveStateMissingFormat = "State {0}, Syntax block {1} : LeaveState is empty";		
		public static string StyleMissingFormat = "State {0}, Syntax block {1} : Style is empty";		
		public static string ReswordStyleMissingFormat = "State {0}, Syntax block {1}, ReswordSet {2} : ReswordStyle is empty";		
		/// <summary>
		/// Prompt and caption pairs for confirmation boxes; the incomplete scheme caption and save
		/// prompt share the same opening sentence.
		/// </summary>
		public static string ExitWithoutSavingPrompt = "Exit without changes?";		
		public static string ConfirmationCaption   = "Confirmation";		
		public static string IncompleteSchemeCaption = "Scheme is incomplete";		
		public static string IncompleteSchemeSavePrompt = "Scheme is incomplete. Save changes?";		
	}
}
