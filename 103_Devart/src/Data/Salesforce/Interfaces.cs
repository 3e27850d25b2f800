/*
 * Declares the internal Salesforce client contract plus three event delegates. ISalesforceClient
 * gathers queries, record writes, metadata description, change tracking and bulk-job management
 * behind one interface. It also extends IDataCommand and IDisposable, so each implementation must
 * support disposal. Bulk members link through their types: CreateJob yields the BulkJob that the
 * other job members take. CreateBatches yields a BatchStream, and AddBatch turns it into a Batch
 * that the batch members take.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.IO;
using System.Xml.XPath;
using System.ServiceModel;
using Devart.Data.Internal.PartnerService;
using Devart.Data.Salesforce.Bulk;
using Newtonsoft.Json;
using Devart.Data.Expressions;
using Devart.Data;

namespace Devart.Data.Salesforce
{
	internal interface ISalesforceClient : IDataCommand, IDisposable
	{
		IDataReaderCore BuildQuery(SqlNode node, bool flag1, bool flag2, bool flag3, bool flag4, string text);

		void SetOptions(HeaderOptions options);

		UserSessionInfo GetSettings();

		/// <summary>
		/// With params, a call that passes no names gets an empty array rather than null. An
		/// explicit null argument still arrives as null.
		/// </summary>
		List<KeyValueOptions[]> QueryRows(string query, params string[] names);

		QueryResult QueryAll(string query);

		/// <summary>
		/// Takes a query locator string, where QueryAll and QueryNext take query text.
		/// </summary>
		QueryResult QueryMore(string queryLocator);

		QueryResult QueryNext(string query);

		QueryResult QueryRelated(string objectName, string fieldName, string[] ids);

		string[] GetObjectIds(sObject[] objects, string name);

		string[] GetObjectErrors(sObject[] objects, string name);

		int CountRecords(string[] names);

		SaveResult[] InsertRecords(string objectName, sObject[] objects);

		SaveResult[] UpdateRecords(string objectName, sObject[] objects);

		UpsertResult[] UpsertRecords(string objectName, string externalIdField, sObject[] objects);

		DeleteResult[] DeleteRecords(sObject[] objects);

		DescribeGlobalResult DescribeGlobal();

		DescribeSObjectResult[] DescribeObjects(string[] names);

		DescribeSObjectResult DescribeObject(string name);

		DateTime GetServerTime();

		/// <summary>
		/// The ids come back as the return value, and a DateTime comes back through latest. As an
		/// out parameter, latest must be assigned by every implementation before it returns
		/// normally.
		/// </summary>
		string[] GetDeletedIds(string objectName, DateTime start, DateTime end, out DateTime latest);

		string[] GetUpdatedIds(string objectName, DateTime start, DateTime end, out DateTime latest);

		/// <summary>
		/// secondFlag defaults to false, so callers may omit it. The default value is fixed into
		/// each call site when that caller is built.
		/// </summary>
		BulkJob CreateJob(string objectName, BulkAction action, string externalIdField, bool flag, string contentType, bool secondFlag = false);

		void AbortJob(BulkJob job);

		void CloseJob(BulkJob job);

		void DeleteJob(BulkJob job);

		List<Batch> GetBatches(BulkJob job);

		Batch GetBatch(BulkJob job, string batchId);

		BatchStream CreateBatches(BulkJob job, BulkFieldInfo[] fields);

		Batch AddBatch(BulkJob job, BatchStream stream);

		void CloseBatch(Batch batch);

		void SetBatches(BulkJob job, Dictionary<string, Batch> batches);

		void SetBatchData(Batch batch, ErrorCollection errors);

		void SetBatchCallback(Batch batch, Action<string, bool, string> callback);

		string[] GetBatchResults(Batch batch);

		/// <summary>
		/// Bulk.Api is not imported in this file, so this QueryResult is a different type from the
		/// unqualified QueryResult that QueryAll returns.
		/// </summary>
		Bulk.Api.QueryResult GetBatchQuery(Batch batch, string resultId);

		Stream GetBatchStream(Batch batch, string resultId);

		void SetBatchIds(Batch batch, string[] ids, int count);
	}

	internal delegate void ResultEventHandler(object sender, SalesforceRowUpdatingEventArgs e);

	internal delegate void ErrorEventHandler(object sender, SalesforceRowUpdatedEventArgs e);

	/// <summary>
	/// Unlike the two delegates above, this one has no sender argument and passes only a name and
	/// an object value.
	/// </summary>
	internal delegate void LogEventHandler(string name, object value);
}
