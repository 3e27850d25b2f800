/*
 * Provides a drop-down editor that holds a revision id for a repository, with a head-revision
 * caption standing for "no specific revision" (a null RevisionId). Setting RepositoryInfo updates
 * the empty-text prompt and resets the revision to head. Opening the popup is allowed only when
 * the repository's version control supports history; the popup then receives the repository, and a
 * revision picked there closes it and becomes RevisionId. The right-hand button resets the value
 * to head. For binding, the editor exposes exactly two properties through GetProperty, SetProperty
 * and IsPropertySupported and announces changes through PropertyChanged.
 */
namespace Devart.SytaTor.VersionControl.Controls
{
  using System;
  using System.Collections.Generic;
  using System.ComponentModel;
  using System.Linq;
  using System.Windows.Forms;

  using DevExpress.XtraEditors;
  using DevExpress.XtraEditors.Controls;
  using DevExpress.XtraEditors.Repository;

  using Devart.SytaTor.Controls;

  using Devart.Shell;

  /// <summary>
  /// 表示修订版本选择器
  /// </summary>
  public class RevisionSelector : PopupContainerEdit, IRevisionSelector, IBindablePropertyProvider<DestinationProperty>
  {
    private RevisionSelectorControl control;
    private IRepositoryInfo repositoryInfo;
    private EditorButton revisionStateEditorButton;

    /// <summary>
    /// 初始化RevisionSelector类的新实例
    /// </summary>
    public RevisionSelector()
    {
      this.control = new RevisionSelectorControl();
      this.control.Dock = DockStyle.Fill;
      this.control.Padding = new Padding(8, 8, 8, 0);
      this.control.RevisionSelected += this.RevisionSelectorControlRevisionSelected;
      // The button shows the head-revision caption, and clicking it resets the value to head (see
      // RevisionSelectorButtonClick).
      this.revisionStateEditorButton = new EditorButton(ButtonPredefines.Right, VersionControlSR.HeadRevisionComboboxItem);
      this.Properties.Buttons.Add(this.revisionStateEditorButton);

      this.Properties.PopupControl = new DevExpress.XtraEditors.PopupContainerControl();
      this.Properties.PopupFormMinSize = new System.Drawing.Size(600, 400);
      this.Properties.PopupControl.Controls.Add(this.control);
      // The text box is hidden, so a value can be set only through the popup, the head button or
      // code.
      this.Properties.TextEditStyle = TextEditStyles.HideTextEditor;

      this.QueryPopUp += this.RevisionSelectorQueryPopUp;
      this.TextChanged += this.RevisionSelectorTextChanged;
      this.ButtonClick += this.RevisionSelectorButtonClick;

      // No repository is set yet, so this shows the prompt that asks for a repository and leaves
      // the text empty.
      this.RevisionId = null;
    }

    /// <summary>
    /// 属性改变事件
    /// </summary>
    public event EventHandler<PropertyChangedEventArgs<DestinationProperty>> PropertyChanged;

    /// <summary>
    /// 获取或设置仓库信息
    /// </summary>
    public IRepositoryInfo RepositoryInfo
    {
      get
      {
        return this.repositoryInfo;
      }

      set
      {
        // The same instance is ignored, so reassigning it neither resets the revision nor raises
        // an event.
        if (this.repositoryInfo == value)
        {
          return;
        }

        this.repositoryInfo = value;

        // The prompt is updated first, then the revision resets to head, or to empty if history is
        // unsupported, and only then is the repository change announced.
        this.AdaptToRepository();

        this.RevisionId = null;
        this.OnPropertyChanged(DestinationProperty.HistoryRepositoryInfo);
      }
    }

    /// <summary>
    /// 获取或设置文本类型的修改号
    /// </summary>
    public string RevisionId
    {
      get
      {
        // Case-insensitive, so any casing of the head caption reads as null; any other text, for
        // example "1234", is returned unchanged.
        return string.Equals(VersionControlSR.HeadRevisionComboboxItem, this.Text, StringComparison.InvariantCultureIgnoreCase)
          ? null
          : this.Text;
      }

      set
      {
        // Compares the raw text, so a null value still proceeds when the text shows the head
        // caption, and the caption is re-applied.
        if (string.Equals(this.Text, value))
        {
          return;
        }

        this.AdaptToRepository();

        if (this.IsHistorySupportedByRepository)
        {
          // Null or empty means head. For example, "" becomes the head caption, while "1234" is
          // stored as "1234".
          this.Text = string.IsNullOrEmpty(value)
            ? VersionControlSR.HeadRevisionComboboxItem
            : value;
        }
        else
        {
          // Without history support the text is cleared so that the prompt chosen by
          // AdaptToRepository shows instead.
          this.Text = null;
        }

        this.OnPropertyChanged(DestinationProperty.ZipReceivedRevision);
      }
    }

    /// <summary>
    /// 获取仓库是否支持修订 
    /// </summary>
    private bool IsHistorySupportedByRepository
    {
      get
      {
        // A null repository yields false without querying VersionControlUtils.
        return this.RepositoryInfo != null
               && VersionControlUtils.IsHistorySupported(this.RepositoryInfo.VersionControl);
      }
    }

    /// <summary>
    /// 响应事件
    /// </summary>
    /// <param name="e">用于事件的数据</param>
    protected override void OnTextChanged(EventArgs e)
    {
      base.OnTextChanged(e);
      // Every text change, whether from code or from the popup, notifies binders of a revision
      // change.
      this.OnPropertyChanged(DestinationProperty.ZipReceivedRevision);
    }

    /// <summary>
    /// 得到已支持发布的修订
    /// </summary>
    /// <param name="force">参数占位符，无意义</param>
    /// <returns>修订列表</returns>
    private string[] GetPublishedRevisions(bool force)
    {
      if (!this.IsHistorySupportedByRepository)
      {
        return new string[0];
      }

      var rcm = ServiceManager.Container.Resolve<IVersionControlClientManager>();
      var client = rcm.GetClient(this.RepositoryInfo);
      try
      {
        var revisions = client.GetHistory(null);
        var result = new List<string>();
        result.Add(VersionControlSR.HeadRevisionComboboxItem);
        foreach (var revision in revisions)
        {
          result.Add(revision.RevisionId);
        }

        return result.ToArray();
      }
      finally
      {
        rcm.ReleaseClient(client);
      }
    }

    /// <summary>
    /// 使其适合已有仓库
    /// </summary>
    private void AdaptToRepository()
    {
      // Three outcomes: no repository, an unsupported version control (each with its own
      // explanatory prompt), or a supported repository with no prompt.
      if (this.RepositoryInfo == null)
      {
        this.Properties.NullValuePrompt = VersionControlSR.SpecifyRepositoryToSelectRevision;
        return;
      }

      if (!this.IsHistorySupportedByRepository)
      {
        this.Properties.NullValuePrompt = VersionControlSR.SpecifiedVersionControlSystemIsNotSupported;
        return;
      }

      this.Properties.NullValuePrompt = null;
    }

    /// <summary>
    /// 引发属性改变的事件
    /// </summary>
    /// <param name="propertyId">被改变的属性编号</param>
    private void OnPropertyChanged(DestinationProperty propertyId)
    {
      // Copying the delegate first means an unsubscribe between the null check and the call cannot
      // leave it null.
      var handler = this.PropertyChanged;
      if (handler != null)
      {
        handler(this, new Devart.Shell.PropertyChangedEventArgs<DestinationProperty>(propertyId));
      }
    }

    /// <summary>
    /// 可被继续打开，在要求打开时发生
    /// </summary>
    /// <param name="sender">参数占位符，无意义</param>
    /// <param name="e">参数占位符，无意义</param>
    private void RevisionSelectorQueryPopUp(object sender, CancelEventArgs e)
    {
      // The |= keeps a cancel already set by another handler and adds one when history is
      // unsupported.
      e.Cancel |= !this.IsHistorySupportedByRepository;

      if (!e.Cancel)
      {
        // The repository is handed over only when the popup is really opening, so the popup works
        // with the repository current at that moment.
        this.control.RepositoryInfo = this.RepositoryInfo;
      }
    }

    /// <summary>
    /// 特定修订的响应
    /// </summary>
    /// <param name="sender">参数占位符，无意义</param>
    /// <param name="e">参数占位符，无意义</param>
    private void RevisionSelectorTextChanged(object sender, EventArgs e)
    {
      this.OnPropertyChanged(DestinationProperty.ZipReceivedRevision);
    }

    /// <summary>
    /// 已选择存储控制修订版本的响应
    /// </summary>
    /// <param name="sender">参数占位符，无意义</param>
    /// <param name="revision">修订</param>
    private void RevisionSelectorControlRevisionSelected(object sender, IRevision revision)
    {
      this.ClosePopup();
      // A null revision falls back to the head caption through the RevisionId setter.
      this.RevisionId = revision == null ? null : revision.RevisionId;
    }

    /// <summary>
    /// 响应按下按钮事件
    /// </summary>
    /// <param name="sender">参数占位符，无意义</param>
    /// <param name="e">参数占位符，无意义</param>
    private void RevisionSelectorButtonClick(object sender, ButtonPressedEventArgs e)
    {
      // Only the head button resets the value; clicks on other buttons are ignored here.
      if (e.Button == this.revisionStateEditorButton)
      {
        this.RevisionId = null;
      }
    }

    /// <summary>
    /// 得到指定的属性
    /// </summary>
    /// <param name="propertyId">属性编号</param>
    /// <returns>具体属性的占位符</returns>
    public object GetProperty(DestinationProperty propertyId)
    {
      switch (propertyId)
      {
        case DestinationProperty.HistoryRepositoryInfo:
          return this.RepositoryInfo;
        case DestinationProperty.ZipReceivedRevision:
          // Returns null when the editor shows the head caption.
          return this.RevisionId;
        default:
          // Any id other than the two that IsPropertySupported accepts throws, with the id's name
          // as the message.
          throw new NotImplementedException(Convert.ToString(propertyId));
      }
    }

    /// <summary>
    /// 受支持的属性
    /// </summary>
    /// <param name="propertyId">属性编号</param>
    /// <returns>具体属性的占位符</returns>
    public bool IsPropertySupported(DestinationProperty propertyId)
    {
      return propertyId == DestinationProperty.HistoryRepositoryInfo
             || propertyId == DestinationProperty.ZipReceivedRevision;
    }

    /// <summary>
    /// 设置指定的属性
    /// </summary>
    /// <param name="propertyId">属性编号</param>
    /// <param name="value">已设好的属性占位符</param>
    public void SetProperty(DestinationProperty propertyId, object value)
    {
      switch (propertyId)
      {
        case DestinationProperty.HistoryRepositoryInfo:
          // A value that is not an IRepositoryInfo throws InvalidCastException; null is accepted
          // and clears the repository.
          this.RepositoryInfo = (IRepositoryInfo)value;
          break;
        case DestinationProperty.ZipReceivedRevision:
          // Convert.ToString turns null into an empty string, which the setter treats as head.
          this.RevisionId = Convert.ToString(value);
          break;
        default:
          throw new NotImplementedException(Convert.ToString(propertyId));
      }
    }
  }
}
