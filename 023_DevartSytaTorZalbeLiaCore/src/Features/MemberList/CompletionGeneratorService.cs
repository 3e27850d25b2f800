/*
 * Turns a chosen member-list entry into the text to insert. Generate looks up the declaration for
 * the given path and builds a keyed GenerationSettings bag from the view model's context, the
 * environment, the insert mode and the typed character. It passes both to a routine-call generator
 * that is created once per service, then copies the result into a CompletionResultModel.
 * Subclasses can change the settings by overriding CreateGeneralGenerationSettings.
 */
using System;
using System.Drawing;
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.LanguageService;
using Devart.SytaTor.ZalbeLia.Core.ContextDetection;
using Devart.SytaTor.ZalbeLia.Core.Features.Common;
using Devart.SytaTor.ZalbeLia.Core.Features.Common.Generators;
using Devart.SytaTor.ZalbeLia.Core.Features.Common.Models;
using Devart.SytaTor.ZalbeLia.Core.Search;
using Devart.SytaTor.ZalbeLia.Core.SyntaxContexts;
using Devart.Shell;

namespace Devart.SytaTor.ZalbeLia.Core.Features.MemberList
{
	public class CompletionGeneratorService
	{
		
		public CompletionGeneratorService(IIocContainer container)
		{
			this._container = container;
			// The same generator instance is reused for every Generate call.
			this._generator = new RoutineCallGenerator(container, null);
		}

		
		public CompletionResultModel Generate(MemberListViewModel viewModel, DeclarationPath path, char typingChar, InsertItemMode insertItemMode, IZalbeLiaEnvironmentDescriptor environment)
		{
			// The start of the filter span is the position used to look up the default owners.
			Point position = viewModel.FilterSpan.Start;
			IRepositorySearchResult<IDeclaration> declaration = DeclarationByPathSearchStrategy.SearchPath(path);
			GenerationSettings settings = this.CreateGeneralGenerationSettings(viewModel, insertItemMode, position, typingChar, environment, declaration.Result);
			// The declaration itself is passed as the completion item. The cast through object
			// compiles for any type and fails at run time if Result does not implement
			// ICompletionItem.
			CompletionResult completionResult = this._generator.Generate((ICompletionItem)(object)declaration.Result, settings);
			// Alias is set only for an AliasedResult. Policies, ShowParameters and CancelInput are
			// set only for a RoutineCallResult and are otherwise null or false.
			string alias = (completionResult as AliasedResult)?.Alias;
			RoutineCallResult pdata = completionResult as RoutineCallResult;
			return new CompletionResultModel
			{
				Text = completionResult.Text,
				Alias = alias,
				CharInputPolicies = pdata?.Policies,
				Offset = completionResult.CaretOffset,
				ShowParameters = (pdata?.ShowParameters ?? false),
				CancelInput = (pdata?.CancelInput ?? false)
			};
		}

		private readonly IIocContainer _container;

		private readonly ICompletionTextGenerator _generator;

		
		protected virtual GenerationSettings CreateGeneralGenerationSettings(MemberListViewModel viewModel, InsertItemMode insertItemMode, Point position, char typingChar, IZalbeLiaEnvironmentDescriptor environment, IDeclaration declaration)
		{
			MemberListContextModel context = viewModel.ContextInfo;
			ISchemaObjectNameConverter ion = this._container.Resolve<ISchemaObjectNameConverter>(Array.Empty<object>());
			GenerationSettings settings = new GenerationSettings();
			settings["Environment"] = environment;
			settings["CodeContext"] = context.ContextProperties;
			settings["LocalOwners"] = context.LocalOwners.GetLocalOwners(this._container);
			settings["DefaultOwners"] = environment.GetDefaultOwners(position);
			// The key is left out entirely when there are no criteria.
			if (context.SearchCriteria != null)
			{
				settings["SearchCriteria"] = context.SearchCriteria;
			}
			// Full names are used only when there are no search criteria and the parent is not an
			// unnamed ReferenceDeclaration. For example, zero criteria under an unnamed reference
			// gives false.
			settings["FullName"] = (context.SearchCriteria == null || context.SearchCriteria.Count == 0) && (declaration.Parent as ReferenceDeclaration)?.IsUnnamed != true;
			settings["CharData"] = typingChar;
			settings["ValidateTableVariable"] = context.ContextProperties.GetFlag("ValidateTableVariable");
			settings["AvaliableTypes"] = context.AvailableContextTypes;
			settings["InsertMode"] = insertItemMode;
			settings["NextWord"] = context.NextWord;
			// Aliases are never generated when only completing the current word.
			settings["GenerateAlias"] = (insertItemMode != InsertItemMode.CompleteWord) && context.ContextProperties.GetFlag("AllowAliasGenerating");
			settings["GenerateAsClause"] = true;
			// Any one of the three conditions forces quoting; a null declaration name is checked
			// as an empty string.
			settings["ForceQuote"] = context.IsQuoted || ion.IsQuoted(declaration.Name ?? string.Empty) || context.ContextProperties.GetFlag("QuoteFullName");
			settings["QuotesKind"] = context.IsQuoted ? QuoteKind.QuoteForce : QuoteKind.Default;
			settings["QuoteFullName"] = context.ContextProperties.GetFlag("QuoteFullName");
			return settings;
		}
	}
}
