using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using DevExpress.XtraEditors.Drawing;

namespace Devart.SytaTor.UI.Interfaces
{
    /// <summary>
    /// Defines the contract for <see cref="DatabaseComboBoxPresenter"/>
    /// </summary>
    public interface IDatabaseComboBoxPresenter : INotifyPropertyChanged
    {
        /// <summary>
        /// The <see cref="Control"/> that represents the UI for database selection.
        /// </summary>
        Control View { get; set; }

        /// <summary>
        /// The <see cref="IDataConnectionSupport"/> to support the connection independet processing.
        /// </summary>
        IDataConnectionSupport ConnectionSupport { get; set; }

        /// <summary>
        /// Has no setter here; only the implementation decides whether selection follows
        /// ConnectionSupport.
        /// </summary>
        bool SynchronizeSelectedItemWithConnectionSupport { get; }

        /// <summary>
        /// Shown by the editor while no database is selected.
        /// </summary>
        string NullValuePromptText { get; }

        /// <summary>
        /// No setter; changes should be announced through PropertyChanged so the bound view
        /// updates.
        /// </summary>
        bool Enabled { get; }

        /// <summary>
        /// Determines whether system databases are allowed to be used.
        /// </summary>
        bool AllowSystemDatabases { get; set; }

        /// <summary>
        /// Asychronously gets a list of databases respective to the ConnectionSupport of the presenter
        /// </summary>
        /// <param name="forceRefresh">Determines whether the database list should be refreshed from the server.</param>
        /// <param name="token">The instance of <see cref="CancellationToken"/> to support a client-side cancellation.</param>
        /// <returns>The instance of <see cref="Task"/></returns>
        Task<IEnumerable<string>> GetDatabaseNamesAsync(bool forceRefresh, CancellationToken token);

        void OnActiveItemPressed(string activeOption);

        /// <summary>
        /// Receives the DevExpress button info, so the handler can tell which editor button was
        /// clicked.
        /// </summary>
        void OnButtonClick(EditorButtonObjectInfoArgs buttonInfo);
    }
}
