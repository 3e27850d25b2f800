/*
 * Supplies shared helpers for strategies that offer JOIN completions. It finds the FROM-list item
 * around the caret, measures declaration positions against the caret, and builds equality
 * conditions between column lists. The constructor captures the caret, default owners,
 * environment, syntax context and options, and the helpers read these fields later. Condition text
 * is returned as a string and also appended in pieces to a caller-supplied TextColor list, so it
 * can be shown with syntax colors.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.SqlScripting;
using Devart.Shell;
using TextSpan = Devart.Shell.TextSpan;
using Devart.Common;
using Devart.Shell.Controls;
using System.Drawing;
using Devart.Shell.Common;

using Devart.SytaTor.ZalbeLia.Analysis;

namespace Devart.SytaTor.ZalbeLia
{
	public class JoinCompletesBaseSearchStrategy : ScriptScopeSearchStrategy, IDeclarationSearchStrategy<IList<IDeclaration>>
	{
		#region Fields

		protected Point position;
		protected NameGenerator nameGenerator;
		protected IDefaultNameMap defaultOwners;
		protected IZalbeLiaEnvironmentDescriptor environment;
		protected ZalbeLiaOptionGroup options;
		private ISyntaxContext syntaxContext;

		#endregion

		#region Constructors

		protected JoinCompletesBaseSearchStrategy(IIocContainer container, SearchStrategyParameters parameters, NameGenerator nameGenerator)
			: base(container, parameters)
		{
			this.position = parameters.SyntaxContext.Start;
			this.defaultOwners = parameters.Environment.GetDefaultOwners(this.position);
			this.nameGenerator = nameGenerator;
			this.environment = parameters.Environment;
			this.syntaxContext = parameters.SyntaxContext;
			// The `as` cast yields null when the factory options are another type.
			// GenerateCondition reads ReverseOrderInJoinCondition from this field.
			this.options = container.Resolve<IZalbeLiaFactory>().Options as ZalbeLiaOptionGroup;
		}

		#endregion

		#region Methods

		public IList<IDeclaration> Search(IList<IScope> scopes, IIncompletesStorage loader)
		{
			return SearchInScopes(scopes, loader);
		}

		/// <summary>
		/// Returns a fresh empty list so derived strategies can call the base and add their own
		/// items to it.
		/// </summary>
		protected override IList<IDeclaration> SearchInternal(IList<IScope> scopes, IIncompletesStorage loader)
		{
			return new List<IDeclaration>();
		}

		/// <summary>
		/// Returns null when no ScriptScope covers the caret, or when no FROM-list item among the
		/// scope's declaration references covers it.
		/// </summary>
		protected ICompositeDeclaration FindFromListItem(IScope scope)
		{
			ScriptScope ssScope = FindScope(scope, position) as ScriptScope;
			if (ssScope == null)
				return null;
			List<ICompositeDeclaration> fliList = new List<ICompositeDeclaration>();
			foreach (IDeclarationReference declRef in ssScope.DeclarationReferences)
			{
				ICompositeDeclaration table = declRef as ICompositeDeclaration;
				if (table != null && table.Type == DeclarationType.FromListItem)
					fliList.Add(table);
			}
			return FindTableSource(fliList, position);
		}

		private static ICompositeDeclaration FindTableSource(List<ICompositeDeclaration> fliList, Point point)
		{
			if (fliList.Count <= 0)
				return null;
			for (int i = 0; i < fliList.Count; i++)
			{
				ICompositeDeclaration fli = fliList[i];
				TextSpan ts2 = new TextSpan()
				{
					Start = GetTextSpan(fli).Start,
					End = i < fliList.Count - 1 ? GetTextSpan(fliList[i + 1]).Start : new Point(Int32.MaxValue, Int32.MaxValue)
				};
				if (ts2.Contains(point) == 0)
					return fli;
			}
			return null;
		}

		private static TextSpan GetTextSpan(IDeclaration decl)
		{
			return decl.Properties.GetProperty<TextSpan>("TextSpan");
		}

		/// <summary>
		/// Measures against the end of decl2's span, so a positive result means decl1 starts after
		/// decl2 ends.
		/// </summary>
		protected int GetRelativePos(IDeclaration decl1, IDeclaration decl2)
		{
			TextSpan textSpan = decl2.Properties.GetProperty<TextSpan>("TextSpan");
			return GetRelativePos(decl1, textSpan.End);
		}

		/// <summary>
		/// Compares Y first and falls back to X only when the Y values are equal. Example: a start
		/// at (5,3) against the point (10,3) gives -5, and against (10,1) gives 2. Negative means
		/// the declaration starts before the point.
		/// </summary>
		protected int GetRelativePos(IDeclaration decl, Point position)
		{
			TextSpan textSpan = decl.Properties.GetProperty<TextSpan>("TextSpan");
			int yPositionOffset = textSpan.Start.Y - position.Y;
			if (yPositionOffset == 0)
				return textSpan.Start.X - position.X;
			else
				return yPositionOffset;
		}

		/// <summary>
		/// Pairs columns by index and joins the equalities with AND, so rightColumns needs at least
		/// as many entries as leftColumns. Each AND is added to colorInfo in keyword color and each
		/// equation in identifier color.
		/// </summary>
		protected string GenerateCondition(List<TextColor> colorInfo, IDeclaration leftTable, IDeclaration rightTable, List<string> leftColumns, List<string> rightColumns)
		{
			SortedList<string, ColoredElement> colorOptions = (SortedList<string, ColoredElement>)ServiceManager.Options.GetValue("Text", "FontColorsOptions");
			Color fieldColor = ((TextElement)colorOptions["Identifier"]).ForeColor;
			Color keywordColor = ((TextElement)colorOptions["Keyword"]).ForeColor;
			GenerationSettings settings = CreateGenerationSettings();
			settings["QuotesKind"] = QuoteKind.DoubleQuote;
			StringBuilder sb = new StringBuilder();
			for (Int32 i = 0; i < leftColumns.Count; i++)
			{
				if (i > 0)
				{
					string andString = string.Format(CultureInfo.InvariantCulture, " {0} ", nameGenerator.GenerateKeyword("AND"));
					sb.Append(andString);
					colorInfo.Add(new TextColor(andString, keywordColor));
				}

				// The arguments below are passed right then left. With the option set, the text
				// reads right = left; otherwise it reads left = right.
				string expString = options.ReverseOrderInJoinCondition ? "{0} = {1}" : "{1} = {0}";

				string rightPart = nameGenerator.GenerateConditionColumn(rightTable, rightColumns[i], getSettings(settings, rightTable));
				string leftPart = nameGenerator.GenerateConditionColumn(leftTable, leftColumns[i], getSettings(settings, leftTable));
				string equation = string.Format(CultureInfo.InvariantCulture, expString, rightPart, leftPart);
				sb.Append(equation);
				colorInfo.Add(new TextColor(equation, fieldColor));
			}
			return sb.ToString();
		}

		protected IDeclaration FindColumnDeclaration(string name, ICompositeDeclaration tableDeclaration)
		{
			IDeclaration result = null;
			foreach (IDeclaration decl in tableDeclaration.Members.GetMembersOfType(DeclarationType.Column))
			{
				if (String.Compare(decl.Name, name, StringComparison.InvariantCultureIgnoreCase) == 0)
				{
					result = decl;
					break;
				}
			}
			return result;
		}

		protected string GetName(string name, string defaultValue)
		{
			if (string.IsNullOrEmpty(name))
				return defaultValue;
			return name;
		}

		protected IDeclaration GetDeclaration(IDeclaration declaration, IDeclaration defaultDeclaration)
		{
			return declaration ?? defaultDeclaration;
		}

		/// <summary>
		/// The clone keeps the shared settings object unchanged for the other side of the equation.
		/// </summary>
		private GenerationSettings getSettings(GenerationSettings settings, IDeclaration decl)
		{
			if (!(bool)settings["FullName"])
				return settings;
			IDeclaration rootDecl = decl.GetRoot();
			if (rootDecl != null && rootDecl.Type == DeclarationType.LinkedServer)
			{
				settings = settings.Clone() as GenerationSettings;
				settings["FullName"] = false;
			}
			return settings;
		}

		/// <summary>
		/// FullName is requested only when the syntax context has no search criteria.
		/// </summary>
		protected GenerationSettings CreateGenerationSettings()
		{
			GenerationSettings settings = new GenerationSettings
			{
				["SyntaxContext"] = syntaxContext,
				["Environment"] = environment,
				["FullName"] = syntaxContext.SearchCriteria.Count == 0,
				["DefaultOwners"] = defaultOwners,
				["ValidateTableVariable"] = true,
				["GenerateAlias"] = false,
				["GenerateAsClause"] = false,
			};
			return settings;
		}

		#endregion
	}
}
