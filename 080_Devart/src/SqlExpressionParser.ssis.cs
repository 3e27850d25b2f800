/*
 * Recursive-descent rules that recognize a search condition and its predicates from the token
 * stream `input`, and emit tree-building actions through ExecuteAction. ParseSearchCondition
 * chooses a branch from the first token. One branch reads operator text and then a comparison. The
 * other dispatches through ParsePredicate to the between, like, in or is rule, with an optional
 * ParseNotCondition tail. Every rule shares the parser state: `backtracking` gates all actions,
 * `failed` aborts the rule after each sub-call, and the follow stack is pushed and popped around
 * each call. Every rule also reports and recovers its own RecognitionError and releases
 * `ruleTracker` in a finally block.
 */
using System.Collections.Generic;

using Antlr.Runtime;
using Devart.Data.Expressions;
using Devart.Data.Internal.Parser;

internal partial class SqlExpressionParser : SqlParserBase {

   /// <summary>
   /// Decides on one token of lookahead. Tokens 45 and 54–56 start the operator form; tokens 44,
   /// 60, 61, 63 and 64 start the predicate form. Any other token raises a no-viable-alternative
   /// error for decision 18 before anything is consumed.
   /// </summary>
   public void ParseSearchCondition() {
      string operatorText = null;
      try {
         try {
            int alt = 2;
            int tokenType = input.LA(1);
            // The expected-token array is only allocated when not in fast mode; in fast mode null
            // is passed instead.
            ExpectTokens(-1, fastMode ? null : new int[]{44, 45, 54, 55, 56, 60, 61, 63, 64}, true);
            if (tokenType == 45 || (tokenType >= 54 && tokenType <= 56)) {
               alt = 1;
            }
            else if (tokenType == 44 || (tokenType >= 60 && tokenType <= 61) || (tokenType >= 63 && tokenType <= 64)) {
               alt = 2;
            }
            else {
               // The expectation opened above is closed with false before raising, and the rule
               // returns with the input position unchanged.
               NoViableAltError error = new NoViableAltError("", 18, 0, input);
               CloseExpectation(-1, false);
               RaiseError(error);
               return;
            }
            switch (alt) {
               case 1:
                  // Sub-rule calls all follow the same bracket: PushFollow supplies a follow set,
                  // ExpectSet checks it afterwards, and decrementing followStackPointer pops it. A
                  // set `failed` flag then ends this rule immediately, so no action runs on a
                  // failed path.
                  PushFollow(DfaStateChs);
                  operatorText = ParseJoinClause2();
                  ExpectSet(-1, DfaStateChs);
                  followStackPointer--;
                  if (failed) return;
                  // Actions run only when backtracking is 0, so speculative passes never build
                  // nodes. Here a Binary node is created from the operator text ParseJoinClause2
                  // returned.
                  if (backtracking == 0) {
                     ExecuteAction(ParserActionKind.CreateNode, new object[]{SqlNodeType.Binary, operatorText});
                  }
                  int comparisonAlt = 2;
                  int nextType = input.LA(1);
                  ExpectTokens(-1, fastMode ? null : new int[]{6, 12, 14, 15, 16, 17, 27, 30, 33, 34, 41, 42, 43, 44, 57, 58, 59, 62, 66, 67, 68, 70, 75, 80, 81, 82, 83, 84, 85, 86, 87, 88, 89, 90, 91, 92, 171}, true);
                  // Tokens 57–59 are exactly the set ParseComparison consumes first, so they
                  // select it. The operand-start tokens listed below select
                  // ParseComparisonExpression. For example, next token 58 gives comparisonAlt 1,
                  // and next token 80 gives comparisonAlt 2.
                  if (nextType >= 57 && nextType <= 59) {
                     comparisonAlt = 1;
                  }
                  else if (!(nextType == 6 || nextType == 12 || (nextType >= 14 && nextType <= 17) || nextType == 27 || nextType == 30 || nextType == 33
                        || nextType == LookupTokenType(1, new int[]{6, 12, 14, 15, 16, 17, 27, 30, 33, 41, 42, 43, 44, 57, 58, 59, 62, 66, 67, 68, 70, 75, 80, 81, 82, 83, 84, 85, 86, 87, 88, 89, 90, 91, 92, 171})
                        || (nextType >= 41 && nextType <= 44) || nextType == 62 || (nextType >= 66 && nextType <= 68)
                        || nextType == 70 || nextType == 75 || (nextType >= 80 && nextType <= 92) || nextType == 171)) {
                     // Reached when the token after the operator starts neither form; this is
                     // decision 16.
                     NoViableAltError error = new NoViableAltError("", 16, 0, input);
                     CloseExpectation(-1, false);
                     RaiseError(error);
                     return;
                  }
                  switch (comparisonAlt) {
                     case 1:
                        PushFollow(DfaStateCht);
                        ParseComparison();
                        ExpectSet(-1, DfaStateCht);
                        followStackPointer--;
                        if (failed) return;
                        break;
                     case 2:
                        PushFollow(DfaStateChu);
                        ParseComparisonExpression();
                        ExpectSet(-1, DfaStateChu);
                        followStackPointer--;
                        if (failed) return;
                        break;
                  }
                  break;
               case 2:
                  PushFollow(DfaStateChv);
                  // The predicate form delegates the choice between between, like, in and is to
                  // ParsePredicate, which needs up to two tokens of lookahead.
                  ParsePredicate();
                  ExpectSet(-1, DfaStateChv);
                  followStackPointer--;
                  if (failed) return;
                  int logicalAlt = 2;
                  int logicalType = input.LA(1);
                  // The tail is optional. Only 52 or 53 enter ParseNotCondition; otherwise, in
                  // parse mode 0, the expectation is closed as met and the rule ends. A between
                  // predicate consumes its own separating 52, so only a later 52 reaches this
                  // check.
                  ExpectTokens(-1, fastMode ? null : new int[]{52, 53}, true);
                  if (logicalType >= 52 && logicalType <= 53) logicalAlt = 1;
                  else if ((int)parseMode == 0) CloseExpectation(-1, true);
                  if (logicalAlt == 1) {
                     PushFollow(DfaStateChw);
                     ParseNotCondition();
                     ExpectSet(-1, DfaStateChw);
                     followStackPointer--;
                     if (failed) return;
                  }
                  break;
            }
         }
         catch (RecognitionError re) {
            // Recognition errors are reported and recovered inside the rule, so the caller sees an
            // ordinary return.
            ReportError(re);
            Recover(input, re);
         }
      }
      finally {
         // Runs on every exit, including the early returns. The tracker entry is released only for
         // non-speculative parsing in parse mode 0.
         if (backtracking == 0 && (int)parseMode == 0) ruleTracker.Release(backtracking);
      }
   }

   /// <summary>
   /// Chooses among the four predicate rules. Token 44 alone does not decide, so the second token
   /// is inspected: 44 followed by 63 means between, by 64 means like, and by 60 means in. Token 61
   /// alone means is.
   /// </summary>
   public void ParsePredicate() {
      // While speculating, a memoized rule that starts with 44 followed by 63, 60 or 64 returns at
      // once, without consuming or re-running the decision.
      if (backtracking > 0 && IsRuleMemoized(new int[0]) && input.LA(1) == 44) {
         int nextType = input.LA(2);
         if (nextType == 63 || nextType == 60 || nextType == 64) return;
      }
      try {
         try {
            int alt = 4;
            ExpectTokens(-1, fastMode ? null : new int[]{44, 60, 61, 63, 64}, true);
            switch (input.LA(1)) {
               case 44:
                  // Second-token lookahead for the 44 case. For example, tokens 44, 60 give alt 3,
                  // which is ParseInPredicate; that rule then matches the 44 itself.
                  ExpectTokens(1, fastMode ? null : new int[]{60, 63, 64}, true);
                  switch (input.LA(2)) {
                     case 60:
                        alt = 3;
                        break;
                     case 63:
                        alt = 1;
                        break;
                     case 64:
                        alt = 2;
                        break;
                     default:
                        // A 44 followed by anything other than 60, 63 or 64 fails here as decision
                        // 19, state 1. This includes 44 followed by 61, so the is rule never
                        // starts with 44.
                        NoViableAltError innerError = new NoViableAltError("", 19, 1, input);
                        CloseExpectation(1, false);
                        RaiseError(innerError);
                        return;
                  }
                  break;
               case 63:
                  alt = 1;
                  break;
               case 64:
                  alt = 2;
                  break;
               case 60:
                  alt = 3;
                  break;
               case 61:
                  alt = 4;
                  break;
               default:
                  NoViableAltError error = new NoViableAltError("", 19, 0, input);
                  CloseExpectation(-1, false);
                  RaiseError(error);
                  return;
            }
            // The leading 44, if present, is left in the input. Each target rule matches it as its
            // own optional first token and records the negation.
            switch (alt) {
               case 1:
                  PushFollow(DfaStateChx);
                  ParseBetweenPredicate();
                  ExpectSet(-1, DfaStateChx);
                  followStackPointer--;
                  if (failed) return;
                  break;
               case 2:
                  PushFollow(DfaStateChy);
                  ParseLikePredicate();
                  ExpectSet(-1, DfaStateChy);
                  followStackPointer--;
                  if (failed) return;
                  break;
               case 3:
                  PushFollow(DfaStateChz);
                  ParseInPredicate();
                  ExpectSet(-1, DfaStateChz);
                  followStackPointer--;
                  if (failed) return;
                  break;
               case 4:
                  PushFollow(DfaStateCia);
                  ParseIsPredicate();
                  ExpectSet(-1, DfaStateCia);
                  followStackPointer--;
                  if (failed) return;
                  break;
            }
         }
         catch (RecognitionError re) {
            ReportError(re);
            Recover(input, re);
         }
      }
      finally {
         if (backtracking == 0 && (int)parseMode == 0) ruleTracker.Release(backtracking);
      }
   }

   /// <summary>
   /// Reads operator text through ParseBooleanLiteral3, opens a Binary node with it, and then
   /// parses the right operand with ParseComparisonExpression. It is entered from
   /// ParseSearchCondition and ParseComparison only when the next token is 52 or 53.
   /// </summary>
   public void ParseNotCondition() {
      string operatorText = null;
      try {
         try {
            PushFollow(DfaStateCib);
            operatorText = ParseBooleanLiteral3();
            ExpectSet(-1, DfaStateCib);
            followStackPointer--;
            if (failed) return;
            if (backtracking == 0) {
               // The node is created before the right operand is parsed, so the operand's actions
               // follow this CreateNode in the action stream.
               ExecuteAction(ParserActionKind.CreateNode, new object[]{SqlNodeType.Binary, operatorText});
            }
            PushFollow(DfaStateCic);
            ParseComparisonExpression();
            ExpectSet(-1, DfaStateCic);
            followStackPointer--;
            if (failed) return;
         }
         catch (RecognitionError re) {
            ReportError(re);
            Recover(input, re);
         }
      }
      finally {
         if (backtracking == 0 && (int)parseMode == 0) ruleTracker.Release(backtracking);
      }
   }

   /// <summary>
   /// Consumes one of tokens 57–59, then a parenthesized node, then an optional ParseNotCondition
   /// tail when 52 or 53 follows.
   /// </summary>
   public void ParseComparison() {
      try {
         try {
            if (input.LA(1) >= 57 && input.LA(1) <= 59) {
               // The token is accepted as a set member and consumed. Both ErrorRecovery and failed
               // are cleared, because a successful match ends any recovery in progress.
               ExpectSet(1, new TokenBitSet(new ulong[]{0UL, 16UL}));
               ConsumeToken();
               ErrorRecovery = false;
               failed = false;
            }
            else {
               // Reached only when ParseComparison is called without 57–59 next;
               // ParseSearchCondition routes here only on those tokens.
               MismatchedSetError error = new MismatchedSetError(null, input);
               RaiseError(error);
               return;
            }
            PushFollow(DfaStateCie);
            ParseParenthesizedNode();
            ExpectSet(-1, DfaStateCie);
            followStackPointer--;
            if (failed) return;
            int alt = 2;
            int tokenType = input.LA(1);
            ExpectTokens(-1, fastMode ? null : new int[]{52, 53}, true);
            // The tail is optional and follows the same pattern as the one in
            // ParseSearchCondition.
            if (tokenType >= 52 && tokenType <= 53) alt = 1;
            else if ((int)parseMode == 0) CloseExpectation(-1, true);
            if (alt == 1) {
               PushFollow(DfaStateCif);
               ParseNotCondition();
               ExpectSet(-1, DfaStateCif);
               followStackPointer--;
               if (failed) return;
            }
         }
         catch (RecognitionError re) {
            ReportError(re);
            Recover(input, re);
         }
      }
      finally {
         if (backtracking == 0 && (int)parseMode == 0) ruleTracker.Release(backtracking);
      }
   }

   /// <summary>
   /// Recognizes an optional 44, then 60, 68, an operand and 69, and emits an In node. The node
   /// carries the negation flag and the operand, which is either a query node or a list of
   /// expressions.
   /// </summary>
   public void ParseInPredicate() {
      object operand = null;
      bool negated = false;
      try {
         try {
            int alt = 2;
            int tokenType = input.LA(1);
            ExpectTokens(-1, fastMode ? null : new int[]{44}, true);
            if (tokenType == 44) alt = 1;
            else if ((int)parseMode == 0) CloseExpectation(-1, true);
            if (alt == 1) {
               Match(input, 44, DfaStateCig);
               if (failed) return;
               // The flag is set only outside speculation; that is also the only time the node is
               // created, so the two stay consistent.
               if (backtracking == 0) negated = true;
            }
            Match(input, 60, DfaStateCih);
            if (failed) return;
            Match(input, 68, DfaStateCii);
            if (failed) return;
            PushFollow(DfaStateCij);
            operand = ParseOperand3();
            ExpectSet(-1, DfaStateCij);
            followStackPointer--;
            if (failed) return;
            Match(input, 69, DfaStateCik);
            if (failed) return;
            if (backtracking == 0) {
               // The operand comes from ParseOperand3. It is a SqlNode for the nested-query branch
               // and a List<SqlNode> for the argument-list branch.
               ExecuteAction(ParserActionKind.CreateNode, new object[]{SqlNodeType.In, negated, operand});
            }
         }
         catch (RecognitionError re) {
            ReportError(re);
            Recover(input, re);
         }
      }
      finally {
         if (backtracking == 0 && (int)parseMode == 0) ruleTracker.Release(backtracking);
      }
   }

   /// <summary>
   /// Decides between a nested query (alt 1) and an argument list (alt 2). It returns whichever was
   /// built as an object, and null when speculating or when an error stops the rule.
   /// </summary>
   public object ParseOperand3() {
      object result = null;
      SqlNode query = null;
      List<SqlNode> expressions = null;
      try {
         try {
            int alt = 2;
            ExpectTokens(-1, fastMode ? null : new int[]{6, 12, 14, 15, 16, 17, 27, 30, 33, 34, 41, 42, 43, 44, 62, 66, 67, 68, 70, 75, 80, 81, 82, 83, 84, 85, 86, 87, 88, 89, 90, 91, 92, 146, 171}, true);
            int firstType = PeekTokenType(1, new int[]{6, 12, 14, 15, 16, 17, 27, 30, 33, 41, 42, 43, 44, 62, 66, 67, 68, 70, 75, 80, 81, 82, 83, 84, 85, 86, 87, 88, 89, 90, 91, 92, 146, 171}, new int[]{34});
            // A 146 in first position always means a nested query.
            if (firstType == 146) {
               alt = 1;
            }
            else if (firstType == 68) {
               // A leading 68 does not decide on its own, so the second token is examined. For
               // example, 68 then 146 gives a query, and 68 then 6 gives a list.
               ExpectTokens(1, fastMode ? null : new int[]{6, 12, 14, 15, 16, 17, 27, 30, 33, 34, 41, 42, 43, 44, 62, 66, 67, 68, 70, 75, 80, 81, 82, 83, 84, 85, 86, 87, 88, 89, 90, 91, 92, 146, 171}, true);
               int secondType = PeekTokenType(2, new int[]{6, 12, 14, 15, 16, 17, 27, 30, 33, 41, 42, 43, 44, 62, 66, 67, 68, 70, 75, 80, 81, 82, 83, 84, 85, 86, 87, 88, 89, 90, 91, 92, 146, 171}, new int[]{34});
               if (secondType == 146) {
                  alt = 1;
               }
               else if (secondType == 68) {
                  // Two 68 tokens in a row still leave the choice open, so syntactic predicates
                  // decide. SpeculateNested is tried first and wins if it succeeds. In fast mode
                  // the list branch is taken without running SpeculateBi.
                  input.LA(3);
                  if (SpeculateNested()) {
                     alt = 1;
                  }
                  else if (fastMode || SpeculateBi()) {
                     alt = 2;
                  }
                  else {
                     NoViableAltError nestedError = new NoViableAltError("", 22, 4, input);
                     // Before raising, in parse mode 0, the state is restored from the tracker
                     // snapshot one level deeper, undoing whatever the speculation left behind.
                     if ((int)parseMode == 0) RestoreState(ruleTracker.Snapshot(backtracking + 1));
                     RaiseError(nestedError);
                     return result;
                  }
               }
               else if (IsOperandToken(secondType)) {
                  // Any other operand-start token after 68 selects the argument list.
                  alt = 2;
               }
               else {
                  NoViableAltError secondError = new NoViableAltError("", 22, 2, input);
                  CloseExpectation(1, false);
                  RaiseError(secondError);
                  return result;
               }
            }
            else if (IsOperandToken(firstType)) {
               alt = 2;
            }
            else {
               NoViableAltError error = new NoViableAltError("", 22, 0, input);
               CloseExpectation(-1, false);
               RaiseError(error);
               return result;
            }
            switch (alt) {
               case 1:
                  // The query is parsed between BeginNested and EndNested actions, so its nodes
                  // are built inside a separate nested scope.
                  if (backtracking == 0) {
                     ExecuteAction(ParserActionKind.BeginNested, new object[]{"nested"});
                  }
                  PushFollow(DfaStateCil);
                  query = ParseQueryExpression();
                  ExpectSet(-1, DfaStateCil);
                  followStackPointer--;
                  if (failed) return result;
                  if (backtracking == 0) {
                     ExecuteAction(ParserActionKind.EndNested, new object[]{"nested"});
                  }
                  break;
               case 2:
                  PushFollow(DfaStateCim);
                  expressions = ParseArgumentList();
                  ExpectSet(-1, DfaStateCim);
                  followStackPointer--;
                  if (failed) return result;
                  break;
            }
            // The result is assigned only outside speculation. A non-null query takes priority;
            // otherwise the expression list is used.
            if (backtracking == 0) {
               if (query != null) result = query;
               else result = expressions;
            }
         }
         catch (RecognitionError re) {
            ReportError(re);
            Recover(input, re);
         }
      }
      finally {
         if (backtracking == 0 && (int)parseMode == 0) ruleTracker.Release(backtracking);
      }
      // Callers must accept null here, for example when a speculative call is made or when an
      // error is recovered.
      return result;
   }

   /// <summary>
   /// Lists the tokens that can start the argument-list branch. Tokens 68 and 146 are absent
   /// because ParseOperand3 resolves them earlier with extra lookahead.
   /// </summary>
   private static bool IsOperandToken(int tokenType) {
      return tokenType == 6 || tokenType == 12 || (tokenType >= 14 && tokenType <= 17) || tokenType == 27 || tokenType == 30
         || tokenType == 33 || tokenType == 34 || (tokenType >= 41 && tokenType <= 44) || tokenType == 62
         || tokenType == 66 || tokenType == 67 || tokenType == 70 || tokenType == 75
         || (tokenType >= 80 && tokenType <= 92) || tokenType == 171;
   }

   /// <summary>
   /// Matches 61, an optional 44 and then 62, and emits a Unary node. The node's operator text is
   /// built from the literal "is" and the optional token, and the same text is returned.
   /// </summary>
   public string ParseIsPredicate() {
      string operatorText = null;
      IToken notToken = null;
      try {
         try {
            Match(input, 61, DfaStateCin);
            if (failed) return operatorText;
            int alt = 2;
            int tokenType = input.LA(1);
            ExpectTokens(-1, fastMode ? null : new int[]{44}, true);
            if (tokenType == 44) alt = 1;
            else if ((int)parseMode == 0) CloseExpectation(-1, true);
            if (alt == 1) {
               // The optional token is captured before matching so that it can be included in the
               // operator text.
               notToken = input.LT(1);
               Match(input, 44, DfaStateCio);
               if (failed) return operatorText;
            }
            if (backtracking == 0) {
               // When no 44 was present, notToken is null and is passed to FormatText as such. The
               // text is not built while speculating.
               operatorText = SqlParserBase.FormatText("", new object[]{"is", notToken});
            }
            PushFollow(DfaStateCip);
            // The closing token, 62, is matched by ParseNullLiteral2.
            ParseNullLiteral2();
            ExpectSet(-1, DfaStateCip);
            followStackPointer--;
            if (failed) return operatorText;
            if (backtracking == 0) {
               ExecuteAction(ParserActionKind.CreateNode, new object[]{SqlNodeType.Unary, operatorText});
            }
         }
         catch (RecognitionError re) {
            ReportError(re);
            Recover(input, re);
         }
      }
      finally {
         if (backtracking == 0 && (int)parseMode == 0) ruleTracker.Release(backtracking);
      }
      // Returns null while speculating, and also when 61 is missing.
      return operatorText;
   }

   /// <summary>
   /// Matches exactly token 62; a mismatch is reported and recovered by the catch block.
   /// </summary>
   public void ParseNullLiteral2() {
      try {
         try {
            Match(input, 62, DfaStateCiq);
            if (failed) return;
         }
         catch (RecognitionError re) {
            ReportError(re);
            Recover(input, re);
         }
      }
      finally {
         if (backtracking == 0 && (int)parseMode == 0) ruleTracker.Release(backtracking);
      }
   }

   /// <summary>
   /// Recognizes an optional 44, then 63, a lower bound, 52 and an upper bound, and emits a Between
   /// node with the negation flag and both bounds.
   /// </summary>
   public void ParseBetweenPredicate() {
      SqlNode lowerBound = null;
      SqlNode upperBound = null;
      bool negated = false;
      try {
         try {
            int alt = 2;
            int tokenType = input.LA(1);
            ExpectTokens(-1, fastMode ? null : new int[]{44}, true);
            if (tokenType == 44) alt = 1;
            else if ((int)parseMode == 0) CloseExpectation(-1, true);
            if (alt == 1) {
               Match(input, 44, DfaStateCir);
               if (failed) return;
               if (backtracking == 0) negated = true;
            }
            Match(input, 63, DfaStateCis);
            if (failed) return;
            if (backtracking == 0) {
               // Each bound is parsed inside its own BeginNested/EndNested pair, so the bound
               // expressions are built in a separate scope from the enclosing predicate.
               ExecuteAction(ParserActionKind.BeginNested, new object[]{"nested"});
            }
            PushFollow(DfaStateCit);
            lowerBound = ParseExpression2();
            ExpectSet(-1, DfaStateCit);
            followStackPointer--;
            if (failed) return;
            if (backtracking == 0) {
               ExecuteAction(ParserActionKind.EndNested, new object[]{"nested"});
            }
            // This 52 is consumed here, so it never reaches the optional ParseNotCondition check
            // in ParseSearchCondition.
            Match(input, 52, DfaStateCiu);
            if (failed) return;
            if (backtracking == 0) {
               ExecuteAction(ParserActionKind.BeginNested, new object[]{"nested"});
            }
            PushFollow(DfaStateCiv);
            upperBound = ParseExpression2();
            ExpectSet(-1, DfaStateCiv);
            followStackPointer--;
            if (failed) return;
            if (backtracking == 0) {
               ExecuteAction(ParserActionKind.EndNested, new object[]{"nested"});
            }
            if (backtracking == 0) {
               // Both bounds are non-null on this path; every earlier failure returns before
               // reaching this point.
               ExecuteAction(ParserActionKind.CreateNode, new object[]{SqlNodeType.Between, negated, lowerBound, upperBound});
            }
         }
         catch (RecognitionError re) {
            ReportError(re);
            Recover(input, re);
         }
      }
      finally {
         if (backtracking == 0 && (int)parseMode == 0) ruleTracker.Release(backtracking);
      }
   }

   /// <summary>
   /// Recognizes an optional 44, then 64, a pattern, and an optional 65 followed by an escape
   /// expression. It emits a Like node with the flag, the pattern and the escape.
   /// </summary>
   public void ParseLikePredicate() {
      SqlNode pattern = null;
      SqlNode escape = null;
      bool negated = false;
      try {
         try {
            int alt = 2;
            int tokenType = input.LA(1);
            ExpectTokens(-1, fastMode ? null : new int[]{44}, true);
            if (tokenType == 44) alt = 1;
            else if ((int)parseMode == 0) CloseExpectation(-1, true);
            if (alt == 1) {
               Match(input, 44, DfaStateCiw);
               if (failed) return;
               if (backtracking == 0) negated = true;
            }
            Match(input, 64, DfaStateCix);
            if (failed) return;
            if (backtracking == 0) {
               ExecuteAction(ParserActionKind.BeginNested, new object[]{"nested"});
            }
            PushFollow(DfaStateCiy);
            pattern = ParseExpression2();
            ExpectSet(-1, DfaStateCiy);
            followStackPointer--;
            if (failed) return;
            if (backtracking == 0) {
               ExecuteAction(ParserActionKind.EndNested, new object[]{"nested"});
            }
            int escapeAlt = 2;
            int escapeType = input.LA(1);
            // The escape part is optional and is entered only on token 65.
            ExpectTokens(-1, fastMode ? null : new int[]{65}, true);
            if (escapeType == 65) escapeAlt = 1;
            else if ((int)parseMode == 0) CloseExpectation(-1, true);
            if (escapeAlt == 1) {
               Match(input, 65, DfaStateCiz);
               if (failed) return;
               if (backtracking == 0) {
                  ExecuteAction(ParserActionKind.BeginNested, new object[]{"nested"});
               }
               PushFollow(DfaStateCja);
               escape = ParseExpression2();
               ExpectSet(-1, DfaStateCja);
               followStackPointer--;
               if (failed) return;
               if (backtracking == 0) {
                  ExecuteAction(ParserActionKind.EndNested, new object[]{"nested"});
               }
            }
            if (backtracking == 0) {
               // The escape is null when no 65 followed the pattern.
               ExecuteAction(ParserActionKind.CreateNode, new object[]{SqlNodeType.Like, negated, pattern, escape});
            }
         }
         catch (RecognitionError re) {
            ReportError(re);
            Recover(input, re);
         }
      }
      finally {
         if (backtracking == 0 && (int)parseMode == 0) ruleTracker.Release(backtracking);
      }
   }

   /// <summary>
   /// Consumes a single token, 66 or 67, and builds no node. Any other token raises a
   /// mismatched-set error.
   /// </summary>
   public void ParseBooleanLiteral() {
      try {
         try {
            if (input.LA(1) >= 66 && input.LA(1) <= 67) {
               // The bit set passed here is empty, unlike the one in ParseComparison.
               ExpectSet(1, new TokenBitSet(new ulong[0]));
               ConsumeToken();
               ErrorRecovery = false;
               failed = false;
            }
            else {
               MismatchedSetError error = new MismatchedSetError(null, input);
               RaiseError(error);
               return;
            }
         }
         catch (RecognitionError re) {
            ReportError(re);
            Recover(input, re);
         }
      }
      finally {
         if (backtracking == 0 && (int)parseMode == 0) ruleTracker.Release(backtracking);
      }
   }
}
