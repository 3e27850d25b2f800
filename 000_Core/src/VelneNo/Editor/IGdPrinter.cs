namespace VelneNo.Editor
{
  /// <summary>
  /// The print settings a print document reads while it prints (080's EditorPrintManager
  /// implements it): the options, the secondary (allowed) options, header and footer.
  /// </summary>
  internal interface IGdPrinter
  {
    PrintOptions GetFlags();

    PrintOptions GetSecondaryFlags();

    HeaderFooterInfo GetHeaderInfo();

    HeaderFooterInfo GetFooterInfo();
  }
}
