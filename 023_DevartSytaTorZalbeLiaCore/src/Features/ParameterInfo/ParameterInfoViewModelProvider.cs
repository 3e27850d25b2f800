/*
 * Builds the parameter-info view model for a detected context. GetViewModel checks the syntax and
 * code contexts, runs ParameterInfoDataProvider for matching declarations, then builds one of two
 * results. For routine calls, it creates one FunctionViewModel per routine, with text from the
 * content generator and declaration renderer. For an insert-values list, it creates a single table
 * entry whose columns act as the parameters. Each model stores this provider, the
 * incomplete-search state and the detection result in UpdateInfo.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.Resources;
using Devart.SytaTor.ZalbeLia.Core.Features.Common;
using Devart.SytaTor.ZalbeLia.Core.Features.Common.Interfaces;
using Devart.SytaTor.ZalbeLia.Core.Features.Common.Utils;
using Devart.Shell;
using Devart.SytaTor;

namespace Devart.SytaTor.ZalbeLia.Core.Features.ParameterInfo
{
	public sealed class ParameterInfoViewModelProvider : DataProviderBase, IZalbeLiaViewModelProvider
	{
		private readonly IZalbeLiaEnvironmentDescriptor _environment;
		private readonly IParameterInfoContentGenerator _parameterInfoContentGenerator;
		private readonly ParameterInfoDataProvider _dataProvider;
		private readonly IDeclarationRenderer _declarationRenderer;
		public ParameterInfoViewModelProvider(IIocContainer container, IZalbeLiaEnvironmentDescriptor environment) : base(container)
		{
			_environment = environment;
			_parameterInfoContentGenerator = container.Resolve<IParameterInfoContentGenerator>();
			_dataProvider = new ParameterInfoDataProvider(container);
			_declarationRenderer = container.Resolve<IDeclarationRenderer>();
		}

		public object GetViewModel(ContextDetection.ContextProcessData result)
		{
			ICodeContext codeContext = result.Context.CodeContext;
			// Routine parameter info needs a non-empty code context carrying the
			// ParameterInfoAllowed flag; insert-values contexts only need a code context to exist.
			if (codeContext == null || !(result.Context.SyntaxContext is ParameterInfoContext paramContext)
				|| ((paramContext.InfoType == ParameterInfoType.RoutineParameters) && (codeContext.IsEmpty || !ZalbeLiaExtensionUtils.GetFlag(codeContext, "ParameterInfoAllowed"))))
				return null;

			var searchResult = _dataProvider.GetList(_environment, paramContext, codeContext);
			ParameterInfoViewModel viewModel = (paramContext.InfoType == ParameterInfoType.RoutineParameters) ? CreateParametersViewModel(searchResult, paramContext) : CreateInsertValuesViewModel(searchResult, paramContext);
			// A null model, from a missing search result or nothing to show, is returned as is.
			if (viewModel != null)
				viewModel.UpdateInfo.UpdateContext = result;

			return viewModel;
		}

		private ParameterInfoViewModel CreateInsertValuesViewModel(IRepositorySearchResult<IList<IDeclaration>> searchResult, ParameterInfoContext context)
		{
			FunctionViewModel compositeDescriptionViewModel = null;
			IDeclaration declaration = searchResult?.Result?.FirstOrDefault();
			// A composite first result, or columns named in the statement, produce a table entry.
			// Otherwise, a model with no functions is returned while the search is still
			// incomplete, and null once it is complete.
			if (declaration is CompositeDeclaration || (context.ColumnNames != null && context.ColumnNames.Count > 0))
			{
				compositeDescriptionViewModel = CreateCompositeViewModel(declaration as CompositeDeclaration, context);
			}
			else if (searchResult?.IncompleteInfo?.IsIncomplete != true)
				return null;

			return new ParameterInfoViewModel
			{
				BracesRange = new TextSpan(context.Start, context.End),
				CommaLocations = context.CommaLocations,
				InnerCallStackItemRanges = context.InnerCallStackItemRanges,
				Functions = (compositeDescriptionViewModel == null) ? (new List<FunctionViewModel>()) : (new List<FunctionViewModel>() { compositeDescriptionViewModel }),
				ParameterIndex = context.CurrentParameterIndex,
				IsParameterDefined = context.HasParameterDefinition,
				UpdateInfo = new ParameterInfoUpdateViewModel { IncompleteInfo = searchResult?.IncompleteInfo, Provider = this }
			};
		}

		private ParameterInfoViewModel CreateParametersViewModel(IRepositorySearchResult<IList<IDeclaration>> searchResult, ParameterInfoContext context)
		{
			if (searchResult == null)
				return null;

			// While the search is incomplete, declarations whose members still need loading are
			// left out.
			IEnumerable<IDeclaration> result = Pick(searchResult.Result, searchResult.IncompleteInfo.IsIncomplete);
			return new ParameterInfoViewModel
			{
				BracesRange = new TextSpan(context.Start, context.End),
				CommaLocations = context.CommaLocations,
				InnerCallStackItemRanges = context.InnerCallStackItemRanges,
				Functions = (result ?? Enumerable.Empty<IDeclaration>()).Cast<ICompositeDeclaration>().Select(CreateDeclarationViewModel).OrderBy(vm => vm.Parameters.Count).ToList(),
				ParameterIndex = context.CurrentParameterIndex,
				IsParameterDefined = context.HasParameterDefinition,
				UpdateInfo = new ParameterInfoUpdateViewModel { IncompleteInfo = searchResult.IncompleteInfo, Provider = this }
			};
		}

		private FunctionViewModel CreateDeclarationViewModel(ICompositeDeclaration item)
		{
			return new FunctionViewModel
			{
				Description = _parameterInfoContentGenerator.GetFunctionDescription(item),
				TypeString = _declarationRenderer.GetTypeString(item.Type, true),
				ReturnsString = _parameterInfoContentGenerator.GetReturnText(item),
				Name = item.Name,
				Parameters = item.Members.GetMembersByMask(DeclarationType.Parameter | DeclarationType.CursorParameter).Select(CreateParameterViewModel).ToList()
			};
		}

		static FunctionViewModel CreateCompositeViewModel(ICompositeDeclaration declaration, ParameterInfoContext context)
		{
			// When the statement lists columns, the entry is rebuilt to hold exactly those columns
			// in the listed order. A known column is reused by exact name match, and an unknown
			// one becomes a bare column declaration with no type.
			if (context.ColumnNames?.Count > 0)
			{
				// Columns are read from the found declaration before CollectMembers replaces it
				// with a cleared copy.
				IList<IDeclaration> columnMembers = declaration?.Members.GetMembersOfType(DeclarationType.Column);
				declaration = CollectMembers(declaration, context);
				context.ColumnNames.ForEach(name =>
				{
					IDeclaration member = columnMembers?.FirstOrDefault(c => c.Name == name) ?? new TypedDeclaration(name, DeclarationType.Column, null, null, null);
					declaration.Members.Add(member);
				});
			}
			return new FunctionViewModel
			{
				TypeString = "Table",
				Name = declaration.Name,
				Parameters = declaration.Members.GetMembersOfType(DeclarationType.Column).Where(member => !(member is IColumnDeclaration column) || column.IsEditable).Select(member => new ParameterViewModel { Name = member.CompletionAlias ?? member.Name }).ToList()
			};
		}

		private static IEnumerable<IDeclaration> Pick(IList<IDeclaration> list, bool isIncomplete)
		{
			// Lists that are null or empty, or that come from a complete search, are returned
			// unchanged.
			if (list == null || list.Count == 0 || !isIncomplete)
				return list;

			return list.Where(item => !item.NeedLoadMembers());
		}

		private static ICompositeDeclaration CollectMembers(ICompositeDeclaration sourceDeclaration, ParameterInfoContext context)
		{
			ICompositeDeclaration declaration = sourceDeclaration;
			// With no declaration found, a table is named from the search criteria joined by dots,
			// e.g. criteria dbo and Orders give "dbo.Orders".
			if (declaration == null)
			{
				StringBuilder nameBuilder = new StringBuilder();
				foreach (var item in context.SearchCriteria)
				{
					if (nameBuilder.Length > 0)
						nameBuilder.Append(".");
					nameBuilder.Append(item.Text);
				}
				declaration = new CompositeDeclaration(nameBuilder.ToString(), DeclarationType.Table);
			}
			else
			{
				// Members are cleared on the object returned by Clone, not on the found
				// declaration, so the column list can be refilled from the statement.
				declaration = (ICompositeDeclaration)((ICloneable)declaration).Clone();
				declaration.Members.Clear();
			}

			return declaration;
		}

		ParameterViewModel CreateParameterViewModel(IDeclaration parameter)
		{
			return new ParameterViewModel
			{
				Description = _parameterInfoContentGenerator.GetParameterDescription(parameter),
				Name = _parameterInfoContentGenerator.GetParameterString((ITypedDeclaration)parameter)
			};
		}
	}
}
