/*
 * Changes the letter case of a single word while the user types. On a typed character or Enter,
 * any pending view-model update is stopped. If the character is a delimiter typed where the host
 * reports no text state at the caret or the column before it, a new update starts at the caret.
 * When ViewModelUpdated arrives, DoFormat formats the current token with a case option chosen from
 * its type and the previous token, and replaces the text if it changed. m_previewTextChanged marks
 * that replacement so InnerPreviewEvent claims the next TextChanged, which ProcessEvent then
 * handles by clearing the flag.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

using Devart.Shell;
using static Devart.Shell.Commands;
using Devart.Shell.UI;
using Devart.Shell.Options;

using Devart.SytaTor;
using Devart.SytaTor.LanguageService;
using Devart.SytaTor.ZalbeLia.AddOn;
using Devart.SytaTor.ZalbeLia.Core.Features.Common.Models;
using Devart.SytaTor.ZalbeLia.Core.Features.AutoFormat;
using Devart.SytaTor.ZalbeLia.Core;

namespace Devart.SytaTor.ZalbeLia
{
	public class AutoFormatController : ControllerBase
	{
		/// <summary>
		/// Characters that end a word. Formatting starts only when the typed character is one of
		/// these.
		/// </summary>
		private const string StandartDelimiters = ";.,:'\"{}[]()?!@#$%^&*-+=|\\/<>\t\n ";

		private readonly SqlSyntaxSchema m_wordSyntaxSchema;
		/// <summary>
		/// Set by DoFormat before its own replacement and cleared when TextChanged is processed.
		/// While it is clear, TextChanged previews as 0.
		/// </summary>
		private bool m_previewTextChanged;

		public AutoFormatController(IIocContainer container, IZalbeLiaWindowHost host, IZalbeLiaEnvironmentDescriptor environment, IHostManager hostManager, LayoutManager layoutManager)
			: base(container, host, environment, hostManager, layoutManager)
		{
			// The resolved schema must be a SqlSyntaxSchema, or this cast throws.
			m_wordSyntaxSchema = (SqlSyntaxSchema) container.Resolve<ISyntaxSchema>();
		}

		public override bool ProcessEvent(ZalbeLiaEventArgs eventArgs)
		{
			switch (eventArgs.EventId) {
				case "Enter":
				case "CharTyped":
					return OnCharTyped((ZalbeLiaEventArgs<char>) eventArgs);
				case "ViewModelUpdated":
					return OnUpdateViewModel((ViewModelUpdatedArgs) eventArgs);
				case "TextChanged":
					m_previewTextChanged = false;
					eventArgs.Handled = true;
					return true;
				default:
					return base.ProcessEvent(eventArgs);
			}
		}

		/// <summary>
		/// Returns 200 for keystrokes, 100 for view-model results and 0 for other events.
		/// TextChanged breaks out to 500 only while m_previewTextChanged is set.
		/// </summary>
		protected override int InnerPreviewEvent(ZalbeLiaEventArgs eventArgs)
		{
			switch (eventArgs.EventId) {
				case "TextChanged": {
						if (!m_previewTextChanged)
							return 0;
						break;
					}
				case "Enter":
				case "CharTyped":
					return 200;
				case "ViewModelUpdated":
					return 100;
				default:
					return 0;
			}
			return 500;
		}

		protected override ILayoutWindow Window
		{
			get { return null; }
		}
		public override ZalbeLiaFeature Feature
		{
			get { return ZalbeLiaFeature.AutoFormat; }
		}

		private bool OnCharTyped(ZalbeLiaEventArgs<char> eventArgs)
		{
			// Stopped first, so a keystroke that needs no formatting still cancels a pending
			// update.
			hostManager.StopUpdateViewModel(this);
			if (NeedUpdateViewModel(eventArgs.Data))
				StartUpdateViewModel(host.CaretPosition);
			return false;
		}

		private bool OnUpdateViewModel(ViewModelUpdatedArgs args)
		{
			var data = args.GetViewModel<AutoFormatViewModel>();
			if (data != null)
				DoFormat(data.CurrentToken, data.PrevToken);
			return false;
		}

		private void DoFormat(TokenModel tokenInfo, TokenModel prevToken)
		{
			string newTokenText = Formatter.FormatWord(tokenInfo.Text, GetCaseOption(tokenInfo, prevToken));
			// When the text is unchanged, nothing is replaced and the flag stays clear, so no
			// TextChanged is claimed.
			if (newTokenText == tokenInfo.Text)
				return;

			m_previewTextChanged = true;
			host.ReplaceTextWithRestoreSelection(tokenInfo.Start, tokenInfo.End, newTokenText);
		}

		/// <summary>
		/// Maps type 48 to the builtin option and 52 to the data type option. Type 47 or any
		/// keyword gets the keyword option, unless the previous token is a dot. All other types get
		/// an empty string.
		/// </summary>
		protected virtual string GetCaseOption(TokenModel tokenInfo, TokenModel prevToken)
		{
			switch (tokenInfo.Type)
			{
				case 48:
					return "TextCase_Builtin";
				case 52:
					return "TextCase_DataType";
				default:
					if (tokenInfo.Type == 47 || m_wordSyntaxSchema.IsKeyword(tokenInfo.Type)) {
						if (prevToken != null && m_wordSyntaxSchema.IsDot(prevToken.Type))
							return string.Empty;
						return "TextCase_Keyword";
					}
					else
						return string.Empty;
			}
		}

		bool IsDelimiter(char ch)
		{
			return StandartDelimiters.IndexOf(ch) >= 0;
		}

		bool NeedUpdateViewModel(char ch)
		{
			if (!Devart.Shell.ServiceManager.Features.IsAvailable("AutoFormat"))
				return false;

			var options = Devart.Shell.ServiceManager.Options.GetOptionGroup("FormattingGeneral");
			// Skipped when AutoFormatSingleWord is off, or when FormatOnDelimiter is on and the
			// schema marks the character as a signifier of kind 16 or 21.
			if (!options.GetValue<bool>("AutoFormatSingleWord") ||
				(options.GetValue<bool>("FormatOnDelimiter") &&
				(m_wordSyntaxSchema.GetIsSignifier(ch.ToString(), 16) || m_wordSyntaxSchema.GetIsSignifier(ch.ToString(), 21))))
				return false;

			var position = host.CaretPosition;
			// X > 0 keeps the previous-column lookup in range. Example: a caret at (5,2) checks
			// both (5,2) and (4,2).
			return position.X > 0 && IsDelimiter(ch) && host.GetStateByPosition(position) == ZalbeLiaTextState.NoState &&
				host.GetStateByPosition(new Point(position.X - 1, position.Y)) == ZalbeLiaTextState.NoState;
		}
	}
}
