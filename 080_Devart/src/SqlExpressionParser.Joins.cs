/*
 * Recognizes table references with chained joins, plus several fixed-shape token sequences used
 * around them, working on token type numbers read from cpa. ParseTableReference parses one table
 * through ParseJoinedTable3 and hands it to ParseJoinTail, which builds a join node and recurses
 * for each further join, using ParseJoinType or ParseCrossKeyword for the keywords and
 * ParseTableReference again for the right side. Nodes are built through this.a<SqlNode> and
 * results are assigned only while cnv is 0. After every step base.h is checked, and when it is set
 * the method returns at once, so node rules then give null. Every rule reports a RecognitionError
 * through bid and BaseRecognizer.a, and ends in a finally block that calls cnk.cqj when cnv and
 * cnj are both 0.
 */
using Antlr.Runtime;
using Devart.Data.Expressions;
using Devart.Data.Internal.Parser;

internal partial class SqlExpressionParser : SqlParserBase
{
#region Rules
	/// <summary>
	/// Requires 27 or 30 and consumes it, then tries three optional parts in a fixed order: 71
	/// starts ParseNameChainTail, 100 starts bp, and 68 starts bl. Any part whose start token is
	/// absent is skipped, so the shortest accepted input is the single 27 or 30 token. Nothing is
	/// returned.
	/// </summary>
	public void ParseFromClause()
	{
		try
		{
			// The token is consumed as a set through this.a, then f2 runs and base.g and base.h
			// are cleared, so the later base.h checks start from false.
			if (cpa.LA(1) == 27 || cpa.LA(1) == 30)
			{
				this.a(1, new TokenBitSet(new ulong[] { 17179869186ul, 68719476880ul }));
				f2();
				base.g = false;
				base.h = false;
			}
			else
			{
				// Any other start token is reported as a mismatched-set error, and the rule
				// returns before any optional part is tried; the finally block still runs.
				RecognitionError mismatch = new MismatchedSetError((TokenBitSet)null, cpa);
				this.a(mismatch);
				return;
			}

			// Optional choices share one pattern: the alternative defaults to the skip value and
			// the lookahead is read. this.a gets the expected set unless cnl is set, and when the
			// part is skipped and cnj is 0, this.a(-1, true) is called.
			int nameAlt = 2;
			int nameLa = cpa.LA(1);
			this.a(-1, cnl ? null : new int[] { 71 }, true);
			if (nameLa == 71) nameAlt = 1;
			else if (cnj == 0) this.a(-1, true);
			if (nameAlt == 1)
			{
				((BaseRecognizer)this).a(DfaStateMm);
				// Each sub-rule call is bracketed by BaseRecognizer.a with a DFA state before it,
				// and by this.a(-1, state) plus cnx-- after it; keep the same bracket when adding
				// or moving calls.
				ParseNameChainTail();
				this.a(-1, DfaStateMm);
				cnx--;
				if (base.h) return;
			}

			int secondAlt = 2;
			int secondLa = cpa.LA(1);
			this.a(-1, cnl ? null : new int[] { 34, 100 }, true);
			// Taken when the lookahead is 100 or equals the value this.a returns for the set
			// {100}.
			if (secondLa == this.a(1, new int[] { 100 }) || secondLa == 100) secondAlt = 1;
			else if (cnj == 0) this.a(-1, true);
			if (secondAlt == 1)
			{
				((BaseRecognizer)this).a(DfaStateMn);
				bp();
				this.a(-1, DfaStateMn);
				cnx--;
				if (base.h) return;
			}

			int thirdAlt = 2;
			int thirdLa = cpa.LA(1);
			this.a(-1, cnl ? null : new int[] { 68 }, true);
			if (thirdLa == 68) thirdAlt = 1;
			else if (cnj == 0) this.a(-1, true);
			if (thirdAlt == 1)
			{
				((BaseRecognizer)this).a(DfaStateMo);
				bl();
				this.a(-1, DfaStateMo);
				cnx--;
				if (base.h) return;
			}
		}

		catch (RecognitionError ex)
		{
			// A RecognitionError from any step goes to bid and is then reported with the stream;
			// the method then ends without a result.
			bid(ex);
			((BaseRecognizer)this).a(cpa, ex);
		}

		finally
		{
			// Runs on every exit, including the early returns after base.h, but calls cnk.cqj only
			// when cnv and cnj are both 0.
			if (cnv == 0 && cnj == 0)
				cnk.cqj(cnv);
		}
	}

	/// <summary>
	/// Parses a table source and, when 154 or 155 follows, one trailing clause and then bp. The
	/// returned node is the table source alone, because neither the clause nor bp yields a kept
	/// value. Returns null on error, when a step sets base.h, or when cnv is not 0.
	/// </summary>
	public SqlNode ParseJoinedTable3()
	{
		SqlNode return_value = null;

		SqlNode source = null;

		try
		{
			((BaseRecognizer)this).a(DfaStateMp);
			source = ParseTableSource();
			this.a(-1, DfaStateMp);
			cnx--;
			if (base.h) return return_value;

			int clauseAlt = 2;
			int clauseLa = cpa.LA(1);
			this.a(-1, cnl ? null : new int[] { 154, 155 }, true);
			// The outer check only decides whether a clause is present; the inner switch then
			// picks 154 for ParseParenthesizedList2 or 155 for ParseSecondaryClause.
			if (clauseLa >= 154 && clauseLa <= 155) clauseAlt = 1;
			else if (cnj == 0) this.a(-1, true);
			if (clauseAlt == 1)
			{
				int kindAlt = 2;
				int kindLa = cpa.LA(1);
				this.a(-1, cnl ? null : new int[] { 154, 155 }, true);
				if (kindLa == 154) kindAlt = 1;
				else if (kindLa == 155) kindAlt = 2;
				else
				{
					RecognitionError noViableAlt = new NoViableAltError("", 137, 0, cpa);
					this.a(-1, false);
					this.a(noViableAlt);
					return return_value;
				}
				switch (kindAlt)
				{
				case 1:
					bof(cpa, 154, DfaStateMq);
					if (base.h) return return_value;
					((BaseRecognizer)this).a(DfaStateMr);
					ParseParenthesizedList2();
					this.a(-1, DfaStateMr);
					cnx--;
					if (base.h) return return_value;
					break;
				case 2:
					bof(cpa, 155, DfaStateMs);
					if (base.h) return return_value;
					((BaseRecognizer)this).a(DfaStateMt);
					ParseSecondaryClause();
					this.a(-1, DfaStateMt);
					cnx--;
					if (base.h) return return_value;
					break;
				}
				((BaseRecognizer)this).a(DfaStateMu);
				// bp runs after either clause form, but only when a clause was present.
				bp();
				this.a(-1, DfaStateMu);
				cnx--;
				if (base.h) return return_value;
			}
			// When cnv is not 0 the input is still consumed, but null is returned.
			if (cnv == 0) return_value = source;
		}

		catch (RecognitionError ex)
		{
			bid(ex);
			((BaseRecognizer)this).a(cpa, ex);
		}

		finally
		{
			if (cnv == 0 && cnj == 0)
				cnk.cqj(cnv);
		}
		return return_value;
	}

	/// <summary>
	/// Parses one join applied to left and returns the join node. Alternative 1, on 157 or
	/// 160..163, reads a join type, a right-hand table reference, a required 73 token, a condition
	/// and an optional 154/155 clause. Alternative 2, on 95 or 156, is a cross join with no
	/// condition. Returns null on error, when a step sets base.h, or when cnv is not 0.
	/// </summary>
	public SqlNode ParseJoinTail(SqlNode left)
	{
		SqlNode return_value = null;

		string joinType = null;
		SqlNode right = null;
		SqlNode condition = null;
		SqlNode joined = null;

		try
		{
			int joinAlt = 2;
			int joinLa = cpa.LA(1);
			this.a(-1, cnl ? null : new int[] { 95, 156, 157, 160, 161, 162, 163 }, true);
			// 157 alone selects alternative 1, because ParseJoinType accepts it with no type
			// keyword and reports "inner".
			if (joinLa == 157 || joinLa >= 160 && joinLa <= 163) joinAlt = 1;
			else if (joinLa == 95 || joinLa == 156) joinAlt = 2;
			else
			{
				RecognitionError noViableAlt = new NoViableAltError("", 141, 0, cpa);
				this.a(-1, false);
				this.a(noViableAlt);
				return return_value;
			}
			switch (joinAlt)
			{
			case 1:
				((BaseRecognizer)this).a(DfaStateMv);
				joinType = ParseJoinType();
				this.a(-1, DfaStateMv);
				cnx--;
				if (base.h) return return_value;
				((BaseRecognizer)this).a(DfaStateMw);
				// ParseTableReference itself takes a join tail when a join start token follows, so
				// joins written before the 73 token nest into the right operand instead of
				// chaining onto left.
				right = ParseTableReference();
				this.a(-1, DfaStateMw);
				cnx--;
				if (base.h) return return_value;
				// The 73 token is required here; if bof sets base.h, the rule returns null and no
				// node is built.
				bof(cpa, 73, DfaStateMx);
				if (base.h) return return_value;
				((BaseRecognizer)this).a(DfaStateMy);
				condition = ParseComparisonExpression();
				this.a(-1, DfaStateMy);
				cnx--;
				if (base.h) return return_value;

				// The default of 3 means neither optional clause is present; a clause that is
				// present is parsed, but its content is not added to the join node.
				int clauseAlt = 3;
				int clauseLa = cpa.LA(1);
				this.a(-1, cnl ? null : new int[] { 154, 155 }, true);
				if (clauseLa == 154) clauseAlt = 1;
				else if (clauseLa == 155) clauseAlt = 2;
				else if (cnj == 0) this.a(-1, true);
				switch (clauseAlt)
				{
				case 1:
					bof(cpa, 154, DfaStateMz);
					if (base.h) return return_value;
					((BaseRecognizer)this).a(DfaStateM0);
					ParseParenthesizedList2();
					this.a(-1, DfaStateM0);
					cnx--;
					if (base.h) return return_value;
					break;
				case 2:
					bof(cpa, 155, DfaStateM1);
					if (base.h) return return_value;
					((BaseRecognizer)this).a(DfaStateM2);
					ParseSecondaryClause();
					this.a(-1, DfaStateM2);
					cnx--;
					if (base.h) return return_value;
					break;
				}
				if (cnv == 0)
				{
					// The arguments are the clause kind, the type string, both sides and the
					// condition, in that order. Example: left T1 joined to T2 after a 161 keyword
					// gives (JoinClause, lowercased 161 token text, T1, T2, condition).
					joined = this.a<SqlNode>(Devart.Data.Internal.Parser.f.Clause, new object[] { StmtClauseType.JoinClause, joinType, left, right, condition });
				}

				int tailAlt = 2;
				int tailLa = cpa.LA(1);
				this.a(-1, cnl ? null : new int[] { 95, 156, 157, 160, 161, 162, 163 }, true);
				// This set matches the one ParseJoinTail starts with, so the recursion chains any
				// number of joins left-deep: each new clause takes the previous joined node as its
				// left side (left).
				if (tailLa == 95 || (tailLa >= 156 && tailLa <= 157 || tailLa >= 160 && tailLa <= 163)) tailAlt = 1;
				else if (cnj == 0) this.a(-1, true);
				if (tailAlt == 1)
				{
					((BaseRecognizer)this).a(DfaStateM3);
					// The recursive result replaces joined, so the outermost call returns the last
					// join built, and its chain of left sides leads back to the original left.
					joined = ParseJoinTail(joined);
					this.a(-1, DfaStateM3);
					cnx--;
					if (base.h) return return_value;
				}
				break;
			case 2:
				((BaseRecognizer)this).a(DfaStateM4);
				// ParseCrossKeyword accepts 156 followed by 157, or a single 95.
				ParseCrossKeyword();
				this.a(-1, DfaStateM4);
				cnx--;
				if (base.h) return return_value;
				((BaseRecognizer)this).a(DfaStateM5);
				// A join start token after the right table is consumed inside ParseTableReference,
				// so the cross alternative has no chaining recursion of its own.
				right = ParseTableReference();
				this.a(-1, DfaStateM5);
				cnx--;
				if (base.h) return return_value;
				if (cnv == 0)
				{
					// A cross join gets the fixed type "cross" and only four arguments, with no
					// condition.
					joined = this.a<SqlNode>(Devart.Data.Internal.Parser.f.Clause, new object[] { StmtClauseType.JoinClause, "cross", left, right });
				}
				break;
			}
			if (cnv == 0) return_value = joined;
		}

		catch (RecognitionError ex)
		{
			bid(ex);
			((BaseRecognizer)this).a(cpa, ex);
		}

		finally
		{
			if (cnv == 0 && cnj == 0)
				cnk.cqj(cnv);
		}
		return return_value;
	}

	/// <summary>
	/// Parses a table with ParseJoinedTable3 and, if a join start token follows, passes it to
	/// ParseJoinTail as the left side, returning the whole chain. Example: T1 followed by two joins
	/// returns the second join node, whose left is the first join node, whose left is T1.
	/// </summary>
	public SqlNode ParseTableReference()
	{
		SqlNode return_value = null;

		SqlNode table = null;

		try
		{
			((BaseRecognizer)this).a(DfaStateM6);
			table = ParseJoinedTable3();
			this.a(-1, DfaStateM6);
			cnx--;
			if (base.h) return return_value;

			int tailAlt = 2;
			int tailLa = cpa.LA(1);
			this.a(-1, cnl ? null : new int[] { 95, 156, 157, 160, 161, 162, 163 }, true);
			if (tailLa == 95 || (tailLa >= 156 && tailLa <= 157 || tailLa >= 160 && tailLa <= 163)) tailAlt = 1;
			else if (cnj == 0) this.a(-1, true);
			if (tailAlt == 1)
			{
				((BaseRecognizer)this).a(DfaStateM7);
				table = ParseJoinTail(table);
				this.a(-1, DfaStateM7);
				cnx--;
				if (base.h) return return_value;
			}
			if (cnv == 0) return_value = table;
		}

		catch (RecognitionError ex)
		{
			bid(ex);
			((BaseRecognizer)this).a(cpa, ex);
		}

		finally
		{
			if (cnv == 0 && cnj == 0)
				cnk.cqj(cnv);
		}
		return return_value;
	}

	/// <summary>
	/// Consumes 156 157, or a single 95, and builds nothing; ParseJoinTail supplies the "cross"
	/// type itself. Any other start token raises a no-viable-alternative error and returns.
	/// </summary>
	public void ParseCrossKeyword()
	{
		try
		{
			int crossAlt = 2;
			int crossLa = cpa.LA(1);
			this.a(-1, cnl ? null : new int[] { 95, 156 }, true);
			if (crossLa == 156) crossAlt = 1;
			else if (crossLa == 95) crossAlt = 2;
			else
			{
				RecognitionError noViableAlt = new NoViableAltError("", 143, 0, cpa);
				this.a(-1, false);
				this.a(noViableAlt);
				return;
			}
			switch (crossAlt)
			{
			case 1:
				bof(cpa, 156, DfaStateM8);
				if (base.h) return;
				bof(cpa, 157, DfaStateM9);
				if (base.h) return;
				break;
			case 2:
				bof(cpa, 95, DfaStateNa);
				if (base.h) return;
				break;
			}
		}

		catch (RecognitionError ex)
		{
			bid(ex);
			((BaseRecognizer)this).a(cpa, ex);
		}

		finally
		{
			if (cnv == 0 && cnj == 0)
				cnk.cqj(cnv);
		}
	}

	/// <summary>
	/// Accepts 156 or 158 as a set for the first token, in the same way as ParseFromClause, then
	/// requires 159. No node is built.
	/// </summary>
	public void ParseLockHint()
	{
		try
		{
			if (cpa.LA(1) == 156 || cpa.LA(1) == 158)
			{
				this.a(1, new TokenBitSet(new ulong[] { 0ul, 0ul, 2147483648ul }));
				f2();
				base.g = false;
				base.h = false;
			}
			else
			{
				RecognitionError mismatch = new MismatchedSetError((TokenBitSet)null, cpa);
				this.a(mismatch);
				return;
			}
			bof(cpa, 159, DfaStateNc);
			if (base.h) return;
		}

		catch (RecognitionError ex)
		{
			bid(ex);
			((BaseRecognizer)this).a(cpa, ex);
		}

		finally
		{
			if (cnv == 0 && cnj == 0)
				cnk.cqj(cnv);
		}
	}

	/// <summary>
	/// Returns the join type as the lowercased text of the keyword token, or "inner" when no
	/// 160..163 keyword is present. A 157 token is required at the end. An optional 158 may follow
	/// 161..163, and an optional 164..167 token, consumed by ParseSortDirection, may follow either
	/// keyword form; neither changes the returned text.
	/// </summary>
	public string ParseJoinType()
	{
		string return_value = null;

		IToken typeToken = null;

		try
		{
			int typeAlt = 2;
			int typeLa = cpa.LA(1);
			this.a(-1, cnl ? null : new int[] { 160, 161, 162, 163 }, true);
			if (typeLa >= 160 && typeLa <= 163) typeAlt = 1;
			else if (cnj == 0) this.a(-1, true);
			if (typeAlt == 1)
			{
				int kindAlt = 2;
				int kindLa = cpa.LA(1);
				this.a(-1, cnl ? null : new int[] { 160, 161, 162, 163 }, true);
				if (kindLa == 160) kindAlt = 1;
				else if (kindLa >= 161 && kindLa <= 163) kindAlt = 2;
				else
				{
					RecognitionError noViableAlt = new NoViableAltError("", 146, 0, cpa);
					this.a(-1, false);
					this.a(noViableAlt);
					return return_value;
				}
				switch (kindAlt)
				{
				case 1:
					// typeToken is taken from cpa.bg4(1) before bof consumes the 160 token; the
					// text conversion at the end relies on it.
					typeToken = cpa.bg4(1);
					bof(cpa, 160, DfaStateNd);
					if (base.h) return return_value;
					break;
				case 2:
					int sideAlt = 3;
					this.a(-1, cnl ? null : new int[] { 161, 162, 163 }, true);
					switch (cpa.LA(1))
					{
					case 161:
						sideAlt = 1;
						break;
					case 162:
						sideAlt = 2;
						break;
					case 163:
						sideAlt = 3;
						break;
					default:
						RecognitionError noViableSide = new NoViableAltError("", 144, 0, cpa);
						this.a(-1, false);
						this.a(noViableSide);
						return return_value;
					}
					switch (sideAlt)
					{
					case 1:
						typeToken = cpa.bg4(1);
						bof(cpa, 161, DfaStateNe);
						if (base.h) return return_value;
						break;
					case 2:
						typeToken = cpa.bg4(1);
						bof(cpa, 162, DfaStateNf);
						if (base.h) return return_value;
						break;
					case 3:
						typeToken = cpa.bg4(1);
						bof(cpa, 163, DfaStateNg);
						if (base.h) return return_value;
						break;
					}

					// 158 is optional only after 161..163. After 160, a 158 is left for the hint
					// check and then for the required 157 check.
					int outerAlt = 2;
					int outerLa = cpa.LA(1);
					this.a(-1, cnl ? null : new int[] { 158 }, true);
					if (outerLa == 158) outerAlt = 1;
					else if (cnj == 0) this.a(-1, true);
					if (outerAlt == 1)
					{
						bof(cpa, 158, DfaStateNh);
						if (base.h) return return_value;
					}
					break;
				}

				// A 164..167 token is accepted only after a type keyword, because this check sits
				// inside the keyword branch.
				int hintAlt = 2;
				int hintLa = cpa.LA(1);
				this.a(-1, cnl ? null : new int[] { 164, 165, 166, 167 }, true);
				if (hintLa >= 164 && hintLa <= 167) hintAlt = 1;
				else if (cnj == 0) this.a(-1, true);
				if (hintAlt == 1)
				{
					((BaseRecognizer)this).a(DfaStateNi);
					ParseSortDirection();
					this.a(-1, DfaStateNi);
					cnx--;
					if (base.h) return return_value;
				}
			}
			// Both paths end here, so 157 alone is accepted with no type keyword.
			bof(cpa, 157, DfaStateNj);
			if (base.h) return return_value;
			if (cnv == 0)
			{
				// A null typeToken and a token that is not a SqlToken both give "inner". Example:
				// a 162 token with text ABC yields "abc".
				SqlToken token = typeToken as SqlToken;
				if (token != null) return_value = token.Text.ToLowerInvariant();
				else return_value = "inner";
			}
		}

		catch (RecognitionError ex)
		{
			bid(ex);
			((BaseRecognizer)this).a(cpa, ex);
		}

		finally
		{
			if (cnv == 0 && cnj == 0)
				cnk.cqj(cnv);
		}
		return return_value;
	}

	/// <summary>
	/// Consumes one token in 164..167 as a set and then clears base.g and base.h; any other token
	/// is a mismatched-set error.
	/// </summary>
	public void ParseSortDirection()
	{
		try
		{
			if (cpa.LA(1) >= 164 && cpa.LA(1) <= 167)
			{
				this.a(1, new TokenBitSet(new ulong[0]));
				f2();
				base.g = false;
				base.h = false;
			}
			else
			{
				RecognitionError mismatch = new MismatchedSetError((TokenBitSet)null, cpa);
				this.a(mismatch);
				return;
			}
		}

		catch (RecognitionError ex)
		{
			bid(ex);
			((BaseRecognizer)this).a(cpa, ex);
		}

		finally
		{
			if (cnv == 0 && cnj == 0)
				cnk.cqj(cnv);
		}
	}

	/// <summary>
	/// Matches the fixed sequence 68 34 168 34 60 68 34, then zero or more 95 34 pairs, then 69 69.
	/// Example: with one extra pair the rule consumes 7 + 2 + 2 = 11 tokens. Nothing is returned,
	/// so callers learn only whether the input matched.
	/// </summary>
	public void ParseParenthesizedList2()
	{
		try
		{
			bof(cpa, 68, DfaStateNl);
			if (base.h) return;
			bof(cpa, 34, DfaStateNm);
			if (base.h) return;
			bof(cpa, 168, DfaStateNn);
			if (base.h) return;
			bof(cpa, 34, DfaStateNo);
			if (base.h) return;
			bof(cpa, 60, DfaStateNp);
			if (base.h) return;
			bof(cpa, 68, DfaStateNq);
			if (base.h) return;
			bof(cpa, 34, DfaStateNr);
			if (base.h) return;
			// Each pass needs a 95 lookahead; the first other token ends the loop and must be the
			// closing 69.
			while (true)
			{
				int itemAlt = 2;
				int itemLa = cpa.LA(1);
				this.a(-1, cnl ? null : new int[] { 95 }, true);
				if (itemLa == 95) itemAlt = 1;
				else if (cnj == 0) this.a(-1, true);
				if (itemAlt != 1) break;
				bof(cpa, 95, DfaStateNs);
				if (base.h) return;
				bof(cpa, 34, DfaStateNt);
				if (base.h) return;
			}
			bof(cpa, 69, DfaStateNu);
			if (base.h) return;
			bof(cpa, 69, DfaStateNv);
			if (base.h) return;
		}

		catch (RecognitionError ex)
		{
			bid(ex);
			((BaseRecognizer)this).a(cpa, ex);
		}

		finally
		{
			if (cnv == 0 && cnj == 0)
				cnk.cqj(cnv);
		}
	}

	/// <summary>
	/// Shares the first six tokens of ParseParenthesizedList2 (68 34 168 34 60 68), but in place of
	/// the 34 list it makes one call to bj before the same two 69 tokens. Callers choose between
	/// the two rules by 154 or 155, not by what follows.
	/// </summary>
	public void ParseSecondaryClause()
	{
		try
		{
			bof(cpa, 68, DfaStateNw);
			if (base.h) return;
			bof(cpa, 34, DfaStateNx);
			if (base.h) return;
			bof(cpa, 168, DfaStateNy);
			if (base.h) return;
			bof(cpa, 34, DfaStateNz);
			if (base.h) return;
			bof(cpa, 60, DfaStateN0);
			if (base.h) return;
			bof(cpa, 68, DfaStateN1);
			if (base.h) return;
			((BaseRecognizer)this).a(DfaStateN2);
			bj();
			this.a(-1, DfaStateN2);
			cnx--;
			if (base.h) return;
			bof(cpa, 69, DfaStateN3);
			if (base.h) return;
			bof(cpa, 69, DfaStateN4);
			if (base.h) return;
		}

		catch (RecognitionError ex)
		{
			bid(ex);
			((BaseRecognizer)this).a(cpa, ex);
		}

		finally
		{
			if (cnv == 0 && cnj == 0)
				cnk.cqj(cnv);
		}
	}

	/// <summary>
	/// Matches 169, an optional 170, then 68, an expression, an optional 172 and 69, then an
	/// optional group of 173 68 expression 69. Each optional token is tested only at its own
	/// position; for example, 170 after the 68 is not taken by this rule.
	/// </summary>
	public void ParseColumnDefinition()
	{
		try
		{
			bof(cpa, 169, DfaStateN5);
			if (base.h) return;

			int firstAlt = 2;
			int firstLa = cpa.LA(1);
			this.a(-1, cnl ? null : new int[] { 170 }, true);
			if (firstLa == 170) firstAlt = 1;
			else if (cnj == 0) this.a(-1, true);
			if (firstAlt == 1)
			{
				bof(cpa, 170, DfaStateN6);
				if (base.h) return;
			}
			bof(cpa, 68, DfaStateN7);
			if (base.h) return;
			((BaseRecognizer)this).a(DfaStateN8);
			ParseExpression2();
			this.a(-1, DfaStateN8);
			cnx--;
			if (base.h) return;

			int secondAlt = 2;
			int secondLa = cpa.LA(1);
			this.a(-1, cnl ? null : new int[] { 172 }, true);
			if (secondLa == 172) secondAlt = 1;
			else if (cnj == 0) this.a(-1, true);
			if (secondAlt == 1)
			{
				bof(cpa, 172, DfaStateN9);
				if (base.h) return;
			}
			bof(cpa, 69, DfaStateOa);
			if (base.h) return;

			int thirdAlt = 2;
			int thirdLa = cpa.LA(1);
			this.a(-1, cnl ? null : new int[] { 173 }, true);
			if (thirdLa == 173) thirdAlt = 1;
			else if (cnj == 0) this.a(-1, true);
			if (thirdAlt == 1)
			{
				bof(cpa, 173, DfaStateOb);
				if (base.h) return;
				bof(cpa, 68, DfaStateOc);
				if (base.h) return;
				((BaseRecognizer)this).a(DfaStateOd);
				ParseExpression2();
				this.a(-1, DfaStateOd);
				cnx--;
				if (base.h) return;
				bof(cpa, 69, DfaStateOe);
				if (base.h) return;
			}
		}

		catch (RecognitionError ex)
		{
			bid(ex);
			((BaseRecognizer)this).a(cpa, ex);
		}

		finally
		{
			if (cnv == 0 && cnj == 0)
				cnk.cqj(cnv);
		}
	}

	/// <summary>
	/// Chooses by one token of lookahead: 174 leads to ParseExpressionList, 68 to an inner part
	/// closed by 69, and 180..197 straight to dm.
	/// </summary>
	public void ParseSelectItem()
	{
		try
		{
			int itemAlt = 3;
			this.a(-1, cnl ? null : new int[] { 68, 174, 180, 181, 182, 183, 184, 185, 186, 187, 188, 189, 190, 191, 192, 193, 194, 195, 196, 197 }, true);
			switch (cpa.LA(1))
			{
			case 174:
				itemAlt = 1;
				break;
			case 68:
				itemAlt = 2;
				break;
			case 180:
			case 181:
			case 182:
			case 183:
			case 184:
			case 185:
			case 186:
			case 187:
			case 188:
			case 189:
			case 190:
			case 191:
			case 192:
			case 193:
			case 194:
			case 195:
			case 196:
			case 197:
				itemAlt = 3;
				break;
			default:
				RecognitionError noViableAlt = new NoViableAltError("", 154, 0, cpa);
				this.a(-1, false);
				this.a(noViableAlt);
				return;
			}
			switch (itemAlt)
			{
			case 1:
				bof(cpa, 174, DfaStateOf);
				if (base.h) return;
				((BaseRecognizer)this).a(DfaStateOg);
				ParseExpressionList();
				this.a(-1, DfaStateOg);
				cnx--;
				if (base.h) return;
				break;
			case 2:
				bof(cpa, 68, DfaStateOh);
				if (base.h) return;
				int innerAlt = 2;
				int innerLa = cpa.LA(1);
				// Inside the 68 form, the inner part is either dm on 180..197 or the single token
				// 175; anything else is a no-viable-alternative error.
				this.a(-1, cnl ? null : new int[] { 175, 180, 181, 182, 183, 184, 185, 186, 187, 188, 189, 190, 191, 192, 193, 194, 195, 196, 197 }, true);
				if (innerLa >= 180 && innerLa <= 197) innerAlt = 1;
				else if (innerLa == 175) innerAlt = 2;
				else
				{
					RecognitionError noViableInner = new NoViableAltError("", 153, 0, cpa);
					this.a(-1, false);
					this.a(noViableInner);
					return;
				}
				switch (innerAlt)
				{
				case 1:
					((BaseRecognizer)this).a(DfaStateOi);
					dm();
					this.a(-1, DfaStateOi);
					cnx--;
					if (base.h) return;
					break;
				case 2:
					bof(cpa, 175, DfaStateOj);
					if (base.h) return;
					break;
				}
				bof(cpa, 69, DfaStateOk);
				if (base.h) return;
				break;
			case 3:
				((BaseRecognizer)this).a(DfaStateOl);
				dm();
				this.a(-1, DfaStateOl);
				cnx--;
				if (base.h) return;
				break;
			}
		}

		catch (RecognitionError ex)
		{
			bid(ex);
			((BaseRecognizer)this).a(cpa, ex);
		}

		finally
		{
			if (cnv == 0 && cnj == 0)
				cnk.cqj(cnv);
		}
	}

	/// <summary>
	/// Matches 68, one operand, any number of 95-separated operands, then 69. Example: 68 A 95 B 95
	/// C 69 parses three operands in two loop passes. An empty 68 69 is not accepted, because the
	/// first operand is required.
	/// </summary>
	public void ParseExpressionList()
	{
		try
		{
			bof(cpa, 68, DfaStateOm);
			if (base.h) return;
			((BaseRecognizer)this).a(DfaStateOn);
			ParseOperand();
			this.a(-1, DfaStateOn);
			cnx--;
			if (base.h) return;
			while (true)
			{
				int itemAlt = 2;
				int itemLa = cpa.LA(1);
				this.a(-1, cnl ? null : new int[] { 95 }, true);
				if (itemLa == 95) itemAlt = 1;
				else if (cnj == 0) this.a(-1, true);
				if (itemAlt != 1) break;
				bof(cpa, 95, DfaStateOo);
				if (base.h) return;
				((BaseRecognizer)this).a(DfaStateOp);
				ParseOperand();
				this.a(-1, DfaStateOp);
				cnx--;
				if (base.h) return;
			}
			bof(cpa, 69, DfaStateOq);
			if (base.h) return;
		}

		catch (RecognitionError ex)
		{
			bid(ex);
			((BaseRecognizer)this).a(cpa, ex);
		}

		finally
		{
			if (cnv == 0 && cnj == 0)
				cnk.cqj(cnv);
		}
	}

	/// <summary>
	/// Accepts an optional 176 prefix and then one operand form. 178, 175 and 179 are each consumed
	/// as a single token, 180..197 go to dn, and 177 needs a second token to decide.
	/// </summary>
	public void ParseOperand()
	{
		try
		{
			int prefixAlt = 2;
			int prefixLa = cpa.LA(1);
			this.a(-1, cnl ? null : new int[] { 176 }, true);
			if (prefixLa == 176) prefixAlt = 1;
			else if (cnj == 0) this.a(-1, true);
			if (prefixAlt == 1)
			{
				bof(cpa, 176, DfaStateOr);
				if (base.h) return;
			}

			int operandAlt = 6;
			this.a(-1, cnl ? null : new int[] { 175, 177, 178, 179, 180, 181, 182, 183, 184, 185, 186, 187, 188, 189, 190, 191, 192, 193, 194, 195, 196, 197 }, true);
			switch (cpa.LA(1))
			{
			case 177:
				// This is the only decision in these rules that reads LA(2), and the this.a calls
				// that go with it pass 1 instead of -1.
				int nextLa = cpa.LA(2);
				this.a(1, cnl ? null : new int[] { 45, 68 }, true);
				// 177 followed by 45 leads to ParseComparisonExpression, and 177 followed by 68
				// leads to bh; any other second token is an error.
				if (nextLa == 45) operandAlt = 2;
				else if (nextLa == 68) operandAlt = 1;
				else
				{
					RecognitionError noViableNext = new NoViableAltError("", 157, 1, cpa);
					this.a(1, false);
					this.a(noViableNext);
					return;
				}
				break;
			case 178:
				operandAlt = 3;
				break;
			case 175:
				operandAlt = 4;
				break;
			case 179:
				operandAlt = 5;
				break;
			case 180:
			case 181:
			case 182:
			case 183:
			case 184:
			case 185:
			case 186:
			case 187:
			case 188:
			case 189:
			case 190:
			case 191:
			case 192:
			case 193:
			case 194:
			case 195:
			case 196:
			case 197:
				operandAlt = 6;
				break;
			default:
				RecognitionError noViableAlt = new NoViableAltError("", 157, 0, cpa);
				this.a(-1, false);
				this.a(noViableAlt);
				return;
			}
			// In both 177 forms, 177 is consumed first, and in form 2 the 45 is consumed before
			// the comparison.
			switch (operandAlt)
			{
			case 1:
				bof(cpa, 177, DfaStateOs);
				if (base.h) return;
				((BaseRecognizer)this).a(DfaStateOt);
				bh();
				this.a(-1, DfaStateOt);
				cnx--;
				if (base.h) return;
				break;
			case 2:
				bof(cpa, 177, DfaStateOu);
				if (base.h) return;
				bof(cpa, 45, DfaStateOv);
				if (base.h) return;
				((BaseRecognizer)this).a(DfaStateOw);
				ParseComparisonExpression();
				this.a(-1, DfaStateOw);
				cnx--;
				if (base.h) return;
				break;
			case 3:
				bof(cpa, 178, DfaStateOx);
				if (base.h) return;
				break;
			case 4:
				bof(cpa, 175, DfaStateOy);
				if (base.h) return;
				break;
			case 5:
				bof(cpa, 179, DfaStateOz);
				if (base.h) return;
				break;
			case 6:
				((BaseRecognizer)this).a(DfaStateO0);
				dn();
				this.a(-1, DfaStateO0);
				cnx--;
				if (base.h) return;
				break;
			}
		}

		catch (RecognitionError ex)
		{
			bid(ex);
			((BaseRecognizer)this).a(cpa, ex);
		}

		finally
		{
			if (cnv == 0 && cnj == 0)
				cnk.cqj(cnv);
		}
	}

#endregion

}
