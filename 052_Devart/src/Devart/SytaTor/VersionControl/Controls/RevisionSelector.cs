/*
 * A DevExpress popup editor for picking a revision of a repository, where the head entry stands
 * for "no specific revision". Setting RepositoryInfo resets the revision and refreshes the
 * empty-field prompt. The popup opens only when the repository's version control supports history,
 * and it reloads the revision list at that point. Choosing a list entry closes the popup and
 * writes its id into Text, while the extra button switches back to head. Property changes are
 * reported through BindablePropertyChanged, and GetProperty and SetProperty expose the same two
 * properties by id.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using Devart.SytaTor.Controls;
using Devart.SytaTor.UI.VersionControl.Controls.RevisionListControl;

namespace Devart.SytaTor.VersionControl.Controls
{
  /// <summary>
  /// Represents the field for selection of revisions.
  /// </summary>
  public class RevisionSelector : PopupContainerEdit, IRevisionSelector, IBindablePropertyProvider<DestinationProperty>
  {
    #region Declarations

    private RevisionListControl revisionListControl;
    private IRepositoryInfo repositoryInfo;
    private EditorButton headButton;

    #endregion

    #region Constructors

    /// <summary>
    /// Initializes a new instance of the <see cref="RevisionSelector"/> class.
    /// </summary>
    public RevisionSelector()
    {
      revisionListControl = new RevisionListControl();
      revisionListControl.Dock = DockStyle.Fill;
      revisionListControl.Padding = new Padding(8, 8, 8, 0);
      revisionListControl.SelectedRevisionChanged += revisionListControl_SelectedRevisionChanged;

      // Clicking this button sets RevisionId to null, which puts the head caption back into Text.
      headButton = new EditorButton(ButtonPredefines.Right, VersionControlSR.HeadRevisionComboboxItem);

      Properties.Buttons.Add(headButton);
      Properties.PopupControl = new PopupContainerControl();
      Properties.PopupFormMinSize = new Size(600, 400);
      Properties.PopupControl.Controls.Add(revisionListControl);
      // The user cannot type, so Text changes only through the popup, the head button or the
      // property setters.
      Properties.TextEditStyle = TextEditStyles.HideTextEditor;

      this.QueryPopUp += popupEdit_QueryPopUp;
      TextChanged += revisionSelector_TextChanged;
      ButtonClick += revisionSelector_ButtonClick;

      // If Text is not already null, this runs the setter with no repository: Text becomes null
      // and the prompt asks for a repository.
      RevisionId = null;
    }

    #endregion

    #region Properties

    /// <summary>
    /// Gets or sets the <see cref="IRepositoryInfo"/> object,
    /// revisions on which is required to select.
    /// </summary>
    public IRepositoryInfo RepositoryInfo
    {
      get { return repositoryInfo; }
      set
      {
        // Assigning the same reference again keeps the current revision and raises no event.
        if (repositoryInfo == value)
          return;

        repositoryInfo = value;
        UpdateNullValuePrompt();

        // A revision chosen for the previous repository no longer applies, so the selection goes
        // back to head, or to empty text if history is unsupported.
        RevisionId = null;
        OnBindablePropertyChanged(DestinationProperty.RepositoryInfo);
      }
    }

    /// <summary>
    /// Gets or sets the currently selected revision.
    /// </summary>
    public string RevisionId
    {
      get
      {
        // The head caption, matched ignoring case, is reported as null, so callers never see the
        // caption itself.
        return string.Equals(VersionControlSR.HeadRevisionComboboxItem, Text, StringComparison.InvariantCultureIgnoreCase)
          ? null : Text;
      }

      set
      {
        // This compares the raw Text, so if Text holds the head caption and value is null, the
        // setter still runs, sets the caption again and raises the event.
        if (string.Equals(Text, value))
          return;

        // The prompt is refreshed first so it matches the current repository when Text ends up
        // null.
        UpdateNullValuePrompt();
        // With history support, null or "" becomes the head caption and "abc" stays "abc". Without
        // it, Text is cleared so the prompt shows.
        Text = IsHistorySupported() ? string.IsNullOrEmpty(value) ? VersionControlSR.HeadRevisionComboboxItem : value : null;

        OnBindablePropertyChanged(DestinationProperty.RevisionId);
      }
    }

    #endregion

    #region Public Events

    /// <inheritdoc/>
    public event EventHandler<PropertyChangedEventArgs<DestinationProperty>> BindablePropertyChanged;

    #endregion

    #region Private Methods

    private bool IsHistorySupported()
    {
      // A missing repository counts as unsupported.
      return RepositoryInfo != null && VersionControlUtils.IsHistorySupported(RepositoryInfo.VersionControl);
    }

    /// <inheritdoc/>
    protected override void OnTextChanged(EventArgs e)
    {
      base.OnTextChanged(e);

      OnBindablePropertyChanged(DestinationProperty.RevisionId);
    }

    private void UpdateNullValuePrompt()
    {
      // NullValuePrompt is what the editor shows while Text is null.
      if (RepositoryInfo == null)
        Properties.NullValuePrompt = VersionControlSR.SpecifyRepositoryToSelectRevision;
      else if (!IsHistorySupported())
        Properties.NullValuePrompt = VersionControlSR.SpecifiedVersionControlSystemIsNotSupported;
      else
        Properties.NullValuePrompt = null;
    }

    private void OnBindablePropertyChanged(DestinationProperty propertyId)
    {
      // With no subscribers, nothing happens.
      if (BindablePropertyChanged != null)
        BindablePropertyChanged(this, new PropertyChangedEventArgs<DestinationProperty>(propertyId));
    }

    private void popupEdit_QueryPopUp(object sender, CancelEventArgs e)
    {
      // The |= keeps a cancel already requested by another handler.
      e.Cancel |= !IsHistorySupported();

      if (!e.Cancel)
        revisionListControl.UpdateRevisionList(RepositoryInfo);
    }

    private void revisionSelector_TextChanged(object sender, EventArgs e)
    {
      OnBindablePropertyChanged(DestinationProperty.RevisionId);
    }

    private void revisionListControl_SelectedRevisionChanged(object sender, IRevision e)
    {
      ClosePopup();
      RevisionId = e == null ? null : e.RevisionId;
    }

    private void revisionSelector_ButtonClick(object sender, ButtonPressedEventArgs e)
    {
      // This is checked only in debug builds.
      Debug.Assert(IsHistorySupported());

      if (e.Button == headButton)
        RevisionId = null;
    }
    #endregion

    #region IBindablePropertyProvider Members

    public object GetProperty(DestinationProperty propertyId)
    {
      switch (propertyId)
      {
        case DestinationProperty.RepositoryInfo:
          return RepositoryInfo;

        case DestinationProperty.RevisionId:
          return RevisionId;

        default:
          // Only the two ids that IsPropertySupported accepts are handled.
          throw new NotImplementedException(Convert.ToString(propertyId));
      }
    }

    public bool IsPropertySupported(DestinationProperty propertyId)
    {
      return propertyId == DestinationProperty.RepositoryInfo ||
             propertyId == DestinationProperty.RevisionId;
    }

    public void SetProperty(DestinationProperty propertyId, object value)
    {
      switch (propertyId)
      {
        case DestinationProperty.RepositoryInfo:
          // A null value clears the repository. Any other type makes the cast throw.
          RepositoryInfo = (IRepositoryInfo)value;
          break;

        case DestinationProperty.RevisionId:
          // Convert.ToString turns null into an empty string, which the setter maps to the head
          // caption when history is supported.
          RevisionId = Convert.ToString(value);
          break;

        default:
          throw new NotImplementedException(Convert.ToString(propertyId));
      }
    }
    #endregion
  }
}
