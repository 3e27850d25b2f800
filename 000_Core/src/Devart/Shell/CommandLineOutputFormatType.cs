namespace Devart.Shell
{
  /// <summary>The form a command line provider gives its options' descriptions in.</summary>
  public enum CommandLineOutputFormatType
  {
    /// <summary>For the topic of the start page (the command line settings editor's hints).</summary>
    StartPageTopic
  }
}
