/*
 * Event data for a comparison run. Progress events carry one position value. Error events carry a
 * message plus Handled, Action and AllowRetry values, which handlers may set.
 */
using System;

namespace Devart.SytaTor {

  #region CompareProgressEventArgs

  public class CompareProgressEventArgs : EventArgs {

    private int progressLengthPosition;

    public CompareProgressEventArgs(int position) {
      progressLengthPosition = position;
    }

    public int Position {
      get { return progressLengthPosition; }
    }
  }

  #endregion

  #region CompareErrorEventArgs

  public class CompareErrorEventArgs : EventArgs {

    private bool handled;
    private string errorMessage;
    private DescriberErrorAction action;
    private bool allowRetry;

    /// <summary>
    /// Retry is allowed by default; use the four-argument constructor to turn it off.
    /// </summary>
    public CompareErrorEventArgs(bool handled, string errorMessage, DescriberErrorAction action) :
      this(handled, errorMessage, action, true) {
    }

    public CompareErrorEventArgs(bool handled, string errorMessage, DescriberErrorAction action, bool allowRetry) {
      this.handled = handled;
      this.errorMessage = errorMessage;
      this.action = action;
      this.allowRetry = allowRetry;
    }

    public bool Handled {
      get { return handled; }
      set { handled = value; }
    }

    public string ErrorMessage {
      get { return errorMessage; }
    }

    public DescriberErrorAction Action {
      get { return action; }
      set { action = value; }
    }

    public bool AllowRetry {
      get { return allowRetry; }
      set { allowRetry = value; }
    }
  }

  #endregion


}
