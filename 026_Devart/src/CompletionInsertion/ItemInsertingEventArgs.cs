/*
 * Carries a completion item that is about to be inserted, along with the start and end points and
 * the insert mode given at construction. A column-completion builder can be attached afterwards
 * through SetSession, and HasSession is true only when that builder exists and has columns.
 */
using Devart.SytaTor;
using Devart.SytaTor.ZalbeLia;
using Devart.SytaTor.SqlParser.SqlTypes;
using System.Drawing;
using Devart.SytaTor.DeclarationRepository;

namespace CompletionInsertion
{
	class ItemInsertingEventArgs : ZalbeLiaEventArgs
	{
		ICompletionItem item;
		Point startLocation;
		Point endLocation;
		Devart.SytaTor.ZalbeLia.InsertItemMode insertMode;
		/// <summary>
		/// This stays null until SetSession is called, because the constructor never sets it.
		/// </summary>
		ColumnCompletion.ColumnCompletionBuilder session;

		public ItemInsertingEventArgs(string eventId, ICompletionItem item, Point point, Point rectPoint, Devart.SytaTor.ZalbeLia.InsertItemMode insertMode)
			: base(eventId)
		{
			this.item = item;
			startLocation = point;
			endLocation = rectPoint;
			this.insertMode = insertMode;
		}

		public ICompletionItem GetItem()
		{
			return item;
		}

		public ColumnCompletion.ColumnCompletionBuilder GetSession()
		{
			return session;
		}

		public void SetSession(ColumnCompletion.ColumnCompletionBuilder value)
		{
			session = value;
		}

		public bool HasSession()
		{
			return GetSession() != null && GetSession().HasColumns();
		}

		public Point GetStartLocation()
		{
			return startLocation;
		}

		public Point GetEndLocation()
		{
			return endLocation;
		}

		public Devart.SytaTor.ZalbeLia.InsertItemMode GetInsertMode()
		{
			return insertMode;
		}
	}
}
