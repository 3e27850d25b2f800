/*
 * Decides which grammar rule parses the next value, expression or condition by reading token types
 * ahead, then runs exactly one sub-rule. ParseExpression and ParseCondition each dispatch to
 * ParseValueExpression or to a parenthesized nested rule, and the nested and parenthesized rules
 * call bof with token type 68 before their inner rule and 69 after it. Each method brackets a
 * sub-rule call with a this.a pair and a cnx decrement, and stops as soon as base.h is set. A node
 * is produced or an action fired only when cnv is 0. RecognitionError is caught, passed to bid and
 * this.a(cpa, error), and not rethrown. The finally block calls cnk.cqj whenever cnv and cnj are
 * both 0.
 */
using Antlr.Runtime;
using Devart.Data.Expressions;

internal partial class SqlExpressionParser : Devart.Data.Internal.Parser.SqlParserBase
{
	/// <summary>
	/// Action codes cast from plain integers. BeginNestedScopeAction and EndNestedScopeAction are
	/// used as a pair with the same "nested" argument. NodeResultAction receives a parsed operand.
	/// QueryNodeAction's generic call yields the node that ParseParenthesizedNode returns.
	/// </summary>
	private const Devart.Data.Internal.Parser.f BeginNestedScopeAction = (Devart.Data.Internal.Parser.f)4;
	private const Devart.Data.Internal.Parser.f EndNestedScopeAction = (Devart.Data.Internal.Parser.f)5;
	private const Devart.Data.Internal.Parser.f NodeResultAction = (Devart.Data.Internal.Parser.f)6;
	private const Devart.Data.Internal.Parser.f QueryNodeAction = (Devart.Data.Internal.Parser.f)12;

	/// <summary>
	/// Picks ParseValue (alt 1) or ParseTerm (alt 2) and returns that sub-rule's node. Every
	/// no-viable-alternative path raises a NoViableAltError with decision 27 through this.a(error)
	/// and returns null. Each failure site passes its own third argument (0, 2, 4, 5, 6, 7 or 8),
	/// so the errors show where the choice broke down.
	/// </summary>
	public SqlNode ParseValueExpression()
	{
		SqlNode result = null;
		SqlNode value = null;
		try
		{
			try
			{
				// Every path through the switch below that does not return sets alt explicitly, so
				// this default never decides on its own.
				int alt = 2;
				this.a(-1, cnl ? null : new int[] { 6, 12, 14, 15, 16, 17, 27, 30, 33, 34, 62, 66, 67, 75, 80, 81, 82, 83, 84, 85, 86, 87, 88, 89, 90, 91, 92, 171 }, true);
				// Token 34 is passed separately from the other accepted types because the first
				// token alone cannot settle the choice when it is 34.
				int firstToken = this.a(1, new int[] { 6, 12, 14, 15, 16, 17, 27, 30, 33, 62, 66, 67, 75, 80, 81, 82, 83, 84, 85, 86, 87, 88, 89, 90, 91, 92, 171 }, new int[] { 34 });
				// For example, first token 75 selects ParseValue and 6 selects ParseTerm. Token
				// sequence 34, 68, 146 goes to ParseTerm, while 34, 68, 6 goes to ParseValue.
				switch (firstToken)
				{
					case 75:
					case 80: case 81: case 82: case 83: case 84: case 85: case 86:
					case 87: case 88: case 89: case 90: case 91: case 92:
					case 171:
						alt = 1;
						break;
					case 6: case 12: case 14: case 15: case 16: case 17: case 27:
					case 30: case 33: case 62: case 66: case 67:
						alt = 2;
						break;
					// After 34, second tokens 71 and 68 need deeper lookahead, and the long list
					// further down goes straight to ParseTerm.
					case 34:
						this.a(1, cnl ? null : new int[] { 6, 10, 15, 17, 34, 42, 43, 44, 45, 46, 47, 48, 49, 50, 51, 52, 53, 54, 55, 56, 60, 61, 63, 64, 65, 68, 69, 71, 73, 76, 77, 78, 79, 93, 95, 96, 97, 100, 102, 146, 148, 149, 150, 151, 152, 153, 154, 155, 156, 157, 160, 161, 162, 163, 168, 172, 174, 175, 176, 177, 178, 179, 180, 181, 182, 183, 184, 185, 186, 187, 188, 189, 190, 191, 192, 193, 194, 195, 196, 197, 198, 199, 202, 203, 204, 205, 219, 243, 255 }, true);
						int secondToken = this.a(2, new int[] { -1, 6, 10, 15, 17, 42, 43, 44, 45, 46, 47, 48, 49, 50, 51, 52, 53, 54, 55, 56, 60, 61, 63, 64, 65, 68, 69, 71, 73, 76, 77, 78, 79, 93, 95, 96, 97, 100, 102, 146, 148, 149, 150, 151, 152, 153, 154, 155, 156, 157, 160, 161, 162, 163, 168, 172, 174, 175, 176, 177, 178, 179, 180, 181, 182, 183, 184, 185, 186, 187, 188, 189, 190, 191, 192, 193, 194, 195, 196, 197, 198, 199, 202, 203, 204, 205, 219, 243, 255 }, new int[] { 34 });
						switch (secondToken)
						{
							case 71:
								// The third token type is read through cpa.LA(3) before this.a(2,
								// …) runs and is then compared with this.a(3, new int[0]). A
								// mismatch reports state 4 after this.a(2, false).
								int thirdToken = cpa.LA(3);
								this.a(2, cnl ? null : new int[] { 34 }, true);
								if (thirdToken != this.a(3, new int[0]))
								{
									RecognitionError error = new NoViableAltError("", 27, 4, cpa);
									this.a(2, false);
									this.a(error);
									return result;
								}
								this.a(3, cnl ? null : new int[] { 6, 10, 15, 17, 34, 42, 43, 44, 45, 46, 47, 48, 49, 50, 51, 52, 53, 54, 55, 56, 60, 61, 63, 64, 65, 68, 69, 71, 73, 76, 77, 78, 79, 93, 95, 96, 97, 100, 102, 146, 148, 149, 150, 151, 152, 153, 154, 155, 156, 157, 160, 161, 162, 163, 168, 172, 174, 175, 176, 177, 178, 179, 180, 181, 182, 183, 184, 185, 186, 187, 188, 189, 190, 191, 192, 193, 194, 195, 196, 197, 198, 199, 202, 203, 204, 205, 219, 243, 255 }, true);
								int fourthToken = this.a(4, new int[] { -1, 6, 10, 15, 17, 42, 43, 44, 45, 46, 47, 48, 49, 50, 51, 52, 53, 54, 55, 56, 60, 61, 63, 64, 65, 68, 69, 71, 73, 76, 77, 78, 79, 93, 95, 96, 97, 100, 102, 146, 148, 149, 150, 151, 152, 153, 154, 155, 156, 157, 160, 161, 162, 163, 168, 172, 174, 175, 176, 177, 178, 179, 180, 181, 182, 183, 184, 185, 186, 187, 188, 189, 190, 191, 192, 193, 194, 195, 196, 197, 198, 199, 202, 203, 204, 205, 219, 243, 255 }, new int[] { 34 });
								// For the fourth token, 71 selects ParseValue, 68 needs
								// speculation and the listed types select ParseTerm. For example,
								// 34, 71, x, 71 takes alt 1.
								switch (fourthToken)
								{
									case 71:
										alt = 1;
										break;
									// SpeculateAi is tried first, so when both speculations could
									// succeed, ParseValue wins. When cnl is set, alt 2 is taken
									// without calling SpeculateAl because of the short-circuit.
									case 68:
										cpa.LA(5);
										if (SpeculateAi())
										{
											alt = 1;
										}
										else if (cnl || SpeculateAl())
										{
											alt = 2;
										}
										else
										{
											RecognitionError error = new NoViableAltError("", 27, 8, cpa);
											if (cnj == 0) this.a(cnk.b(cnv + 1));
											this.a(error);
											return result;
										}
										break;
									case -1: case 6: case 10: case 15: case 17: case 34:
									case 42: case 43: case 44: case 45: case 46: case 47: case 48: case 49:
									case 50: case 51: case 52: case 53: case 54: case 55: case 56:
									case 60: case 61: case 63: case 64: case 65: case 69: case 73:
									case 76: case 77: case 78: case 79: case 93: case 95: case 96: case 97:
									case 100: case 102: case 146:
									case 148: case 149: case 150: case 151: case 152: case 153: case 154: case 155: case 156: case 157:
									case 160: case 161: case 162: case 163: case 168: case 172:
									case 174: case 175: case 176: case 177: case 178: case 179: case 180: case 181: case 182:
									case 183: case 184: case 185: case 186: case 187: case 188: case 189: case 190: case 191:
									case 192: case 193: case 194: case 195: case 196: case 197: case 198: case 199:
									case 202: case 203: case 204: case 205: case 219: case 243: case 255:
										alt = 2;
										break;
									default:
									{
										RecognitionError error = new NoViableAltError("", 27, 6, cpa);
										this.a(3, false);
										this.a(error);
										return result;
									}
								}
								break;
							// After 34, 68, the third token decides: 146 goes to ParseTerm, 68
							// goes to speculation as at the fourth-token check, and every other
							// listed type goes to ParseValue.
							case 68:
								this.a(2, cnl ? null : new int[] { 6, 12, 14, 15, 16, 17, 27, 30, 33, 34, 41, 42, 43, 44, 62, 66, 67, 68, 69, 70, 75, 80, 81, 82, 83, 84, 85, 86, 87, 88, 89, 90, 91, 92, 95, 146, 171 }, true);
								int tokenAfterNested = this.a(3, new int[] { 6, 12, 14, 15, 16, 17, 27, 30, 33, 41, 42, 43, 44, 62, 66, 67, 68, 69, 70, 75, 80, 81, 82, 83, 84, 85, 86, 87, 88, 89, 90, 91, 92, 95, 146, 171 }, new int[] { 34 });
								switch (tokenAfterNested)
								{
									case 6: case 12: case 14: case 15: case 16: case 17: case 27:
									case 30: case 33: case 34: case 41: case 42: case 43: case 44:
									case 62: case 66: case 67: case 69: case 70: case 75:
									case 80: case 81: case 82: case 83: case 84: case 85: case 86:
									case 87: case 88: case 89: case 90: case 91: case 92:
									case 95: case 171:
										alt = 1;
										break;
									case 146:
										alt = 2;
										break;
									case 68:
										cpa.LA(4);
										if (SpeculateAi())
										{
											alt = 1;
										}
										else if (cnl || SpeculateAl())
										{
											alt = 2;
										}
										else
										{
											RecognitionError error = new NoViableAltError("", 27, 7, cpa);
											if (cnj == 0) this.a(cnk.b(cnv + 1));
											this.a(error);
											return result;
										}
										break;
									default:
									{
										RecognitionError error = new NoViableAltError("", 27, 5, cpa);
										this.a(2, false);
										this.a(error);
										return result;
									}
								}
								break;
							// Includes -1, which is ANTLR's end-of-input token type, so 34
							// followed by end of input still parses as a term.
							case -1: case 6: case 10: case 15: case 17: case 34:
							case 42: case 43: case 44: case 45: case 46: case 47: case 48: case 49:
							case 50: case 51: case 52: case 53: case 54: case 55: case 56:
							case 60: case 61: case 63: case 64: case 65: case 69: case 73:
							case 76: case 77: case 78: case 79: case 93: case 95: case 96: case 97:
							case 100: case 102: case 146:
							case 148: case 149: case 150: case 151: case 152: case 153: case 154: case 155: case 156: case 157:
							case 160: case 161: case 162: case 163: case 168: case 172:
							case 174: case 175: case 176: case 177: case 178: case 179: case 180: case 181: case 182:
							case 183: case 184: case 185: case 186: case 187: case 188: case 189: case 190: case 191:
							case 192: case 193: case 194: case 195: case 196: case 197: case 198: case 199:
							case 202: case 203: case 204: case 205: case 219: case 243: case 255:
								alt = 2;
								break;
							default:
							{
								RecognitionError error = new NoViableAltError("", 27, 2, cpa);
								this.a(1, false);
								this.a(error);
								return result;
							}
						}
						break;
					// The first token is in none of the accepted sets.
					default:
					{
						RecognitionError error = new NoViableAltError("", 27, 0, cpa);
						this.a(-1, false);
						this.a(error);
						return result;
					}
				}
				// Runs the chosen sub-rule. If base.h is set afterwards, the method returns before
				// value can become the result, so the caller gets null.
				switch (alt)
				{
					case 1:
						this.a(DfaStateCjc);
						value = ParseValue();
						this.a(-1, DfaStateCjc);
						cnx--;
						if (base.h) return result;
						break;
					case 2:
						this.a(DfaStateCjd);
						value = ParseTerm();
						this.a(-1, DfaStateCjd);
						cnx--;
						if (base.h) return result;
						break;
				}
				// With cnv nonzero the sub-rule still runs and consumes tokens, but null is
				// returned.
				if (cnv == 0) result = value;
			}
			catch (RecognitionError error)
			{
				// The error is handled here and not rethrown; result is still null because the
				// assignment above is the last step of the try.
				bid(error);
				this.a(cpa, error);
			}
		}
		finally
		{
			// Runs on every exit, including the early returns after base.h and the caught errors.
			if (cnv == 0 && cnj == 0) cnk.cqj(cnv);
		}
		return result;
	}

	/// <summary>
	/// Dispatches on the first token only: 41 to 43 go to ParseUnaryOperation, 68 goes to
	/// ParseNestedExpression, and the other listed types go to ParseValueExpression, which does its
	/// own deeper lookahead. Failures use decision 28.
	/// </summary>
	public SqlNode ParseExpression()
	{
		SqlNode result = null;
		SqlNode operand = null;
		try
		{
			try
			{
				int alt = 3;
				this.a(-1, cnl ? null : new int[] { 6, 12, 14, 15, 16, 17, 27, 30, 33, 34, 41, 42, 43, 62, 66, 67, 68, 75, 80, 81, 82, 83, 84, 85, 86, 87, 88, 89, 90, 91, 92, 171 }, true);
				int firstToken = this.a(1, new int[] { 6, 12, 14, 15, 16, 17, 27, 30, 33, 41, 42, 43, 62, 66, 67, 68, 75, 80, 81, 82, 83, 84, 85, 86, 87, 88, 89, 90, 91, 92, 171 }, new int[] { 34 });
				// For example, token 68 picks ParseNestedExpression even though
				// ParseValueExpression could also handle a 34, 68 sequence, because only a leading
				// 68 routes here.
				switch (firstToken)
				{
					case 41: case 42: case 43:
						alt = 1;
						break;
					case 6: case 12: case 14: case 15: case 16: case 17: case 27:
					case 30: case 33: case 34: case 62: case 66: case 67: case 75:
					case 80: case 81: case 82: case 83: case 84: case 85: case 86:
					case 87: case 88: case 89: case 90: case 91: case 92: case 171:
						alt = 2;
						break;
					case 68:
						alt = 3;
						break;
					default:
					{
						RecognitionError error = new NoViableAltError("", 28, 0, cpa);
						this.a(-1, false);
						this.a(error);
						return result;
					}
				}
				switch (alt)
				{
					case 1:
						this.a(DfaStateCje);
						// The return value of ParseUnaryOperation is not kept, so operand stays
						// null on this path.
						ParseUnaryOperation();
						this.a(-1, DfaStateCje);
						cnx--;
						if (base.h) return result;
						break;
					case 2:
						this.a(DfaStateCjf);
						operand = ParseValueExpression();
						this.a(-1, DfaStateCjf);
						cnx--;
						if (base.h) return result;
						break;
					case 3:
						this.a(DfaStateCjg);
						operand = ParseNestedExpression();
						this.a(-1, DfaStateCjg);
						cnx--;
						if (base.h) return result;
						break;
				}
				// NodeResultAction therefore fires only after the value or nested path, and only
				// when cnv is 0 and the sub-rule gave a non-null node.
				if (cnv == 0 && operand != null)
				{
					this.b(NodeResultAction, new object[] { operand });
				}
			}
			catch (RecognitionError error)
			{
				bid(error);
				this.a(cpa, error);
			}
		}
		finally
		{
			if (cnv == 0 && cnj == 0) cnk.cqj(cnv);
		}
		return result;
	}

	/// <summary>
	/// Follows the same shape as ParseExpression with decision 29. Tokens 41 to 44 and 70 go to
	/// ParseOperatorTail, and 68 goes to ParseNestedOperand instead of ParseNestedExpression. It
	/// returns nothing, so its only output is the NodeResultAction call.
	/// </summary>
	public void ParseCondition()
	{
		SqlNode operand = null;
		try
		{
			try
			{
				int alt = 3;
				this.a(-1, cnl ? null : new int[] { 6, 12, 14, 15, 16, 17, 27, 30, 33, 34, 41, 42, 43, 44, 62, 66, 67, 68, 70, 75, 80, 81, 82, 83, 84, 85, 86, 87, 88, 89, 90, 91, 92, 171 }, true);
				int firstToken = this.a(1, new int[] { 6, 12, 14, 15, 16, 17, 27, 30, 33, 41, 42, 43, 44, 62, 66, 67, 68, 70, 75, 80, 81, 82, 83, 84, 85, 86, 87, 88, 89, 90, 91, 92, 171 }, new int[] { 34 });
				switch (firstToken)
				{
					case 41: case 42: case 43: case 44: case 70:
						alt = 1;
						break;
					case 6: case 12: case 14: case 15: case 16: case 17: case 27:
					case 30: case 33: case 34: case 62: case 66: case 67: case 75:
					case 80: case 81: case 82: case 83: case 84: case 85: case 86:
					case 87: case 88: case 89: case 90: case 91: case 92: case 171:
						alt = 2;
						break;
					case 68:
						alt = 3;
						break;
					default:
					{
						RecognitionError error = new NoViableAltError("", 29, 0, cpa);
						this.a(-1, false);
						this.a(error);
						return;
					}
				}
				switch (alt)
				{
					case 1:
						this.a(ConditionFirstEnter);
						ParseOperatorTail();
						this.a(-1, ConditionFirstEnter);
						cnx--;
						if (base.h) return;
						break;
					case 2:
						this.a(ConditionSecondEnter);
						operand = ParseValueExpression();
						this.a(-1, ConditionSecondEnter);
						cnx--;
						if (base.h) return;
						break;
					case 3:
						this.a(ConditionThirdEnter);
						operand = ParseNestedOperand();
						this.a(-1, ConditionThirdEnter);
						cnx--;
						if (base.h) return;
						break;
				}
				// As in ParseExpression, the ParseOperatorTail path leaves operand null, so no
				// action fires for it.
				if (cnv == 0 && operand != null)
				{
					this.b(NodeResultAction, new object[] { operand });
				}
			}
			catch (RecognitionError error)
			{
				bid(error);
				this.a(cpa, error);
			}
		}
		finally
		{
			if (cnv == 0 && cnj == 0) cnk.cqj(cnv);
		}
	}

	/// <summary>
	/// Calls bof with 68, then ParseNullLiteral, then bof with 69, checking base.h after each step.
	/// It produces no node and fires no action, so its effect is only on the token position and
	/// parser state.
	/// </summary>
	public void ParseParenthesizedList()
	{
		try
		{
			try
			{
				bof(cpa, 68, DfaStateCjk);
				if (base.h) return;
				this.a(DfaStateCjl);
				ParseNullLiteral();
				this.a(-1, DfaStateCjl);
				cnx--;
				if (base.h) return;
				bof(cpa, 69, DfaStateCjm);
				if (base.h) return;
			}
			catch (RecognitionError error)
			{
				bid(error);
				this.a(cpa, error);
			}
		}
		finally
		{
			if (cnv == 0 && cnj == 0) cnk.cqj(cnv);
		}
	}

	/// <summary>
	/// Surrounds ParseQueryExpression with bof calls for 68 and 69. Only when all three steps
	/// finish without base.h and cnv is 0 is the query handed to QueryNodeAction, and the SqlNode
	/// it yields is returned; otherwise null is returned.
	/// </summary>
	public SqlNode ParseParenthesizedNode()
	{
		SqlNode result = null;
		SqlNode query = null;
		try
		{
			try
			{
				bof(cpa, 68, DfaStateCjn);
				if (base.h) return result;
				this.a(DfaStateCjo);
				query = ParseQueryExpression();
				this.a(-1, DfaStateCjo);
				cnx--;
				if (base.h) return result;
				bof(cpa, 69, DfaStateCjp);
				if (base.h) return result;
				if (cnv == 0)
				{
					result = this.a<SqlNode>(QueryNodeAction, new object[] { query });
				}
			}
			catch (RecognitionError error)
			{
				bid(error);
				this.a(cpa, error);
			}
		}
		finally
		{
			if (cnv == 0 && cnj == 0) cnk.cqj(cnv);
		}
		return result;
	}

	/// <summary>
	/// Used by ParseExpression when the first token is 68. The returned node comes from
	/// EndNestedScopeAction, not from ParseExpression2, whose return value is not kept.
	/// </summary>
	public SqlNode ParseNestedExpression()
	{
		SqlNode result = null;
		// Fired before the try, so it happens even when bof or ParseExpression2 later fails or
		// base.h stops the method. The matching EndNestedScopeAction is reached only on the full
		// success path with cnv 0.
		this.b(BeginNestedScopeAction, new object[] { "nested" });
		try
		{
			try
			{
				bof(cpa, 68, DfaStateCjq);
				if (base.h) return result;
				this.a(DfaStateCjr);
				ParseExpression2();
				this.a(-1, DfaStateCjr);
				cnx--;
				if (base.h) return result;
				bof(cpa, 69, DfaStateCjs);
				if (base.h) return result;
				if (cnv == 0)
				{
					result = this.a<SqlNode>(EndNestedScopeAction, new object[] { "nested" });
				}
			}
			catch (RecognitionError error)
			{
				bid(error);
				this.a(cpa, error);
			}
		}
		finally
		{
			if (cnv == 0 && cnj == 0) cnk.cqj(cnv);
		}
		return result;
	}

	/// <summary>
	/// Mirrors ParseNestedExpression but parses ParseComparisonExpression between the 68 and 69
	/// tokens. It is reached from ParseCondition for a leading 68, and it likewise returns the node
	/// yielded by EndNestedScopeAction.
	/// </summary>
	public SqlNode ParseNestedOperand()
	{
		SqlNode result = null;
		// As in ParseNestedExpression, this begin action runs unconditionally, while the end
		// action below runs only on success with cnv 0.
		this.b(BeginNestedScopeAction, new object[] { "nested" });
		try
		{
			try
			{
				bof(cpa, 68, DfaStateCjt);
				if (base.h) return result;
				this.a(DfaStateCju);
				ParseComparisonExpression();
				this.a(-1, DfaStateCju);
				cnx--;
				if (base.h) return result;
				bof(cpa, 69, DfaStateCjv);
				if (base.h) return result;
				if (cnv == 0)
				{
					result = this.a<SqlNode>(EndNestedScopeAction, new object[] { "nested" });
				}
			}
			catch (RecognitionError error)
			{
				bid(error);
				this.a(cpa, error);
			}
		}
		finally
		{
			if (cnv == 0 && cnj == 0) cnk.cqj(cnv);
		}
		return result;
	}
}
