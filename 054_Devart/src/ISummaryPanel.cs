/// <summary>
/// Panel contract: clear or display summary info, print, and start or stop refreshing.
/// </summary>
internal interface ISummaryPanel {
	bool IsRefreshing {
		get;
	}
	void ClearContents();
	void DisplayContents(Devart.SytaTor.ISummaryInfo summaryInfo, string objectNameToSelect);
	bool ReadyForUpdate();
	void Print();
	void StartRefresh();
	void StopRefresh();
}
