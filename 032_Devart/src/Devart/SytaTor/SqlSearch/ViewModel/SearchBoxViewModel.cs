/*
 * Exposes a search box's text and processing flag as bindable properties that read and write
 * through the core control and raise PropertyChanged on each set. NavigateOrSearch acts as a
 * toggle: while a search runs it raises StopRequested and returns. Otherwise it sets the search
 * string, records a non-null choice in the suggestion history, and raises SearchRequested.
 */
using System;
using System.ComponentModel;
using Devart.Common;
using Devart.SytaTor.SqlSearch.Core;
using Devart.SytaTor.SqlSearch.ViewModel;

namespace Devart.SytaTor.SqlSearch.ViewModel
{
	internal class SearchBoxViewModel : INotifyPropertyChanged
	{
		private SearchControlCore.ICoreControl _coreControlInterface;
		private SuggestionHistory.SuggestionModel _suggestionModel;
		public event EventHandler SearchRequested;
		public event EventHandler StopRequested;
		[Bindable(true)]
		public string SearchString
		{
			get
			{
				return _coreControlInterface.SearchString;
			}

			set
			{
				// The core control is written before the notification, so listeners that read
				// SearchString on PropertyChanged see the new value.
				_coreControlInterface.SearchString = value;
				if (PropertyChanged != null)
					PropertyChanged(this, new PropertyChangedEventArgs("SearchString"));
			}
		}

		[Bindable(true)]
		public bool SearchProcessing
		{
			get { return _coreControlInterface.SearchProcessing; }
			set
			{
				_coreControlInterface.SearchProcessing = value;
				if (PropertyChanged != null)
					PropertyChanged(this, new PropertyChangedEventArgs("SearchProcessing"));
			}
		}

		public SearchBoxViewModel(SearchControlCore.ICoreControl coreControl)
		{
			_coreControlInterface = coreControl;
			_suggestionModel = new SuggestionHistory.SuggestionModel();
		}

		[Bindable(true)]
		public object Items{get{return _suggestionModel.Items;} }

		public void NavigateOrSearch(object seekElement)
		{
			if (SearchProcessing)
			{
				if(StopRequested!=null)
					StopRequested(this, EventArgs.Empty);
				return;
			}
			else if (seekElement != null)
			{
				// Setting the property raises PropertyChanged before the element is added to and
				// saved in the history.
				SearchString = seekElement.ToString();
				_suggestionModel.AddItem(seekElement);
				_suggestionModel.SaveItems();
			}
			else
			{
				// A null element still leads to a search, run with an empty string.
				SearchString = string.Empty;
			}
			if (SearchRequested != null)
				SearchRequested(this, EventArgs.Empty);
		}

		public void LookForSuggestions(string searchString)
		{
			// Null or empty input leaves the current suggestions unchanged.
			if (string.IsNullOrEmpty(searchString)) return;
			_suggestionModel.UpdateSuggestions(searchString);
		}

		public event PropertyChangedEventHandler PropertyChanged;
	}
}
