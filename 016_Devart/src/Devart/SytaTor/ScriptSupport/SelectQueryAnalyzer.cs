/*
 * Turns a parsed SELECT statement into select-list items linked to the FROM sources they come
 * from. Analyze resets its lists, parses the query, and builds owners from the FROM list before it
 * builds the select items. That order is needed because FindTableSource matches select items
 * against fromList. Names are split into parts, and an empty qualifier part is filled from the
 * first default owner.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Devart.SytaTor;
using Devart.Shell;

namespace Devart.SytaTor.ScriptSupport
{
	public class SelectQueryAnalyzer
	{
		public SelectQueryAnalyzer(IIocContainer container) {
			this.container = container;
			this.nameConverter = container.Resolve<ISchemaObjectNameConverter>();
		}

		private ISchemaObjectNameConverter nameConverter;
		private ISelectExpression selectStatement;
		private List<SelectItem> selectList = new List<SelectItem>();
		private List<OwnerItem> fromList = new List<OwnerItem>();
		/// <summary>
		/// Set on each Analyze call. GetDefaultOwner reads its first entry, so the list must not be
		/// empty when a name has an empty qualifier.
		/// </summary>
		protected IList<string> defaultOwners;

		public IList<SelectItem> Analyze(string query, ISqlScriptState state, IList<string> defaultOwners) {
			this.defaultOwners = defaultOwners;
			selectList = new List<SelectItem>();
			fromList = new List<OwnerItem>();

			IDbLanguageService parser = container.ResolveDbLanguage();
			selectStatement = parser.GetExpression(query, StartParseRule.SelectExpression3, state) as ISelectExpression;

			ProcessAnalyzeOwners();
			ProcessAnalyzeSelectList();

			// Callers get a read-only view. The next Analyze assigns a new list rather than
			// clearing this one, so earlier results stay intact.
			return selectList.AsReadOnly();
		}

		private IIocContainer container;

		private void ProcessAnalyzeSelectList() {
			foreach (var item in selectStatement.GetSelectList()) {
				SelectItem selectItem = new SelectItem {
					Alias = nameConverter.ClearQuotes(item.Alias),
					IsMultiIdentifier = item.Type == ExpressionType.ObjectColumnNames
				};
				selectList.Add(selectItem);

				// Only object and column names get a split name and parents. Text keeps its raw
				// value, computed items get only the flag, and other types get neither.
				if (item.Type.IsOneOf(ExpressionType.ObjectNames, ExpressionType.ObjectColumnNames)) {
					// Column names reserve two trailing parts, the object and the column, when the
					// default owner is filled.
					selectItem.FullName = ResolveDefaultNames(this.nameConverter.Split(item.Name, true, false), true);
					FindTableSource(selectItem);
				} else if (item.Type == ExpressionType.Text) {
					selectItem.ExpressionValue = item.Name;
				} else if (item.Type == ExpressionType.CalculatedExpression) {
					selectItem.IsComputed = true;
				}
			}
		}

		private void ProcessAnalyzeOwners() {
			foreach (var item in selectStatement.GetFromList()) {
				fromList.Add(CreateOwner(item));
			}
		}

		private OwnerItem CreateOwner(SelectedItemInfo item) {
			return new OwnerItem {
				FullName = ResolveDefaultNames(nameConverter.Split(item.Name, true, false)),
				Alias = nameConverter.ClearQuotes(item.Alias),
				IsComputed = item.Type == ExpressionType.CalculatedExpression
			};
		}


		/// <summary>
		/// Example: a table name split as {"", "orders"} gets offset 1 and index 1, and since
		/// length 2 is greater than 1, names[0] is filled. A column split as {"", "t", "c"} uses
		/// offset 2 and fills names[0] the same way. Null input is returned unchanged.
		/// </summary>
		private string[] ResolveDefaultNames(string[] names, bool isColumn = false) {
			if (names != null) {
				int offset = isColumn ? 2 : 1;
				int index = names.Length - offset;
				this.ResolveDefaultNames(names, ref index, ref offset);
			}
			return names;
		}

		/// <summary>
		/// The offset is incremented whether or not the length check passes, while index moves back
		/// only when it does. Both are ref parameters, so their new values are visible to an
		/// overriding caller.
		/// </summary>
		protected virtual void ResolveDefaultNames(string[] names, ref int index, ref int offset) {
			if (names.Length > offset++) {
				if (string.IsNullOrEmpty(names[--index]))
					names[index] = GetDefaultOwner(DbObjectType.Database);
			}
		}

		protected virtual string GetDefaultOwner(DbObjectType type) {
			if (type == DbObjectType.Database) {
				return this.defaultOwners[0];
			}
			// Only Database is supported, and any other type throws.
			throw new ArgumentException();
		}

		private void FindTableSource(SelectItem selectItem) {
			// A one-part plain name, or a multi-identifier with no parts, cannot be narrowed down
			// and is linked to every FROM source.
			bool asteriskSelect = selectItem.FullName.Length == 1 && !selectItem.IsMultiIdentifier;
			bool invalidName = selectItem.IsMultiIdentifier && selectItem.FullName.Length == 0;
			selectItem.Parents = new List<OwnerItem>();
			// A multi-identifier names its object directly. Otherwise the last part is the column
			// and is dropped, so {"t","c"} gives {"t"}.
			string[] parentFullName = selectItem.IsMultiIdentifier ? 
				selectItem.FullName : 
				selectItem.FullName.Take(selectItem.FullName.Length - 1).ToArray();
				
			foreach (OwnerItem fromItem in fromList) {
				if (asteriskSelect || invalidName) {
					selectItem.Parents.Add(fromItem);
					continue;
				}
				// An alias, when present, hides the full name, so "o" matches orders o only
				// through its alias. The first match wins.
				if (IsEqual(!string.IsNullOrEmpty(fromItem.Alias) ? new string[] {fromItem.Alias} : fromItem.FullName, parentFullName)) {
					selectItem.Parents.Add(fromItem);
					return;
				}
			}
		}

		/// <summary>
		/// Compares parts aligned from the end over the shorter length, ignoring case.
		/// {"db","Orders"} equals {"orders"}, and an empty array equals anything. Null on either
		/// side gives false.
		/// </summary>
		private bool IsEqual(string[] names1, string[] names2) {
			if (names1 == null || names2 == null) {
				return false;
			}
			if (names1 == names2) {
				return true;
			}
			bool result = true;
			for (int i1 = names1.Length - 1, i2 = names2.Length - 1; i1 >= 0 && i2 >= 0; i1--, i2--) {
				result &= string.Equals(names1[i1], names2[i2], StringComparison.InvariantCultureIgnoreCase);
			}
			return result;
		}
	}

}
