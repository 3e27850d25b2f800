/*
 * A text address of a rename match that also acts as a search result, with settable display and
 * state values for that role. Its constructor passes zero for both extra base arguments.
 */
using System;
using Devart.SytaTor.ZalbeLia.Refactor.Rename.Models;
using Devart.Shell;
using Devart.Shell.Common;
using Devart.Shell.Common.Text;

namespace Devart.SytaTor.ZalbeLia.Refactor.Rename.Models
{
	public class RefactorAddress : TextAddress, ISearchResult
	{
		private string description;
		private string documentView;
		private Guid editorFactoryId;
		private string locationInfo;
		private string matchTextLine;
		private SearchResultState state;
		private string tempFileName;

		/// <summary>
		/// The default view is "Code", the same view name that GetTextEditor searches by default.
		/// </summary>
		public RefactorAddress(string moniker, TextSpan span)
			: base(moniker, span, 0, 0)
		{
			this.DocumentView = "Code";
		}

		public string Description
		{
			get { return description; }
			set { description = value; }
		}

		public string DocumentView
		{
			get { return documentView; }
			set { documentView = value; }
		}

		public Guid EditorFactoryId
		{
			get { return editorFactoryId; }
			set { editorFactoryId = value; }
		}

		public string LocationInfo
		{
			get { return locationInfo; }
			set { locationInfo = value; }
		}

		public string MatchTextLine
		{
			get { return matchTextLine; }
			set { matchTextLine = value; }
		}

		public SearchResultState State
		{
			get { return state; }
			set { state = value; }
		}

		/// <summary>
		/// No searchable target is ever supplied; this is always null.
		/// </summary>
		public ISearchable Target
		{
			get { return null; }
		}

		public string TempFileName
		{
			get { return tempFileName; }
			set { tempFileName = value; }
		}
	}
}
