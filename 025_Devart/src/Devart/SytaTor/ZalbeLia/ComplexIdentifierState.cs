/*
 * An identifier collector used while walking tokens toward the caret. It adds two rules to the
 * shared base logic. It decides when collected name parts are dropped as the caret is reached, and
 * it also accepts an asterisk and wildcard signifiers as name parts.
 */
using System.Diagnostics.CodeAnalysis;
using Devart.SytaTor.ZalbeLia;

using Devart.SytaTor.LanguageService;
using Devart.SytaTor.LanguageService.Lexer;
using Devart.SytaTor.DeclarationRepository;

namespace Devart.SytaTor.ZalbeLia
{
  public class ComplexIdentifierState : ComplexIdentifierStateBase
  {
    #region Fields

    bool asteriskAllowed;
        
    #endregion

    #region Constructors
    public ComplexIdentifierState(SqlSyntaxSchema syntaxSchema)
      : this(syntaxSchema, false)
    { }

    public ComplexIdentifierState(SqlSyntaxSchema syntaxSchema, bool asteriskAllowed)
      : base(syntaxSchema)
    {
      this.asteriskAllowed = asteriskAllowed;
    }
    #endregion

    #region Methods
    
    /// <summary>
     /// Do start checking tokens for StartUpdate() method
     /// </summary>
     /// <param name="isMemberAccess">Is member access</param>
     /// <param name="currentToken">Current token</param>
     /// <param name="currentPlace">Current token place</param>
     /// <returns>False if we need break StartUpdate() method</returns>
    protected override bool StartCheck(bool isMemberAccess, IToken currentToken, RelativePosition currentPlace)
    {     
      // reset token position
      if (ResetTokensCondition(isMemberAccess, currentToken))
      {
        // Drops collected parts when the base reset condition holds for this token.
        Tokens.Clear();
      }
      // check token position
      if (currentPlace == RelativePosition.BeforeToken || currentPlace == RelativePosition.OnTokenStart || currentToken.IsEof)
      {
        // At the caret or end of input, the parts are kept only if a member access is still
        // pending, so "a.|" keeps "a" while a finished word before the caret is dropped.
        if (lastMemberAccess == MemberModifier.None)
          Tokens.Clear();

        // False tells StartUpdate to stop handling this token.
        return false;
      }

      return true;
    }

    protected override bool CanAddToken(IToken token, RelativePosition tokenPosition)
    {
      // Adds two cases to what the base accepts: an asterisk ending at the caret, but only when
      // asteriskAllowed was set in the constructor, and any token whose text the schema marks as
      // an object-name wildcard.
      return base.CanAddToken(token, tokenPosition) || ((asteriskAllowed && tokenPosition == RelativePosition.OnTokenEnd && syntaxSchema.IsAsterisk(token)) ||
                                                       (syntaxSchema.GetIsSignifier(token.Text, SqlSyntaxSchema.SignifierType.ObjectNameWildcard)));
    }

    #endregion
  }
}
