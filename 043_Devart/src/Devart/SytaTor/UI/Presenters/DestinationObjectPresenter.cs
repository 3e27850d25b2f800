/*
 * Presents a database's destination objects as a list of view models passed in at construction,
 * and lets callers find items by name or position or create a table object that does not exist
 * yet. A table name is normalized, then qualified with the database name by GetNewObjectName,
 * which subclasses override to add more parts. The qualified name is checked against the list
 * before anything is built. The connection, database name and object cache come from the base
 * presenter and the container.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using Devart.Data;
using Devart.SytaTor.ComponentModel;
using Devart.SytaTor.Controls;
using Devart.SytaTor.UI.ViewModel;
using Devart.Shell;
using Devart.SytaTor.Data;
using Devart.SytaTor.Resources;
using Devart.SytaTor.UI;
using System.Collections.Generic;
using Devart.SytaTor.UI.Interfaces;
using System.Collections.Concurrent;
using System.Globalization;

namespace Devart.SytaTor.UI.Presenters
{
	public class DestinationObjectPresenter : DatabaseDestinationPresenter, IDestinationObjectPresenter, IDatabaseDestinationPresenter, IConnectionDestinationPresenter, IDestination, IBindablePropertyProvider<DestinationProperty>, INotifyPropertyChanged
	{
		private readonly IList models;

		public IList DataSource => models;

		public DestinationObjectPresenter(IIocContainer container, IList models)
			: base(container)
		{
			this.models = models;
		}

		/// <summary>
		/// Returns null when no connection, database name or table name is set, and throws when the
		/// qualified name is already listed or the database is not found. The connection's manager
		/// builds the object without using the cache, and it is marked IsNotCreated with state
		/// None, so it stands for a table that has not been made yet.
		/// </summary>
		public IDbTable СreateTable(string tableName)
		{
			string text = NameConverter.NormalizeObjectName(tableName);
			string name = GetNewObjectName(text);
			// The duplicate check compares full names without regard to case.
			if (FindItemIndex(name, fullName: true) >= 0)
			{
				throw new MessageException(string.Format(CultureInfo.CurrentCulture, DbErrorsRes.ObjectExists, GlossaryRes.Table, text));
			}
			if (ConnectionSupport == null || string.IsNullOrEmpty(DatabaseName) || string.IsNullOrEmpty(tableName))
			{
				return null;
			}
			IDbObjectManager manager = container.Resolve<IDbObjectCache>().GetManager(ConnectionSupport);
			if (manager.FindDatabase(DatabaseName) == null)
			{
				throw new MessageException(string.Format(CultureInfo.CurrentCulture, DbErrorsRes.DatabaseAbsent, DatabaseName));
			}
			IDbObject dbObject = manager.CreateObjectByType(name, arrayType: false, databaseSpecified: false, ignoreCache: true, "Table");
			dbObject.ObjectState = DbObjectState.None;
			dbObject.IsNotCreated = true;
			return (IDbTable)dbObject;
		}

		public int FindItemIndex(IDbObject dbObject)
		{
			return FindItemIndex(dbObject.FullName, fullName: true);
		}

		/// <summary>
		/// Scans the list in order and returns the zero-based position of the first match, or -1
		/// when nothing matches or there is no list. When fullName is set, each model's Name is
		/// compared ordinally without regard to case; otherwise CompareTo compares the display
		/// name's Value with the name.
		/// </summary>
		public int FindItemIndex(string name, bool fullName)
		{
			if (models == null)
			{
				return -1;
			}
			int num = 0;
			foreach (IDestinationObjectViewModel model in models)
			{
				if ((fullName ? string.Compare(model.Name, name, StringComparison.OrdinalIgnoreCase) : model.DisplayName.Value.CompareTo(name)) == 0)
				{
					return num;
				}
				num++;
			}
			return -1;
		}

		public IDbObject GetDbObject(int index)
		{
			// Indexes at or past Count return null rather than throwing.
			if (models == null || index >= models.Count)
			{
				return null;
			}
			return ((IDestinationObjectViewModel)models[index]).Value;
		}

		public string GetItemName(int index)
		{
			// Indexes at or past Count return an empty string rather than throwing.
			if (models == null || index >= models.Count)
			{
				return string.Empty;
			}
			return ((IDestinationObjectViewModel)models[index]).DisplayName.ToString();
		}

		/// <summary>
		/// Example: database Sales and table Orders are joined by NameConverter in the default
		/// format.
		/// </summary>
		public virtual string GetNewObjectName(string tableName)
		{
			return NameConverter.Build(SchemaObjectNameFormat.Default, new string[2] { DatabaseName, tableName });
		}
	}
}
