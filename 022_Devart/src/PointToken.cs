/*
 * A zero-length token at one point: Start and End both return that point, with empty text and zero
 * type and info, for use where a position must act as an IToken.
 */
using System.Drawing;
using Devart.SytaTor.LanguageService.Lexer;

class PointToken : IToken
{
    private Point _point;

    public PointToken (Point point)
    {
        _point = point;
    }

    #region IToken Members

    public Point End
    {
        get { return _point; }
    }

    public Point Start
    {
        get { return _point; }
    }

    public string Text
    {
        get { return string.Empty; }
    }

    public int TokenInfo
    {
        get { return 0; }
    }

    public int Type
    {
        get { return 0; }
    }

    #endregion
}
