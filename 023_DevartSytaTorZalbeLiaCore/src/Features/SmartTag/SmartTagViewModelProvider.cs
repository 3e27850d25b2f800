/*
 * Builds the smart tag view model for an editor position. It first checks that the context carries
 * a smart tag type the syntax context allows, then gets declarations either by searching the
 * current context or by a declaration path. Depending on the tag type, it refreshes or resolves
 * those declarations, narrows them to the list the tag needs, and generates and formats the
 * replacement text and its span. Incomplete info travels with the declarations, so a view model
 * holding only that info can come back when no text is produced.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.ZalbeLia.Core.ContextDetection;
using Devart.SytaTor.ZalbeLia.Core.Features.Common.Interfaces;
using Devart.SytaTor.ZalbeLia.Core.Features.Common.Utils;
using Devart.SytaTor.ZalbeLia.Core.Features.Common.Models;
using Devart.SytaTor.ZalbeLia.Core.Features.Common.Generators;
using Devart.SytaTor.ZalbeLia.Core.Search;
using Devart.Shell;
using Devart.Shell.Common.Utils;
using Devart.SytaTor.CodeDom;

namespace Devart.SytaTor.ZalbeLia.Core.Features.SmartTag
{
	public class SmartTagViewModelProvider : IZalbeLiaViewModelProvider
	{
		#region SmartTagInfo class

		/// <summary>
		/// Pairs the tag type with its narrowed declaration list and the caret position, which sets
		/// both the insertion span and the formatting start.
		/// </summary>
		protected sealed class SmartTagInfo
		{
			public SmartTagInfo(int tagType, IEnumerable<IDeclaration> declarationList)
			{
				TagType = tagType;
				DeclarationList = declarationList;
			}

			public int TagType { get; }

			public IEnumerable<IDeclaration> DeclarationList { get; }

			public bool Accepted { get; set; }

			public Point Position { get; set; }
		}

		#endregion

		protected readonly SmartTagTextGenerator textGenerator;
		protected readonly ICodeFormatter formatter;
		private readonly IIocContainer _container;
		protected readonly IZalbeLiaEnvironmentDescriptor environment;

		private readonly IStringListEx _editorLines;

		protected readonly SmartTagDataProvider dataProvider;

		public SmartTagViewModelProvider(IIocContainer container, IZalbeLiaEnvironmentDescriptor environment,
			IStringListEx editorLines)
		{
			_container = container;
			_editorLines = editorLines;
			this.environment = environment;

			dataProvider = new SmartTagDataProvider(container);
			formatter = container.Resolve<ICodeFormatter>();
			textGenerator = container.Resolve<SmartTagTextGenerator>(editorLines, environment);
		}

		#region IZalbeLiaViewModelProvider

		/// <summary>
		/// Uses the request's absolute position as the caret.
		/// </summary>
		public object GetViewModel(ContextProcessData result)
		{
			return GetViewModel(result.Context, result.Request.AbsolutePosition);
		}

		#endregion

		#region Implementation

		/// <summary>
		/// Returns null when the context fails SatisfiesContext; otherwise the search runs through
		/// the data provider with the smart tag syntax context and code context.
		/// </summary>
		public SmartTagViewModel GetViewModel(EntireContext currentContext, Point currentPosition)
		{
			if (!SatisfiesContext(currentContext))
				return null;

			var searchResult = dataProvider.GetList(environment, (ISmartTagContext)currentContext.SyntaxContext, currentContext.CodeContext);
			var (declarationList, incompleteInfo) = UpdateDeclarations(currentContext, searchResult.Result, searchResult.IncompleteInfo);

			return CreateViewModel(currentContext, declarationList, incompleteInfo, currentPosition);
		}

		/// <summary>
		/// Looks up the single declaration at the path instead of searching, and stamps Context and
		/// DeclarationPath onto any non-null result.
		/// </summary>
		public SmartTagViewModel GetViewModelByPath(DeclarationPath path, EntireContext currentContext, Point currentPosition)
		{
			if (!SatisfiesContext(currentContext))
				return null;

			var searchResult = DeclarationByPathSearchStrategy.SearchPath(path);
			var (declarationList, incompleteInfo) = UpdateDeclarations(currentContext, new List<IDeclaration> { searchResult.Result }, searchResult.IncompleteInfo);

			var viewModel = CreateViewModel(currentContext, declarationList, incompleteInfo, currentPosition);

			if (viewModel != null)
			{
				viewModel.Context = currentContext;
				viewModel.DeclarationPath = path;
			}

			return viewModel;
		}

		/// <summary>
		/// There are three outcomes: a full model with text, a model holding only incomplete info,
		/// or null when nothing is incomplete and no text was made.
		/// </summary>
		private SmartTagViewModel CreateViewModel(EntireContext context, IEnumerable<IDeclaration> declarationList, IIncompletesStorage incompleteStorage, Point currentPosition)
		{
			var tagType = context.CodeContext.GetSmartTagType();

			// Alias is not a declaration-required type, so an incomplete Alias tag returns here
			// even when declarations exist. A complete one falls through to text generation.
			if (declarationList?.FirstOrDefault() == null || !IsDeclarationRequiredType(tagType))
			{
				if (incompleteStorage.IsIncomplete)
				{
					return new SmartTagViewModel { IncompleteInfo = incompleteStorage, TagType = tagType, Context = context };
				}
			}

			var tagInfo = PrepareTagInfoType(tagType, declarationList, currentPosition);
			// The narrowed list can be null, for example when ResolveParameters rejects the
			// parameters or there is no first member. Expand is then skipped and text stays null.
			var (span, text) = tagInfo.DeclarationList != null
				? Expand(tagInfo, context)
				: (null, null);

			if (string.IsNullOrEmpty(text))
			{
				return incompleteStorage.IsIncomplete
					? new SmartTagViewModel { IncompleteInfo = incompleteStorage, TagType = tagInfo.TagType, ReplacePosition = span }
					: null;
			}

			return new SmartTagViewModel
			{
				TagType = tagInfo.TagType,
				ReplacePosition = span,
				Text = text
			};
		}

		/// <summary>
		/// The span is what the text replaces. Alias replaces the whole syntax context range,
		/// Column, Star and All insert an empty span at the caret, and Full runs from the statement
		/// start to the caret. Any other type, or Full without a statement span, yields no span and
		/// no text.
		/// </summary>
		protected virtual (TextSpan, string) Expand(SmartTagInfo tagInfo, EntireContext currentContext)
		{
			TextSpan span = null;
			switch (tagInfo.TagType)
			{
				case SmartTagTypes.Alias:
					span = new TextSpan(currentContext.SyntaxContext.Start, currentContext.SyntaxContext.End);
					break;
				case SmartTagTypes.Column:
				case SmartTagTypes.Star:
				case SmartTagTypes.All:
					span = new TextSpan(tagInfo.Position, tagInfo.Position);
					break;
				case SmartTagTypes.Full:
					span = currentContext.StatementSpan;
					span = span != null ? new TextSpan(span.Start, tagInfo.Position) : null;
					break;
			}
			if (span == null)
			{
				return (null, null);
			}

			CompletionResult result = textGenerator.GenerateText(tagInfo.TagType, tagInfo.DeclarationList, currentContext);
			return (span, PrepareText(result?.Text, tagInfo));
		}

		/// <summary>
		/// These types need at least one declaration to build text; Alias and the rest do not.
		/// </summary>
		private bool IsDeclarationRequiredType(int tagType)
		{
			switch (tagType)
			{
				case SmartTagTypes.Star:
				case SmartTagTypes.All:
				case SmartTagTypes.Column:
				case SmartTagTypes.Full:
					return true;
				default:
					return false;
			}
		}

		/// <summary>
		/// A context passes only if it has a code context, its syntax context is an
		/// ISmartTagContext, and the type is not None. Alias also needs the syntax context's
		/// AllowedType to be Alias. For example, Alias with AllowedType 0 is rejected.
		/// </summary>
		private bool SatisfiesContext(EntireContext currentContext)
		{
			var codeContext = currentContext?.CodeContext;
			if (codeContext != null && currentContext?.SyntaxContext is ISmartTagContext smartTagContext)
			{
				var type = codeContext.GetSmartTagType();
				return type != SmartTagTypes.None && (type != SmartTagTypes.Alias || smartTagContext.AllowedType == type);
			}

			return false;
		}

		/// <summary>
		/// Only the first declaration counts; the rest are ignored.
		/// </summary>
		private IEnumerable<IDeclaration> GetColumnsOfFirstMember(IEnumerable<IDeclaration> declarations)
		{
			var member = declarations.FirstOrDefault();

			return member?.GetMembers(DeclarationType.Column, null);
		}

		/// <summary>
		/// Lazily yields every declaration, not only the first, swapping each reference for its
		/// referenced declaration, or for the reference itself when unresolved. Null input gives an
		/// empty sequence.
		/// </summary>
		private IEnumerable<IDeclaration> GetColumnsOfFirst(IEnumerable<IDeclaration> declarations)
		{
			return FirstByRepoOrder(declarations);

			IEnumerable<IDeclaration> FirstByRepoOrder(IEnumerable<IDeclaration> list)
			{
				if (list == null)
					yield break;

				foreach (var item in list)
				{
					var declaration = item is IDeclarationReference reference
						? reference.ReferencedDeclaration ?? reference
						: item;

					yield return declaration;
				}
			}
		}

		/// <summary>
		/// Returns null unless the first declaration is composite and no typed parameter lacks a
		/// name or data type, so a partly resolved parameter list produces no text.
		/// </summary>
		private IList<IDeclaration> ResolveParameters(IEnumerable<IDeclaration> list)
		{
			var firstDeclaration = GetColumnsOfFirst(list).FirstOrDefault();

			if (firstDeclaration is ICompositeDeclaration pd)
			{
				var result = pd.GetParameters();
				if (!result.Any(p => p is ITypedDeclaration resolvedParameter &&
									(string.IsNullOrEmpty(resolvedParameter.Name) || resolvedParameter.DataTypeInfo == null)))
				{
					return result;
				}
			}
			return null;
		}

		/// <summary>
		/// All becomes the first declaration's parameters, Star and Column its columns, and Full
		/// the dereferenced list. Other types keep the list as given.
		/// </summary>
		private SmartTagInfo PrepareTagInfoType(int tagType, IEnumerable<IDeclaration> list, Point currentPosition)
		{
			switch (tagType)
			{
				case SmartTagTypes.All:
					list = ResolveParameters(list);
					break;
				case SmartTagTypes.Star:
				case SmartTagTypes.Column:
					list = GetColumnsOfFirstMember(list);
					break;
				case SmartTagTypes.Full:
					list = GetColumnsOfFirst(list);
					break;
			}
			return new SmartTagInfo(tagType, list) { Position = currentPosition };
		}

		/// <summary>
		/// Declarations are refreshed before narrowing. A null or empty input comes back untouched.
		/// </summary>
		private (IEnumerable<IDeclaration>, IIncompletesStorage) UpdateDeclarations(EntireContext currentContext, IEnumerable<IDeclaration> foundedDeclarations, IIncompletesStorage incompletes)
		{
			var declaration = foundedDeclarations?.FirstOrDefault();
			if (declaration == null)
			{
				return (foundedDeclarations, incompletes);
			}

			var type = currentContext.CodeContext.GetSmartTagType();
			if (type == SmartTagTypes.Full)
			{
				// For Full, the refreshed result replaces both the declaration list and the
				// incomplete info.
				var result = dataProvider.UpdateDeclaration(environment, declaration);
				incompletes = result.IncompleteInfo;
				foundedDeclarations = GetResult(result.Result);
			}
			else if (type == SmartTagTypes.All && declaration is CompositeDeclaration cd && cd.Members.IsEmpty)
			{
				// For All, a composite with no members is refreshed only to update incomplete
				// info; the list is not changed.
				incompletes = dataProvider.UpdateDeclaration(environment, declaration).IncompleteInfo;
			}
			else if (type == SmartTagTypes.Column || type == SmartTagTypes.Star)
			{
				var resolver = _container.Resolve<IDeclarationResolver>(environment);
				// For Column and Star, the declaration is resolved in place against the position's
				// default owners, and any gaps go into the existing incompletes.
				resolver.Resolve(declaration, environment.GetDefaultOwners(currentContext.Position), false, incompletes);
			}

			return (foundedDeclarations, incompletes);

			// Yields nothing, leaving Full with no declaration, unless the candidate is a
			// source-text object whose SourceText status is not None and which is not marked
			// ExtendedProperty.
			IEnumerable<IDeclaration> GetResult(IDeclaration candidate)
			{
				if (candidate != null &&
					(candidate.Type & DeclarationType.SourceTextObjects) != DeclarationType.None &&
					candidate.Properties != null &&
					candidate.Properties.GetPropertyStatus("SourceText") != PropertyStatus.None &&
					(!candidate.Properties.IsPropertySupported("ExtendedProperty") ||
					 !candidate.Properties.GetProperty<bool>("ExtendedProperty")))
				{
					yield return candidate;
				}
			}
		}
		#endregion

		/// <summary>
		/// All, Star and Column text is parsed as a parameter, select or expression list fragment.
		/// Full, Alias and other text is returned unformatted.
		/// </summary>
		private string PrepareText(string text, SmartTagInfo tagInfo)
		{
			StartParseRule rule;
			switch (tagInfo.TagType)
			{
				case SmartTagTypes.All:
					rule = StartParseRule.ParameterList;
					break;
				case SmartTagTypes.Star:
					rule = StartParseRule.SelectList;
					break;
				case SmartTagTypes.Column:
					rule = StartParseRule.ExpressionList;
					break;
				default:
					return text;
			}

			var setting = new CodeFormatterSettings(_container, rule)
			{
				SyntaxCheckEnabled = false,
				TrimMode = FormatTrimMode.LeftRight
			};
			// The caret point and its column in the editor lines become the formatting start.
			setting.SetStartPosition(tagInfo.Position, _editorLines.GetColumnPosition(tagInfo.Position));
			return formatter.FormatText(text, null, setting);
		}
	}
}
