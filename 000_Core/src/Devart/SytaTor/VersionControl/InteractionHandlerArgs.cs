namespace Devart.SytaTor.VersionControl
{
  /// <summary>
  /// A question for the user (the texts of its buttons, whether the answer may be remembered)
  /// and the answer that the handler fills in.
  /// </summary>
  public class InteractionHandlerArgs<T>
  {
    public InteractionHandlerArgs(string question)
      : this(question, null, null, true, true)
    {
    }

    public InteractionHandlerArgs(string question, string acceptText, string denyText, bool allowRemember, bool isQuestion)
    {
      Question = question;
      AcceptText = acceptText;
      DenyText = denyText;
      AllowRemember = allowRemember;
      IsQuestion = isQuestion;
    }

    public string Question { get; private set; }

    public string AcceptText { get; private set; }

    public string DenyText { get; private set; }

    public bool AllowRemember { get; private set; }

    public bool IsQuestion { get; private set; }

    public bool Remember { get; set; }

    public T Response { get; set; }
  }
}
