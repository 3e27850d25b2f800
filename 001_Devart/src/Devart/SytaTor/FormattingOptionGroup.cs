using Devart.Shell;
using Devart.Shell.Common.OptionGroup;
namespace Devart.SytaTor
{
	/// <summary>
	/// Represents a group of formatting options.
	/// </summary>
	public class FormattingOptionGroup : OptionGroup
	{
	#region Generic

		/// <summary>
		/// Gets or sets a value indicating whether to format SQL statement on paste operation.
		/// </summary>
		[System.ComponentModel.DefaultValue(true), PersistentAttribute]
		public bool FormatOnPaste = true;

		/// <summary>
		/// Gets or sets a value indicating whether to format SQL statement on delimeter keystroke.
		/// </summary>
		[System.ComponentModel.DefaultValue(true), PersistentAttribute]
		public bool FormatOnDelimeter = true;

		/// <summary>
		/// Gets or sets text case option for keywords.
		/// </summary>
		[System.ComponentModel.DefaultValue(TextCase.UpperCase), PersistentAttribute]
		public TextCase KeywordCase;

		/// <summary>
		/// Gets or sets text case option for builtin functions.
		/// </summary>
		[System.ComponentModel.DefaultValue(TextCase.UpperCase), PersistentAttribute]
		public TextCase BuiltinCase;

		/// <summary>
		/// Gets or sets text case option for variable names.
		/// </summary>
		[System.ComponentModel.DefaultValue(TextCase.NoChange), PersistentAttribute]
		public TextCase IdentifierCase = TextCase.NoChange;

		/// <summary>
		/// Gets or sets text case option for function parameters and variables names.
		/// </summary>
		[System.ComponentModel.DefaultValue(TextCase.NoChange), PersistentAttribute]
		public TextCase VariableAndParameterCase = TextCase.NoChange;

		/// <summary>
		/// Gets or sets the margin size.
		/// </summary>
		[System.ComponentModel.DefaultValue(80), PersistentAttribute]
		public int RightMargin = 80;
	#endregion

	#region NewLines

		/// <summary>
		/// Gets or sets a value indicating whether to place "begin" keyword of a block on a new line.
		/// </summary>
		[GroupAttribute(typeof(SR), 0), StringResourceAttribute(typeof(SR), "OptionPlaceOpenBraceOnNewLine")]
		[System.ComponentModel.Category("NewLines")]
		[System.ComponentModel.DefaultValue(false), PersistentAttribute]
		public bool PlaceOpenBraceOnNewLine;

		/// <summary>
		/// Gets or sets a value indicating whether to place "end" keyword of a block on a new line.
		/// </summary>
		[GroupAttribute(typeof(SR), 1)]
		[StringResourceAttribute(typeof(SR), "OptionPlaceClosingBraceOnNewLine")]
		[System.ComponentModel.Category("NewLines")]
		[System.ComponentModel.DefaultValue(true), PersistentAttribute]
		public bool PlaceClosingBraceOnNewLine = true;

		/// <summary>
		/// Gets or sets a value indicating whether to place the content of a clause on a new line.
		/// </summary>
		[System.ComponentModel.DefaultValue(true), PersistentAttribute]
		[GroupAttribute(typeof(SR), 2)]
		[StringResourceAttribute(typeof(SR), "OptionPlaceClauseContentOnNewLine")]
		[System.ComponentModel.Category("NewLines")]
		public bool PlaceClauseContentOnNewLine = true;

		/// <summary>
		/// Gets or sets a value indicating whether a new line should be inserted before 'FROM' and after 'INTO' keyword in SELECT statement.
		/// </summary>
		[System.ComponentModel.DefaultValue(true), PersistentAttribute]
		[GroupAttribute(typeof(SR), "OptionCategorySelectClauses[3]", 0)]
		[StringResourceAttribute(typeof(SR), "OptionNewLinesFromIntoSelect")]
		[System.ComponentModel.Category("NewLines")]
		public bool NewLinesFromIntoSelect = true;

		/// <summary>
		/// Gets or sets a value indicating whether a new line should be inserted before 'WHERE' keyword in SELECT statement.
		/// </summary>
		[System.ComponentModel.DefaultValue(true), PersistentAttribute]
		[GroupAttribute(typeof(SR), "OptionCategorySelectClauses[3]", 1)]
		[StringResourceAttribute(typeof(SR), "OptionNewLinesWhereInSelect")]
		[System.ComponentModel.Category("NewLines")]
		public bool NewLinesWhereInSelect = true;

		/// <summary>
		/// Gets or sets a value indicating whether a new line should be inserted before 'INTO' keyword in SELECT statement.
		/// </summary>
		[GroupAttribute(typeof(SR), "OptionCategorySelectClauses[3]", 3)]
		[System.ComponentModel.DefaultValue(true), PersistentAttribute]
		[StringResourceAttribute(typeof(SR), "OptionNewLinesIntoInSelect")]
		[System.ComponentModel.Category("NewLines")]
		public bool NewLinesIntoInSelect = true;

		/// <summary>
		/// Gets or sets a value indicating whether a new line should be inserted before 'GROUP' keyword in SELECT statement.
		/// </summary>
		[GroupAttribute(typeof(SR), "OptionCategorySelectClauses[3]", 4)]
		[System.ComponentModel.DefaultValue(true), PersistentAttribute]
		[StringResourceAttribute(typeof(SR), "OptionNewLinesGroupByInSelect")]
		[System.ComponentModel.Category("NewLines")]
		public bool NewLinesGroupByInSelect = true;

		/// <summary>
		/// Gets or sets a value indicating whether a new line should be inserted before 'HAVING' keyword in SELECT statement.
		/// </summary>
		[GroupAttribute(typeof(SR), "OptionCategorySelectClauses[3]", 5)]
		[StringResourceAttribute(typeof(SR), "OptionNewLinesHavingInSelect")]
		[System.ComponentModel.DefaultValue(true), PersistentAttribute]
		[System.ComponentModel.Category("NewLines")]
		public bool NewLinesHavingInSelect = true;

		/// <summary>
		/// Gets or sets a value indicating whether a new line should be inserted before 'WHERE' keyword in SELECT statement.
		/// </summary>
		[GroupAttribute(typeof(SR), "OptionCategorySelectClauses[3]", 2)]
		[StringResourceAttribute(typeof(SR), "OptionNewLinesWhereHavingInSelect")]
		[System.ComponentModel.DefaultValue(false), PersistentAttribute]
		[System.ComponentModel.Category("NewLines")]
		public bool NewLinesWhereHavingInSelect;

		/// <summary>
		/// Gets or sets a value indicating whether a new line should be inserted before 'ORDER' keyword in SELECT statement.
		/// </summary>
		[GroupAttribute(typeof(SR), "OptionCategorySelectClauses[3]", 6)]
		[System.ComponentModel.DefaultValue(true), PersistentAttribute]
		[StringResourceAttribute(typeof(SR), "OptionNewLinesOrderByInSelect")]
		[System.ComponentModel.Category("NewLines")]
		public bool NewLinesOrderByInSelect = true;

		/// <summary>
		/// Gets or sets a value indicating whether a new line should be inserted before 'SET' keyword in update/delete statement.
		/// </summary>
		[GroupAttribute(typeof(SR), "OptionCategoryUpdateDeleteClauses[5]", 0)]
		[System.ComponentModel.DefaultValue(true), PersistentAttribute]
		[StringResourceAttribute(typeof(SR), "OptionNewLinesSetInUpdateDelete")]
		[System.ComponentModel.Category("NewLines")]
		public bool NewLinesSetInUpdateDelete = true;

		/// <summary>
		/// Gets or sets a value indicating whether a new line should be inserted before 'FROM' keyword in update/delete statement.
		/// </summary>
		[GroupAttribute(typeof(SR), "OptionCategoryUpdateDeleteClauses[5]", 1)]
		[System.ComponentModel.DefaultValue(true), PersistentAttribute]
		[StringResourceAttribute(typeof(SR), "OptionNewLinesFromInUpdateDelete")]
		[System.ComponentModel.Category("NewLines")]
		public bool NewLinesFromInUpdateDelete = true;

		/// <summary>
		/// Gets or sets a value indicating whether a new line should be inserted before 'WHERE' keyword in update/delete statement.
		/// </summary>
		[GroupAttribute(typeof(SR), "OptionCategoryUpdateDeleteClauses[5]", 2)]
		[System.ComponentModel.DefaultValue(true), PersistentAttribute]
		[StringResourceAttribute(typeof(SR), "OptionNewLinesWhereInUpdateDelete")]
		[System.ComponentModel.Category("NewLines")]
		public bool NewLinesWhereInUpdateDelete = true;

		/// <summary>
		/// Gets or sets a value indicating whether a new line should be inserted before 'ORDER' keyword in update/delete statement.
		/// </summary>
		[GroupAttribute(typeof(SR), "OptionCategoryUpdateDeleteClauses[5]", 3)]
		[System.ComponentModel.DefaultValue(true), PersistentAttribute]
		[StringResourceAttribute(typeof(SR), "OptionNewLinesOrderByInUpdateDelete")]
		[System.ComponentModel.Category("NewLines")]
		public bool NewLinesOrderByInUpdateDelete = true;

		/// <summary>
		/// Gets or sets a value indicating whether a new line should be inserted after the ')' brace encountered when format a script or a code definition.
		/// </summary>
		[GroupAttribute(typeof(SR), "OptionCategoryNewlinesCode[6]", 0)]
		[System.ComponentModel.DefaultValue(true), PersistentAttribute]
		[StringResourceAttribute(typeof(SR), "OptionNewLinesClosingBraceInCode")]
		[System.ComponentModel.Category("NewLines")]
		public bool NewLinesClosingBraceInCode = true;

		/// <summary>
		/// Gets or sets a value indicating whether a new line should be inserted after the "begin" and before "end" keywords encountered when format a script or a code definition.
		/// </summary>
		[GroupAttribute(typeof(SR), "OptionCategoryNewlinesCode[6]", 1)]
		[System.ComponentModel.DefaultValue(true), PersistentAttribute]
		[StringResourceAttribute(typeof(SR), "OptionSeparateLineBeginInCode")]
		[System.ComponentModel.Category("NewLines")]
		public bool SeparateLineBeginInCode = true;

		/// <summary>
		/// Gets or sets a value indicating whether to ensure that Then, for, while and if-case in condition statements are on a new line.
		/// </summary>
		[GroupAttribute(typeof(SR), "OptionCategoryNewlinesCode[6]", 3)]
		[System.ComponentModel.DefaultValue(true), PersistentAttribute]
		[StringResourceAttribute(typeof(SR), "OptionNewLinesDoForWhileInCode")]
		[System.ComponentModel.Category("NewLines")]
		public bool NewLinesDoForWhileInCode = true;

		/// <summary>
		/// Gets or sets a value indicating whether to ensure that If-Case expression is on a new line.
		/// </summary>
		[GroupAttribute(typeof(SR), "OptionCategoryNewlinesCode[6]", 2)]
		[System.ComponentModel.DefaultValue(false), PersistentAttribute]
		[StringResourceAttribute(typeof(SR), "OptionNewLinesThenForIfCaseInCode")]
		[System.ComponentModel.Category("NewLines")]
		public bool NewLinesThenForIfCaseInCode;

		/// <summary>
		/// Gets or sets a value indicating whether a new line should be inserted after <code>GOTO</code> and before <code>LABEL</code> encountered in code definition.
		/// </summary>
		[GroupAttribute(typeof(SR), "OptionCategoryNewlinesCode[6]", 4)]
		[System.ComponentModel.DefaultValue(true), PersistentAttribute]
		[StringResourceAttribute(typeof(SR), "OptionNewLinesGotoLabelInCode")]
		[System.ComponentModel.Category("NewLines")]
		public bool NewLinesGotoLabelInCode = true;

		/// <summary>
		/// Gets or sets a value indicating whether a new line should be inserted before the "On" keyword in GRANT/REVOKE Object - statement.
		/// </summary>
		[GroupAttribute(typeof(SR), "OptionCategoryGrantRevokeClauses[7]", 0)]
		[System.ComponentModel.DefaultValue(false), PersistentAttribute]
		[StringResourceAttribute(typeof(SR), "OptionNewLinesOnInGrantRevoke")]
		[System.ComponentModel.Category("NewLines")]
		public bool NewLinesOnInGrantRevoke;

		/// <summary>
		/// Gets or sets a value indicating whether a new line should be inserted before the 'To/From' keyword in GRANT/REVOKE Object - statement.
		/// </summary>
		[GroupAttribute(typeof(SR), "OptionCategoryGrantRevokeClauses[7]", 1)]
		[System.ComponentModel.DefaultValue(false), PersistentAttribute]
		[StringResourceAttribute(typeof(SR), "OptionNewLinesToFromInGrantRevoke")]
		[System.ComponentModel.Category("NewLines")]
		public bool NewLinesToFromInGrantRevoke;

		/// <summary>
		/// Gets or sets a value indicating whether a new line should be inserted before the 'Require' keyword in GRANT/REVOKE Object - statement.
		/// </summary>
		[GroupAttribute(typeof(SR), "OptionCategoryGrantRevokeClauses[7]", 2)]
		[System.ComponentModel.DefaultValue(false), PersistentAttribute]
		[StringResourceAttribute(typeof(SR), "OptionNewLinesRequireInGrantRevoke")]
		[System.ComponentModel.Category("NewLines")]
		public bool NewLinesRequireInGrantRevoke;

		/// <summary>
		/// Gets or sets a value indicating whether a new line should be inserted before the 'With' keyword in GRANT/REVOKE Object - statement.
		/// </summary>
		[GroupAttribute(typeof(SR), "OptionCategoryGrantRevokeClauses[7]", 3)]
		[System.ComponentModel.DefaultValue(false), PersistentAttribute]
		[StringResourceAttribute(typeof(SR), "OptionNewLinesWithInGrantRevoke")]
		[System.ComponentModel.Category("NewLines")]
		public bool NewLinesWithInGrantRevoke;

		/// <summary>
		/// Gets or sets a value indicating whether a new line should be inserted before the 'Alter Table' keyword.
		/// </summary>
		[GroupAttribute(typeof(SR), 9)]
		[System.ComponentModel.DefaultValue(true), PersistentAttribute]
		[StringResourceAttribute(typeof(SR), "OptionNewLinesAlterTable")]
		[System.ComponentModel.Category("NewLines")]
		public bool NewLinesAlterTable = true;

		/// <summary>
		/// Gets or sets a value indicating whether to ensure empty line after each declaration block when format code definition..
		/// </summary>
		[GroupAttribute(typeof(SR), "OptionCategoryEmptyLines[10]", 0)]
		[System.ComponentModel.DefaultValue(true), PersistentAttribute]
		[StringResourceAttribute(typeof(SR), "OptionEmptyLinesAfterDeclarationBlock")]
		[System.ComponentModel.Category("NewLines")]
		public bool EmptyLinesAfterDeclarationBlock = true;

		/// <summary>
		/// Gets or sets a value indicating whether to ensure empty lines preceeding and following If-Then-Else and Case blocks encountered when format a script or a code definition.
		/// </summary>
		[GroupAttribute(typeof(SR), "OptionCategoryEmptyLines[10]", 1)]
		[System.ComponentModel.DefaultValue(false), PersistentAttribute]
		[StringResourceAttribute(typeof(SR), "OptionEmptyLinesAroundIfCase")]
		[System.ComponentModel.Category("NewLines")]
		public bool EmptyLinesAroundIfCase;

		/// <summary>
		/// Gets or sets a value indicating whether to ensure empty lines preceeding and following Loop-End-Loop and Repeat-Until blocks encountered when format a script or a code definition.
		/// </summary>
		[GroupAttribute(typeof(SR), "OptionCategoryEmptyLines[10]", 2)]
		[System.ComponentModel.DefaultValue(false), PersistentAttribute]
		[StringResourceAttribute(typeof(SR), "OptionEmptyLinesAroundLoopRepeatWhile")]
		[System.ComponentModel.Category("NewLines")]
		public bool EmptyLinesAroundLoopRepeatWhile;

		/// <summary>
		/// Gets or sets a value indicating whether to ensure a blank line before a GOTO statement.
		/// </summary>
		[GroupAttribute(typeof(SR), "OptionCategoryEmptyLines[10]", 3)]
		[System.ComponentModel.DefaultValue(true), PersistentAttribute]
		[StringResourceAttribute(typeof(SR), "OptionEmptyLinesBeforeGoto")]
		[System.ComponentModel.Category("NewLines")]
		public bool EmptyLinesBeforeGoto = true;

		/// <summary>
		/// Gets or sets a value indicating whether to ensure empty lines around DDL statements.
		/// </summary>
		[GroupAttribute(typeof(SR), "OptionCategoryEmptyLines[10]", 4)]
		[System.ComponentModel.DefaultValue(false), PersistentAttribute]
		[StringResourceAttribute(typeof(SR), "OptionEmptyLinesAroundDDL")]
		[System.ComponentModel.Category("NewLines")]
		public bool EmptyLinesAroundDDL;
	#endregion

	#region Indentation

		/// <summary>
		/// Gets or sets a value indicating whether to indent SQL statement clauses.
		/// </summary>
		[GroupAttribute(typeof(SR), "OptionCategorySqlStatements[0]", 0), StringResourceAttribute(typeof(SR), "OptionIndentClauses")]
		[System.ComponentModel.DefaultValue(false), PersistentAttribute]
		[System.ComponentModel.Category("Indentation")]
		public bool IndentClauses;

		/// <summary>
		/// Gets or sets SQL statement clause indentation style.
		/// </summary>
		[RadioAttribute(typeof(SR), "ClauseIndentStyleNone\\ClauseIndentStyleNormal\\ClauseIndentStyleDynamic\\ClauseIndentStyleAtOffset", new string[] { "ClauseIndentStyleAtOffset\\AlignClauseContentAtOffset" }),
		 GroupAttribute(typeof(SR), "OptionCategorySqlStatements[0]", 1), StringResourceAttribute(typeof(SR), "OptionClauseContentIndentation")]
		[System.ComponentModel.DefaultValue(ClauseIndentStyle.Normal), PersistentAttribute]
		[System.ComponentModel.Category("Indentation")]
		public ClauseIndentStyle ClauseContentIndentation = ClauseIndentStyle.Normal;

		/// <summary>
		/// Gets or sets value indicating offset from the clause name at which clause content is to be indented.
		/// </summary>
		[System.ComponentModel.DefaultValue(10), PersistentAttribute]
		public int AlignClauseContentAtOffset = 10;

		/// <summary>
		/// Gets or sets a value indicating whether to indent the 'begin' and 'end' keywords in a block.
		/// </summary>
		[GroupAttribute(typeof(SR), "OptionCategoryCode[1]", 1), StringResourceAttribute(typeof(SR), "OptionIndentBeginEnd")]
		[System.ComponentModel.DefaultValue(false), PersistentAttribute]
		[System.ComponentModel.Category("Indentation")]
		public bool IndentBeginEnd;

		/// <summary>
		/// Gets or sets a value indicating whether to indent the block content.
		/// </summary>
		[GroupAttribute(typeof(SR), "OptionCategoryCode[1]", 0), StringResourceAttribute(typeof(SR), "OptionIndentBlockContents")]
		[System.ComponentModel.DefaultValue(true), PersistentAttribute]
		[System.ComponentModel.Category("Indentation")]
		public bool IndentBlockContents = true;

		/// <summary>
		/// Gets or sets a value indicating whether to indent the content of a flow control statement.
		/// </summary>
		[GroupAttribute(typeof(SR), "OptionCategoryCode[1]", 2), StringResourceAttribute(typeof(SR), "OptionIndentFlowControlStatementContent")]
		[System.ComponentModel.DefaultValue(true), PersistentAttribute]
		[System.ComponentModel.Category("Indentation")]
		public bool IndentFlowControlStatementContent = true;

		/// <summary>
		/// Gets or sets a value indicating label indent style.
		/// </summary>
		[RadioAttribute(typeof(SR), "LabelIndentStyleLeftMost\\LabelIndentStyleShiftLeft\\LabelIndentStyleNormal")]
		[GroupAttribute(typeof(SR), "OptionCategoryCode[1]", 3), StringResourceAttribute(typeof(SR), "OptionLabelIndentation")]
		[System.ComponentModel.DefaultValue(LabelIndentStyle.Normal), PersistentAttribute]
		[System.ComponentModel.Category("Indentation")]
		public LabelIndentStyle LabelIndentation = LabelIndentStyle.Normal;

		/// <summary>
		/// Gets or sets a value indicating whether to indent the 'Declare' keyword in a block.
		/// </summary>
		[GroupAttribute(typeof(SR), "OptionCategoryCode[1]", 4), StringResourceAttribute(typeof(SR), "OptionVariableIndentation")]
		[RadioAttribute(typeof(SR), "VariableIndentStyleCompact\\VariableIndentStyleDynamic\\VariableIndentStyleAtOffset", new string[] { "VariableIndentStyleAtOffset\\VariableIndentationOffset" })]
		[System.ComponentModel.DefaultValue(VariableIndentStyle.Dynamic), PersistentAttribute]
		[System.ComponentModel.Category("Indentation")]
		public VariableIndentStyle VariableIndentation = VariableIndentStyle.Dynamic;

		/// <summary>
		/// Gets or sets tab order/no_of_spaces offset indicating depth of indent for the declare keyword.
		/// </summary>
		[System.ComponentModel.DefaultValue(10), PersistentAttribute]
		public int VariableIndentationOffset = 10;

		/// <summary>
		/// Gets or sets tab order/no_of_spaces offset at which procedure, function, or trigger name is aligned.
		/// </summary>
		[System.ComponentModel.DefaultValue(10), PersistentAttribute]
		public int AlignIndentationOffset = 10;

		/// <summary>
		/// Gets or sets a value indicating whether parameters should be indented.
		/// </summary>
		[GroupAttribute(typeof(SR), "OptionCategoryCode[1]", 5), StringResourceAttribute(typeof(SR), "OptionParameterIndentation")]
		[RadioAttribute(typeof(SR), "ParameterIndentStyleCompact\\ParameterIndentStyleDynamic\\ParameterIndentStyleAtOffset", new string[] { "ParameterIndentStyleAtOffset\\AlignIndentationOffset" })]
		[System.ComponentModel.DefaultValue(VariableIndentStyle.Compact), PersistentAttribute]
		[System.ComponentModel.Category("Indentation")]
		public VariableIndentStyle ParameterIndentation = VariableIndentStyle.Compact;
	#endregion

	#region Wrapping

		/// <summary>
		/// Gets or sets a value indicating whether wrapping should be performed at the end of the window, just before the text crosses the margin (true), or just before the text crosses the end of the window (false).
		/// </summary>
		[GroupAttribute(typeof(SR), 0),  StringResourceAttribute(typeof(SR), "OptionWrapExceedsRightMargin")]
		[System.ComponentModel.DefaultValue(false), PersistentAttribute]
		[System.ComponentModel.Category("Wrapping")]
		public bool WrapExceedsRightMargin;

		/// <summary>
		/// Gets or sets a value indicating whether to split and stack the 'select' list in a 'SELECT' statement.
		/// </summary>
		[GroupAttribute(typeof(SR), "OptionCategorySqlStatmentsWrap[1]", 0), StringResourceAttribute(typeof(SR), "OptionStackSelectIntoListInSelect")]
		[System.ComponentModel.DefaultValue(false), PersistentAttribute]
		[System.ComponentModel.Category("Wrapping")]
		public bool StackSelectIntoListInSelect;

		/// <summary>
		/// Gets or sets a value indicating whether to stack the 'GROUP BY' clause items in select statement.
		/// </summary>
		[GroupAttribute(typeof(SR), "OptionCategorySqlStatmentsWrap[1]", 1), StringResourceAttribute(typeof(SR), "OptionStackGroupByListItems")]
		[System.ComponentModel.DefaultValue(false), PersistentAttribute]
		[System.ComponentModel.Category("Wrapping")]
		public bool StackGroupByListItems;

		/// <summary>
		/// Gets or sets a value indicating whether to stack the 'Order' or 'Order By' clause items.
		/// </summary>
		[GroupAttribute(typeof(SR), "OptionCategorySqlStatmentsWrap[1]", 2), StringResourceAttribute(typeof(SR), "OptionStackOrderOrderByListItems")]
		[System.ComponentModel.DefaultValue(false), PersistentAttribute]
		[System.ComponentModel.Category("Wrapping")]
		public bool StackOrderOrderByListItems;

		/// <summary>
		/// Gets or sets a value indicating whether to stack the 'Set' clause content in the 'Update/Delete' statement.
		/// </summary>
		[GroupAttribute(typeof(SR), "OptionCategorySqlStatmentsWrap[1]", 3), StringResourceAttribute(typeof(SR), "OptionStackSetListItemsInUpdate")]
		[System.ComponentModel.DefaultValue(false), PersistentAttribute]
		[System.ComponentModel.Category("Wrapping")]
		public bool StackSetListItemsInUpdate;

		/// <summary>
		/// Gets or sets a value indicating whether to stack the column list in the 'Insert/Replace' clause.
		/// </summary>
		[GroupAttribute(typeof(SR), "OptionCategorySqlStatmentsWrap[1]", 4), StringResourceAttribute(typeof(SR), "OptionStackColumnListItemsInInsertReplace")]
		[System.ComponentModel.DefaultValue(false), PersistentAttribute]
		[System.ComponentModel.Category("Wrapping")]
		public bool StackColumnListItemsInInsertReplace;

		/// <summary>
		/// Gets or sets a value indicating whether to stack the 'Values' clause content in the 'Insert/Replace' clause.
		/// </summary>
		[GroupAttribute(typeof(SR), "OptionCategorySqlStatmentsWrap[1]", 5), StringResourceAttribute(typeof(SR), "OptionStackValuesListItemsInInsertReplace")]
		[System.ComponentModel.DefaultValue(false), PersistentAttribute]
		[System.ComponentModel.Category("Wrapping")]
		public bool StackValuesListItemsInInsertReplace;

		/// <summary>
		/// Gets or sets a value indicating whether to stack the Column list in the 'Create view' clause.
		/// </summary>
		[GroupAttribute(typeof(SR), "OptionCategorySqlStatmentsWrap[1]", 6), StringResourceAttribute(typeof(SR), "OptionStackColumnListItemsInCreateView")]
		[System.ComponentModel.DefaultValue(false), PersistentAttribute]
		[System.ComponentModel.Category("Wrapping")]
		public bool StackColumnListItemsInCreateView;

		/// <summary>
		/// Gets or sets the wrapping mode for parameter list in the 'Function or Procedure' definition.
		/// </summary>
		[RadioAttribute(typeof(SR), "StackModeNone\\StackModeStack\\StackModeOnOverflow")]
		[StringResourceAttribute(typeof(SR), "OptionSetWrappingForParamDeclaration")]
		[System.ComponentModel.DefaultValue(StackMode.None), PersistentAttribute]
		[System.ComponentModel.Category("Wrapping")]
		public StackMode SetWrappingForParamDeclaration;
	#endregion

	#region Spacing

		/// <summary>
		/// Gets or sets a value indicating whether to insert space after comma.
		/// </summary>
		[GroupAttribute(typeof(SR), "OptionCategoryDelimetersSpacing[2]", 0), StringResourceAttribute(typeof(SR), "OptionInsertSpaceAfterComma")]
		[System.ComponentModel.DefaultValue(true), PersistentAttribute]
		[System.ComponentModel.Category("Spacing")]
		public bool InsertSpaceAfterComma = true;

		/// <summary>
		/// Gets or sets a value indicating whether to insert space after dot.
		/// </summary>
		[GroupAttribute(typeof(SR), "OptionCategoryDelimetersSpacing[2]", 1), StringResourceAttribute(typeof(SR), "OptionInsertSpaceAfterDot")]
		[System.ComponentModel.DefaultValue(false), PersistentAttribute]
		[System.ComponentModel.Category("Spacing")]
		public bool InsertSpaceAfterDot;

		/// <summary>
		/// Gets or sets a value indicating whether to insert space before comma.
		/// </summary>
		[GroupAttribute(typeof(SR), "OptionCategoryDelimetersSpacing[2]", 2), StringResourceAttribute(typeof(SR), "OptionInsertSpaceBeforeComma")]
		[System.ComponentModel.DefaultValue(false), PersistentAttribute]
		[System.ComponentModel.Category("Spacing")]
		public bool InsertSpaceBeforeComma;

		/// <summary>
		/// Gets or sets a value indicating whether to insert space before dot.
		/// </summary>
		[GroupAttribute(typeof(SR), "OptionCategoryDelimetersSpacing[2]", 3), StringResourceAttribute(typeof(SR), "OptionInsertSpaceBeforeDot")]
		[System.ComponentModel.DefaultValue(false), PersistentAttribute]
		[System.ComponentModel.Category("Spacing")]
		public bool InsertSpaceBeforeDot;

		/// <summary>
		/// Gets or sets a value indicating whether to insert space between object and openning square bracket.
		/// </summary>
		[GroupAttribute(typeof(SR), "OptionCategoryDeclarationSpacing[0]", 0), StringResourceAttribute(typeof(SR), "OptionInsertSpaceForDbObjectDecl")]
		[System.ComponentModel.DefaultValue(false), PersistentAttribute]
		[System.ComponentModel.Category("Spacing")]
		public bool InsertSpaceForDbObjectDecl;

		/// <summary>
		/// Gets or sets a value indicating whether to insert space between method name and argument list openning parenthesis in method declaration.
		/// </summary>
		[GroupAttribute(typeof(SR), "OptionCategoryDeclarationSpacing[0]", 1), StringResourceAttribute(typeof(SR), "OptionInsertSpaceForMethodDeclWithinArgList")]
		[System.ComponentModel.DefaultValue(false), PersistentAttribute]
		[System.ComponentModel.Category("Spacing")]
		public bool InsertSpaceForMethodDeclWithinArgList;

		/// <summary>
		/// Gets or sets a value indicating whether to insert space between method name and argument list openning parenthesis in empty argument list of method declaration.
		/// </summary>
		[GroupAttribute(typeof(SR), "OptionCategoryDeclarationSpacing[0]", 2), StringResourceAttribute(typeof(SR), "OptionInsertSpaceForMethodDeclWithinEmptyArgList")]
		[System.ComponentModel.DefaultValue(false), PersistentAttribute]
		[System.ComponentModel.Category("Spacing")]
		public bool InsertSpaceForMethodDeclWithinEmptyArgList;

		/// <summary>
		/// Gets or sets a value indicating whether to insert space within openning parenthesis and closing parenthesis in an argument list.
		/// </summary>
		[GroupAttribute(typeof(SR), "OptionCategoryRoutineSpacing[1]", 1), StringResourceAttribute(typeof(SR), "OptionInsertSpacesWithinArgListParenthesis")]
		[System.ComponentModel.DefaultValue(false), PersistentAttribute]
		[System.ComponentModel.Category("Spacing")]
		public bool InsertSpacesWithinArgListParenthesis;

		/// <summary>
		/// Gets or sets a value indicating whether to insert space within openning parenthesis and closing parenthesis in an empty argument list.
		/// </summary>
		[GroupAttribute(typeof(SR), "OptionCategoryRoutineSpacing[1]", 2), StringResourceAttribute(typeof(SR), "OptionInsertSpacesWithinEmptyArgListParenthesis")]
		[System.ComponentModel.DefaultValue(false), PersistentAttribute]
		[System.ComponentModel.Category("Spacing")]
		public bool InsertSpacesWithinEmptyArgListParenthesis;

		/// <summary>
		/// Gets or sets a value indicating whether to insert space before and after an arithmetic operator.
		/// </summary>
		[RadioAttribute(typeof(SR), "OperatorSpacingModeInsert\\OperatorSpacingModeIgnore\\OperatorSpacingModeTrim")]
		[GroupAttribute(typeof(SR), 3), StringResourceAttribute(typeof(SR), "OptionSpacingForArithmeticOperators")]
		[System.ComponentModel.DefaultValue(OperatorSpacingMode.Insert), PersistentAttribute]
		[System.ComponentModel.Category("Spacing")]
		public OperatorSpacingMode SpacingForArithmeticOperators;
	#endregion

		/// <summary>
		/// Gets the given option value given the option name.
		/// </summary>
		/// <param name="optionName">Option name</param>
		/// <returns>option value</returns>
		public override object GetValue(string optionName)
		{
			// Lookup is an exact, case-sensitive match on the field name, so "keywordcase" or "
			// KeywordCase" falls through to the default branch. A null name matches no case and
			// also lands there. Every persistent field needs its own case here, spelled exactly
			// like the field; a field added above without a case throws instead of returning its
			// value.
			switch(optionName)
			{
				// Read together with ClauseContentIndentation. Its radio attribute links this
				// offset only to ClauseIndentStyleAtOffset. Its declared default is 10.
				case "AlignClauseContentAtOffset": return this.AlignClauseContentAtOffset;
				// Despite its name, the ParameterIndentation radio attribute links this offset to
				// ParameterIndentStyleAtOffset. VariableIndentationOffset is the one linked to the
				// variable style. Its declared default is 10.
				case "AlignIndentationOffset": return this.AlignIndentationOffset;
				// Enum values such as this one come back boxed as their enum type, not as int.
				// Callers must unbox to TextCase.
				case "BuiltinCase": return this.BuiltinCase;
				// Boxed as ClauseIndentStyle. The declared default is ClauseIndentStyle.Normal.
				case "ClauseContentIndentation": return this.ClauseContentIndentation;
				case "EmptyLinesAfterDeclarationBlock": return this.EmptyLinesAfterDeclarationBlock;
				case "EmptyLinesAroundDDL": return this.EmptyLinesAroundDDL;
				case "EmptyLinesAroundIfCase": return this.EmptyLinesAroundIfCase;
				case "EmptyLinesAroundLoopRepeatWhile": return this.EmptyLinesAroundLoopRepeatWhile;
				case "EmptyLinesBeforeGoto": return this.EmptyLinesBeforeGoto;
				case "FormatOnDelimeter": return this.FormatOnDelimeter;
				case "FormatOnPaste": return this.FormatOnPaste;
				// IdentifierCase and VariableAndParameterCase are separate settings and are looked
				// up by separate names.
				case "IdentifierCase": return this.IdentifierCase;
				case "IndentBeginEnd": return this.IndentBeginEnd;
				case "IndentBlockContents": return this.IndentBlockContents;
				case "IndentClauses": return this.IndentClauses;
				case "IndentFlowControlStatementContent": return this.IndentFlowControlStatementContent;
				case "InsertSpaceAfterComma": return this.InsertSpaceAfterComma;
				case "InsertSpaceAfterDot": return this.InsertSpaceAfterDot;
				case "InsertSpaceBeforeComma": return this.InsertSpaceBeforeComma;
				case "InsertSpaceBeforeDot": return this.InsertSpaceBeforeDot;
				case "InsertSpaceForDbObjectDecl": return this.InsertSpaceForDbObjectDecl;
				case "InsertSpaceForMethodDeclWithinArgList": return this.InsertSpaceForMethodDeclWithinArgList;
				case "InsertSpaceForMethodDeclWithinEmptyArgList": return this.InsertSpaceForMethodDeclWithinEmptyArgList;
				case "InsertSpacesWithinArgListParenthesis": return this.InsertSpacesWithinArgListParenthesis;
				case "InsertSpacesWithinEmptyArgListParenthesis": return this.InsertSpacesWithinEmptyArgListParenthesis;
				// Boxed as TextCase, like BuiltinCase.
				case "KeywordCase": return this.KeywordCase;
				case "LabelIndentation": return this.LabelIndentation;
				case "NewLinesAlterTable": return this.NewLinesAlterTable;
				case "NewLinesClosingBraceInCode": return this.NewLinesClosingBraceInCode;
				case "NewLinesDoForWhileInCode": return this.NewLinesDoForWhileInCode;
				// NewLinesFromIntoSelect and NewLinesIntoInSelect are distinct settings with
				// distinct names, so both need their own case.
				case "NewLinesFromIntoSelect": return this.NewLinesFromIntoSelect;
				case "NewLinesFromInUpdateDelete": return this.NewLinesFromInUpdateDelete;
				case "NewLinesGotoLabelInCode": return this.NewLinesGotoLabelInCode;
				case "NewLinesGroupByInSelect": return this.NewLinesGroupByInSelect;
				case "NewLinesHavingInSelect": return this.NewLinesHavingInSelect;
				case "NewLinesIntoInSelect": return this.NewLinesIntoInSelect;
				case "NewLinesOnInGrantRevoke": return this.NewLinesOnInGrantRevoke;
				case "NewLinesOrderByInSelect": return this.NewLinesOrderByInSelect;
				case "NewLinesOrderByInUpdateDelete": return this.NewLinesOrderByInUpdateDelete;
				case "NewLinesRequireInGrantRevoke": return this.NewLinesRequireInGrantRevoke;
				case "NewLinesSetInUpdateDelete": return this.NewLinesSetInUpdateDelete;
				case "NewLinesThenForIfCaseInCode": return this.NewLinesThenForIfCaseInCode;
				case "NewLinesToFromInGrantRevoke": return this.NewLinesToFromInGrantRevoke;
				// This name differs from NewLinesWhereInSelect only by "Having". Both are separate
				// fields, and each must keep its own case.
				case "NewLinesWhereHavingInSelect": return this.NewLinesWhereHavingInSelect;
				case "NewLinesWhereInSelect": return this.NewLinesWhereInSelect;
				case "NewLinesWhereInUpdateDelete": return this.NewLinesWhereInUpdateDelete;
				case "NewLinesWithInGrantRevoke": return this.NewLinesWithInGrantRevoke;
				// The value is boxed as VariableIndentStyle, the type the field is declared with.
				// It is not a separate parameter style type.
				case "ParameterIndentation": return this.ParameterIndentation;
				case "PlaceClauseContentOnNewLine": return this.PlaceClauseContentOnNewLine;
				case "PlaceClosingBraceOnNewLine": return this.PlaceClosingBraceOnNewLine;
				case "PlaceOpenBraceOnNewLine": return this.PlaceOpenBraceOnNewLine;
				// Returned boxed as int. The declared default is 80. WrapExceedsRightMargin
				// decides whether wrapping uses this margin.
				case "RightMargin": return this.RightMargin;
				case "SeparateLineBeginInCode": return this.SeparateLineBeginInCode;
				// Boxed as StackMode. The radio attribute lists None, Stack and OnOverflow.
				case "SetWrappingForParamDeclaration": return this.SetWrappingForParamDeclaration;
				// Boxed as OperatorSpacingMode. The radio attribute lists Insert, Ignore and Trim.
				case "SpacingForArithmeticOperators": return this.SpacingForArithmeticOperators;
				case "StackColumnListItemsInCreateView": return this.StackColumnListItemsInCreateView;
				case "StackColumnListItemsInInsertReplace": return this.StackColumnListItemsInInsertReplace;
				case "StackGroupByListItems": return this.StackGroupByListItems;
				case "StackOrderOrderByListItems": return this.StackOrderOrderByListItems;
				case "StackSelectIntoListInSelect": return this.StackSelectIntoListInSelect;
				case "StackSetListItemsInUpdate": return this.StackSetListItemsInUpdate;
				case "StackValuesListItemsInInsertReplace": return this.StackValuesListItemsInInsertReplace;
				case "VariableAndParameterCase": return this.VariableAndParameterCase;
				case "VariableIndentation": return this.VariableIndentation;
				// The VariableIndentation radio attribute links this offset to
				// VariableIndentStyleAtOffset. Its declared default is 10.
				case "VariableIndentationOffset": return this.VariableIndentationOffset;
				case "WrapExceedsRightMargin": return this.WrapExceedsRightMargin;
				// Unknown names are rejected rather than mapped to null. This way a misspelled
				// option name shows up as an ArgumentException naming "optionName", and is not
				// mistaken for an unset value.
				default: throw new System.ArgumentException("Invalid option name", "optionName");
			}
		}
	}
}
