using System;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Globalization;
using System.Text;
using System.Data;

namespace Devart.Data.Oracle
{
  /// <summary>
  /// Represents an Advanced Queuing queue administrator component.
  /// </summary>
  [ToolboxItem(true)]
  [DesignerSerializer("Devart.Data.Oracle.Design.OracleQueueAdminSerializer, Devart.Data.Oracle.Design", "System.ComponentModel.Design.Serialization.CodeDomSerializer, System.Design")]
  [DesignTimeVisible(true)]
  [ResourceDescription("QueueAdmin_Description")]
  [Designer("Devart.Data.Oracle.Design.OracleQueueAdminDesigner, Devart.Data.Oracle.Design")]
  internal class OracleQueue : Component, ISupportInitialize
  {
    private string queueName;
    private string queueTableName;
    private QueueOptions queueOptions = new QueueOptions();
    private OracleConnection connection;
    private bool inInit;
    private bool needReparseQueueName = false;

    /// <summary>
    /// Creates new instance of the <see cref="OracleQueue"/> class.
    /// </summary>
    public OracleQueue()
    {
      // Options start as a fresh default instance from the field initializer.
      needReparseQueueName = false;
    }

    /// <summary>
    /// Creates new instance of the <see cref="OracleQueue"/> class with
    /// the specified name.
    /// </summary>
    /// <param name="name">A name of queue to administrate.</param>
    public OracleQueue(string name)
    {
      // Goes through the property setter so the name is normalized and upper-cased.
      QueueName = name;
    }

    /// <summary>
    /// Creates new instance of the <see cref="OracleQueue"/> class with
    /// the specified name of queue and name of queue table.
    /// </summary>
    /// <param name="name">A name of queue to administrate.</param>
    /// <param name="queueTableName">A name of queue table to use.</param>
    public OracleQueue(string name, string queueTableName)
    {
      QueueName = name;
      QueueTableName = queueTableName;
    }

    /// <summary>
    /// Creates new instance of the <see cref="OracleQueue"/> class with
    /// the specified name and open connection.
    /// </summary>
    /// <param name="name">A name of queue to administrate.</param>
    /// <param name="connection">An open connection.</param>
    public OracleQueue(string name, OracleConnection connection)
    {
      QueueName = name;
      Connection = connection;
    }

    /// <summary>
    /// Creates new instance of the <see cref="OracleQueue"/> class with
    /// the specified name, queue table name and open connection.
    /// </summary>
    /// <param name="name">A name of queue to administrate.</param>
    /// <param name="queueTableName">A name of queue table to use.</param>
    /// <param name="connection">An open connection.</param>
    public OracleQueue(string name, string queueTableName,
      OracleConnection connection)
    {
      QueueName = name;
      QueueTableName = queueTableName;
      Connection = connection;
    }

    /// <summary>
    /// Creates new instance of the <see cref="OracleQueue"/> class with
    /// the specified name, queue table name, options of queue and open connection.
    /// </summary>
    /// <param name="name">A name of queue to administrate.</param>
    /// <param name="queueTableName">A name of queue table to use.</param>
    /// <param name="queueOptions">An options of queue to use.</param>
    /// <param name="connection">An open connection.</param>
    public OracleQueue(string name, string queueTableName,
      QueueOptions queueOptions, OracleConnection connection)
    {
      // Options are assigned after QueueName because the QueueName setter clears queueOptions
      // outside initialization. Reversing these lines would drop the caller's options.
      QueueName = name;
      QueueTableName = queueTableName;
      this.queueOptions = queueOptions;
      Connection = connection;
    }

    /// <summary>
    /// Creates and gets a queue administrated by the OracleQueue instance.
    /// </summary>
    /// <returns>An instance of the <see cref="CreatedQueue"/> class that
    /// represents queue created on the current queue admin state.</returns>
    public CreatedQueue Create()
    {
      // The connection must be open before anything else is checked.
      CheckReady();
      CheckQueueName();
      // A table name is required only for persistent and exception queues. Non-persistent types
      // may leave QueueTableName empty.
      if (Options.QueueType == QueueType.NormalQueue ||
        Options.QueueType == QueueType.ExceptionQueue)
        CheckQueueTableName();

      // This passes the raw field, which may be null. The null check in CreateQueueCore handles
      // that case for the non-persistent types.
      return CreateQueueWithOptions(queueName, queueTableName, Options, connection);
    }

    /// <summary>
    /// Creates a new non-persistent queue.
    /// </summary>
    /// <param name="name">A name of queue.</param>
    /// <param name="multipleConsumers">A multiple-consumer queue will be created if the value 
    /// is <b>true</b>, a single-consumer queue will be created if the value is <b>false</b>.</param>
    /// <param name="comment">A comment associated with the new queue.</param>
    /// <param name="connection">An open connection to use.</param>
    /// <returns>An instance of the <see cref="CreatedQueue"/> class that represents
    /// the new queue.</returns>
    public static CreatedQueue CreateQueue(string name, bool multipleConsumers, 
      string comment, OracleConnection connection)
    {
      QueueOptions newQueueOptions = new QueueOptions();
      if (multipleConsumers)
        newQueueOptions.QueueType = QueueType.NonPersistentMultiConsumer;
      else
        newQueueOptions.QueueType = QueueType.NonPersistentSingleConsumer;
      newQueueOptions.Comment = comment;

      // A null table name is passed because the non-persistent branch never reads it.
      return CreateQueueCore(name, null, newQueueOptions, connection);
    }

    /// <summary>
    /// Creates a new queue.
    /// </summary>
    /// <param name="name">A name of queue</param>
    /// <param name="queueTableName">A name of queue table to use.</param>
    /// <param name="connection">An open connection to use.</param>
    /// <returns>An instance of the <see cref="CreatedQueue"/> class that represents
    /// the new queue.</returns>
		public static CreatedQueue CreateQueue(string name, string queueTableName, OracleConnection connection)
    {
      return CreateQueueCore(name, queueTableName, new QueueOptions(), connection);
    }

    /// <summary>
    /// Creates a new queue.
    /// </summary>
    /// <param name="name">A name of queue.</param>
    /// <param name="queueTableName">A name of queue table to use.</param>
    /// <param name="queueOptions">Options for the queue.</param>
    /// <param name="connection">An open connection.</param>
    /// <returns>An instance of <see cref="CreatedQueue"/> class that
    /// represents the queue created.</returns>
    public static CreatedQueue CreateQueueWithOptions(string name, string queueTableName,
      QueueOptions queueOptions, OracleConnection connection)
    {
      // A null options object is accepted here and replaced with defaults, unlike in
      // CreateQueueCore.
      if (queueOptions == null)
        return CreateQueueCore(name, queueTableName, new QueueOptions(), connection);
      else
        return CreateQueueCore(name, queueTableName, queueOptions, connection);
    }

    /// <summary>
    /// This is the single path for every create. It validates arguments and then runs either the
    /// non-persistent or the persistent creation block.
    /// </summary>
    private static CreatedQueue CreateQueueCore(string name, string queueTableName,
      QueueOptions queueOptions, OracleConnection connection)
    {
      // An empty name is rejected the same way as null. Both throw ArgumentNullException.
      if ((name == null) || (name == String.Empty))
        throw new ArgumentNullException("name");

      if (connection == null)
        throw new ArgumentNullException("connection");
      if (connection.State != ConnectionState.Open)
        throw ConnectionErrors.ConnectionIsClosed();

      if (queueOptions == null)
        throw new ArgumentNullException("queueOptions");

      using (OracleCommand cmd = new OracleCommand())
      {
        cmd.Connection = connection;
        // Non-persistent queues need no queue table, so queueTableName is ignored on this branch.
        if (queueOptions.QueueType == QueueType.NonPersistentMultiConsumer ||
          queueOptions.QueueType == QueueType.NonPersistentSingleConsumer)
        {
          // PL/SQL BOOLEAN cannot be bound directly, so the flag is passed as an integer (1 or 0)
          // and converted with DIUTIL.INT_TO_BOOL.
          cmd.CommandText =
@"DECLARE
  multiple_consumers BOOLEAN := sys.DIUTIL.INT_TO_BOOL(:multiple_consumers);
BEGIN
  sys.dbms_aqadm.create_np_queue(
    :queue_name,
    multiple_consumers,
    :comment);
END;";
          cmd.Parameters.Add("queue_name", OracleDbType.VarChar).Value = name;
          if (queueOptions.QueueType == QueueType.NonPersistentMultiConsumer)
            cmd.Parameters.Add("multiple_consumers", OracleDbType.Integer).Value = Convert.ToInt32(true);
          else
            cmd.Parameters.Add("multiple_consumers", OracleDbType.Integer).Value = Convert.ToInt32(false);

          cmd.Parameters.Add("comment", OracleDbType.VarChar).Value = queueOptions.Comment;
        }
        else
        {
          // Persistent and exception queues need a queue table. This checks the table only after
          // the queue type is known.
          if ((queueTableName == null) || (queueTableName == String.Empty))
            throw new ArgumentNullException("queueTable");
          // The sixth argument is fixed as FALSE here and cannot be set through QueueOptions.
          cmd.CommandText =
@"BEGIN
  sys.dbms_aqadm.create_queue(
    :queue_name,
    :queue_table,
    :queue_type,
    :max_retries,
    :retry_delay,
    :retention_time,
    FALSE,
    :comment);
END;";

          cmd.Parameters.Add("queue_name", OracleDbType.VarChar).Value = name;
          cmd.Parameters.Add("queue_table", OracleDbType.VarChar).Value = queueTableName;
          // The QueueType enum value is passed straight through as an integer. Its numeric values
          // must therefore match what create_queue expects for the persistent kinds.
          cmd.Parameters.Add("queue_type", OracleDbType.Integer).Value = (int)queueOptions.QueueType;
          cmd.Parameters.Add("max_retries", OracleDbType.Double).Value = queueOptions.MaxRetries;
          cmd.Parameters.Add("retry_delay", OracleDbType.Double).Value = queueOptions.RetryDelay;
          cmd.Parameters.Add("retention_time", OracleDbType.Double).Value = queueOptions.RetentionTime;
          cmd.Parameters.Add("comment", OracleDbType.VarChar).Value = queueOptions.Comment;
        }
        cmd.ExecuteNonQuery();
      }

      // The returned object carries only the name and the connection. It does not hold the options
      // used to create the queue.
      return new CreatedQueue(name, connection);
    }

    /// <summary>
    /// Gets queue infomation from database meta-data and sets it IN OracleQueue instance.
    /// </summary>
    public void LoadProperties()
    {
      CheckReady();
      CheckQueueName();

      string queueTableSchemaName, queueTableObjectName;
      // Here the parse uses true as its last argument, unlike the setters. When QueueName has no
      // schema prefix, the schema comes back null.
      OracleNames.Parse(QueueName, out queueTableSchemaName, out queueTableObjectName, true);
      // An unqualified queue is looked up in the connecting user's schema. The name is upper-cased
      // to match how the catalog stores unquoted owners.
      if (queueTableSchemaName == null)
        queueTableSchemaName = connection.UserName.ToUpper(CultureInfo.InvariantCulture);

      // Both the queue and its queue table must belong to the same owner. The WHERE clause filters
      // on tab.owner, so a queue whose table is in another schema returns no row.
      string selectSQL =
        "SELECT qu.queue_type, qu.max_retries, qu.retry_delay, qu.retention, qu.user_comment, " +
        "tab.owner, tab.queue_table FROM sys.all_queues qu " +
        "LEFT OUTER JOIN sys.all_queue_tables tab ON qu.queue_table = tab.queue_table " +
        " WHERE qu.owner = :owner AND tab.owner = :owner AND qu.name = :queue_name";
      using (OracleCommand cmd = new OracleCommand(selectSQL, connection))
      {
        cmd.Parameters.Add("owner", OracleDbType.VarChar).Value = queueTableSchemaName;
        cmd.Parameters.Add("queue_name", OracleDbType.VarChar).Value = queueTableObjectName;
        using (OracleDataReader reader = cmd.ExecuteReader())
        {
          if (reader.Read())
          {
            // The catalog reports the type as text, and this maps it back onto QueueType. Any
            // value other than the two checked here is treated as a normal queue.
            if (reader.GetString(0).ToUpper(CultureInfo.InvariantCulture) == "EXCEPTION_QUEUE")
              Options.QueueType = QueueType.ExceptionQueue;
            else if (reader.GetString(0).ToUpper(CultureInfo.InvariantCulture) == "NON_PERSISTENT_QUEUE")
            {
              // A non-persistent queue is told apart by its queue table name. AQ$_MEM_MC marks the
              // multi-consumer kind, and every other table means single-consumer.
              if (reader.GetString(6) == "AQ$_MEM_MC")
                Options.QueueType = QueueType.NonPersistentMultiConsumer;
              else
                Options.QueueType = QueueType.NonPersistentSingleConsumer;
            }
            else
              Options.QueueType = QueueType.NormalQueue;

            // Columns are read by ordinal, so the order of the SELECT list must not change.
            Options.MaxRetries = reader.GetDouble(1);
            Options.RetryDelay = reader.GetDouble(2);
            Options.RetentionTime = reader.GetDouble(3);
            Options.Comment = reader.IsDBNull(4) ? null : reader.GetString(4);
            // The table name is schema-qualified only when it belongs to a different user than the
            // connection's. That keeps it in the same form the QueueTableName setter would
            // produce.
            if (connection.UserName.ToUpper(CultureInfo.InvariantCulture) != reader.GetString(5))
              queueTableName = OracleNames.MakeName(reader.GetString(5)) + "." + OracleNames.MakeName(reader.GetString(6));
            else
              queueTableName = OracleNames.MakeName(reader.GetString(6));
          }
          else
            throw new Exception("Queue " + QueueName + " does not exist.");
        }
      }
    }

    /// <summary>
    /// Destroys underlying queue.
    /// </summary>
    /// <remarks>
    /// If the underlyig queue uses non-persistent storage than the destroy operation automatically
    /// stops the queue before destroying it.
    /// </remarks>
    public void Drop()
    {
      CheckReady();
      CheckQueueName();

      // This uses the normalized name, which may be schema-qualified.
      DropQueue(queueName, connection);
    }

    /// <summary>
    /// Destroys the queue specified in the name parameter.
    /// </summary>
    /// <param name="name">A name of queue. Schema name can be prefixing object name.</param>
    /// <param name="connection">An open connection</param>
    /// <remarks>
    /// If the destroyed queue uses non-persistent storage that the destroy operation
    /// automatically stops the queue before destroying it.
    /// </remarks>
    public static void DropQueue(string name, OracleConnection connection)
    {
      // An empty name is rejected the same way as null, before the connection is checked.
      if ((name == null) || (name == String.Empty))
        throw new ArgumentNullException("name");
      if (connection == null)
        throw new ArgumentNullException("connection");
      if (connection.State != ConnectionState.Open)
        throw ConnectionErrors.ConnectionIsClosed();

      // A non-persistent queue is handled in the same call, because the remarks state that drop
      // stops it before destroying it.
      using (OracleCommand cmd =
        new OracleCommand("BEGIN\n   sys.dbms_aqadm.drop_queue(:queue_name);\n END;", connection))
      {
        cmd.Parameters.Add("queue_name", OracleDbType.VarChar).Value = name;
        cmd.ExecuteNonQuery();
      }
    }

    /// <summary>
    /// Sets the maximum number of attempts to dequeue messages.
    /// </summary>
    /// <param name="maxRetries">A maximum number of attempts to dequeue messages.</param>
    public void SetMaxRetries(int maxRetries)
    {
      // The -1 and null arguments mark the other attributes as unchanged in AlterQueue.
      AlterQueue(maxRetries, -1, -1, null);
    }

    /// <summary>
    /// Sets the number of seconds after which the messages are available for the next dequeue attempt.
    /// </summary>
    /// <param name="retryDelay">A delay in seconds.</param>
    public void SetRetryDelay(double retryDelay)
    {
      AlterQueue(-1, retryDelay, -1, null);
    }

    /// <summary>
    /// Sets the retention time in seconds of a message in the queue.
    /// </summary>
    /// <param name="retentionTime">The retention time in seconds.</param>
    public void SetRetentionTime(double retentionTime)
    {
      AlterQueue(-1, -1, retentionTime, null);
    }

    /// <summary>
    /// Sets the comment associated with the queue.
    /// </summary>
    /// <param name="comment">A comment associated with the queue.</param>
    public void SetComment(string comment)
    {
      AlterQueue(-1, -1, -1, comment);
    }

    /// <summary>
    /// Modifies the attributes of the queue.
    /// </summary>
    /// <param name="maxRetries">A maximum number of attempts to dequeue messages.</param>
    /// <param name="retryDelay">A number of seconds after which are the messages available for 
    /// next attempt of dequeue operation. Valid only if associated queue table has been
    /// created with multiple propagation enabled.</param>
    /// <param name="retentionTime">The retention time in seconds of a message in the queue.</param>
    /// <param name="comment">A comment associated with the queue.</param>
		public void AlterQueue(int maxRetries, double retryDelay, double retentionTime, string comment)
    {
			// The queue name sent is the normalized QueueName, not the raw string the caller
			// assigned.
			CheckReady();
			CheckQueueName();

			// The fifth argument is fixed as TRUE and cannot be chosen by callers.
			string alterSQL =
@"BEGIN
  sys.dbms_aqadm.alter_queue(
    :queue_name,
    :max_retries,
    :retry_delay,
    :retention_time,
    TRUE,
    :comment);
END;";

			using (OracleCommand cmd =
              new OracleCommand(alterSQL, connection))
            {
                cmd.Parameters.Add("queue_name", OracleDbType.VarChar).Value = QueueName;
                // A negative argument means "leave unchanged". It is sent as null rather than as
                // the number, so -1 never reaches the server as a real setting.
                if (maxRetries < 0)
                    cmd.Parameters.Add("max_retries", OracleDbType.Integer).Value = null;
                else
                    cmd.Parameters.Add("max_retries", OracleDbType.Integer).Value = maxRetries;

                if (retryDelay < 0)
                    cmd.Parameters.Add("retry_delay", OracleDbType.Double).Value = null;
                else
                    cmd.Parameters.Add("retry_delay", OracleDbType.Double).Value = retryDelay;

                if (retentionTime < 0)
                    cmd.Parameters.Add("retention_time", OracleDbType.Double).Value = null;
                else
                    cmd.Parameters.Add("retention_time", OracleDbType.Double).Value = retentionTime;

                cmd.Parameters.Add("comment", OracleDbType.VarChar).Value = comment;
                cmd.ExecuteNonQuery();
            }

			// Local options are updated only after the server call succeeds, and only for the
			// values that were actually sent. If ExecuteNonQuery throws, Options stay as they
			// were.
			if (maxRetries >= 0)
				Options.MaxRetries = maxRetries;
			if (retryDelay >= 0)
				Options.RetryDelay = retryDelay;
			if (retentionTime >= 0)
				Options.RetentionTime = retentionTime;
			// A null or empty comment does not overwrite the stored comment, even though the same
			// value was passed to the server.
			if ((comment != null) && (comment != ""))
				Options.Comment = comment;
        }

    /// <summary>
    /// Enables enqueueing of new messages to the managed queue.
    /// </summary>
    public void StartEnqueue()
    {
      StartQueue(true, false);
    }

    /// <summary>
    /// Enables dequeueing of messages from the managed queue.
    /// </summary>
    public void StartDequeue()
    {
      StartQueue(false, true);
    }

    /// <summary>
    /// Enables enqueueing and dequeueing of messages on the managed queue.
    /// </summary>
    public void StartQueue()
    {
      // Both flags set to true enable enqueue and dequeue in one call.
      StartQueue(true, true);
    }

    /// <summary>
    /// Enables the specified operations correspond to the enqueue or dequeue attribute of queue.
    /// </summary>
    /// <param name="enqueue">Use <b>true</b> to start enqueue operation on the queue, otherwise <b>false</b>.</param>
    /// <param name="dequeue">Use <b>true</b> to start dequeue operation on the queue, otherwise <b>false</b>.</param>
    public void StartQueue(bool enqueue, bool dequeue)
    {
      CheckReady();
      CheckQueueName();

      // The enqueue and dequeue flags are bound as integers because BOOLEAN cannot be bound. A
      // false flag is passed to start_queue as FALSE.
      string startSQL =
@"DECLARE
  enqueue BOOLEAN := sys.DIUTIL.INT_TO_BOOL(:enqueue);
  dequeue BOOLEAN := sys.DIUTIL.INT_TO_BOOL(:dequeue);
BEGIN
  sys.dbms_aqadm.start_queue(:queue_name, enqueue, dequeue);
END;";

      using (OracleCommand cmd =
        new OracleCommand(startSQL, connection))
      {
        cmd.Parameters.Add("queue_name", OracleDbType.VarChar).Value = queueName;
        cmd.Parameters.Add("enqueue", OracleDbType.Integer).Value = Convert.ToInt32(enqueue);
        cmd.Parameters.Add("dequeue", OracleDbType.Integer).Value = Convert.ToInt32(dequeue);
        cmd.ExecuteNonQuery();
      }
    }

    /// <summary>
    /// Disables enqueueing of new messages to the managed queue.
    /// </summary>
    public void StopEnqueue()
    {
      // The overloads without a wait argument default to waiting.
      StopEnqueue(true);
    }

    /// <summary>
    /// Disables enqueueing of new messages to the managed queue.
    /// </summary>
    /// <param name="wait">Use <b>true</b> to wait until current executed enqueuing
    /// operations are finished, otherwise <b>false</b>. When the value is <b>false</b>,
    /// current enqueuinging operations may fail.</param>
    public void StopEnqueue(bool wait)
    {
      StopQueue(true, false, wait);
    }

    /// <summary>
    /// Disables dequeueing of messages from the managed queue.
    /// </summary>
    public void StopDequeue()
    {
      StopDequeue(true);
    }

    /// <summary>
    /// Disables dequeueing of messages from the managed queue.
    /// </summary>
    /// <param name="wait">Use <b>true</b> to wait until current executed dequeuing
    /// operations are finished, otherwise <b>false</b>. When the value is <b>false</b>,
    /// current dequeuinging operations may fail.</param>
    public void StopDequeue(bool wait)
    {
      StopQueue(false, true, wait);
    }

    /// <summary>
    /// Disables enqueuing and dequeuing of messages from the managed queue.
    /// </summary>
    public void StopQueue()
    {
      StopQueue(true);
    }

    /// <summary>
    /// Disables enqueuing and dequeuing of messages from the managed queue.
    /// </summary>
    /// <param name="wait">Use <b>true</b> to wait until current executed enqueuing and dequeuing
    /// operations are finished, otherwise <b>false</b>. When the value is <b>false</b>,
    /// current enqueuinging and dequeuinging operations may fail.</param>
    public void StopQueue(bool wait)
    {
      StopQueue(true, true, wait);
    }

    /// <summary>
    /// Disables the specified operations on the queue. The operations correspond to the enqueue or
    /// dequeue attribute of the queue.
    /// </summary>
    /// <param name="enqueue">Use <b>true</b> to stop enqueue operation on the queue, otherwise <b>false</b>.</param>
    /// <param name="dequeue">Use <b>true</b> to stop dequeue operation on the queue, otherwise <b>false</b>.</param>
    /// <param name="wait">Use <b>true</b> to wait until current executed operations are finished,
    /// otherwise <b>false</b>. When the value is <b>false</b>, current operations may fail.</param>
    public void StopQueue(bool enqueue, bool dequeue, bool wait)
    {
      CheckReady();
      CheckQueueName();

      // The wait flag uses the same integer-to-BOOLEAN conversion. Passing false lets operations
      // already in progress fail, as the remarks describe.
      string stopSQL =
@"DECLARE
  enqueue BOOLEAN := sys.DIUTIL.INT_TO_BOOL(:enqueue);
  dequeue BOOLEAN := sys.DIUTIL.INT_TO_BOOL(:dequeue);
  wait    BOOLEAN := sys.DIUTIL.INT_TO_BOOL(:wait);
BEGIN
  sys.dbms_aqadm.stop_queue(:queue_name, enqueue, dequeue, wait);
END;";

      using (OracleCommand cmd =
        new OracleCommand(stopSQL, connection))
      {
        cmd.Parameters.Add("queue_name", OracleDbType.VarChar).Value = queueName;
        cmd.Parameters.Add("enqueue", OracleDbType.Integer).Value = Convert.ToInt32(enqueue);
        cmd.Parameters.Add("dequeue", OracleDbType.Integer).Value = Convert.ToInt32(dequeue);
        cmd.Parameters.Add("wait", OracleDbType.Integer).Value = Convert.ToInt32(wait);
        cmd.ExecuteNonQuery();
      }
    }

    /// <summary>
    /// Gets a list of registered subscribers on the queue.
    /// </summary>
    /// <returns>An instance of <see cref="SubscriberList"/> class that contains
    /// a list of registered subscribers.</returns>
    public SubscriberList GetSubscribers()
    {
      CheckReady();
      CheckQueueName();

      StringBuilder sb = new StringBuilder();
      // The server-side list is copied into bound output arrays. The loop reads subscribers(i - 1)
      // while writing to :names(i).
      sb.Append(
        "DECLARE\n" +
        "  subscribers sys.dbms_aqadm.aq$_subscriber_list_t;\n" +
        "  i binary_integer;\n" +
        "BEGIN\n" +
        "  subscribers := sys.dbms_aqadm.queue_subscribers(:queue_name);\n" +
        "  :count := subscribers.count;\n" +
        "  FOR i IN 1 .. :count LOOP\n" +
        "    :names(i)     := subscribers(i - 1).name;\n" +
        "    :addresses(i) := subscribers(i - 1).address;\n" +
        "  END LOOP;\n" +
        "END;");

      using (OracleCommand cmd =
        new OracleCommand(sb.ToString(), connection))
      {
        cmd.Parameters.Add("queue_name", OracleDbType.VarChar).Value = this.QueueName;
        OracleParameter param;
        param = new OracleParameter("count", OracleDbType.Integer);
        param.Direction = ParameterDirection.Output;
        cmd.Parameters.Add(param);

        // Each output array has room for at most 100 entries. Names are bound with a size of 30
        // and addresses with 1024.
        param = new OracleParameter("names", OracleDbType.VarChar);
        param.Direction = ParameterDirection.Output;
        param.Size = 30;
        param.ArrayLength = 100;
        cmd.Parameters.Add(param);

        param = new OracleParameter("addresses", OracleDbType.VarChar);
        param.Direction = ParameterDirection.Output;
        param.Size = 1024;
        param.ArrayLength = 100;
        cmd.Parameters.Add(param);

        cmd.ExecuteNonQuery();

        // Only the first count entries of the arrays are read. The rest of the 100 slots are
        // ignored.
        int size = (int)cmd.Parameters["count"].Value;        
        SubscriberList subscribers = new SubscriberList();
        // Names and addresses are paired by index, so both arrays must stay in the same order.
        for (int i = 0; i < size; i++)
          subscribers.Add(((string[])cmd.Parameters["names"].Value)[i],
            ((string[])cmd.Parameters["addresses"].Value)[i]);
        return subscribers;
      }
    }

    /// <summary>
    /// Adds a subscriber to the queue.
    /// </summary>
    public void AddSubscriber(Subscriber subscriber)
    {
      // This passes no rule and no transformation, with queueToQueue false and the default
      // delivery mode.
      AddSubscriber(subscriber, null, null, false, DeliveryMode.DefaultDeliveryMode);
    }

    /// <summary>
    /// Adds a subscriber to the queue.
    /// </summary>
    public void AddSubscriber(Subscriber subscriber, string rule)
    {
      AddSubscriber(subscriber, rule, null);
    }

    /// <summary>
    /// Adds a subscriber to the queue.
    /// </summary>
    public void AddSubscriber(Subscriber subscriber, string rule, string transformation)
    {
      AddSubscriber(subscriber, rule, transformation, false, DeliveryMode.DefaultDeliveryMode);
    }

    /// <summary>
    /// Adds a subscriber to the queue.
    /// </summary>
    public void AddSubscriber(Subscriber subscriber, string rule, string transformation, bool queueToQueue)
    {
      AddSubscriber(subscriber, rule, transformation, queueToQueue, DeliveryMode.DefaultDeliveryMode);
    }

    /// <summary>
    /// Adds a subscriber to the queue.
    /// </summary>
    public void AddSubscriber(Subscriber subscriber, string rule, string transformation,
      bool queueToQueue, DeliveryMode deliveryMode)
    {
      CheckReady();
      CheckQueueName();

      StringBuilder sb = new StringBuilder();
      // The third agent attribute is fixed at 0.
      sb.Append(
        "DECLARE\n" +
        "  subscriber sys.aq$_agent := sys.aq$_agent(:subscriber_name, :subscriber_address, 0);");
      // Servers at version 10.02 or later get the longer add_subscriber call with queue_to_queue
      // and delivery_mode. Older servers get the four-argument form.
      if (OracleIdentifierUtils.NormalizeVersionNumber(connection.ServerVersion).CompareTo("10.02") >= 0)
      {
        sb.Append(
        "  queue_to_queue BOOLEAN := sys.DIUTIL.INT_TO_BOOL(:queue_to_queue);\n" +
        "BEGIN\n" +
        "  sys.dbms_aqadm.add_subscriber(\n" +
        "    :queue_name,\n" +
        "    subscriber,\n" +
        "    :rule,\n" +
        "    :transformation,\n" +
        "    queue_to_queue,\n" +
        "    :delivery_mode);\n" +
        "END;");
      }
      else
      {
        sb.Append(
        "BEGIN\n" +
        "  sys.dbms_aqadm.add_subscriber(:queue_name, subscriber, :rule, :transformation);\n" +
        "END;");
      }

      using (OracleCommand cmd =
        new OracleCommand(sb.ToString(), connection))
      {
        cmd.Parameters.Add("queue_name", OracleDbType.VarChar).Value = this.QueueName;
        cmd.Parameters.Add("subscriber_name", OracleDbType.VarChar).Value = subscriber.Name;
        cmd.Parameters.Add("subscriber_address", OracleDbType.VarChar).Value = subscriber.Address;
        cmd.Parameters.Add("rule", OracleDbType.VarChar).Value = rule;
        cmd.Parameters.Add("transformation", OracleDbType.VarChar).Value = transformation;
        // This must repeat the same version test as the command text. Binding queue_to_queue and
        // delivery_mode to the older statement would leave parameters with no matching
        // placeholder.
        if (OracleIdentifierUtils.NormalizeVersionNumber(connection.ServerVersion).CompareTo("10.02") >= 0)
        {
          cmd.Parameters.Add("queue_to_queue", OracleDbType.Integer).Value = Convert.ToInt32(queueToQueue);
          // The DeliveryMode enum value is passed through as an integer.
          cmd.Parameters.Add("delivery_mode", OracleDbType.Integer).Value = (int)deliveryMode;
        }
        cmd.ExecuteNonQuery();
      }
    }

    /// <summary>
    /// Adds a subscriber to the queue.
    /// </summary>
    public void AddSubscriber(string subscriberName, string subscriberAddress)
    {
      // This builds the Subscriber from a name and address and then uses the default rule,
      // transformation and delivery mode.
      AddSubscriber(new Subscriber(subscriberName, subscriberAddress));
    }

    /// <summary>
    /// Removes a subscriber from the queue.
    /// </summary>
    public void RemoveSubscriber(Subscriber subscriber)
    {
      CheckReady();
      CheckQueueName();

      // The agent is built from name and address the same way AddSubscriber builds it, so removal
      // matches on those two values.
      using (OracleCommand cmd =
        new OracleCommand(
        "DECLARE\n" +
        "  subscriber sys.aq$_agent := sys.aq$_agent(:subscriber_name, :subscriber_address, 0);\n" +
        "BEGIN\n" +
        "  sys.dbms_aqadm.remove_subscriber(:queue_name, subscriber);\n" +
        "END;", connection))
      {
        cmd.Parameters.Add("queue_name", OracleDbType.VarChar).Value = queueName;
        cmd.Parameters.Add("subscriber_name", OracleDbType.VarChar).Value = subscriber.Name;
        cmd.Parameters.Add("subscriber_address", OracleDbType.VarChar).Value = subscriber.Address;
        cmd.ExecuteNonQuery();
      }
    }

    /// <summary>
    /// Alters subscriber's registration on the queue.
    /// </summary>
    public void AlterSubscriber(string subscriberName, string subscriberAddress,
      string rule, string transformation)
    {
      AlterSubscriber(new Subscriber(subscriberName, subscriberAddress), rule, transformation);
    }

    /// <summary>
    /// Alters subscriber's registration on the queue.
    /// </summary>
    public void AlterSubscriber(Subscriber subscriber, string rule, string transformation)
    {
      CheckReady();
      CheckQueueName();

      // Only the rule and transformation can be changed here. The agent is identified by name and
      // address.
      using (OracleCommand cmd =
        new OracleCommand(
        "DECLARE\n" +
        "  subscriber sys.aq$_agent := sys.aq$_agent(:subscriber_name, :subscriber_address, 0);\n" +
        "BEGIN\n" +
        "  sys.dbms_aqadm.alter_subscriber(\n" +
        "    :queue_name,\n" +
        "    subscriber,\n" +
        "    :rule,\n" +
        "    :transformation);\n" +
        "END;", connection))
      {
        cmd.Parameters.Add("queue_name", OracleDbType.VarChar).Value = queueName;
        cmd.Parameters.Add("subscriber_name", OracleDbType.VarChar).Value = subscriber.Name;
        cmd.Parameters.Add("subscriber_address", OracleDbType.VarChar).Value = subscriber.Address;
        cmd.Parameters.Add("rule", OracleDbType.VarChar).Value = rule;
        cmd.Parameters.Add("transformation", OracleDbType.VarChar).Value = transformation;
        cmd.ExecuteNonQuery();
      }
    }

    /// <summary>
    /// Grants specified privilege on the queue to the grantee without grant option.
    /// </summary>
    public void GrantQueuePrivilege(QueuePrivilege privilege, string granteeName)
    {
      // This grants without the grant option.
      GrantQueuePrivilege(privilege, granteeName, false);
    }

    /// <summary>
    /// Grants specified privilege on the queue to the grantee.
    /// </summary>
    public void GrantQueuePrivilege(QueuePrivilege privilege,
      string granteeName, bool grantOption)
    {
      CheckReady();
      CheckQueueName();

      using (OracleCommand cmd =
        new OracleCommand(
        "DECLARE\n" +
        "  grant_option BOOLEAN := sys.DIUTIL.INT_TO_BOOL(:grant_option);\n" +
        "BEGIN\n" +
        "  sys.dbms_aqadm.grant_queue_privilege(:privilege, :queue_name, :grantee, grant_option);\n" +
        "END;", connection))
      {
        // The privilege enum is turned into the text that grant_queue_privilege expects.
        cmd.Parameters.Add("privilege", OracleDbType.VarChar).Value = OracleNames.ConvertQueuePrivilegeToString(privilege);
        cmd.Parameters.Add("queue_name", OracleDbType.VarChar).Value = queueName;
        cmd.Parameters.Add("grantee", OracleDbType.VarChar).Value = granteeName;
        // The grant option is sent as an integer and converted to BOOLEAN on the server.
        cmd.Parameters.Add("grant_option", OracleDbType.Integer).Value = Convert.ToInt32(grantOption);
        cmd.ExecuteNonQuery();
      }
    }

    /// <summary>
    /// Revokes the privilege on the queue from the grantee.
    /// </summary>
    public void RevokeQueuePrivilege(QueuePrivilege privilege, string granteeName)
    {
      CheckReady();
      CheckQueueName();

      using (OracleCommand cmd =
        new OracleCommand(
        "BEGIN\n" +
        "  sys.dbms_aqadm.revoke_queue_privilege(:privilege, :queue_name, :grantee);\n" +
        "END;", connection))
      {
        cmd.Parameters.Add("privilege", OracleDbType.VarChar).Value = OracleNames.ConvertQueuePrivilegeToString(privilege);
        cmd.Parameters.Add("queue_name", OracleDbType.VarChar).Value = queueName;
        cmd.Parameters.Add("grantee", OracleDbType.VarChar).Value = granteeName;
        cmd.ExecuteNonQuery();
      }
    }

    /// <summary>
    /// Grants specified system privileges to the grantee.
    /// </summary>
    /// <param name="privilege">A system privilege grant.</param>
    /// <param name="grantee">The name of user or role. Use PUBLIC in this parameter
    /// to grant specified privileges to all users.</param>
    public void GrantSystemPrivilege(SystemPrivilege privilege, string grantee)
    {
      GrantSystemPrivilege(privilege, grantee, false);
    }

    /// <summary>
    /// Grants specified system privileges to the grantee.
    /// </summary>
    /// <param name="privilege">A system privilege grant.</param>
    /// <param name="grantee">The name of user or role. Use PUBLIC in this parameter
    /// to grant specified privileges to all users.</param>
    /// <param name="grantOption">Use <b>true</b> to allow the grantee to grant the privilege further.</param>
    public void GrantSystemPrivilege(SystemPrivilege privilege, string grantee, bool grantOption)
    {
      // The instance connection is checked here, and then the static overload checks it again.
      CheckReady();
      // The queue name is not needed, because system privileges are not tied to this queue.
      GrantSystemPrivilege(privilege, grantee, grantOption, connection);
    }

    /// <summary>
    /// Revokes specified system privileges from the grantee.
    /// </summary>
    /// <param name="privilege">A system privilege grant to revoke.</param>
    /// <param name="grantee">The name of user or role from whom the specified privileges
    /// are being revoked.</param>
    public void RevokeSystemPrivilege(SystemPrivilege privilege, string grantee)
    {
      // No queue name check is made, for the same reason as for the grant.
      CheckReady();
      RevokeSystemPrivilege(privilege, grantee, connection);
    }

    /// <summary>
    /// Grants specified system privileges to the grantee.
    /// </summary>
    /// <param name="privilege">A system privilege grant.</param>
    /// <param name="grantee">The name of user or role. Use PUBLIC in this parameter
    /// to grant specified privileges to all users.</param>
    /// <param name="connection">An open connection.</param>
    public static void GrantSystemPrivilege(SystemPrivilege privilege, string grantee,
      OracleConnection connection)
    {
      GrantSystemPrivilege(privilege, grantee, false, connection);
    }

    /// <summary>
    /// Grants specified system privileges to the grantee. If both <b>CreateAny</b> and
    /// <b>ManageAny</b> are specified, each of them is granted by a separate operation.
    /// </summary>
    /// <param name="privilege">A system privilege grant.</param>
    /// <param name="grantee">The name of user or role. Use PUBLIC in this parameter
    /// to grant specified privileges to all users.</param>
    /// <param name="grantOption">Use <b>true</b> to allow the grantee to grant the privilege further.</param>
    /// <param name="connection">An open connection.</param>
    public static void GrantSystemPrivilege(SystemPrivilege privilege, string grantee, bool grantOption,
      OracleConnection connection)
    {
      if (connection == null)
        throw new ArgumentNullException("connection");
      if (connection.State != ConnectionState.Open)
        throw ConnectionErrors.ConnectionIsClosed();

      using (OracleCommand cmd =
        new OracleCommand(
        "DECLARE\n" +
        "  admin_option BOOLEAN := sys.DIUTIL.INT_TO_BOOL(:admin_option);\n" +
        "BEGIN\n" +
        "  sys.dbms_aqadm.grant_system_privilege(:privilege, :grantee, admin_option);\n" +
        "END;", connection))
      {
        // The combined CreateAny and ManageAny value is sent as two separate grants. The command
        // and its bindings are reused, and only the privilege text changes between them.
        if (privilege == (SystemPrivilege.CreateAny |
          SystemPrivilege.ManageAny))
        {
          cmd.Parameters.Add("privilege", OracleDbType.VarChar).Value = 
            OracleNames.ConvertSystemPrivilegeToString(SystemPrivilege.CreateAny);
          cmd.Parameters.Add("grantee", OracleDbType.VarChar).Value = grantee;
          cmd.Parameters.Add("admin_option", OracleDbType.Integer).Value = Convert.ToInt32(grantOption);
          // If this first grant fails, ManageAny is never attempted. If the second grant fails,
          // the first one has already been executed.
          cmd.ExecuteNonQuery();

          cmd.Parameters["privilege"].Value =
            OracleNames.ConvertSystemPrivilegeToString(SystemPrivilege.ManageAny);
          cmd.ExecuteNonQuery();
        }
        else
        {
          // Any other value, including a single flag, is converted and sent in one call.
          cmd.Parameters.Add("privilege", OracleDbType.VarChar).Value =
            OracleNames.ConvertSystemPrivilegeToString(privilege);
          cmd.Parameters.Add("grantee", OracleDbType.VarChar).Value = grantee;
          cmd.Parameters.Add("admin_option", OracleDbType.Integer).Value = Convert.ToInt32(grantOption);
          cmd.ExecuteNonQuery();
        }
      }
    }

    /// <summary>
    /// Revokes specified system privileges from the grantee.
    /// </summary>
    /// <param name="privilege">A system privilege grant to revoke.</param>
    /// <param name="grantee">The name of user or role from whom the specified privileges
    /// are being revoked.</param>
    /// <param name="connection">An open connection.</param>
    public static void RevokeSystemPrivilege(SystemPrivilege privilege, string grantee,
      OracleConnection connection)
    {
      if (connection == null)
        throw new ArgumentNullException("connection");
      if (connection.State != ConnectionState.Open)
        throw ConnectionErrors.ConnectionIsClosed();

      using (OracleCommand cmd =
        new OracleCommand(
        "BEGIN\n" +
        "  sys.dbms_aqadm.revoke_system_privilege(:privilege, :grantee);\n" +
        "END;", connection))
      {
        // The combined value is revoked the same way it is granted: CreateAny first, then
        // ManageAny, on one reused command.
        if (privilege == (SystemPrivilege.CreateAny |
          SystemPrivilege.ManageAny))
        {
          cmd.Parameters.Add("privilege", OracleDbType.VarChar).Value = 
            OracleNames.ConvertSystemPrivilegeToString(SystemPrivilege.CreateAny);
          cmd.Parameters.Add("grantee", OracleDbType.VarChar).Value = grantee;
          cmd.ExecuteNonQuery();

          cmd.Parameters["privilege"].Value = 
            OracleNames.ConvertSystemPrivilegeToString(SystemPrivilege.ManageAny);
          // The grantee binding from the first call is reused for this second revoke.
          cmd.ExecuteNonQuery();
        }
        else
        {
          cmd.Parameters.Add("privilege", OracleDbType.VarChar).Value = 
            OracleNames.ConvertSystemPrivilegeToString(privilege);
          cmd.Parameters.Add("grantee", OracleDbType.VarChar).Value = grantee;
          cmd.ExecuteNonQuery();
        }
      }
    }

    /// <summary>
    /// Schedules a propagation.
    /// </summary>
    public void SchedulePropagation()
    {
      // DateTime.MinValue and -1 mark the start time, duration and latency as unspecified. They
      // are sent as null by the full overload.
      SchedulePropagation(null, DateTime.MinValue, -1, null, -1, null);
    }

    /// <summary>
    /// Schedules a propagation.
    /// </summary>
    public void SchedulePropagation(string destination)
    {
      SchedulePropagation(destination, DateTime.MinValue, -1, null, -1, null);
    }

    /// <summary>
    /// Schedules a propagation.
    /// </summary>
    public void SchedulePropagation(string destination, DateTime startTime)
    {
      SchedulePropagation(destination, startTime, -1, null, -1, null);
    }

    /// <summary>
    /// Schedules a propagation.
    /// </summary>
    public void SchedulePropagation(string destination, DateTime startTime, double duration)
    {
      SchedulePropagation(destination, startTime, duration, null, -1, null);
    }

    /// <summary>
    /// Schedules a propagation.
    /// </summary>
    public void SchedulePropagation(string destination, DateTime startTime, double duration,
      string nextTime)
    {
      SchedulePropagation(destination, startTime, duration, nextTime, -1, null);
    }

    /// <summary>
    /// Schedules a propagation.
    /// </summary>
    public void SchedulePropagation(string destination, DateTime startTime,
      double duration, string nextTime, double latency)
    {
      // This overload passes an empty string for destinationQueue, while the shorter ones pass
      // null.
      SchedulePropagation(destination, startTime, duration, nextTime, latency, "");
    }

    /// <summary>
    /// Schedules a propagation.
    /// </summary>
    public void SchedulePropagation(string destination, DateTime startTime,
      double duration, string nextTime, double latency,
      string destinationQueue)
    {
      CheckReady();
      CheckQueueName();

      using (OracleCommand cmd = new OracleCommand())
      {
        cmd.Connection = connection;
        // The destination_queue argument exists only on servers at version 10.02 or later. Both
        // the command text and the binding depend on this test.
        if (OracleIdentifierUtils.NormalizeVersionNumber(connection.ServerVersion).CompareTo("10.02") >= 0)
        {
          cmd.CommandText =
        "BEGIN\n" +
        "  sys.dbms_aqadm.schedule_propagation(\n" +
        "    :queue_name,\n" +
        "    :destination,\n" +
        "    :start_time,\n" +
        "    :duration,\n" +
        "    :next_time,\n" +
        "    :latency,\n" +
        "    :destination_queue);\n" +
        "END;";
        }
        else
        {
          cmd.CommandText =
        "BEGIN\n" +
        "  sys.dbms_aqadm.schedule_propagation(\n" +
        "    :queue_name,\n" +
        "    :destination,\n" +
        "    :start_time,\n" +
        "    :duration,\n" +
        "    :next_time,\n" +
        "    :latency);\n" +
        "END;";
        }

        cmd.Parameters.Add("queue_name", OracleDbType.VarChar).Value = queueName;
        cmd.Parameters.Add("destination", OracleDbType.VarChar).Value = destination;

        // DateTime.MinValue is the sentinel for "no start time" and is sent as DBNull.
        if (startTime == DateTime.MinValue)
          cmd.Parameters.Add("start_time", OracleDbType.TimeStamp).Value = DBNull.Value;
        else
          cmd.Parameters.Add("start_time", OracleDbType.TimeStamp).Value = startTime;

        // Negative duration and latency mean "not given" and are sent as DBNull. Zero is a real
        // value and is sent as 0.
        if (duration < 0)
          cmd.Parameters.Add("duration", OracleDbType.Double).Value = DBNull.Value;
        else
          cmd.Parameters.Add("duration", OracleDbType.Double).Value = duration;

        cmd.Parameters.Add("next_time", OracleDbType.VarChar).Value = nextTime;

        if (latency < 0)
          cmd.Parameters.Add("latency", OracleDbType.Double).Value = DBNull.Value;
        else
          cmd.Parameters.Add("latency", OracleDbType.Double).Value = latency;

        // The version test must match the one used to pick the command text. Otherwise the
        // parameter list and the placeholders disagree.
        if (OracleIdentifierUtils.NormalizeVersionNumber(connection.ServerVersion).CompareTo("10.02") >= 0)
          cmd.Parameters.Add("destination_queue", OracleDbType.VarChar).Value = destinationQueue;

        cmd.ExecuteNonQuery();
      }
    }

    /// <summary>
    /// Unschedules a propagation.
    /// </summary>
    public void UnschedulePropagation()
    {
      UnschedulePropagation(null, null);
    }

    /// <summary>
    /// Unschedules a propagation.
    /// </summary>
    public void UnschedulePropagation(string destination)
    {
      UnschedulePropagation(destination, null);
    }

    /// <summary>
    /// Unschedules a propagation.
    /// </summary>
    public void UnschedulePropagation(string destination, string destinationQueue)
    {
      CheckReady();
      CheckQueueName();

      using (OracleCommand cmd = new OracleCommand())
      {
        cmd.Connection = connection;
        // On 10.02 or later, destination_queue is included in the call. Older servers use the
        // two-argument form.
        if (OracleIdentifierUtils.NormalizeVersionNumber(connection.ServerVersion).CompareTo("10.02") >= 0)
          cmd.CommandText =
          "BEGIN\n" +
          "  sys.dbms_aqadm.unschedule_propagation(:queue_name, :destination, :destination_queue);\n" +
          "END;";
        else
          cmd.CommandText =
          "BEGIN\n" +
          "  sys.dbms_aqadm.unschedule_propagation(:queue_name, :destination);\n" +
          "END;";
        cmd.Parameters.Add("queue_name", OracleDbType.VarChar).Value = queueName;
        cmd.Parameters.Add("destination", OracleDbType.VarChar).Value = destination;
        // This binding depends on the same condition as the command text above.
        if (OracleIdentifierUtils.NormalizeVersionNumber(connection.ServerVersion).CompareTo("10.02") >= 0)
          cmd.Parameters.Add("destination_queue", OracleDbType.VarChar).Value = destinationQueue;
        cmd.ExecuteNonQuery();
      }
    }

    /// <summary>
    /// Alters a propagation.
    /// </summary>
    public void AlterPropagationSchedule(string destination, double duration,
      string nextTime, double latency)
    {
      AlterPropagationSchedule(destination, duration, nextTime, latency, null);
    }

    /// <summary>
    /// Alters a propagation.
    /// </summary>
    public void AlterPropagationSchedule(string destination, double duration,
      string nextTime, double latency, string destinationQueue)
    {
      CheckReady();
      CheckQueueName();

      using (OracleCommand cmd = new OracleCommand())
      {
        cmd.Connection = connection;
        // This is the same version split as the other propagation calls.
        if (OracleIdentifierUtils.NormalizeVersionNumber(connection.ServerVersion).CompareTo("10.02") >= 0)
          cmd.CommandText =
        "BEGIN\n" +
        "  sys.dbms_aqadm.alter_propagation_schedule(\n" +
        "    :queue_name,\n" +
        "    :destination,\n" +
        "    :duration,\n" +
        "    :next_time,\n" +
        "    :latency,\n" +
        "    :destination_queue);\n" +
        "END;";
        else
          cmd.CommandText =
        "BEGIN\n" +
        "  sys.dbms_aqadm.alter_propagation_schedule(\n" +
        "    :queue_name,\n" +
        "    :destination,\n" +
        "    :duration,\n" +
        "    :next_time,\n" +
        "    :latency);\n" +
        "END;";

        cmd.Parameters.Add("queue_name", OracleDbType.VarChar).Value = queueName;
        cmd.Parameters.Add("destination", OracleDbType.VarChar).Value = destination;

        // A negative duration or latency is sent as DBNull, the same as in SchedulePropagation.
        if (duration < 0)
          cmd.Parameters.Add("duration", OracleDbType.Double).Value = DBNull.Value;
        else
          cmd.Parameters.Add("duration", OracleDbType.Double).Value = duration;

        cmd.Parameters.Add("next_time", OracleDbType.VarChar).Value = nextTime;

        if (latency < 0)
          cmd.Parameters.Add("latency", OracleDbType.Double).Value = DBNull.Value;
        else
          cmd.Parameters.Add("latency", OracleDbType.Double).Value = latency;

        // This binding is tied to the version test that selected the command text.
        if (OracleIdentifierUtils.NormalizeVersionNumber(connection.ServerVersion).CompareTo("10.02") >= 0)
          cmd.Parameters.Add("destination_queue", OracleDbType.VarChar).Value = destinationQueue;

        cmd.ExecuteNonQuery();
      }
    }

    /// <summary>
    /// Enables a propagation.
    /// </summary>
    public void EnablePropagationSchedule()
    {
      EnablePropagationSchedule(null, null);
    }

    /// <summary>
    /// Enables a propagation.
    /// </summary>
    public void EnablePropagationSchedule(string destination)
    {
      EnablePropagationSchedule(destination, null);
    }

    /// <summary>
    /// Enables a propagation.
    /// </summary>
    public void EnablePropagationSchedule(string destination, string destinationQueue)
    {
      CheckReady();
      CheckQueueName();

      using (OracleCommand cmd = new OracleCommand())
      {
        cmd.Connection = connection;
        // The same version split as in UnschedulePropagation decides whether destination_queue is
        // passed.
        if (OracleIdentifierUtils.NormalizeVersionNumber(connection.ServerVersion).CompareTo("10.02") >= 0)
          cmd.CommandText =
          "BEGIN\n" +
          "  sys.dbms_aqadm.enable_propagation_schedule(:queue_name, :destination, :destination_queue);\n" +
          "END;";
        else
          cmd.CommandText =
          "BEGIN\n" +
          "  sys.dbms_aqadm.enable_propagation_schedule(:queue_name, :destination);\n" +
          "END;";
        cmd.Parameters.Add("queue_name", OracleDbType.VarChar).Value = queueName;
        cmd.Parameters.Add("destination", OracleDbType.VarChar).Value = destination;
        // This must match the condition used for the command text.
        if (OracleIdentifierUtils.NormalizeVersionNumber(connection.ServerVersion).CompareTo("10.02") >= 0)
          cmd.Parameters.Add("destination_queue", OracleDbType.VarChar).Value = destinationQueue;
        cmd.ExecuteNonQuery();
      }
    }

    /// <summary>
    /// Disables a propagation.
    /// </summary>
    public void DisablePropagationSchedule()
    {
      DisablePropagationSchedule(null, null);
    }

    /// <summary>
    /// Disables a propagation.
    /// </summary>
    public void DisablePropagationSchedule(string destination)
    {
      DisablePropagationSchedule(destination, null);
    }

    /// <summary>
    /// Disables a propagation.
    /// </summary>
    public void DisablePropagationSchedule(string destination, string destinationQueue)
    {
      CheckReady();
      CheckQueueName();

      using (OracleCommand cmd = new OracleCommand())
      {
        cmd.Connection = connection;
        // The same version split as in UnschedulePropagation decides whether destination_queue is
        // passed.
        if (OracleIdentifierUtils.NormalizeVersionNumber(connection.ServerVersion).CompareTo("10.02") >= 0)
          cmd.CommandText =
          "BEGIN\n" +
          "  sys.dbms_aqadm.disable_propagation_schedule(:queue_name, :destination, :destination_queue);\n" +
          "END;";
        else
          cmd.CommandText =
          "BEGIN\n" +
          "  sys.dbms_aqadm.disable_propagation_schedule(:queue_name, :destination);\n" +
          "END;";
        cmd.Parameters.Add("queue_name", OracleDbType.VarChar).Value = queueName;
        cmd.Parameters.Add("destination", OracleDbType.VarChar).Value = destination;
        // This must match the condition used for the command text.
        if (OracleIdentifierUtils.NormalizeVersionNumber(connection.ServerVersion).CompareTo("10.02") >= 0)
          cmd.Parameters.Add("destination_queue", OracleDbType.VarChar).Value = destinationQueue;
        cmd.ExecuteNonQuery();
      }
    }

    /// <summary>
    /// Verifies a queue types between source queue and destination queue.
    /// </summary>
    public bool VerifyQueueTypes(string destQueueName)
    {
      // A null destination is passed through as the destination argument.
      return VerifyQueueTypes(destQueueName, null);
    }

    /// <summary>
    /// Verifies a queue types between source queue and destination queue.
    /// </summary>
    public bool VerifyQueueTypes(string destQueueName, string destination)
    {
      CheckReady();
      CheckQueueName();

      using (OracleCommand cmd =
        new OracleCommand(
        "BEGIN\n" +
        "  sys.dbms_aqadm.verify_queue_types(:src_queue_name, :dest_queue_name, :destination, :rc);\n" +
        "END;", connection))
      {
        cmd.Parameters.Add("src_queue_name", OracleDbType.VarChar).Value = queueName;
        cmd.Parameters.Add("dest_queue_name", OracleDbType.VarChar).Value = destQueueName;
        cmd.Parameters.Add("destination", OracleDbType.VarChar).Value = destination;
        // The result comes back through an integer output parameter.
        OracleParameter param = new OracleParameter("rc", OracleDbType.Integer);
        param.Direction = ParameterDirection.Output;
        cmd.Parameters.Add(param);

        cmd.ExecuteNonQuery();
        // Convert.ToBoolean treats any nonzero value as true and 0 as false.
        return Convert.ToBoolean(cmd.Parameters["rc"].Value);
      }
    }

    /// <summary>
    /// Every instance operation that targets a queue calls this check, so it fails before any SQL
    /// is sent.
    /// </summary>
    void CheckQueueName()
    {
      if ((queueName == null) || (queueName == string.Empty))
        throw new Exception("QueueName property has not been initialized.");
    }

    /// <summary>
    /// This is only called from Create, and only for persistent and exception queues.
    /// </summary>
    void CheckQueueTableName()
    {
      if ((queueTableName == null) || (queueTableName == string.Empty))
        throw new Exception("QueueTableName property must be initialized to create persistent queue.");
    }

    /// <summary>
    /// The connection must exist and be open. A closed connection throws the same error as the
    /// static helpers.
    /// </summary>
    void CheckReady()
    {
      if (connection == null)
        throw new Exception("Connection property has not been initialized.");
      if (connection.State != ConnectionState.Open)
        throw ConnectionErrors.ConnectionIsClosed();
    }

    /// <summary>
    /// The designer writes Options only when they differ from a default QueueOptions. The result
    /// depends on how QueueOptions implements Equals.
    /// </summary>
    bool ShouldSerializeOptions()
    {
      return !Options.Equals(new QueueOptions());
    }

    /// <summary>
    /// Resetting replaces the options with a fresh default instance rather than null.
    /// </summary>
    void ResetOptions()
    {
      Options = new QueueOptions();
    }

    /// <summary>
    /// Serialization is needed only when the queue name must be reparsed or a connection is set.
    /// </summary>
    private bool NeedToSerialize()
    {
      return needReparseQueueName || Connection != null;
    }

    /// <summary>
    /// Signals the object that initialization is starting.
    /// </summary>
    public void BeginInit()
    {
      // While this flag is set, changing QueueName keeps the options.
      inInit = true;
    }

    /// <summary>
    /// Signals the object that initialization is complete.
    /// </summary>
    public void EndInit()
    {
      // Ending initialization only clears the flag. It does not reparse or validate anything.
      inInit = false;    
    }

    /// <summary>
    /// Gets or sets the name of the managed queue.
    /// </summary>
    /// <value>A string value specifying the name of the queue.</value>
    /// <remarks>
    /// <para>
    /// The property must have value to use all administrator operations.
    /// </para>
    /// </remarks>
    public string QueueName
    {
      // Never returns null. An unset name reads as an empty string.
      get
      {
        if (queueName == null)
          return string.Empty;
        return queueName;
      }
      set
      {
        // Assigning the same value does nothing, which also keeps the options.
        if (queueName != value)
        {
          if (value != null && value != string.Empty)
          {
            string schemaName, objectName;
            // Split into schema and object parts so that each part can be case-normalized on its
            // own. The last argument is false here, while LoadProperties passes true.
            OracleNames.Parse(value, out schemaName, out objectName, false);

            // Unquoted identifiers are upper-cased with the invariant culture, so "scott.q1" is
            // stored as "SCOTT.Q1". Quoted parts keep their case and their quotes.
            if (schemaName != null && schemaName != string.Empty && !OracleNames.IsQuoted(schemaName))
              schemaName = schemaName.ToUpper(CultureInfo.InvariantCulture);
            if (objectName != null && objectName != string.Empty && !OracleNames.IsQuoted(objectName))
              objectName = objectName.ToUpper(CultureInfo.InvariantCulture);
            // The schema prefix is re-added only when one was given. A bare name stays unqualified
            // and is resolved against the connection's user later.
            if (schemaName != null && schemaName != string.Empty)
              queueName = schemaName + "." + objectName;
            else
              queueName = objectName;
          }
          else
            queueName = value;
          // Changing the queue name discards the current options, so settings loaded or set for
          // one queue never carry over to another. Inside BeginInit/EndInit the options are kept,
          // because the designer may assign them before the name.
          if (!inInit)
            queueOptions = null;
        }
      }
    }

		/// <summary>
		/// Gets or sets the name of the queue table associated with the managed queue.
		/// </summary>
		/// <value>A string value specifying the name of queue table.</value>
		/// <remarks>
		/// <para>
		/// The property is used when creating a queue.
		/// </para>
		/// </remarks>
    public string QueueTableName
    {
      // Never returns null. An unset table name reads as an empty string.
      get
      {
        if (queueTableName == null)
          return string.Empty;
        else
          return queueTableName;
      }
      set
      {
        // This setter normalizes the name the same way QueueName does, but it never clears the
        // options.
        if (queueTableName != value)
        {
          if (value != null && value != string.Empty)
          {
            string schemaName, objectName;
            OracleNames.Parse(value, out schemaName, out objectName, false);

            if (schemaName != null && schemaName != string.Empty && !OracleNames.IsQuoted(schemaName))
              schemaName = schemaName.ToUpper(CultureInfo.InvariantCulture);
            if (objectName != null && objectName != string.Empty && !OracleNames.IsQuoted(objectName))
              objectName = objectName.ToUpper(CultureInfo.InvariantCulture);
            if (schemaName != null && schemaName != string.Empty)
              queueTableName = schemaName + "." + objectName;
            else
              queueTableName = objectName;
          }
          else
            queueTableName = value;
        }
      }
    }

		/// <summary>
		/// Gets or sets a set of options for creating a queue. 
		/// </summary>
		/// <value>An instance of the <see cref="QueueOptions"/> class that represents
		/// specified options.</value>
		/// <remarks>
		/// <para>
		/// To specify options, create an instance of the <see cref="QueueOptions"/>
		/// class, initialize the object with options value and assign the instance to
		/// the <b>Options</b> property.
		/// </para>
		/// <para>
		/// The property is used when creating a queue.
		/// </para>
		/// </remarks>
    public QueueOptions Options
    {
      // Created lazily, because the QueueName setter and callers may leave the field null. Reading
      // Options therefore never yields null.
      get
      {
        if (queueOptions == null)
          queueOptions = new QueueOptions();
        return queueOptions;
      }
      // A null assignment is allowed. The getter replaces it with default options on the next
      // read.
      set
      {
        queueOptions = value;
      }
    }

		/// <summary>
		/// Gets or sets the connection.
		/// </summary>
		/// <value>A connection to an Oracle data server.</value>
    public OracleConnection Connection
    {
      get
      {
        return connection;
      }
      set
      {
        // No state check is made here. An open connection is required only when an operation runs.
        connection = value;
      }
    }
  }
}
