namespace Devart.SytaTor.SqlServer {
    using System.Diagnostics;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "2.0.0.0")]
    [DebuggerNonUserCodeAttribute()]
    [System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class SqlFormattingOptionsSamplesSR {
        
        private static System.Resources.ResourceManager resourceMan;
        
        private static System.Globalization.CultureInfo resourceCulture;
        
        [System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal SqlFormattingOptionsSamplesSR() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Devart.SytaTor.SqlServer.SqlFormattingOptionsSamplesSR", typeof(SqlFormattingOptionsSamplesSR).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        public static string AlignCaseByOperator {
            get {
                return ResourceManager.GetString("AlignCaseByOperator", resourceCulture);
            }
        }
        
        public static string AlignCaseByOperatorFalse {
            get {
                return ResourceManager.GetString("AlignCaseByOperatorFalse", resourceCulture);
            }
        }
        
        public static string AlignJoinsByFrom {
            get {
                return ResourceManager.GetString("AlignJoinsByFrom", resourceCulture);
            }
        }
        
        public static string AlignJoinsByFromFalse {
            get {
                return ResourceManager.GetString("AlignJoinsByFromFalse", resourceCulture);
            }
        }
        
        public static string AlignParametersToParenthesis {
            get {
                return ResourceManager.GetString("AlignParametersToParenthesis", resourceCulture);
            }
        }
        
        public static string AlignParametersToParenthesisFalse {
            get {
                return ResourceManager.GetString("AlignParametersToParenthesisFalse", resourceCulture);
            }
        }
        
        public static string ClauseContentIndentStyleAtOffset {
            get {
                return ResourceManager.GetString("ClauseContentIndentStyleAtOffset", resourceCulture);
            }
        }
        
        public static string ClauseContentIndentStyleDynamic {
            get {
                return ResourceManager.GetString("ClauseContentIndentStyleDynamic", resourceCulture);
            }
        }
        
        public static string ClauseContentIndentStyleNone {
            get {
                return ResourceManager.GetString("ClauseContentIndentStyleNone", resourceCulture);
            }
        }
        
        public static string ClauseContentIndentStyleNormal {
            get {
                return ResourceManager.GetString("ClauseContentIndentStyleNormal", resourceCulture);
            }
        }
        
        public static string EmptyLinesAroundDDL {
            get {
                return ResourceManager.GetString("EmptyLinesAroundDDL", resourceCulture);
            }
        }
        
        public static string EmptyLinesAroundDDLFalse {
            get {
                return ResourceManager.GetString("EmptyLinesAroundDDLFalse", resourceCulture);
            }
        }
        
        public static string EmptyLinesAroundIf {
            get {
                return ResourceManager.GetString("EmptyLinesAroundIf", resourceCulture);
            }
        }
        
        public static string EmptyLinesAroundIfCase {
            get {
                return ResourceManager.GetString("EmptyLinesAroundIfCase", resourceCulture);
            }
        }
        
        public static string EmptyLinesAroundIfCaseFalse {
            get {
                return ResourceManager.GetString("EmptyLinesAroundIfCaseFalse", resourceCulture);
            }
        }
        
        public static string EmptyLinesAroundIfFalse {
            get {
                return ResourceManager.GetString("EmptyLinesAroundIfFalse", resourceCulture);
            }
        }
        
        public static string EmptyLinesAroundLoopRepeatWhile {
            get {
                return ResourceManager.GetString("EmptyLinesAroundLoopRepeatWhile", resourceCulture);
            }
        }
        
        public static string EmptyLinesAroundLoopRepeatWhileFalse {
            get {
                return ResourceManager.GetString("EmptyLinesAroundLoopRepeatWhileFalse", resourceCulture);
            }
        }
        
        public static string EmptyLinesAroundWhile {
            get {
                return ResourceManager.GetString("EmptyLinesAroundWhile", resourceCulture);
            }
        }
        
        public static string EmptyLinesAroundWhileFalse {
            get {
                return ResourceManager.GetString("EmptyLinesAroundWhileFalse", resourceCulture);
            }
        }
        
        public static string EmptyLinesBeforeGoto {
            get {
                return ResourceManager.GetString("EmptyLinesBeforeGoto", resourceCulture);
            }
        }
        
        public static string EmptyLinesBeforeGotoFalse {
            get {
                return ResourceManager.GetString("EmptyLinesBeforeGotoFalse", resourceCulture);
            }
        }
        
        public static string EmptyLinesBeforeSameTypeStatementBlock {
            get {
                return ResourceManager.GetString("EmptyLinesBeforeSameTypeStatementBlock", resourceCulture);
            }
        }
        
        public static string EmptyLinesBeforeSameTypeStatementBlockFalse {
            get {
                return ResourceManager.GetString("EmptyLinesBeforeSameTypeStatementBlockFalse", resourceCulture);
            }
        }
        
        public static string IndentBeginEnd {
            get {
                return ResourceManager.GetString("IndentBeginEnd", resourceCulture);
            }
        }
        
        public static string IndentBeginEndFalse {
            get {
                return ResourceManager.GetString("IndentBeginEndFalse", resourceCulture);
            }
        }
        
        public static string IndentBlockContents {
            get {
                return ResourceManager.GetString("IndentBlockContents", resourceCulture);
            }
        }
        
        public static string IndentBlockContentsFalse {
            get {
                return ResourceManager.GetString("IndentBlockContentsFalse", resourceCulture);
            }
        }
        
        public static string IndentCaseContent {
            get {
                return ResourceManager.GetString("IndentCaseContent", resourceCulture);
            }
        }
        
        public static string IndentCaseContentFalse {
            get {
                return ResourceManager.GetString("IndentCaseContentFalse", resourceCulture);
            }
        }
        
        public static string IndentClauses {
            get {
                return ResourceManager.GetString("IndentClauses", resourceCulture);
            }
        }
        
        public static string IndentClausesFalse {
            get {
                return ResourceManager.GetString("IndentClausesFalse", resourceCulture);
            }
        }
        
        public static string IndentFlowControlStatementContent {
            get {
                return ResourceManager.GetString("IndentFlowControlStatementContent", resourceCulture);
            }
        }
        
        public static string IndentFlowControlStatementContentFalse {
            get {
                return ResourceManager.GetString("IndentFlowControlStatementContentFalse", resourceCulture);
            }
        }
        
        public static string IndentJoinChains {
            get {
                return ResourceManager.GetString("IndentJoinChains", resourceCulture);
            }
        }
        
        public static string IndentJoinChainsFalse {
            get {
                return ResourceManager.GetString("IndentJoinChainsFalse", resourceCulture);
            }
        }
        
        public static string InsertSpaceAfterComma {
            get {
                return ResourceManager.GetString("InsertSpaceAfterComma", resourceCulture);
            }
        }
        
        public static string InsertSpaceAfterCommaFalse {
            get {
                return ResourceManager.GetString("InsertSpaceAfterCommaFalse", resourceCulture);
            }
        }
        
        public static string InsertSpaceAfterDot {
            get {
                return ResourceManager.GetString("InsertSpaceAfterDot", resourceCulture);
            }
        }
        
        public static string InsertSpaceAfterDotFalse {
            get {
                return ResourceManager.GetString("InsertSpaceAfterDotFalse", resourceCulture);
            }
        }
        
        public static string InsertSpaceBeforeArguments {
            get {
                return ResourceManager.GetString("InsertSpaceBeforeArguments", resourceCulture);
            }
        }
        
        public static string InsertSpaceBeforeArgumentsFalse {
            get {
                return ResourceManager.GetString("InsertSpaceBeforeArgumentsFalse", resourceCulture);
            }
        }
        
        public static string InsertSpaceBeforeComma {
            get {
                return ResourceManager.GetString("InsertSpaceBeforeComma", resourceCulture);
            }
        }
        
        public static string InsertSpaceBeforeCommaFalse {
            get {
                return ResourceManager.GetString("InsertSpaceBeforeCommaFalse", resourceCulture);
            }
        }
        
        public static string InsertSpaceBeforeDot {
            get {
                return ResourceManager.GetString("InsertSpaceBeforeDot", resourceCulture);
            }
        }
        
        public static string InsertSpaceBeforeDotFalse {
            get {
                return ResourceManager.GetString("InsertSpaceBeforeDotFalse", resourceCulture);
            }
        }
        
        public static string InsertSpaceForDbObjectDecl {
            get {
                return ResourceManager.GetString("InsertSpaceForDbObjectDecl", resourceCulture);
            }
        }
        
        public static string InsertSpaceForDbObjectDeclFalse {
            get {
                return ResourceManager.GetString("InsertSpaceForDbObjectDeclFalse", resourceCulture);
            }
        }
        
        public static string InsertSpaceForMethodDeclWithinArgList {
            get {
                return ResourceManager.GetString("InsertSpaceForMethodDeclWithinArgList", resourceCulture);
            }
        }
        
        public static string InsertSpaceForMethodDeclWithinArgListFalse {
            get {
                return ResourceManager.GetString("InsertSpaceForMethodDeclWithinArgListFalse", resourceCulture);
            }
        }
        
        public static string InsertSpaceForMethodDeclWithinEmptyArgList {
            get {
                return ResourceManager.GetString("InsertSpaceForMethodDeclWithinEmptyArgList", resourceCulture);
            }
        }
        
        public static string InsertSpaceForMethodDeclWithinEmptyArgListFalse {
            get {
                return ResourceManager.GetString("InsertSpaceForMethodDeclWithinEmptyArgListFalse", resourceCulture);
            }
        }
        
        public static string InsertSpacesBetweenRoutineNameOpenParenthesis {
            get {
                return ResourceManager.GetString("InsertSpacesBetweenRoutineNameOpenParenthesis", resourceCulture);
            }
        }
        
        public static string InsertSpacesBetweenRoutineNameOpenParenthesisFalse {
            get {
                return ResourceManager.GetString("InsertSpacesBetweenRoutineNameOpenParenthesisFalse", resourceCulture);
            }
        }
        
        public static string InsertSpacesWithinArgListParenthesis {
            get {
                return ResourceManager.GetString("InsertSpacesWithinArgListParenthesis", resourceCulture);
            }
        }
        
        public static string InsertSpacesWithinArgListParenthesisFalse {
            get {
                return ResourceManager.GetString("InsertSpacesWithinArgListParenthesisFalse", resourceCulture);
            }
        }
        
        public static string InsertSpacesWithinEmptyArgListParenthesis {
            get {
                return ResourceManager.GetString("InsertSpacesWithinEmptyArgListParenthesis", resourceCulture);
            }
        }
        
        public static string InsertSpacesWithinEmptyArgListParenthesisFalse {
            get {
                return ResourceManager.GetString("InsertSpacesWithinEmptyArgListParenthesisFalse", resourceCulture);
            }
        }
        
        public static string LabelIndentStyleLeftMost {
            get {
                return ResourceManager.GetString("LabelIndentStyleLeftMost", resourceCulture);
            }
        }
        
        public static string LabelIndentStyleNormal {
            get {
                return ResourceManager.GetString("LabelIndentStyleNormal", resourceCulture);
            }
        }
        
        public static string LabelIndentStyleShiftLeft {
            get {
                return ResourceManager.GetString("LabelIndentStyleShiftLeft", resourceCulture);
            }
        }
        
        public static string NewLinesAfterLogicalExpressionsInSelect {
            get {
                return ResourceManager.GetString("NewLinesAfterLogicalExpressionsInSelect", resourceCulture);
            }
        }
        
        public static string NewLinesAfterLogicalExpressionsInSelectFalse {
            get {
                return ResourceManager.GetString("NewLinesAfterLogicalExpressionsInSelectFalse", resourceCulture);
            }
        }
        
        public static string NewLinesAfterLogicalExpressionsInUpdateDelete {
            get {
                return ResourceManager.GetString("NewLinesAfterLogicalExpressionsInUpdateDelete", resourceCulture);
            }
        }
        
        public static string NewLinesAfterLogicalExpressionsInUpdateDeleteFalse {
            get {
                return ResourceManager.GetString("NewLinesAfterLogicalExpressionsInUpdateDeleteFalse", resourceCulture);
            }
        }
        
        public static string NewLinesAlterTable {
            get {
                return ResourceManager.GetString("NewLinesAlterTable", resourceCulture);
            }
        }
        
        public static string NewLinesAlterTableFalse {
            get {
                return ResourceManager.GetString("NewLinesAlterTableFalse", resourceCulture);
            }
        }
        
        public static string NewLinesBeforeLogicalExpressionsInSelect {
            get {
                return ResourceManager.GetString("NewLinesBeforeLogicalExpressionsInSelect", resourceCulture);
            }
        }
        
        public static string NewLinesBeforeLogicalExpressionsInSelectFalse {
            get {
                return ResourceManager.GetString("NewLinesBeforeLogicalExpressionsInSelectFalse", resourceCulture);
            }
        }
        
        public static string NewLinesBeforeLogicalExpressionsInUpdateDelete {
            get {
                return ResourceManager.GetString("NewLinesBeforeLogicalExpressionsInUpdateDelete", resourceCulture);
            }
        }
        
        public static string NewLinesBeforeLogicalExpressionsInUpdateDeleteFalse {
            get {
                return ResourceManager.GetString("NewLinesBeforeLogicalExpressionsInUpdateDeleteFalse", resourceCulture);
            }
        }
        
        public static string NewLinesCase {
            get {
                return ResourceManager.GetString("NewLinesCase", resourceCulture);
            }
        }
        
        public static string NewLinesCaseBranchContent {
            get {
                return ResourceManager.GetString("NewLinesCaseBranchContent", resourceCulture);
            }
        }
        
        public static string NewLinesCaseBranchContentFalse {
            get {
                return ResourceManager.GetString("NewLinesCaseBranchContentFalse", resourceCulture);
            }
        }
        
        public static string NewLinesCaseElse {
            get {
                return ResourceManager.GetString("NewLinesCaseElse", resourceCulture);
            }
        }
        
        public static string NewLinesCaseElseFalse {
            get {
                return ResourceManager.GetString("NewLinesCaseElseFalse", resourceCulture);
            }
        }
        
        public static string NewLinesCaseEnd {
            get {
                return ResourceManager.GetString("NewLinesCaseEnd", resourceCulture);
            }
        }
        
        public static string NewLinesCaseEndFalse {
            get {
                return ResourceManager.GetString("NewLinesCaseEndFalse", resourceCulture);
            }
        }
        
        public static string NewLinesCaseFalse {
            get {
                return ResourceManager.GetString("NewLinesCaseFalse", resourceCulture);
            }
        }
        
        public static string NewLinesCaseThen {
            get {
                return ResourceManager.GetString("NewLinesCaseThen", resourceCulture);
            }
        }
        
        public static string NewLinesCaseThenFalse {
            get {
                return ResourceManager.GetString("NewLinesCaseThenFalse", resourceCulture);
            }
        }
        
        public static string NewLinesCaseWhen {
            get {
                return ResourceManager.GetString("NewLinesCaseWhen", resourceCulture);
            }
        }
        
        public static string NewLinesCaseWhenFalse {
            get {
                return ResourceManager.GetString("NewLinesCaseWhenFalse", resourceCulture);
            }
        }
        
        public static string NewLinesClosingBraceInCode {
            get {
                return ResourceManager.GetString("NewLinesClosingBraceInCode", resourceCulture);
            }
        }
        
        public static string NewLinesClosingBraceInCodeFalse {
            get {
                return ResourceManager.GetString("NewLinesClosingBraceInCodeFalse", resourceCulture);
            }
        }
        
        public static string NewLinesComputeInSelect {
            get {
                return ResourceManager.GetString("NewLinesComputeInSelect", resourceCulture);
            }
        }
        
        public static string NewLinesComputeInSelectFalse {
            get {
                return ResourceManager.GetString("NewLinesComputeInSelectFalse", resourceCulture);
            }
        }
        
        public static string NewLinesDoForWhileInCode {
            get {
                return ResourceManager.GetString("NewLinesDoForWhileInCode", resourceCulture);
            }
        }
        
        public static string NewLinesDoForWhileInCodeFalse {
            get {
                return ResourceManager.GetString("NewLinesDoForWhileInCodeFalse", resourceCulture);
            }
        }
        
        public static string NewLinesFirstColumnInSelectList {
            get {
                return ResourceManager.GetString("NewLinesFirstColumnInSelectList", resourceCulture);
            }
        }
        
        public static string NewLinesFirstColumnInSelectListFalse {
            get {
                return ResourceManager.GetString("NewLinesFirstColumnInSelectListFalse", resourceCulture);
            }
        }
        
        public static string NewLinesForInSelect {
            get {
                return ResourceManager.GetString("NewLinesForInSelect", resourceCulture);
            }
        }
        
        public static string NewLinesForInSelectFalse {
            get {
                return ResourceManager.GetString("NewLinesForInSelectFalse", resourceCulture);
            }
        }
        
        public static string NewLinesFromIntoSelect {
            get {
                return ResourceManager.GetString("NewLinesFromIntoSelect", resourceCulture);
            }
        }
        
        public static string NewLinesFromIntoSelectFalse {
            get {
                return ResourceManager.GetString("NewLinesFromIntoSelectFalse", resourceCulture);
            }
        }
        
        public static string NewLinesFromInUpdateDelete {
            get {
                return ResourceManager.GetString("NewLinesFromInUpdateDelete", resourceCulture);
            }
        }
        
        public static string NewLinesFromInUpdateDeleteFalse {
            get {
                return ResourceManager.GetString("NewLinesFromInUpdateDeleteFalse", resourceCulture);
            }
        }
        
        public static string NewLinesGotoLabelInCode {
            get {
                return ResourceManager.GetString("NewLinesGotoLabelInCode", resourceCulture);
            }
        }
        
        public static string NewLinesGotoLabelInCodeFalse {
            get {
                return ResourceManager.GetString("NewLinesGotoLabelInCodeFalse", resourceCulture);
            }
        }
        
        public static string NewLinesGroupByInSelect {
            get {
                return ResourceManager.GetString("NewLinesGroupByInSelect", resourceCulture);
            }
        }
        
        public static string NewLinesGroupByInSelectFalse {
            get {
                return ResourceManager.GetString("NewLinesGroupByInSelectFalse", resourceCulture);
            }
        }
        
        public static string NewLinesHavingInSelect {
            get {
                return ResourceManager.GetString("NewLinesHavingInSelect", resourceCulture);
            }
        }
        
        public static string NewLinesHavingInSelectFalse {
            get {
                return ResourceManager.GetString("NewLinesHavingInSelectFalse", resourceCulture);
            }
        }
        
        public static string NewLinesIntoInInsert {
            get {
                return ResourceManager.GetString("NewLinesIntoInInsert", resourceCulture);
            }
        }
        
        public static string NewLinesIntoInInsertFalse {
            get {
                return ResourceManager.GetString("NewLinesIntoInInsertFalse", resourceCulture);
            }
        }
        
        public static string NewLinesIntoInSelect {
            get {
                return ResourceManager.GetString("NewLinesIntoInSelect", resourceCulture);
            }
        }
        
        public static string NewLinesIntoInSelectFalse {
            get {
                return ResourceManager.GetString("NewLinesIntoInSelectFalse", resourceCulture);
            }
        }
        
        public static string NewLinesJoinInSelect {
            get {
                return ResourceManager.GetString("NewLinesJoinInSelect", resourceCulture);
            }
        }
        
        public static string NewLinesJoinInSelectFalse {
            get {
                return ResourceManager.GetString("NewLinesJoinInSelectFalse", resourceCulture);
            }
        }
        
        public static string NewLinesLimitInSelect {
            get {
                return ResourceManager.GetString("NewLinesLimitInSelect", resourceCulture);
            }
        }
        
        public static string NewLinesLimitInSelectFalse {
            get {
                return ResourceManager.GetString("NewLinesLimitInSelectFalse", resourceCulture);
            }
        }
        
        public static string NewLinesLimitInUpdateDelete {
            get {
                return ResourceManager.GetString("NewLinesLimitInUpdateDelete", resourceCulture);
            }
        }
        
        public static string NewLinesLimitInUpdateDeleteFalse {
            get {
                return ResourceManager.GetString("NewLinesLimitInUpdateDeleteFalse", resourceCulture);
            }
        }
        
        public static string NewLinesOnInGrantRevoke {
            get {
                return ResourceManager.GetString("NewLinesOnInGrantRevoke", resourceCulture);
            }
        }
        
        public static string NewLinesOnInGrantRevokeFalse {
            get {
                return ResourceManager.GetString("NewLinesOnInGrantRevokeFalse", resourceCulture);
            }
        }
        
        public static string NewLinesOnInJoin {
            get {
                return ResourceManager.GetString("NewLinesOnInJoin", resourceCulture);
            }
        }
        
        public static string NewLinesOnInJoinFalse {
            get {
                return ResourceManager.GetString("NewLinesOnInJoinFalse", resourceCulture);
            }
        }
        
        public static string NewLinesOpenBraceInCode {
            get {
                return ResourceManager.GetString("NewLinesOpenBraceInCode", resourceCulture);
            }
        }
        
        public static string NewLinesOpenBraceInCodeFalse {
            get {
                return ResourceManager.GetString("NewLinesOpenBraceInCodeFalse", resourceCulture);
            }
        }
        
        public static string NewLinesOptionInSelect {
            get {
                return ResourceManager.GetString("NewLinesOptionInSelect", resourceCulture);
            }
        }
        
        public static string NewLinesOptionInSelectFalse {
            get {
                return ResourceManager.GetString("NewLinesOptionInSelectFalse", resourceCulture);
            }
        }
        
        public static string NewLinesOptionInUpdateDelete {
            get {
                return ResourceManager.GetString("NewLinesOptionInUpdateDelete", resourceCulture);
            }
        }
        
        public static string NewLinesOptionInUpdateDeleteFalse {
            get {
                return ResourceManager.GetString("NewLinesOptionInUpdateDeleteFalse", resourceCulture);
            }
        }
        
        public static string NewLinesOrderByInSelect {
            get {
                return ResourceManager.GetString("NewLinesOrderByInSelect", resourceCulture);
            }
        }
        
        public static string NewLinesOrderByInSelectFalse {
            get {
                return ResourceManager.GetString("NewLinesOrderByInSelectFalse", resourceCulture);
            }
        }
        
        public static string NewLinesOrderByInUpdateDelete {
            get {
                return ResourceManager.GetString("NewLinesOrderByInUpdateDelete", resourceCulture);
            }
        }
        
        public static string NewLinesOrderByInUpdateDeleteFalse {
            get {
                return ResourceManager.GetString("NewLinesOrderByInUpdateDeleteFalse", resourceCulture);
            }
        }
        
        public static string NewLinesOutputInInsert {
            get {
                return ResourceManager.GetString("NewLinesOutputInInsert", resourceCulture);
            }
        }
        
        public static string NewLinesOutputInInsertFalse {
            get {
                return ResourceManager.GetString("NewLinesOutputInInsertFalse", resourceCulture);
            }
        }
        
        public static string NewLinesOutputInUpdateDelete {
            get {
                return ResourceManager.GetString("NewLinesOutputInUpdateDelete", resourceCulture);
            }
        }
        
        public static string NewLinesOutputInUpdateDeleteFalse {
            get {
                return ResourceManager.GetString("NewLinesOutputInUpdateDeleteFalse", resourceCulture);
            }
        }
        
        public static string NewLinesParametersInCode {
            get {
                return ResourceManager.GetString("NewLinesParametersInCode", resourceCulture);
            }
        }
        
        public static string NewLinesParametersInCodeFalse {
            get {
                return ResourceManager.GetString("NewLinesParametersInCodeFalse", resourceCulture);
            }
        }
        
        public static string NewLinesRequireInGrantRevoke {
            get {
                return ResourceManager.GetString("NewLinesRequireInGrantRevoke", resourceCulture);
            }
        }
        
        public static string NewLinesRequireInGrantRevokeFalse {
            get {
                return ResourceManager.GetString("NewLinesRequireInGrantRevokeFalse", resourceCulture);
            }
        }
        
        public static string NewLinesSelectInInsert {
            get {
                return ResourceManager.GetString("NewLinesSelectInInsert", resourceCulture);
            }
        }
        
        public static string NewLinesSelectInInsertFalse {
            get {
                return ResourceManager.GetString("NewLinesSelectInInsertFalse", resourceCulture);
            }
        }
        
        public static string NewLinesSelectInUnion {
            get {
                return ResourceManager.GetString("NewLinesSelectInUnion", resourceCulture);
            }
        }
        
        public static string NewLinesSelectInUnionFalse {
            get {
                return ResourceManager.GetString("NewLinesSelectInUnionFalse", resourceCulture);
            }
        }
        
        public static string NewLinesSetInUpdateDelete {
            get {
                return ResourceManager.GetString("NewLinesSetInUpdateDelete", resourceCulture);
            }
        }
        
        public static string NewLinesSetInUpdateDeleteFalse {
            get {
                return ResourceManager.GetString("NewLinesSetInUpdateDeleteFalse", resourceCulture);
            }
        }
        
        public static string NewLinesSubQuery {
            get {
                return ResourceManager.GetString("NewLinesSubQuery", resourceCulture);
            }
        }
        
        public static string NewLinesSubQueryCloseBrace {
            get {
                return ResourceManager.GetString("NewLinesSubQueryCloseBrace", resourceCulture);
            }
        }
        
        public static string NewLinesSubQueryCloseBraceFalse {
            get {
                return ResourceManager.GetString("NewLinesSubQueryCloseBraceFalse", resourceCulture);
            }
        }
        
        public static string NewLinesSubQueryFalse {
            get {
                return ResourceManager.GetString("NewLinesSubQueryFalse", resourceCulture);
            }
        }
        
        public static string NewLinesSubQueryOpenBrace {
            get {
                return ResourceManager.GetString("NewLinesSubQueryOpenBrace", resourceCulture);
            }
        }
        
        public static string NewLinesSubQueryOpenBraceFalse {
            get {
                return ResourceManager.GetString("NewLinesSubQueryOpenBraceFalse", resourceCulture);
            }
        }
        
        public static string NewLinesThenForIfCaseInCode {
            get {
                return ResourceManager.GetString("NewLinesThenForIfCaseInCode", resourceCulture);
            }
        }
        
        public static string NewLinesThenForIfCaseInCodeFalse {
            get {
                return ResourceManager.GetString("NewLinesThenForIfCaseInCodeFalse", resourceCulture);
            }
        }
        
        public static string NewLinesToFromInGrantRevoke {
            get {
                return ResourceManager.GetString("NewLinesToFromInGrantRevoke", resourceCulture);
            }
        }
        
        public static string NewLinesToFromInGrantRevokeFalse {
            get {
                return ResourceManager.GetString("NewLinesToFromInGrantRevokeFalse", resourceCulture);
            }
        }
        
        public static string NewLinesUsingInUpdateDelete {
            get {
                return ResourceManager.GetString("NewLinesUsingInUpdateDelete", resourceCulture);
            }
        }
        
        public static string NewLinesUsingInUpdateDeleteFalse {
            get {
                return ResourceManager.GetString("NewLinesUsingInUpdateDeleteFalse", resourceCulture);
            }
        }
        
        public static string NewLinesValuesInInsert {
            get {
                return ResourceManager.GetString("NewLinesValuesInInsert", resourceCulture);
            }
        }
        
        public static string NewLinesValuesInInsertFalse {
            get {
                return ResourceManager.GetString("NewLinesValuesInInsertFalse", resourceCulture);
            }
        }
        
        public static string NewLinesWhereExpressionsInUpdateDelete {
            get {
                return ResourceManager.GetString("NewLinesWhereExpressionsInUpdateDelete", resourceCulture);
            }
        }
        
        public static string NewLinesWhereExpressionsInUpdateDeleteFalse {
            get {
                return ResourceManager.GetString("NewLinesWhereExpressionsInUpdateDeleteFalse", resourceCulture);
            }
        }
        
        public static string NewLinesWhereInHandler {
            get {
                return ResourceManager.GetString("NewLinesWhereInHandler", resourceCulture);
            }
        }
        
        public static string NewLinesWhereInHandlerFalse {
            get {
                return ResourceManager.GetString("NewLinesWhereInHandlerFalse", resourceCulture);
            }
        }
        
        public static string NewLinesWhereInSelect {
            get {
                return ResourceManager.GetString("NewLinesWhereInSelect", resourceCulture);
            }
        }
        
        public static string NewLinesWhereInSelectFalse {
            get {
                return ResourceManager.GetString("NewLinesWhereInSelectFalse", resourceCulture);
            }
        }
        
        public static string NewLinesWhereInUpdateDelete {
            get {
                return ResourceManager.GetString("NewLinesWhereInUpdateDelete", resourceCulture);
            }
        }
        
        public static string NewLinesWhereInUpdateDeleteFalse {
            get {
                return ResourceManager.GetString("NewLinesWhereInUpdateDeleteFalse", resourceCulture);
            }
        }
        
        public static string NewLinesWithInGrantRevoke {
            get {
                return ResourceManager.GetString("NewLinesWithInGrantRevoke", resourceCulture);
            }
        }
        
        public static string NewLinesWithInGrantRevokeFalse {
            get {
                return ResourceManager.GetString("NewLinesWithInGrantRevokeFalse", resourceCulture);
            }
        }
        
        public static string OperatorSpacingModeIgnore {
            get {
                return ResourceManager.GetString("OperatorSpacingModeIgnore", resourceCulture);
            }
        }
        
        public static string OperatorSpacingModeInsert {
            get {
                return ResourceManager.GetString("OperatorSpacingModeInsert", resourceCulture);
            }
        }
        
        public static string OperatorSpacingModeTrim {
            get {
                return ResourceManager.GetString("OperatorSpacingModeTrim", resourceCulture);
            }
        }
        
        public static string ParameterIndentStyleAtOffset {
            get {
                return ResourceManager.GetString("ParameterIndentStyleAtOffset", resourceCulture);
            }
        }
        
        public static string ParameterIndentStyleCompact {
            get {
                return ResourceManager.GetString("ParameterIndentStyleCompact", resourceCulture);
            }
        }
        
        public static string ParameterIndentStyleDynamic {
            get {
                return ResourceManager.GetString("ParameterIndentStyleDynamic", resourceCulture);
            }
        }
        
        public static string ParameterTableViewModeNone {
            get {
                return ResourceManager.GetString("ParameterTableViewModeNone", resourceCulture);
            }
        }
        
        public static string ParameterTableViewModeOnOverflow {
            get {
                return ResourceManager.GetString("ParameterTableViewModeOnOverflow", resourceCulture);
            }
        }
        
        public static string ParameterTableViewModeTableView {
            get {
                return ResourceManager.GetString("ParameterTableViewModeTableView", resourceCulture);
            }
        }
        
        public static string PlaceClauseContentOnNewLine {
            get {
                return ResourceManager.GetString("PlaceClauseContentOnNewLine", resourceCulture);
            }
        }
        
        public static string PlaceClauseContentOnNewLineFalse {
            get {
                return ResourceManager.GetString("PlaceClauseContentOnNewLineFalse", resourceCulture);
            }
        }
        
        public static string PlaceClosingBraceOnNewLine {
            get {
                return ResourceManager.GetString("PlaceClosingBraceOnNewLine", resourceCulture);
            }
        }
        
        public static string PlaceClosingBraceOnNewLineFalse {
            get {
                return ResourceManager.GetString("PlaceClosingBraceOnNewLineFalse", resourceCulture);
            }
        }
        
        public static string PlaceOpenBraceOnNewLine {
            get {
                return ResourceManager.GetString("PlaceOpenBraceOnNewLine", resourceCulture);
            }
        }
        
        public static string PlaceOpenBraceOnNewLineFalse {
            get {
                return ResourceManager.GetString("PlaceOpenBraceOnNewLineFalse", resourceCulture);
            }
        }
        
        public static string SeparateLineBeginInCode {
            get {
                return ResourceManager.GetString("SeparateLineBeginInCode", resourceCulture);
            }
        }
        
        public static string SeparateLineBeginInCodeFalse {
            get {
                return ResourceManager.GetString("SeparateLineBeginInCodeFalse", resourceCulture);
            }
        }
        
        public static string StackBeforeDelimiter {
            get {
                return ResourceManager.GetString("StackBeforeDelimiter", resourceCulture);
            }
        }
        
        public static string StackBeforeDelimiterFalse {
            get {
                return ResourceManager.GetString("StackBeforeDelimiterFalse", resourceCulture);
            }
        }
        
        public static string StackColumnListItemsInCreateView {
            get {
                return ResourceManager.GetString("StackColumnListItemsInCreateView", resourceCulture);
            }
        }
        
        public static string StackColumnListItemsInCreateViewFalse {
            get {
                return ResourceManager.GetString("StackColumnListItemsInCreateViewFalse", resourceCulture);
            }
        }
        
        public static string StackColumnListItemsInInsert {
            get {
                return ResourceManager.GetString("StackColumnListItemsInInsert", resourceCulture);
            }
        }
        
        public static string StackColumnListItemsInInsertFalse {
            get {
                return ResourceManager.GetString("StackColumnListItemsInInsertFalse", resourceCulture);
            }
        }
        
        public static string StackGroupByListItems {
            get {
                return ResourceManager.GetString("StackGroupByListItems", resourceCulture);
            }
        }
        
        public static string StackGroupByListItemsFalse {
            get {
                return ResourceManager.GetString("StackGroupByListItemsFalse", resourceCulture);
            }
        }
        
        public static string StackIntoListItems {
            get {
                return ResourceManager.GetString("StackIntoListItems", resourceCulture);
            }
        }
        
        public static string StackIntoListItemsFalse {
            get {
                return ResourceManager.GetString("StackIntoListItemsFalse", resourceCulture);
            }
        }
        
        public static string StackOrderOrderByListItems {
            get {
                return ResourceManager.GetString("StackOrderOrderByListItems", resourceCulture);
            }
        }
        
        public static string StackOrderOrderByListItemsFalse {
            get {
                return ResourceManager.GetString("StackOrderOrderByListItemsFalse", resourceCulture);
            }
        }
        
        public static string StackSelectListItems {
            get {
                return ResourceManager.GetString("StackSelectListItems", resourceCulture);
            }
        }
        
        public static string StackSelectListItemsFalse {
            get {
                return ResourceManager.GetString("StackSelectListItemsFalse", resourceCulture);
            }
        }
        
        public static string StackSetListItemsInUpdate {
            get {
                return ResourceManager.GetString("StackSetListItemsInUpdate", resourceCulture);
            }
        }
        
        public static string StackSetListItemsInUpdateFalse {
            get {
                return ResourceManager.GetString("StackSetListItemsInUpdateFalse", resourceCulture);
            }
        }
        
        public static string StackValuesExpressionsInInsert {
            get {
                return ResourceManager.GetString("StackValuesExpressionsInInsert", resourceCulture);
            }
        }
        
        public static string StackValuesExpressionsInInsertFalse {
            get {
                return ResourceManager.GetString("StackValuesExpressionsInInsertFalse", resourceCulture);
            }
        }
        
        public static string StackValuesListItemsInInsert {
            get {
                return ResourceManager.GetString("StackValuesListItemsInInsert", resourceCulture);
            }
        }
        
        public static string StackValuesListItemsInInsertFalse {
            get {
                return ResourceManager.GetString("StackValuesListItemsInInsertFalse", resourceCulture);
            }
        }
        
        public static string VariableIndentStyleAtOffset {
            get {
                return ResourceManager.GetString("VariableIndentStyleAtOffset", resourceCulture);
            }
        }
        
        public static string VariableIndentStyleCompact {
            get {
                return ResourceManager.GetString("VariableIndentStyleCompact", resourceCulture);
            }
        }
        
        public static string VariableIndentStyleDynamic {
            get {
                return ResourceManager.GetString("VariableIndentStyleDynamic", resourceCulture);
            }
        }
        
        public static string VariableTableViewModeNone {
            get {
                return ResourceManager.GetString("VariableTableViewModeNone", resourceCulture);
            }
        }
        
        public static string VariableTableViewModeOnOverflow {
            get {
                return ResourceManager.GetString("VariableTableViewModeOnOverflow", resourceCulture);
            }
        }
        
        public static string VariableTableViewModeTableView {
            get {
                return ResourceManager.GetString("VariableTableViewModeTableView", resourceCulture);
            }
        }
        
        public static string WrapExceedsRightMargin {
            get {
                return ResourceManager.GetString("WrapExceedsRightMargin", resourceCulture);
            }
        }
        
        public static string WrapExceedsRightMarginFalse {
            get {
                return ResourceManager.GetString("WrapExceedsRightMarginFalse", resourceCulture);
            }
        }
    }
}
