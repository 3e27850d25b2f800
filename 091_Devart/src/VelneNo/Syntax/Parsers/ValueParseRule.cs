namespace VelneNo.Syntax.Parsers {

    /// <summary>
    /// Each call returns a fresh node holding this rule, so nodes are never shared between parses.
    /// </summary>
    internal class ValueParseRule : ParseRuleBase {

        /// <summary>
        /// Returns a new parse node bound to this rule</summary>
        /// <returns>a parse node</returns>
        public override ParseNode CreateParseNode() => new RuleParseNode(this);
    }
}
