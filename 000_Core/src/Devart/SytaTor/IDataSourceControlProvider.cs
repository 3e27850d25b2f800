using System.Windows.Forms;

namespace Devart.SytaTor
{
  /// <summary>
  /// A document view that has a data source control of its own: 054's Data Source window shows that control while
  /// the view is active, with the view's help keyword beside its own.
  /// </summary>
  public interface IDataSourceControlProvider
  {
    Control DataSourceControl { get; }

    string HelpKeyword { get; }
  }
}
