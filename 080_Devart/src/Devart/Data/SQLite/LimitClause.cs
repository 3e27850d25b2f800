/*
 * Models a limit/offset clause inside a larger SQL text. LimitClause keeps two LimitValue parts
 * plus the text span it occupies, held in the inherited dpu and b. Parse reads the clause from a
 * lexer positioned on its opening keyword and records where each value sits. ToString rebuilds the
 * text, which AppendTo splices back into a StringBuilder. The setters call h() only when a value
 * actually changes.
 */
using System;

using Devart.Common;

namespace Devart.Data.SQLite
{
  internal sealed class LimitClause : Devart.Common.co
  {
    private LimitValue offset;
    private LimitValue limit;

    public LimitClause()
    {
      offset = new LimitValue();
      limit = new LimitValue();
    }

    public LimitClause(int offsetValue, int limitValue) : this()
    {
      offset.Value = offsetValue;
      limit.Value = limitValue;
    }

    /// <summary>
    /// String values hold parameter markers such as ":n" or "?", which ToString emits verbatim.
    /// </summary>
    public LimitClause(string offsetValue, string limitValue) : this()
    {
      offset.Value = offsetValue;
      limit.Value = limitValue;
    }

    /// <summary>
    /// Only Parse calls this constructor; it skips the default values and takes over LimitValue
    /// objects that already carry their parsed positions.
    /// </summary>
    private LimitClause(int startPos, int removingPos, LimitValue offsetValue, LimitValue limitValue)
    {
      dpu = startPos;
      base.b = removingPos;
      offset = offsetValue;
      limit = limitValue;
      offset.i();
      limit.i();
      this.i();
    }

    public object Offset
    {
      get { return offset.Value; }
      set
      {
        if (offset.Value != value)
        {
          offset.Value = value;
          this.h();
        }
      }
    }

    public object Limit
    {
      get { return limit.Value; }
      set
      {
        if (limit.Value != value)
        {
          limit.Value = value;
          this.h();
        }
      }
    }

    /// <summary>
    /// When k() holds, the existing text is kept and positions are moved through a(shift).
    /// Otherwise the span from dpu through b, inclusive, is cut out and the current ToString() text
    /// is inserted at dpu. The shift argument itself is never changed.
    /// </summary>
    internal void AppendTo(System.Text.StringBuilder builder, ref int shift)
    {
      if (this.k())
      {
        base.a(shift);
        limit.a(shift);
        offset.a(shift);
      }
      else
      {
        builder.Remove(dpu, base.b - dpu + 1);
        builder.Insert(dpu, ToString());
      }
    } 

    /// <summary>
    /// LIMIT comes before OFFSET, and an absent part is dropped along with its separator. Example:
    /// limit 10 and offset 20 give "LIMIT 10 OFFSET 20"; offset 5 alone gives "OFFSET 5"; neither
    /// gives an empty string. String values for which ConnectionHelper.g returns true count as
    /// absent.
    /// </summary>
    public override string ToString()
    {
      string result = string.Empty;
      if (limit != null && limit.Value != null && !(limit.Value is string && Devart.Common.ConnectionHelper.g(limit.Value as string)))
        result = result + "LIMIT " + limit.ToString();

      if (offset != null && offset.Value != null && !(offset.Value is string && Devart.Common.ConnectionHelper.g(offset.Value as string)))
      {
        if (result != string.Empty)
          result += " ";
        result = result + "OFFSET " + offset.ToString();
      }
      return result;
    }
    
    /// <summary>
    /// Accepts tokens of category e, the ":" token of category b, and "@", "?" or "$" of category
    /// a.
    /// </summary>
    static private bool IsParam(Devart.Common.TokenInfo token)
    {
      return token.Category == Devart.Common.TokenType.e ||
         token.Category == Devart.Common.TokenType.b && token.Text.ToString() == ":" ||
         token.Category == Devart.Common.TokenType.a && (token.Text.ToString() == "@" || token.Text.ToString() == "?" || token.Text.ToString() == "$");
    }

    /// <summary>
    /// Sets target.dpu from the token's EndColumn and sets b to -1 up front, so a failed parse
    /// leaves b at -1. Category e text goes through int.Parse, which throws if the text is not an
    /// int. A "?" is stored alone. Any other prefix must be followed by a category d token and is
    /// joined to it, so ":" followed by "n" stores ":n". On success, b takes the LastIndex of the
    /// final token consumed.
    /// </summary>
    static private bool ParseToken(Devart.Common.Lexer lexer, ref Devart.Common.TokenInfo token, LimitValue target)
    {
	    target.dpu = token.EndColumn;
	    target.b = -1;
	    if (token.Category == Devart.Common.TokenType.e)
		    target.Value = int.Parse(token.Text.ToString());
	    else
	    {
		    string prefix = string.Empty;
		    if (token.Text.ToString() != "?")
		    {
			    prefix = token.Text.ToString();
			    token = lexer.NextToken();
			    if (token.Category != Devart.Common.TokenType.d)
				    return false;
		    }
		    target.Value = prefix + token.Text.ToString();
  	  }

	  target.b = token.LastIndex;

    return true;
    }

    /// <summary>
    /// Returns null unless the token after the opening keyword is a parameter or ALL. With an
    /// opening keyword of code 3010, the first value goes to amount, and ALL leaves amount empty;
    /// any other opener puts the first value in offset. Next, either a code-3008 keyword followed
    /// by a parameter fills offset, or a category j token ends the clause; anything else returns
    /// null. removingPos is one less than the last token's LastIndex.
    /// </summary>
    static internal LimitClause Parse(Devart.Common.Lexer lexer)
    {
	    int p0 = lexer.GetCurrentToken().EndColumn;
	    int removingPos = 0;
	    Devart.Common.TokenInfo tk = lexer.NextToken();
	    LimitValue offset = new LimitValue();
	    LimitValue amount = new LimitValue();
	    if (IsParam(tk) || tk.ToString().ToUpper() == "ALL")
	    {
		    if (lexer.PreviousToken().Line == 3010)
		    {
			    if (tk.ToString().ToUpper() != "ALL")
				    if (ParseToken(lexer, ref tk, amount) == false)
					    return null;
		    }
	    else    
	    {
		    if (ParseToken(lexer, ref tk, offset) == false)
					  return null;
	    }
	    tk = lexer.NextToken();
	    if (tk.Category == Devart.Common.TokenType.c && tk.Line == 3008)
	    {
		    tk = lexer.NextToken();
		    if (IsParam(tk))
		    {
					if (ParseToken(lexer, ref tk, offset) == false)
						return null;
					removingPos = tk.LastIndex - 1;
		    }
		    else
					return null;
	    }
			else
			{
				if (tk.Category == Devart.Common.TokenType.j)
				{
					removingPos = tk.LastIndex - 1;
				}
				else
					return null;
			}
      }
      else
				return null;
      return new LimitClause(p0, removingPos, offset, amount);
    }
      
    /// <summary>
    /// The Value setter compares with Equals, so assigning an equal boxed value, such as another
    /// 10, does not call h(); assigning null over null is also no change.
    /// </summary>
    private sealed class LimitValue : Devart.Common.co
    {
      public object Value
      {
        get{ return storedValue; }
        set
        { 
          if ((storedValue == null && value != null) || (storedValue != null && !storedValue.Equals(value)))
          {
            storedValue = value;
            this.h();
          }
        }
      }
    
      public override string ToString()
      {
        if (storedValue != null)
	        return storedValue.ToString();
        else
          return string.Empty;
      }

      public bool IsEmpty
      {
        get { return storedValue == null; }
      }

      private object storedValue = null;
    }
  }
}
