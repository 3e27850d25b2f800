/*
 * Event arguments for inserting a completion item. They carry the item, the caret position, the
 * point within the word and the insert mode, all fixed at construction, plus an EchoManager that
 * can be attached later.
 */
using System.Drawing;

using Devart.SytaTor.ZalbeLia;
using Devart.SytaTor.ZalbeLia.Core.Features.MemberList;

namespace Devart.SytaTor.ZalbeLia
{
	class InsertItemArgs : ZalbeLiaEventArgs
  {
	  private ICompletionItem _item;
	  private Point _caret;
	  private Point _pointInWord;
	  private InsertItemMode _mode;
		private EchoManager _echoManager;

    public InsertItemArgs(string eventId, ICompletionItem item,
      Point caret, Point pointInWord, InsertItemMode mode)
      : base(eventId)
    {
      _item = item;
      _caret = caret;
      _pointInWord = pointInWord;
      _mode = mode;
    }

    public ICompletionItem Item
    {
      get { return _item; }
    }

		public EchoManager EchoManager
	  {
		  get { return _echoManager; }
		  set { _echoManager = value; }
	  }

    /// <summary>
    /// True only when a manager is attached and it holds at least one item; a manager that holds
    /// only owners counts as absent.
    /// </summary>
    public bool HasEchoManager
    {
      get { return EchoManager != null && EchoManager.HasItems; }
    }

    public Point Caret
    {
      get { return _caret; }
    }

    public Point PointInWord
    {
      get { return _pointInWord; }
    }

    public InsertItemMode Mode
    {
      get { return _mode; }
    }
  }
}
