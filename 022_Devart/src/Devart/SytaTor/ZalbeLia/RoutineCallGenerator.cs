/*
 * Wraps NameGenerator to insert routine calls. When an item is a function or procedure, or a
 * synonym for one, and parenthesis insertion is enabled and allowed by the code context, it
 * appends brackets, optional quoted placeholder arguments and the alias. It then runs the text
 * through the code formatter while tracking the caret, and returns a RoutineCallResult carrying
 * the caret, the parameter-info flag and bracket typing policies. Other items, and all simple
 * names, are delegated to the name generator.
 */
using System.Collections.Generic;
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.LanguageService;
using System.Drawing;
using Devart.Shell;
using System;
using System.Text;
using Devart.SytaTor;
using Devart.SytaTor.CodeDom;

namespace Devart.SytaTor.ZalbeLia
{

	public class RoutineCallGenerator : ICompletionTextGenerator
	{
		private NameGenerator baseNameProcessor;
		private ICodeFormatter formatter;
		private IIocContainer container;
		private ZalbeLiaOptionGroup zalbeLiaOptions;

		public RoutineCallGenerator(IIocContainer container, IServerInformation serverInformation)
		{
			this.container = container;
			formatter = container.Resolve<ICodeFormatter>();
			baseNameProcessor = ServiceManager.GetService<ILanguageService>().Resolve<NameGenerator>(serverInformation);
			zalbeLiaOptions = container.Resolve<IZalbeLiaFactory>().Options as ZalbeLiaOptionGroup;
		}

		/// <summary>
		/// A synonym is judged by the type it refers to. A function flagged NoArguments never
		/// counts as a routine, so it gets no brackets.
		/// </summary>
		private bool IsRoutine(Declaration declaration)
		{
			var type = declaration.Type;
			if (type == DeclarationType.Synonym)
			{
				var reference = declaration as ReferenceDeclaration;
				if (reference != null)
					type = reference.ReferencedType;
			}
			var function = declaration as FunctionDeclaration;
			return (function == null || !function.NoArguments) && (type & (DeclarationType.Functions | DeclarationType.Procedures)) != DeclarationType.None;
		}

		private ICodeContext GetCodeContext(GenerationSettings settings)
		{
			return settings.GetValueOrDefault<ICodeContext>("CodeContext");
		}

		private IMemberListContext GetSyntaxContext(GenerationSettings settings)
		{
			return settings.GetValueOrDefault<ISyntaxContext>("SyntaxContext") as IMemberListContext;
		}

		/// <summary>
		/// The global option is checked first. With no code context, brackets are inserted;
		/// otherwise the context must allow parameter info and must not suppress auto parentheses.
		/// </summary>
		private bool NeedRoutineCall(GenerationSettings settings)
		{
			if (!zalbeLiaOptions.EnableInsertingParentheses)
				return false;

			ICodeContext context = GetCodeContext(settings);
			return context == null || 
				(!context.GetFlag("AutoParenthesesSuppressed") && context.GetFlag("ParameterInfoAllowed"));
		}

		private InsertItemMode GetInsertModetode(GenerationSettings settings)
		{
			return settings.GetValueOrDefault<InsertItemMode>("InsertMode");
		}

		private char GetCharData(GenerationSettings settings)
		{
			return settings.GetValueOrDefault<char>("CharData");
		}

		private bool IsLeftBracketTyping(GenerationSettings settings)
		{
			return GetInsertModetode(settings) == InsertItemMode.CharTyping && GetCharData(settings) == '(';
		}

		private bool IsRightBracketTyping(GenerationSettings settings)
		{
			return GetInsertModetode(settings) == InsertItemMode.CharTyping && GetCharData(settings) == ')';
		}

		/// <summary>
		/// True for every insert mode except char typing, where only a typed '(' counts; a typed
		/// ')' gives false.
		/// </summary>
		private bool NeedBrackets(GenerationSettings settings)
		{
			// the inserting is not the single bracket 
			return GetInsertModetode(settings) != InsertItemMode.CharTyping || IsLeftBracketTyping(settings);
		}

		private bool HasParameters(Declaration declaration)
		{
			var composite = declaration as ICompositeDeclaration;
			if (composite != null)
			{
				var members = composite.Members.GetMembersByMask(DeclarationType.Parameters);
				return members != null && members.Count > 0;
			}
			return false;
		}

		/// <summary>
		/// Sets GenerateAlias to false in the caller's settings, and does not restore it, so the
		/// name generator returns the bare name. The alias is then appended after the brackets
		/// here. Caret example: name abc gives 3, the bracket makes it 4, and a quoted argument
		/// adds 1 more, so abc('') has its caret at 5, between the quotes.
		/// </summary>
		private AliasedResult GenerateDeclaredRoutine(Declaration declaration, GenerationSettings settings)
		{
			bool generateAlias = settings.GetValueOrDefault<bool>("GenerateAlias");
			settings["GenerateAlias"] = false;
			var generatedName = baseNameProcessor.Generate(declaration, settings).Text;
			var caretOffset = generatedName.Length;

			var function = declaration as FunctionDeclaration;

			//brackets (two symbols) was inserted manually. If it's need to change count of inserting brackets -also need to change caret position (caretOffset)
			//brackets will be not inserted if it prohibited in the function settings (SkipParenthesesGeneration)
			//if the next word is an opening bracket - brackets are not appended
			var syntaxContext = GetSyntaxContext(settings);
			if (function == null || !function.SkipParenthesesGeneration)
			{
				var skipBrackets = syntaxContext != null && syntaxContext.NextWord == "(";
				if (!skipBrackets)
				{
					// The format order places the argument text between '(' and ')', so f with two
					// quoted parameters becomes f('', '').
					generatedName = string.Format("{0}{1}{3}{2}", generatedName, '(', ')', GetRequiredRoutineArguments(function, ref caretOffset));
					caretOffset++; //bracket move caret postion for one char
				}
			}

			string alias = string.Empty;
			if (generateAlias)
			{
				var aliasResult = (AliasedResult)baseNameProcessor.AliasGenerator.Generate(declaration, settings);
				alias = aliasResult.Alias;
				if (!string.IsNullOrEmpty(aliasResult.Text))
					generatedName = string.Format("{0} {1}", generatedName, aliasResult.Text);
			}

			return new AliasedResult(generatedName, alias, caretOffset);
		}

		/// <summary>
		/// Applies only to functions with UseStringQuotesInCall. It emits one '' per Parameter
		/// member, separated by commas, and shifts the caret one place so it sits inside the first
		/// quotes.
		/// </summary>
		private string GetRequiredRoutineArguments(FunctionDeclaration function, ref int caretOffset)
		{
			if (function != null && function.GetProperty<bool>("UseStringQuotesInCall"))
			{
				caretOffset += 1;
				int requiredParameterCount = function.Members.GetMembersOfType(DeclarationType.Parameter).Count;
				if (requiredParameterCount == 1)
				{
					return "''";
				}
				else if (requiredParameterCount > 0)
				{
					var builder = new StringBuilder();
					bool first = true;
					while (requiredParameterCount > 0)
					{
						if (!first)
							builder.Append(", ");

						builder.Append("''");

						first = false;
						requiredParameterCount--;
					}
					return builder.ToString();
				}
			}

			return string.Empty;
		}

		/// <summary>
		/// Formats the call as a batch without changing case. When parameter info is shown, the
		/// caret is traced through formatting, so it stays between the brackets even if spacing
		/// changes; otherwise the caret goes to the end of the text.
		/// </summary>
		private RoutineCallResult RoutineCallResult(Declaration declaration, GenerationSettings settings)
		{
			var baseResult = GenerateDeclaredRoutine(declaration, settings);

			var numSettings = new CodeFormatterSettings(container, StartParseRule.BatchList);

			bool showParameters = NeedBrackets(settings);
			bool needRoutineCall = HasParameters(declaration) && showParameters;

			if (needRoutineCall)
			{
				numSettings.CaretPosition = new Point(baseResult.CaretOffset, 0);
				numSettings.TraceCaretPosition = true;
			}

			numSettings.SkipFormatCase = true;

			var text = formatter.FormatText(baseResult.Text, null, numSettings);

			var result = new RoutineCallResult(text, baseResult.Alias, needRoutineCall ? numSettings.CaretPosition.X : text.Length);

			result.ShowParameters = needRoutineCall;
			// Set when the triggering key was '(' or ')'.
			result.CancelInput = IsLeftBracketTyping(settings) || IsRightBracketTyping(settings); ;
			// A just-typed '(' gets no policy. ')' gets EnterKey when parameter info is shown, and
			// CommitAndMoveRight otherwise.
			if (showParameters)
			{
				result.Policies = new List<Chars>();
				if (!IsLeftBracketTyping(settings))
					result.Policies.Add(new Chars('(', ChPolicies.None));

				result.Policies.Add(new Chars(')', needRoutineCall ? ChPolicies.EnterKey : ChPolicies.CommitAndMoveRight));
			}

			return result;
		}

		public CompletionResult Generate(ICompletionItem item, GenerationSettings settings)
		{
			var declaration = item as Declaration;

			// A routine is only generated as a call when the context also allows it; otherwise
			// even routines get the plain name.
			if (declaration != null && IsRoutine(declaration) && NeedRoutineCall(settings))
			{
				return RoutineCallResult(declaration, settings);
			}
			else
			{
				return baseNameProcessor.Generate(item, settings);
			}
		}

		public string GenerateSimpleName(ICompletionItem item)
		{
			return baseNameProcessor.GenerateSimpleName(item);
		}
	}
}
