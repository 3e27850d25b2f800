/*
 * Watches one asynchronous SQL operation. Each ShowData event sends the result tables to the
 * default data view, skipped while that view is refreshing. Done unsubscribes both handlers and
 * clears the operation reference.
 */
using System;
using Devart.SytaTor;
using Devart.Shell;

class SqlOperationObserver
{
	private IAsyncSqlOperation m_operation;

	public  SqlOperationObserver(IAsyncSqlOperation operation)
	{
		GC.SuppressFinalize(this);
		this.m_operation = operation;
		operation.Done += OperationDone;
		operation.ShowData += operation_ShowData;
	}

	void OperationDone(object sender, AsyncOperationEventArgs e)
	{
		m_operation.ShowData -= operation_ShowData;
		m_operation.Done -= OperationDone;
		m_operation = null;
		GC.ReRegisterForFinalize(this);
	}

	void operation_ShowData(object sender, ShowDataEventArgs e)
	{
		IDataView dataView = Devart.Shell.ServiceManager.GetService<IDataViewService>().DefaultDataView;
		if (dataView.IsRefreshing)
			return;

		// The view takes the operation's connection support before it receives the tables.
		dataView.ConnectionSupport = m_operation.ConnectionSupport;
		dataView.ViewData(e.Tables);
	}
}
