namespace App.Progress {
    /// <summary>
    /// Receives progress notifications for an object list
    /// </summary>
	internal interface IProgressListener {
		/// <summary>
		/// Called as the copy of the given object list progresses.
		/// </summary>
		void OnProgress(xLpnd5l01HUH78Unqa.ObjectList objectList, Brr1B7EfXirplQA6up.CopyProgress importProgress);
	}
}
