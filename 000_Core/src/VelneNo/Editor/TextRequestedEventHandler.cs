namespace VelneNo.Editor
{
  /// <summary>
  /// PrintPreviewPageList.RaiseTextRequested: a handler may replace the text (a page header or footer's text) by setting Tag and IsHandled.
  /// </summary>
  internal delegate void TextRequestedEventHandler(object sender, TextEventArgs2 e);
}
