/*
 * Loads database objects for each content-type bucket as an async operation and gathers them into
 * one sorted set of entries. DoWork runs LoadObjects, which reuses one command across all buckets,
 * opening and locking the connection for each bucket before fetching its objects. CollectObjects
 * walks what was fetched, recursing through collections and their extended sub-collections, and
 * keeps each object that passes the filter and has a name. DoCancel cancels the shared command
 * while it runs, and CollectObjects checks for cancellation between children. Results holds the
 * set once loading ends, and Dispose clears it.
 */
using System;
using System.Data;
using System.Collections.Generic;
using Devart.Shell;
using Devart.Shell.Utils;
using Devart.SytaTor;
using Devart.SytaTor.Data;
using ON62akRlGIM5QTc63Q;
using Devart.SytaTor.Resources;
using Devart.SytaTor.Utils;
using System.ComponentModel;
using QS7KBl5DLKbxS3NCUU;
using Wintellect.PowerCollections;

namespace DatabaseObjects {
    internal class DbObjectLoader: AsyncOperation, IDisposable {
        private bool disposed;
        private IDatabase database;
        private Dictionary<string, int> contentTypes;
        private	ObjectNameSelector	nameSelector;
        private	Predicate<IDbObject> objectsFilter;
        private IDbCommandExtension command;
        private OrderedSet<SortableEntry> results;

        public DbObjectLoader(IDatabase database, Dictionary<string, int>	listContentTypes,	ObjectNameSelector	nameSelector, Predicate<IDbObject>	objectsFilter)	: base(null) {
            this.database = database;
            this.contentTypes = listContentTypes;
            this.nameSelector	= nameSelector;
            this.objectsFilter	= objectsFilter;
        }		
 
        public OrderedSet<SortableEntry> Results {
            get {
                return this.results;
            }
        }

        protected override void DoWork() {
            this.LoadObjects();
        }

        protected override void DoCancel() {
            base.DoCancel();
            // The field is copied to a local because LoadObjects can set it to null on its own
            // thread between the null check and the Cancel call.
            IDbCommandExtension runningCommand = this.command;
            if (runningCommand != null && runningCommand.IsExecuting) {
                runningCommand.Cancel();
            }
        }

        internal void LoadObjects() {
            // Each call replaces the previous set, which is ordered by comparing the SortKey
            // returned by each entry's V0WNLbuJpI.
            this.results = new OrderedSet<SortableEntry>((x, y) => System.Globalization.SortKey.Compare(x.V0WNLbuJpI(), y.V0WNLbuJpI()));
            // The command is kept in a field so that DoCancel can reach the query that is
            // currently running.
            this.command = this.database.ConnectionSupport.CreateCommand(null);
            try {
                foreach (KeyValuePair<string, int> bucketKey in this.contentTypes) {
                    // The connection is opened again for each bucket, then locked and bound to the
                    // shared command.
                    this.database.ConnectionSupport.OpenFromAsyncOperation(this);
                    this.command.Connection = this.database.ConnectionSupport.LockIDbConnection(null);
                    try {
                        object objects = this.database.GetObjects(bucketKey.Key, command, this);
                        if (objects != null) {
                            this.CollectObjects(objects, bucketKey.Value, this.database.SchemaType, this.results, this.command);
                        }
                    }
                    finally {
                        // The unlock sits in a finally block so that a failing or cancelled fetch
                        // never leaves the connection locked.
                        this.database.ConnectionSupport.UnlockIDbConnection(command.Connection);
                        this.command.Connection = null;
                    }
                }
            }
            finally {
                // Clearing the field makes a later DoCancel skip a command that is no longer in
                // use.
                this.command = null;
            }
        }

        private void CollectObjects(object	item, int contentType, SchemaType schemaType, ICollection<SortableEntry>	list, IDbCommandExtension dbCommand) {
            Devart.Guard.ArgumentNotNull(item, "item");

            IDbObject node = null;
            IDbObjectCollection isc = null;
            if ((node = item as IDbObject) != null) {
                String keyValue = String.Empty;
                if (this.objectsFilter == null || this.objectsFilter(node)) {
                    // An object that passes the filter is still skipped when the selector returns
                    // null or an empty name.
                    if (!String.IsNullOrEmpty(keyValue = this.nameSelector(node)))
                        list.Add(new SortableEntry(keyValue, contentType, node));
                }
            } else if ((isc = item as IDbObjectCollection) != null) {
                foreach (Object child in isc) {
                    // The exception unwinds through the finally blocks in LoadObjects, which
                    // unlock the connection.
                    if (base.CancelRequested)
                        throw new OperationCanceledException();
                    this.CollectObjects(child, contentType, schemaType, list, dbCommand);
                }
                IDbObjectExtendedCollection isce = isc as IDbObjectExtendedCollection;
                if (isce != null)
                    foreach (IDbObjectCollection sc in isce.SubCollections) {
                        // Each sub-collection is filled through CreateChildren before it is
                        // walked, and its items keep the parent's content type.
                        sc.CreateChildren(null, dbCommand, false, schemaType, this);
                        this.CollectObjects(sc, contentType, schemaType, list, dbCommand);
                    }
            } else {
                string typeName = item.GetType().ToString();
                // The type name is passed as the parameter name and is also appended to the
                // message.
                throw new ArgumentException("Object type not supported" + typeName, typeName);
            }
        }

        public void Dispose() {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        private void Dispose(bool disposing) {
            if (!disposed) {
                // When called from the finalizer, only the flag is set and the fields are left
                // alone.
                if (disposing) {
                    nameSelector = null;
                    results = null;
                }
                disposed = true;
            }
        }

        ~DbObjectLoader() {
            this.Dispose(false);
        }
    }
}
