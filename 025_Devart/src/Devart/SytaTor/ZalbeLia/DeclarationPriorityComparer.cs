/*
 * Orders completion declarations first by an adjusted type through the supplied types comparer,
 * then by Priority with higher first. When priorities are equal and the declaration's type is
 * outside NotSortedDeclarations, it compares owner levels for table sources and finally names.
 * Synonyms at owner level 0 can rank as the table source they refer to, column keywords rank as
 * columns, and table-source variables rank as TableVariable. The switches deciding this are fixed
 * in the constructor from the syntax and code contexts.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

using Devart.Shell;
using Devart.Shell.Common;
using Devart.SytaTor.DeclarationRepository;
using System.Collections;

namespace Devart.SytaTor.ZalbeLia {
   public class DeclarationPriorityComparer: IComparer<IDeclaration> {

      private IComparer<BitSet> typesComparer; // for priority comparer
      private LocalOwners localOwners;
      private bool ignoreCase;
      private bool canTreatSynonymAsTable;
      private bool canCheckLocalOwners;

      /// <summary>
      /// Equal-priority declarations of these types compare as 0, with no owner-level or name
      /// ordering. Only x's type is checked.
      /// </summary>
      private static readonly BitSet NotSortedDeclarations = DeclarationType.Column | DeclarationType.ColumnKeyword | DeclarationType.JoinCondition
           | DeclarationType.ColumnAlias | DeclarationType.Parameter;

      private static readonly BitSet LocalOwnersFilter = DeclarationType.TableSource | DeclarationType.TableSourceReferences;

      public DeclarationPriorityComparer(IComparer<BitSet> typesComparer, bool ignoreCase, 
         ISyntaxContext syntaxContext, ICodeContext codeContext, LocalOwners localOwners) {
         // A null typesComparer throws at once. Every Compare call depends on it.
         if (typesComparer == null) throw new ArgumentException("typesComparer");
         this.typesComparer = typesComparer;
         this.localOwners = localOwners;
         this.ignoreCase = ignoreCase;
         // Requires no search criteria, non-empty local owners, and either the AllowCheckColumns
         // or GroupColumnsByTables flag.
         if ((syntaxContext != null) && (codeContext != null) && (localOwners != null)) {
            canTreatSynonymAsTable = (syntaxContext.SearchCriteria.Count == 0) && !localOwners.IsEmpty
               && (ZalbeLiaExtensionUtils.GetFlag(codeContext, "AllowCheckColumns") || ZalbeLiaExtensionUtils.GetFlag(codeContext, "GroupColumnsByTables"));
         }
         // Also requires a code context whose LocalOwnersMask is not None.
         canCheckLocalOwners = (localOwners != null) && !localOwners.IsEmpty
            && (syntaxContext != null) && (codeContext != null) && (syntaxContext.SearchCriteria.Count == 0) 
            && (codeContext.LocalOwnersMask != DeclarationType.None);
      }

      /// <summary>
      /// Example: a synonym at owner level 0 that refers to a table source takes that table-source
      /// type. A synonym at another level, or one that may not be treated as a table, keeps the
      /// Synonym type.
      /// </summary>
      private BitSet GetDeclarationType(IDeclaration declaration) {
         BitSet type = declaration.Type;
         if (type == DeclarationType.Synonym) {
            if (canTreatSynonymAsTable && localOwners.GetOwnerLevel(declaration) == 0) {
               BitSet referencedType = ZalbeLiaExtensionUtils.GetReference(declaration).Type;
               if ((referencedType & DeclarationType.TableSource) != DeclarationType.None)
                  type = referencedType;
            }
            else return type;
         } else if (type == DeclarationType.ColumnKeyword) {
            type = DeclarationType.Column;
         } else if (type == DeclarationType.Variable) {
            if (declaration.IsTableSource()) 
               return DeclarationType.TableVariable;
         }
         return type;
      }

      private int CompareTypes(IDeclaration x, IDeclaration y) {
         BitSet typeX = GetDeclarationType(x);
         BitSet typeY = GetDeclarationType(y);
         return typesComparer.Compare(typeX, typeY);
      }

      /// <summary>
      /// Uses StringSort with the invariant culture, adding IgnoreCase when requested.
      /// </summary>
      private int CompareStringsSP2(string str1, string str2, bool ignoreCase) {
         CompareOptions opt = CompareOptions.StringSort;
         if (ignoreCase) opt |= CompareOptions.IgnoreCase;
            return string.Compare(str1, str2, CultureInfo.InvariantCulture, opt);
      }

      /// <summary>
      /// If the culture-aware overload throws MissingMethodException, the exception is traced and
      /// the plain invariant-culture compare is used instead.
      /// </summary>
      private int CompareStrings(string str1, string str2, bool ignoreCase) {
         try {
            return CompareStringsSP2(str1, str2, ignoreCase);
         } catch (MissingMethodException x) {
            Tracer.WriteException(x);
			   return string.Compare(str1, str2, ignoreCase, CultureInfo.InvariantCulture);
         }
      }

      /// <summary>
      /// A negative level (not a local owner) becomes int.MaxValue, so local owners sort first and
      /// lower levels come first. For levels 0 and -1 the result is 0 - int.MaxValue, so x comes
      /// first. Both values are non-negative, so the subtraction cannot overflow.
      /// </summary>
      private int CompareOwnerLevels(IDeclaration x, IDeclaration y) {
         int levelX = localOwners.GetOwnerLevel(x);
         int levelY = localOwners.GetOwnerLevel(y);
         if (levelX < 0) levelX = int.MaxValue;
         if (levelY < 0) levelY = int.MaxValue;
         return levelX - levelY;
      }
      /// <summary>
      /// The same instance compares as 0 without any type lookup.
      /// </summary>
      public int Compare(IDeclaration x, IDeclaration y) {
         if (x == y) return 0;
         int result = CompareTypes(x, y);

         if (result == 0) {
            // y minus x puts higher Priority first. For example, x = 2 and y = 1 give -1, so x
            // sorts before y.
            int importanceDifference = (int)y.Priority - (int)x.Priority;
            if ((importanceDifference == 0) && ((x.Type & NotSortedDeclarations) == BitSet.Empty)) {
               if (canCheckLocalOwners && ((GetDeclarationType(x) & LocalOwnersFilter) != BitSet.Empty)
                  && ((GetDeclarationType(y) & LocalOwnersFilter) != BitSet.Empty)) {
                  result = CompareOwnerLevels(x, y);
               }
               if (result == 0) {
                  result = CompareStrings(x.Name, y.Name, ignoreCase);
               }
            } else {
               result = importanceDifference;
            }
         }
         return result;

      }
   }
}
