namespace VelneNo.Syntax.Parsers {

    /// <summary>
    /// Like ValueParseRule, each call returns a new RuleParseNode bound to this rule instance.
    /// </summary>
    internal class ListParseRule : CompositeParseRule {

        /// <summary>
        /// Returns a new parse node bound to this rule</summary>
        /// <returns>a parse node</returns>
        public override ParseNode CreateParseNode() => new RuleParseNode(this);
    }
}
