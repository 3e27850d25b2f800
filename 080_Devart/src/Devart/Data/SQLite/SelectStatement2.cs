/*
 * Parses and rewrites a SELECT statement held in the inherited dqi text by filling in the hooks
 * that the base class calls. A Lexer built from the SQL keyword tables feeds hooks that record
 * where modifier keywords sit, scan condition clauses and hand a trailing limit keyword to
 * LimitClause.Parse. On regeneration, the text is either rebuilt from the parsed lists or patched
 * in place. When patching, a running position difference is carried through each section so that
 * later offsets stay correct. The modifier flags and the Limit property edit dqi directly and keep
 * their recorded spans in step with it.
 */
using System;
using System.Text;
using System.Collections;

using Devart.Common;

namespace Devart.Data.SQLite
{
  internal sealed class SelectStatement2 : Devart.Common.cu
  {
    const string AllKeyword = "all";
    const string DistinctKeyword = "distinct";

    /// <summary>
    /// Null when no limit clause was parsed or set, and also when LimitClause.Parse rejects the
    /// clause.
    /// </summary>
    private LimitClause limit;
    private Devart.Common.LexerOptions parseOptions;
    /// <summary>
    /// ModifierRange objects for the modifier keywords present in dqi; null means none are present,
    /// and ApplyUniqueAll relies on that to pick its case.
    /// </summary>
    private ArrayList modifierRanges;
    /// <summary>
    /// Starts holding code 3010; bkj removes it on first sight and returns true, so only the first
    /// such keyword is accepted here and later ones go to base.bkj.
    /// </summary>
    private ArrayList pendingKeywords = new ArrayList(new int[] { 3010 });
    /// <summary>
    /// Union of the requested modifiers; GenerateClause writes Source as " all" and Destination as
    /// " distinct".
    /// </summary>
    private BackupFlags modifier = BackupFlags.None;

    public SelectStatement2() : base("\"", "\"")
    {
    }

    /// <summary>
    /// The public non-strict form adds LexerOptions.c to the options that Parse uses, and it
    /// reports failure through its return value, whereas Parse throws.
    /// </summary>
    static public bool TryParse(string sql, Devart.Common.ConnectionOptions dataSource, out SelectStatement2 result)
    {
      return TryParse(sql, dataSource, Devart.Common.LexerOptions.a | Devart.Common.LexerOptions.b | Devart.Common.LexerOptions.c | Devart.Common.LexerOptions.d | Devart.Common.LexerOptions.g, false, out result);
    }
    
    /// <summary>
    /// result is always assigned, so callers get a partly filled statement even when false is
    /// returned. The SQL goes into dqi and strictMode into r before result.a runs the parse.
    /// </summary>
    static private bool TryParse(string sql, Devart.Common.ConnectionOptions dataSource, Devart.Common.LexerOptions parseType, bool strictMode, out SelectStatement2 result)
    {
      result = new SelectStatement2();
      result.parseOptions = parseType;
      result.dqi = sql;
      result.r = strictMode;
      return result.a(dataSource);
    }
    
    static public SelectStatement2 Parse(string sql, Devart.Common.ConnectionOptions dataSource)
    {
      return ParseStrict(sql, dataSource, Devart.Common.LexerOptions.a | Devart.Common.LexerOptions.b | Devart.Common.LexerOptions.d | Devart.Common.LexerOptions.g);
    }

    /// <summary>
    /// Throws InvalidOperationException when the strict parse returns false.
    /// </summary>
    internal static SelectStatement2 ParseStrict(string sql, Devart.Common.ConnectionOptions dataSource, Devart.Common.LexerOptions parseType)
    {
      SelectStatement2 result;
      if (TryParse(sql, dataSource, parseType, true, out result))
        return result;
      else
        throw new System.InvalidOperationException("Result can not be false");
    }

    override protected object bkd()
    {
      // The decimal separator is pinned to the invariant "." so that numeric literals lex the same
      // under any current culture.
      Devart.Common.Lexer lexer = new Devart.Common.Lexer(dqi, SqlKeywordTable.QuoteTokenMap, SqlKeywordTable.KeywordTokens, parseOptions);
      lexer.SetDecimalSeparator(System.Globalization.NumberFormatInfo.InvariantInfo.NumberDecimalSeparator);
      return lexer;
    }

    /// <summary>
    /// Skips one ";" and then examines the next token. Codes 2006, 2022, 3011 and 3012 are stepped
    /// over, codes 3008 and 3010 start a limit clause, and any other non-empty token reports
    /// "SelectStatement_EndExpected". A token with empty text passes without a check.
    /// </summary>
    override protected bool bke(object state)
    {
      Devart.Common.Lexer lp = (Devart.Common.Lexer)state;

      if (lp.GetCurrentToken().Category == Devart.Common.TokenType.b && lp.GetCurrentToken().ToString() == ";")
        lp.NextToken();

      if (lp.GetCurrentToken().ToString() != "")
        switch (lp.GetCurrentToken().Line)
        {
          case 2006:
          case 2022:
          case 3011:
          case 3012:
            lp.NextToken();
            break;
          case 3008:
          case 3010:
            // LimitClause.Parse leaves the lexer on the clause's last token, so one more NextToken
            // moves past it.
            limit = LimitClause.Parse(lp);
            lp.NextToken();
            break;
          default:
            return this.a("SelectStatement_EndExpected");
        }
      return true;
    }

    /// <summary>
    /// Acts only when the current token has code 2002 for a WHERE-type call, or 2022 otherwise. It
    /// then walks the tokens and keeps the parenthesis depth in en through codes 1009 and 1008. At
    /// depth zero, codes 2022, 3008 and 3010 end the scan, while codes 2003 and 2005 set ending to
    /// "BY" so the scan stops before a following "BY" token, compared case-insensitively. A
    /// category j token also ends the scan. Since bl never turns false, only a return leaves the
    /// loop.
    /// </summary>
    override protected bool bkf(object state, bool isWhere)
    {
      Devart.Common.Lexer bo = (Devart.Common.Lexer)state;

      Devart.Common.TokenInfo st = bo.GetCurrentToken();
      if (st.Line == (isWhere ? 2002 : 2022))
      {
        bool bl = true;
        byte en = 0;
        string ending = string.Empty;

        for (st = bo.NextToken(); bl; st = bo.NextToken())
        {
          if (st.Category == Devart.Common.TokenType.j)
            return true;
          switch (st.Category)
          {
            case Devart.Common.TokenType.c:
              if (en == 0)
              {
                switch (st.Line)
                {
                  case 2022:
                  case 3008:
                  case 3010:
                    return true;
                  case 2003:
                  case 2005:
                    ending = "BY";
                    break;
                  case 2004:
                    break;
                  case 3009:
                    break;
                }
              }
              break;
            case Devart.Common.TokenType.b:
              if (st.Line == 1009)
                en++;
              else
                if (st.Line == 1008)
                {
                  // A closer with no matching opener fails the parse instead of decrementing the
                  // byte en below zero, where it would wrap to 255.
                  if (en == 0)
                    return this.a("Error occurred while parsing condition: invalid parentheses count.");
                  en--;
                }
              break;
          }
          if (ending.Length != 0 && bo.PeekToken().Text is string && string.Compare(ending, (string)bo.PeekToken().Text, true) == 0)
            return true;
        }
      }
      return true;
    }

    /// <summary>
    /// Returns false only for code 3010.
    /// </summary>
    override protected bool bkg(int keyword)
    {
      return keyword != 3010;
    }

    /// <summary>
    /// Rebuilds dqi from the parsed lists, appending a comma after each item and then removing the
    /// last character. Example: items a and b over table t with no other parts give "SELECT a,b
    /// FROM t". Select items render with bkl()'s " AS ", and group and order items render with
    /// null. The limit text is added only when Limit.j() is above zero.
    /// </summary>
    void RegenerateText1()
    {
      StringBuilder stb = new StringBuilder();
      
      stb.Append("SELECT ");

      foreach (Devart.Common.ISelectListItem col in this.f())
      {
        stb.Append(col.bi5(bkl()) + ",");
      }
      stb.Remove(stb.Length - 1, 1);
      stb.Append(" FROM ");
      
      foreach (Devart.Common.ObjectName2 table in this.g())
      {
        stb.Append(table.ToString() + ",");
      }
      stb.Remove(stb.Length - 1, 1);

      if (this.h() != null && this.h().Length != 0)
        stb.Append(" WHERE " + this.h());
      if (this.j().Count > 0)
      {
        stb.Append(" GROUP BY ");
        foreach (Devart.Common.ISelectListItem col in this.j())
        {
          stb.Append(col.bi5(null) + ",");
        }
        stb.Remove(stb.Length - 1, 1);
      }
      if (dqk != null && dqk.Length != 0)
        stb.Append(" HAVING " + dqk);
      if (this.i().Count > 0)
      {
        stb.Append(" ORDER BY ");
        foreach (Devart.Common.ISelectListItem col in this.i())
        {
          stb.Append(col.bi5(null) + ",");
        }
        stb.Remove(stb.Length - 1, 1);
      }
      if (Limit != null && Limit.j() > 0)
      {
        stb.Append(" " + Limit.ToString());
      }
      dqi = stb.ToString();
    }

    /// <summary>
    /// Patches the existing text instead of rebuilding it. posDiff holds the net length change so
    /// far, and firstPos holds where the next section may start. Each section is handled in text
    /// order so both values are correct when the next one reads them. firstPos starts at n().e, and
    /// f().a().e() is called only when the modifier step changed the length.
    /// </summary>
    void RegenerateText2()
    {
      StringBuilder stb = new StringBuilder(dqi);
      int posDiff = 0, firstPos = 0;
      firstPos = this.n().e;
      ApplyUniqueAll(stb, ref posDiff, ref firstPos);
    
      if (posDiff != 0)
        this.f().a().e();
    
      this.b(this.f().a(), stb, ref posDiff, ref firstPos, bkl());
      this.b(this.g().a(), stb, ref posDiff, ref firstPos, " ");
      Devart.Common.cu.a(dql, dqm, dqj, stb, ref posDiff, ref firstPos, "WHERE");
      this.b(this.j().a(), stb, ref posDiff, ref firstPos, (string)null);
      Devart.Common.cu.a(dqn, dqo, dqk, stb, ref posDiff, ref firstPos, "HAVING");
      this.b(this.i().a(), stb, ref posDiff, ref firstPos, (string)null);

      if (Limit != null)
        Limit.AppendTo(stb, ref posDiff);

      dqi = stb.ToString();
    }

    /// <summary>
    /// Picks one of four cases by whether modifier flags are set and whether ranges are recorded.
    /// With neither, there is nothing to do. With ranges but no flags, the whole span from the
    /// first range's start to the last range's end is cut. With flags but no ranges, new text is
    /// inserted at firstPos. With both, ranges whose flag is no longer set are cut, and missing
    /// flags are added after the last kept keyword.
    /// </summary>
    private void ApplyUniqueAll(StringBuilder builder, ref int posDiff, ref int firstPos) 
    {
      if (modifier == BackupFlags.None && modifierRanges == null)
        return;
  
      if (modifier == BackupFlags.None && modifierRanges != null)
      {
        int start = ((ModifierRange)modifierRanges[0]).dpu;
        int end = ((ModifierRange)modifierRanges[modifierRanges.Count - 1]).b;
        builder.Remove(start, end - start);
        modifierRanges = null;
        posDiff = posDiff + (start - end);
        firstPos = start;          
      }
      else 
        if (modifier != BackupFlags.None && modifierRanges == null)
        {
          // Example: modifier Destination with firstPos 6 gives " distinct" with range 1 to 9,
          // shifted to 7 to 15; nine characters go in at 6, so posDiff grows by 9 and firstPos
          // becomes 15.
          modifierRanges = new ArrayList();
          string str1 = GenerateClause(modifier, modifierRanges);
          builder.Insert(firstPos, str1);
          foreach(ModifierRange h2 in modifierRanges)
          {
            h2.dpu = h2.dpu + firstPos;
            h2.b = h2.b + firstPos;
          }
          posDiff = posDiff + str1.Length;
          firstPos = firstPos + str1.Length;
        }
        else
        {
          if (modifier != BackupFlags.None && modifierRanges != null)
          {
            BackupFlags unique = modifier;
            firstPos = ((ModifierRange)modifierRanges[modifierRanges.Count - 1]).b;
            for (int index = 0; index < modifierRanges.Count; index++)
            {
              ModifierRange h1 = (ModifierRange)modifierRanges[index];
              BackupFlags unq = h1.Modifier;
              // A range whose flag is still requested stays, and its flag is cleared from unique
              // so that it is not generated a second time.
              if ((modifier & unq) != 0)
                unique = unique & ~unq;
              else 
              {
                builder.Remove(h1.dpu + posDiff, h1.b - h1.dpu);
                posDiff = posDiff - (h1.b - h1.dpu);
                firstPos = firstPos - (h1.b - h1.dpu);
                // Decrementing index keeps the loop from skipping the entry that moves into the
                // removed slot.
                modifierRanges.RemoveAt(index--);
              }
            }
            if (unique != BackupFlags.None)
            {
              ArrayList list1 = new ArrayList();
              string newValue = GenerateClause(unique, list1);
              foreach(ModifierRange h1 in list1)
              {
                h1.dpu = h1.dpu + firstPos;
                h1.b = h1.b + firstPos;
              }
              modifierRanges.AddRange(list1);
              builder.Insert(firstPos, newValue);
              firstPos = firstPos + newValue.Length;
              posDiff = posDiff + newValue.Length; 
            }
            // base.a(true) runs only when Destination is the sole flag.
            if (modifier == BackupFlags.Destination)
            {
              base.a(true);
            }
          }
        }
    }

    /// <summary>
    /// Maps keyword code 2008 to Source and 2009 to Destination; any other code gives None, which
    /// bki treats as not a modifier.
    /// </summary>
    private static BackupFlags NewClause(int keyword) 
    {
      BackupFlags result = BackupFlags.None;
      switch (keyword) 
      {
        case 2008: 
          result = BackupFlags.Source;
          break;
        case 2009:
          result = BackupFlags.Destination;
          break;
      }
      return result;
    }

    /// <summary>
    /// Each keyword gets a leading space. Its range starts after that space and ends, exclusively,
    /// at the keyword's end, relative to the generated string. Example: both flags give " all
    /// distinct" with ranges 1 to 4 and 5 to 13, and callers add the insertion point to both ends.
    /// </summary>
    private static string GenerateClause(BackupFlags flags, ArrayList ranges)
    {
      StringBuilder stringBuilder1 = new StringBuilder();
      if ((flags & BackupFlags.Source) != 0)
      {
        ModifierRange h1 = new ModifierRange(BackupFlags.Source);
        h1.dpu = stringBuilder1.Length + 1;
        stringBuilder1.Append(" all");
        h1.b = stringBuilder1.Length;
        ranges.Add(h1);
      }
      if ((flags & BackupFlags.Destination) != 0)
      {
        ModifierRange h1 = new ModifierRange(BackupFlags.Destination);
        h1.dpu = stringBuilder1.Length + 1;
        stringBuilder1.Append(" distinct");
        h1.b = stringBuilder1.Length;
        ranges.Add(h1);
      }
      return stringBuilder1.ToString();
    }

    /// <summary>
    /// Uses the in-place patch when f().a().b().l() is true and the full rebuild otherwise; either
    /// way it reports success.
    /// </summary>
    protected override bool bkh()
    {
      if (this.f().a().b().l())
        RegenerateText2();
      else
        RegenerateText1();

      return true;
    }

    /// <summary>
    /// A modifier token's span runs from its EndColumn to its LastIndex. A repeated modifier adds
    /// another range while the flag union stays the same, and any other token returns false.
    /// </summary>
    protected override bool bki(object token)
    {
      BackupFlags unique = NewClause(((Devart.Common.TokenInfo)token).Line);
      if (unique != BackupFlags.None)
      {
        if (modifierRanges == null)
          modifierRanges = new ArrayList();
        ModifierRange h1 = new ModifierRange(unique);
        h1.dpu = ((Devart.Common.TokenInfo)token).EndColumn;
        h1.b = ((Devart.Common.TokenInfo)token).LastIndex;
        modifierRanges.Add(h1);
        modifier |= unique;
        return true;
      }
      return false;
    }

    protected override bool bkj(int keyword)
    {
      if (pendingKeywords.IndexOf(keyword) != -1)
      {
        pendingKeywords.Remove(keyword);
        return true;
      }
      return base.bkj(keyword);
    }

    /// <summary>
    /// Assigning a different clause cuts the old clause's inclusive span from dqi. It then puts " "
    /// plus the new text at the same position, or at the end when there was no old clause. The new
    /// clause's dpu skips that space, and its b lands on the last character. Example: "SELECT a
    /// FROM t" (15 characters) with a new clause "LIMIT 5" becomes "SELECT a FROM t LIMIT 5", with
    /// dpu 16 and b 22. Assigning null only removes the old text.
    /// </summary>
    public LimitClause Limit
    {
      get { return limit; }
      set
      {
        if (limit != value)
        {
          if (dqi == null)
            dqi = string.Empty;

          int startPos;
          if (limit != null)
          {
            startPos = limit.dpu;
            dqi = dqi.Remove(limit.dpu, (limit.b - limit.dpu) + 1);
          }
          else
            if (dqi != string.Empty)
              startPos = dqi.Length;
            else
              startPos = 0;
          
          if (value != null)
            dqi = dqi.Insert(startPos, " " + value.ToString());

          limit = value;

          if (limit != null)
          {
            limit.dpu = startPos + 1;
            limit.b = startPos + value.ToString().Length;
          }
        }
      }
    }

    /// <summary>
    /// Setting the flags does not touch dqi; the text follows only when RegenerateText2 runs
    /// ApplyUniqueAll.
    /// </summary>
    internal BackupFlags Modifier
    {
        get { return modifier; }
        set { modifier = value; }
    }

    #region Class ModifierRange
    /// <summary>
    /// Holds one modifier keyword's location, with dpu at its first character and b just past its
    /// last; ApplyUniqueAll uses b - dpu as the length to remove.
    /// </summary>
    private class ModifierRange : Devart.Common.co
    {
      public readonly BackupFlags Modifier;

      public ModifierRange(BackupFlags modifier)
      {
        this.Modifier = modifier;
      }
    }
    #endregion

    public override void bkk()
    {
      base.bkk();
    }
    
    /// <summary>
    /// The returned text is passed to each select item when RegenerateText1 renders the column
    /// list.
    /// </summary>
    protected override string bkl()
    {
      return " AS ";
    }
  }
}
