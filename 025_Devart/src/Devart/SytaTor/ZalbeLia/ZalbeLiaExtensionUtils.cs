/*
 * Extension helpers for the syntax tools: a tab-aware visual column count, local-owner lookups in
 * the declaration repository, and unwrapping of reference declarations. It also orders parameters
 * and provides readers of code-context and member-list state that fall back to defaults on null.
 * All three GetLocalOwners variants funnel into GetLocalOwnersInternal. The public CalcColumnIndex
 * builds on the private string overload.
 */
using System;
using System.Drawing;
using System.Collections.Generic;

using Devart.Shell;
using Devart.Shell.Common;
using Devart.SytaTor.DeclarationRepository;

namespace Devart.SytaTor.ZalbeLia {
	public static class ZalbeLiaExtensionUtils {
		/// <summary>
		/// Returns the visual column of position on its line. An empty line returns X unchanged.
		/// Past the line end, the result is the line's width plus one column per extra character.
		/// Otherwise it is the width of the first X characters. With tab size 4, a line of a tab
		/// then "ab" at X=2 gives 4+1=5.
		/// </summary>
		public static int CalcColumnIndex(this IZalbeLiaWindowHost host, Point position) {
			string textLine = host.GetLine(position.Y);
			int result = 0;
			if(string.IsNullOrEmpty(textLine)) {
				result = position.X;
			} else if(position.X > textLine.Length) {
				result = CalcColumnIndex(textLine) + position.X - textLine.Length;
			} else {
				result = CalcColumnIndex(textLine.Substring(0, position.X));
			}
			return result;
		}

		public static IRepositorySearchResult<LocalOwners> GetLocalOwnersCorrelated(this IDeclarationRepository repository,
			ISyntaxContext syntaxContext, ICodeContext codeContext, IZalbeLiaEnvironmentDescriptor environment) {
			// Uses the code context's local-owner mask as the declaration types to search for.
			return GetLocalOwnersInternal(repository, syntaxContext, environment, codeContext.LocalOwnersMask);
		}

		public static IRepositorySearchResult<LocalOwners> GetLocalOwners(this IDeclarationRepository repository,
			ISyntaxContext syntaxContext, IZalbeLiaEnvironmentDescriptor environment, BitSet types) {
			return GetLocalOwnersInternal(repository, syntaxContext, environment, types);
		}

		public static IRepositorySearchResult<LocalOwners> GetLocalOwners(this IDeclarationRepository repository,
			EntireContext context) {
			return GetLocalOwners(repository, context.SyntaxContext, context.Environment, context.CodeContext.LocalOwnersMask);
		}

		/// <summary>
		/// Returns null when there is no environment. Alias is always added to the requested mask,
		/// and only the environment's active scope is searched.
		/// </summary>
		private static IRepositorySearchResult<LocalOwners> GetLocalOwnersInternal(IDeclarationRepository repository,
			ISyntaxContext syntaxContext, IZalbeLiaEnvironmentDescriptor environment, BitSet types) {
			if(environment == null) {
				return null;
			}

			IIocContainer container = ServiceManager.GetContainer(environment.FactoryId);

			IDeclarationResolver resolver = container.Resolve<IDeclarationResolver>(new object[] { environment });

			types = types | DeclarationType.Alias;
			ICodeContext context = new CodeContext(String.Empty, types, types, types);
			SearchStrategyParameters searchStrategyParams = new SearchStrategyParameters() {
				SyntaxContext = syntaxContext,
				Environment = environment,
				CodeContext = context,
			};
			TableSourceSearchStrategy tableSourceSearch = new TableSourceSearchStrategy(container, resolver, searchStrategyParams);

			return repository.GetDeclarations(tableSourceSearch, new List<string>() { environment.ActiveScope });
		}

		/// <summary>
		/// Follows referenced declarations until it reaches a non-reference, a subquery reference
		/// or a reference without a target. That last declaration is returned.
		/// </summary>
		public static IDeclaration GetReference(this IDeclaration declaration) {
			IDeclaration result = declaration;
			ReferenceDeclaration referenceDeclaration = declaration as ReferenceDeclaration;
			if(referenceDeclaration != null
				&& !(declaration is SubqueryReferenceDeclaration)
				&& referenceDeclaration.ReferencedDeclaration != null) {
				result = GetReference(referenceDeclaration.ReferencedDeclaration);
			}
			return result;
		}

		/// <summary>
		/// TypeFilter, plus LocalOwnersMask when the AllowLocalOwnerNameType flag is set. A null
		/// context yields DeclarationType.None.
		/// </summary>
		public static BitSet GetAvaliableTypes(this ICodeContext codeContext) {
			BitSet types = DeclarationType.None;

			if(codeContext != null) {
				types |= codeContext.TypeFilter;
				if(codeContext.GetFlag("AllowLocalOwnerNameType")) {
					types |= codeContext.LocalOwnersMask;
				}
			}
			return types;
		}

		/// <summary>
		/// A null context reads as false.
		/// </summary>
		public static bool GetFlag(this ICodeContext codeContext, string propertyName) {
			if(codeContext == null) {
				return false;
			}
			return codeContext.GetProperty<bool>(propertyName);
		}

		/// <summary>
		/// A null context reads as 0.
		/// </summary>
		public static int GetSmartTagType(this ICodeContext codeContext) {
			if(codeContext == null) {
				return 0;
			}
			return codeContext.GetProperty<int>("AllowedSmartTag");
		}

		/// <summary>
		/// A tab advances to the next multiple of the tab size from the Text options. With size 4,
		/// both column 5 and column 4 advance to 8.
		/// </summary>
		private static int CalcColumnIndex(string line) {
			int columnIndex = 0;
			int tabSize = (int)ServiceManager.Options.GetValue("Text", "TabSize");

			foreach(char ch in line) {
				if(ch != SqlCharConstants.TAB) {
					columnIndex++;
				} else {
					columnIndex += tabSize - (columnIndex % tabSize);
				}
			}
			return columnIndex;
		}

		/// <summary>
		/// The sort is stable on ParameterDeclaration.Index, so equal indexes keep repository
		/// order. Every member matched by the mask is cast to ParameterDeclaration.
		/// </summary>
		public static IList<IDeclaration> GetParameters(this ICompositeDeclaration composite) {
			IList<IDeclaration> result = composite.Members.GetMembersByMask(DeclarationType.Parameters);
			if(result.Count > 0) {
				Wintellect.PowerCollections.Algorithms.StableSortInPlace<IDeclaration>(result, (IDeclaration decl1, IDeclaration decl2) => {
					return ((ParameterDeclaration)decl1).Index - ((ParameterDeclaration)decl2).Index;
				});
			}
			return result;
		}

		/// <summary>
		/// Two nulls count as the same and one null as different. Otherwise the names are compared
		/// ignoring case.
		/// </summary>
		public static bool IsSameAs(this IDataTypeInfo source, IDataTypeInfo target) {
			if(source == null && target == null) {
				return true;
			}
			if(source == null || target == null) {
				return false;
			}
			return String.Compare(source.Name, target.Name, true) == 0;
		}

		/// <summary>
		/// True when either the opening or the closing quote was already typed.
		/// </summary>
		public static bool NeedForceQuote(this IMemberListContext memberContext) {
			return memberContext != null && (memberContext.IsStartQuoteTyped || memberContext.IsEndQuoteTyped);
		}

		/// <summary>
		/// Defaults to double quotes. The opening quote wins over the closing one when both are
		/// set.
		/// </summary>
		public static QuoteKind GetQuotesKind(this IMemberListContext memberContext) {
			QuoteKind quotation = QuoteKind.DoubleQuote;
			if(memberContext != null) {
				if(memberContext.StartQuote != QuoteKind.None) {
					quotation = memberContext.StartQuote;
				} else if(memberContext.EndQuote != QuoteKind.None) {
					quotation = memberContext.EndQuote;
				}
			}
			return quotation;
		}
		/// <summary>
		/// A null collection counts as empty.
		/// </summary>
		public static bool IsNullOrEmpty<T>(this ICollection<T> collection) {
			return collection == null || collection.Count == 0;
		}
		public static bool IsNullOrEmpty(this System.Collections.ICollection collection) {
			return collection == null || collection.Count == 0;
		}
	}
}
