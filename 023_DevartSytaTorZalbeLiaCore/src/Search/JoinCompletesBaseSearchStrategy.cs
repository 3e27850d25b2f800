/*
 * Supplies shared helpers for search strategies that complete JOIN clauses. The constructor
 * captures the caret start, default owners, environment, syntax context and option group from the
 * search parameters, and the helpers read them later. FindFromListItem locates the FROM-list item
 * around the caret, and the position helpers order declarations against a point or a marker.
 * GenerateCondition builds a colour-annotated equality condition with one term per column pair.
 * CreateGenerationSettings and ToSettings prepare the name-generation settings that condition
 * uses. Search defers to the inherited SearchInScopes, while SearchInternal here yields an empty
 * list.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.ZalbeLia.Core.Features.Common.Generators;
using Devart.SytaTor.ZalbeLia.Core.Features.Common.Options;
using Devart.SytaTor.ZalbeLia.Core.Features.Common.Utils;
using Devart.SytaTor.ZalbeLia.Core.Features.MemberList;
using Devart.Shell;
using Devart.Shell.Common;

namespace Devart.SytaTor.ZalbeLia.Core.Search {
	public class JoinCompletesBaseSearchStrategy : TreeBasedDeclarationSearchStrategy,
		IDeclarationSearchStrategy<IList<IDeclaration>> {
		/// <summary>
		/// Hands the scopes and loader unchanged to the inherited SearchInScopes.
		/// </summary>
		public IList<IDeclaration> Search(IList<IScope> scopes, IIncompletesStorage loader) {
			return SearchInScopes(scopes, loader);
		}

		/// <summary>
		/// Applies no filtering and returns the same list instance it was given.
		/// </summary>
		public IList<IDeclaration> FilterResults(IList<IDeclaration> list) {
			return list;
		}

		protected JoinCompletesBaseSearchStrategy(IIocContainer container, SearchStrategyParameters parameters,
												  NameGenerator nameGenerator) : base(container, parameters) {
			// The syntax context's start point is the reference position for FindFromListItem and
			// for the default-owner lookup on the next line.
			position = parameters.SyntaxContext.Start;
			defaultOwners = parameters.Environment.GetDefaultOwners(position);
			this.nameGenerator = nameGenerator;
			environment = parameters.Environment;
			_syntaxContext = parameters.SyntaxContext;
			options = (ZalbeLiaOptionGroup)ServiceManager.Options.GetOptionGroup("ZalbeLiaOptions");
		}

		protected override IList<IDeclaration> SearchInternal(IList<IScope> scopes, IIncompletesStorage loader) {
			return new List<IDeclaration>();
		}

		/// <summary>
		/// Returns null when the scope found at the position is not a ScriptScope. Otherwise it
		/// keeps only the FromListItem composites, in DeclarationReferences order, and lets
		/// FindContainer choose the one whose range covers the position.
		/// </summary>
		protected ICompositeDeclaration FindFromListItem(IScope scope) {
			var scriptScope = FindScope(scope, position, this.Parameters) as ScriptScope;
			if (scriptScope == null)
				return null;

			var list = new List<ICompositeDeclaration>();
			foreach (var reference in scriptScope.DeclarationReferences) {
				if (reference is ICompositeDeclaration compositeDeclaration)
					if (compositeDeclaration.Type == DeclarationType.FromListItem)
						list.Add(compositeDeclaration);
			}
			return FindContainer(list, position);
		}

		protected GenerationSettings CreateGenerationSettings() {
			var localOwnersSearchResult =
				ZalbeLiaExtensionUtils.GetLocalOwners(ServiceManager.GetService<IDeclarationRepository>(),
					this._syntaxContext, environment, Container.Resolve<IServerTypesTree>().TableSourceTypes);
			var settings = new GenerationSettings {
				["Environment"] = environment,
				["FullName"] = _syntaxContext.SearchCriteria.Count == 0,
				["DefaultOwners"] = defaultOwners,
				["ValidateTableVariable"] = true,
				["GenerateAlias"] = false,
				["GenerateAsClause"] = false,
				["LocalOwners"] = localOwnersSearchResult.Result
			};
			return settings;
		}

		/// <summary>
		/// Each item's range runs from its own start to the next item's start, and the last item's
		/// range runs to an unbounded point, so the list order decides the ranges. For starts (1,5)
		/// and (1,20), point (1,10) falls in the first range, and point (4,0) falls in the second.
		/// A Contains result of 0 counts as a match, and an empty list gives null.
		/// </summary>
		static ICompositeDeclaration FindContainer(List<ICompositeDeclaration> items, Point point) {
			if (items.Count <= 0)
				return null;

			for (int i = 0; i < items.Count; i++) {
				ICompositeDeclaration item = items[i];
				var span = new TextSpan {
					Start = GetTextSpan(item).Start,
					End = i < items.Count - 1 ? GetTextSpan(items[i + 1]).Start : new Point(int.MaxValue, int.MaxValue)
				};
				if (span.Contains(point) == 0)
					return item;
			}
			return null;
		}

		static TextSpan GetTextSpan(IDeclaration declaration) {
			return declaration.Properties.GetProperty<TextSpan>("TextSpan");
		}

		/// <summary>
		/// Compares the start line (Y) first and the column (X) only when the lines match. For a
		/// span starting at (7,3) and position (9,3), the result is 3-9 = -2. For a span starting
		/// at (4,9) and position (2,4), the result is 9-4 = 5.
		/// </summary>
		protected int GetRelativePos(IDeclaration decl, Point position) {
			TextSpan span = decl.Properties.GetProperty<TextSpan>("TextSpan");
			int res = span.Start.Y - position.Y;
			return res == 0 ? span.Start.X - position.X : res;
		}

		/// <summary>
		/// Declarations from a different moniker return true without any position check. Otherwise
		/// the comparison uses the end of the marker's span.
		/// </summary>
		protected bool IsDeclarationBeforePosition(IDeclaration declaration, IDeclaration marker, bool inclusive) {
			if (declaration.Location.Moniker != marker.Location.Moniker)
				return true;

			TextSpan span = marker.Properties.GetProperty<TextSpan>("TextSpan");
			return IsDeclarationBeforePosition(declaration, span.End, inclusive);
		}

		protected bool IsDeclarationBeforePosition(IDeclaration declaration, Point position, bool inclusive) {
			var res = GetRelativePos(declaration, position);
			// True when the declaration starts later than the point; equal starts count only when
			// inclusive.
			return res > 0 || inclusive && res == 0;
		}

		/// <summary>
		/// Each pair adds one colour run for its equality text, and each pair after the first adds
		/// a keyword run for the AND before it. Left and right columns are paired by index, so
		/// rightColumns needs at least leftColumns.Count entries.
		/// </summary>
		protected (string condition, string[] parameters) GenerateCondition(List<TextColor> colorInfo, IDeclaration leftTable,
			IDeclaration rightTable, IList<string> leftColumns, IList<string> rightColumns) {
			var highlightInfo = (SortedList<string, Devart.Shell.Common.ColoredElement>)ServiceManager.Options
				.GetValue("Text", "FontColorsOptions");
			Color identifierColor = ((TextElement)highlightInfo["Identifier"]).ForeColor;
			Color keywordColor = ((TextElement)highlightInfo["Keyword"]).ForeColor;
			var settings = CreateGenerationSettings();
			settings["QuotesKind"] = QuoteKind.QuoteNameIfNeeded;
			// Four slots per pair: the right column's Item1 and Item2, then the left column's
			// Item1 and Item2. Two pairs therefore fill eight entries.
			string[] conditionParams = new string[leftColumns.Count * 4];
			var condition = new System.Text.StringBuilder();
			for (int i = 0; i < leftColumns.Count; i++) {
				if (i > 0) {
					var eq = string.Format(System.Globalization.CultureInfo.InvariantCulture, " {0} ",
						nameGenerator.GenerateKeyword("AND"));
					condition.Append(eq);
					colorInfo.Add(new TextColor(eq, keywordColor));
				}
				// With the option off, the left column is written first, as left = right; with it
				// on, the right column comes first.
				var format = options.ReverseOrderInJoinCondition ? "{0} = {1}" : "{1} = {0}";
				var rc = nameGenerator.GenerateConditionColumn(rightTable, rightColumns[i], ToSettings(settings, rightTable));
				var rcParM = rc.Item1;
				var rcParN = rc.Item2;
				var rcSrc = rc.Item3;
				var lc = nameGenerator.GenerateConditionColumn(leftTable, leftColumns[i], ToSettings(settings, leftTable));
				var lcParM = lc.Item1;
				var lcParN = lc.Item2;
				var lcSrc = lc.Item3;
				conditionParams[i * 4] = rcParM;
				conditionParams[i * 4 + 1] = rcParN;
				conditionParams[i * 4 + 2] = lcParM;
				conditionParams[i * 4 + 3] = lcParN;
				var sPart = string.Format(System.Globalization.CultureInfo.InvariantCulture, format, rcSrc, lcSrc);
				condition.Append(sPart);
				colorInfo.Add(new TextColor(sPart, identifierColor));
			}
			return (condition.ToString(), conditionParams);
		}

		protected string GetName(string name, string defaultValue) {
			if (string.IsNullOrEmpty(name))
				return defaultValue;
			return name;
		}

		protected IDeclaration GetDeclaration(IDeclaration declaration, IDeclaration defaultDeclaration) {
			return declaration ?? defaultDeclaration;
		}

		/// <summary>
		/// Returns the given settings untouched unless FullName is set. A linked-server root, or a
		/// positive result of the IncludeDefaultSchema branch, switches full naming off for this
		/// declaration.
		/// </summary>
		GenerationSettings ToSettings(GenerationSettings settings, IDeclaration src) {
			if (!(bool)settings["FullName"])
				return settings;
			IDeclaration root = src.GetRoot();
			IDefaultNameMap defaultOwners = (IDefaultNameMap)settings["DefaultOwners"];
			var includeDefaultSchemaOption = root != null && root.Type == DeclarationType.LinkedServer;
			if (!includeDefaultSchemaOption && options.IsOptionSupported("IncludeDefaultSchema")) {
				includeDefaultSchemaOption = options.GetValue<bool>("IncludeDefaultSchema")
					? SytaTorUtils.GetOptionValue<bool>(options, "QualifyColumnName", false) &&
					  (SytaTorUtils.GetOptionValue<QualificationType>(options, "QualificationType",
						   QualificationType.AppendTable) == QualificationType.AppendTable)
					: root != null && root.Type == DeclarationType.Database
					  && NameConverter.Compare(defaultOwners.GetCurrentOwner(DeclarationType.Database), root.Name) == 0;
			}
			if (includeDefaultSchemaOption) {
				// Cloning leaves the shared settings object intact, so the other table's column
				// still sees FullName true.
				settings = settings.Clone() as GenerationSettings;
				settings["FullName"] = false;
			}
			return settings;
		}

		/// <summary>
		/// Works only for declaration references. It follows the referenced declaration, and for a
		/// typed declaration with a TypeDeclaration it uses that type instead. A non-reference
		/// source, or one that resolves to a non-composite, gives null.
		/// </summary>
		protected IList<IDeclaration> GetMembersFromTable(BitSet type, IDeclaration source) {
			ICompositeDeclaration compositeDeclaration = null;
			var reference = source as IDeclarationReference;
			if (reference != null) {
				compositeDeclaration = (ICompositeDeclaration)reference.ReferencedDeclaration;
				var loweringDeclaration = compositeDeclaration as ITypedDeclaration;
				if (loweringDeclaration != null && loweringDeclaration.TypeDeclaration != null) {
					compositeDeclaration = loweringDeclaration.TypeDeclaration as ICompositeDeclaration;
				}
			}
			if (compositeDeclaration == null)
				return null;
			return ((IDeclarationCollectionView)compositeDeclaration.Members).GetMembersOfType(type);
		}

		/// <summary>
		/// The point captured at construction; it is not readonly, unlike the fields below.
		/// </summary>
		protected Point position;

		protected readonly NameGenerator nameGenerator;

		protected readonly IDefaultNameMap defaultOwners;

		protected readonly IZalbeLiaEnvironmentDescriptor environment;

		readonly ISyntaxContext _syntaxContext;

		protected readonly ZalbeLiaOptionGroup options;
	}
}
