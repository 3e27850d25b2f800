/*
 * Produces the text inserted when a completion item is accepted, adding call parentheses for
 * routines. Generate first checks that the item is a callable declaration and that the options and
 * code context allow parentheses; otherwise it returns the plain name from the name generator. For
 * callables, GenerateCallableDeclaration builds the name, the brackets, any quoted placeholder
 * arguments and any alias. GenerateCallableWithParentheses then runs that text through the code
 * formatter, mapping the caret, and fills in the result's caret, parameter-info flag and
 * parenthesis input policies. Most decisions read values from the GenerationSettings passed in,
 * including how the insertion was triggered and which character was typed.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Text;
using Devart.SytaTor;
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.LanguageService;
using Devart.SytaTor.ZalbeLia.Core.Features.Common.Options;
using Devart.SytaTor.ZalbeLia.Core.Features.MemberList;
using Devart.Shell;
using Devart.Shell.Common;
using Devart.SytaTor.CodeDom;

namespace Devart.SytaTor.ZalbeLia.Core.Features.Common.Generators
{
	public class RoutineCallGenerator : ICompletionTextGenerator
	{
		#region Fields

		/// <summary>
		/// Resolved from the language service for the given server information; it produces the
		/// bare names and the alias generator used below.
		/// </summary>
		private readonly NameGenerator nameGenerator;
		private readonly ICodeFormatter codeFormatter;
        /// <summary>
        /// Global option group; only EnableInsertingParentheses is read here, on every generation,
        /// so a changed option takes effect without recreating the generator.
        /// </summary>
        private readonly ZalbeLiaOptionGroup zalbeLiaOptions;
        private readonly IIocContainer _container;

		#endregion

		#region Ctor

		public RoutineCallGenerator(IIocContainer container, IServerInformation serverInformation)
		{
            _container = container;
            codeFormatter = container.Resolve<ICodeFormatter>();
			nameGenerator = ServiceManager.GetService<ILanguageService>().Resolve<NameGenerator>(serverInformation);
            zalbeLiaOptions = (ZalbeLiaOptionGroup)ServiceManager.Options.GetOptionGroup("ZalbeLiaOptions");
		}

		#endregion

		#region Instance Methods

		/// <summary>
		/// A synonym is judged by the type it references, so a synonym of a function counts as
		/// callable. Function declarations marked NoArguments are excluded; other declarations pass
		/// that test because the cast yields null.
		/// </summary>
		private static bool IsCallableIdentifier(IDeclaration declaration)
		{
            BitSet type = declaration.Type;
            if (type == DeclarationType.Synonym)
            {
                IDeclarationReference reference = declaration as IDeclarationReference;
                if (reference != null)
                    type = reference.ReferencedType;
            }

            FunctionDeclaration function = declaration as FunctionDeclaration;
            return
                (function == null || !function.NoArguments) &&
                ((type & (DeclarationType.Functions | DeclarationType.Procedures)) != DeclarationType.None);
		}

		private ContextProperties GetCodeContext(GenerationSettings settings)
		{
			return settings.GetValueOrDefault<ContextProperties>("CodeContext");
		}

		/// <summary>
		/// With the option on and no code context in the settings, parentheses are allowed; with a
		/// context, it must not suppress auto parentheses and must allow parameter info.
		/// </summary>
		private bool GenerateParentheses(GenerationSettings settings)
		{
			if (!zalbeLiaOptions.EnableInsertingParentheses)
				return false;

			ContextProperties context = GetCodeContext(settings);
			return context == null || (!context.GetFlag("AutoParenthesesSuppressed") && context.GetFlag("ParameterInfoAllowed"));
		}

		private InsertItemMode GetItemInsertMode(GenerationSettings settings)
		{
			return settings.GetValueOrDefault<InsertItemMode>("InsertMode");
		}

		private char GetCharData(GenerationSettings settings)
		{
			return settings.GetValueOrDefault<char>("CharData");
		}

		private bool CheckOpenBracketInserting(GenerationSettings settings)
		{
			return GetItemInsertMode(settings) == InsertItemMode.CharTyping && GetCharData(settings) == '(';
		}

		private bool CheckCloseBracketInserting(GenerationSettings settings)
		{
			return GetItemInsertMode(settings) == InsertItemMode.CharTyping && GetCharData(settings) == ')';
		}

		/// <summary>
		/// False only when the item is being inserted by typing a character other than '('; for
		/// example, accepting with '.' or a space turns off the parameter hints.
		/// </summary>
		private bool ValidateInsertingMode(GenerationSettings settings)
		{
			return GetItemInsertMode(settings) != InsertItemMode.CharTyping || CheckOpenBracketInserting(settings);
		}

		/// <summary>Indicates whether the specified <see cref="IDeclaration"/> object has parameters.</summary>
		/// <param name="declaration">The <see cref="IDeclaration"/> whose parameters are inspected.</param>
		/// <returns>Returns <see langword="true"/> if the specified <see cref="IDeclaration"/> object has parameters; otherwise, <see langword="false"/>.</returns>
		private bool IsTakesParameters(IDeclaration declaration)
		{
			// Only composite declarations can own parameter members, and anything else reports no
			// parameters. Parameters count as present when they are in the members' load mask or
			// when at least one parameter member is found.
			var compositeDeclaration = declaration as ICompositeDeclaration;
			if (compositeDeclaration != null)
			{
				var members = compositeDeclaration.Members.GetMembersByMask(DeclarationType.Parameters);
                    return
					    (compositeDeclaration.Members.LoadUpMask & DeclarationType.Parameters) != DeclarationType.None ||
					    (members != null && members.Count > 0);
			}
			return false;
		}

        /// <summary>Generates the text needed to the <see cref="IDeclaration"/></summary>
        /// <param name="declaration">The <see cref="IDeclaration"/> object for which text is to be generated.</param>
		/// <param name="settings">A <see cref="GenerationSettings"/> which is a key list of settings values for generations.</param>
		/// <returns>An <see cref="AliasedResult"/> object which subclasses a <see cref="CompletionResult"/> object which contains the generation result.</returns>
		private AliasedResult GenerateCallableDeclaration(IDeclaration declaration, GenerationSettings settings, out bool appendedBrackets)
        {
			// The alias flag is read and then cleared in the shared settings object, so the name
			// generator below produces the bare name; the flag is not restored afterwards.
			bool generateAsAlias = settings.GetValueOrDefault<bool>("GenerateAlias");
			settings["GenerateAlias"] = false;

            string text = nameGenerator.Generate((ICompletionItem)declaration, settings).Text;
            // The caret starts right after the name and moves into the parentheses only if they
            // are appended.
            int caretOffset = text.Length;

            FunctionDeclaration function = declaration as FunctionDeclaration;
            // Parentheses are added only for function declarations, and are skipped when the next
            // word is already '(' so the bracket is not doubled.
            if (function != null && !function.SkipParenthesesGeneration && settings.GetValueOrDefault<string>("NextWord") != '('.ToString())
            {
                // The format order puts any placeholder arguments between '(' and ')'. Example:
                // name f with two quoted parameters gives f('', ''); the helper moves the caret
                // from 1 to 2 and the increment below moves it to 3, which lies between the first
                // pair of quotes. Without placeholders, f() leaves the caret at 2, between the
                // parentheses.
                text = string.Format("{0}{1}{3}{2}", text, '(', ')', GetSpecialParametersStringIfNeeded(function, ref caretOffset));
                caretOffset++;
                appendedBrackets = true;
            }
            else
            {
                appendedBrackets = false;
            }

            string alias = string.Empty;
            if (generateAsAlias)
            {
                // The alias text, when non-empty, follows the call after one space; the caret
                // offset is not changed by it.
                AliasedResult result = (AliasedResult)nameGenerator.GetAliasGenerator().Generate((ICompletionItem)declaration, settings);
                alias = result.Alias;
                if (!string.IsNullOrEmpty(result.Text))
                    text = string.Format("{0} {1}", text, result.Text);
            }

			return new AliasedResult(text, alias, caretOffset);
		}

        /// <summary>
        /// When the declaration has the UseStringQuotesInCall property, returns one empty quoted
        /// string per parameter, joined by a comma and a space. The caret offset is advanced once
        /// so it lands inside the first pair of quotes.
        /// </summary>
        private string GetSpecialParametersStringIfNeeded(FunctionDeclaration declaration, ref int caretOffsetInParentheses)
        {
            if (!declaration.GetProperty<bool>("UseStringQuotesInCall"))
                return string.Empty;

            caretOffsetInParentheses++;

            var parameterDeclarationsList = declaration.Members.GetMembersOfType(DeclarationType.Parameter);
            int paramCount = parameterDeclarationsList.Count;
            if (paramCount == 1)
                return "''";

            if (paramCount > 1)
            {
                var builder = new StringBuilder();
                bool isFirstTime = true;
                for (; paramCount > 0; paramCount--)
                {
                    if (!isFirstTime)
                        builder.Append(", ");

                    builder.Append("''");
                    isFirstTime = false;
                }

                return builder.ToString();
            }

            return string.Empty;
        }

        /// <summary>
        /// Generates the text needed to the <see cref="IDeclaration"/>.
        /// </summary>
        /// <param name="declaration">The <see cref="IDeclaration"/> object for which text is to be generated.</param>
        /// <param name="settings">A <see cref="GenerationSettings"/> which is a key list of settings values for generations.</param>
        /// <returns>A <see cref="RoutineCallResult"/> object which contains the generation result.</returns>
        private RoutineCallResult GenerateCallableWithParentheses(IDeclaration declaration, GenerationSettings settings)
		{
            bool appendedBrackets;
            AliasedResult callableResult = GenerateCallableDeclaration(declaration, settings, out appendedBrackets);

			var params_ = new CodeFormatterSettings(_container, StartParseRule.SqlScript);
            // Parameter hints need both appended brackets and an insert mode that is not the
            // typing of some character other than '('. A call with parameters additionally needs
            // the declaration to take parameters.
            bool showParameters = ValidateInsertingMode(settings) & appendedBrackets;
			bool isCallWithParameters = IsTakesParameters(declaration) & showParameters;
			// Only then is the caret traced through the formatter, because formatting can change
			// the text before the caret; otherwise the caret goes to the end of the formatted
			// text.
			if (isCallWithParameters)
			{
				params_.CaretPosition = new Point(callableResult.CaretOffset, 0);
				params_.TraceCaretPosition = true;
			}
			params_.SkipFormatCase = true;
			string sql = codeFormatter.FormatText(callableResult.Text, null, params_);

		    // CancelInput is set when the insertion came from typing '(' or ')', since the
		    // generated text already contains both brackets.
		    RoutineCallResult result = new RoutineCallResult(
		        sql,
                callableResult.Alias,
		        isCallWithParameters ? (int) params_.CaretPosition.X : sql.Length)
		    {
		        ShowParameters = isCallWithParameters,
		        CancelInput = (CheckOpenBracketInserting(settings) || CheckCloseBracketInserting(settings))
		    };

            // When '(' itself triggered the insertion, it gets no policy. ')' is cancelled when
            // the caret sits inside a call with parameters and blocked otherwise.
            if (showParameters)
            {
                result.Policies = new List<CharInputPolicy>();
                if (!CheckOpenBracketInserting(settings))
                    result.Policies.Add(new CharInputPolicy('(', CharBehaviour.Block));

                result.Policies.Add(new CharInputPolicy(')', isCallWithParameters ? CharBehaviour.Cancel : CharBehaviour.Block));
            }
            return result;
        }

		#endregion

		#region ICompletionTextGenerator Members

		/// <summary>
		/// Non-declarations, non-callables and contexts that disallow parentheses all fall back to
		/// the plain name generator.
		/// </summary>
		public CompletionResult Generate(ICompletionItem item, GenerationSettings settings)
		{
			IDeclaration declaration = item as IDeclaration;
			if (declaration == null || !IsCallableIdentifier(declaration) || !GenerateParentheses(settings))
				return nameGenerator.Generate(item, settings);

			return GenerateCallableWithParentheses(declaration, settings);
		}

		public string GenerateSimpleName(ICompletionItem item)
		{
			return nameGenerator.GenerateSimpleName(item);
		}

		#endregion
	}
}
