namespace Devart.Shell
{
  /// <summary>An error whose description also comes as HTML, shown by the error list where present.</summary>
  public interface IHtmlError : IError
  {
    string HtmlDescription { get; }
  }
}
