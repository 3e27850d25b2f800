using Devart.SytaTor;
using Devart.Shell;

/// <summary>
/// One back/forward history position, holding names and the connection support rather than the live
/// object.
/// </summary>
internal class SummaryHistoryEntry : System.IDisposable, System.ICloneable
{
	private bool isDisposed;
	private string ownerObjectFullName;
	private string ownerObjectTreeName;
	private string objectFullName;
	private string objectTreeName;
	private IDataConnectionSupport owner;
	private ISummaryController sumController;
	private int FIndex;

	/// <summary>
	/// Recognized in order: database object, connection, connection support, owned object
	/// collection. Anything else, including a collection without an owner, throws
	/// NotSupportedException.
	/// </summary>
	public SummaryHistoryEntry(ISummaryObject entity, int index) {
		sumController = ServiceManager.GetService<ISummaryWindowService>().GetController(entity.GetType());
		FIndex = index;
		IDbObject dbObject = entity as IDbObject;
		if (dbObject != null) {
			SetChainItem(dbObject);
			return;
		}
		IDataConnection connection = entity as IDataConnection;
		if (connection != null) {
			owner = connection.ConnectionSupport;;
			return;
		}
		owner = entity as IDataConnectionSupport;
		if (owner != null)
			return;

		IDbObjectCollection iDbObjectCollection = entity as IDbObjectCollection;
		if( iDbObjectCollection != null && iDbObjectCollection.OwnerObject != null ) {
			SetChainItem(iDbObjectCollection);
			return;
		}
		throw new System.NotSupportedException();
	}

	private SummaryHistoryEntry() {
	}

	#region IDisposable Members

	/// <summary>
	/// Dispose only drops the owner reference. A disposed entry then reports a null
	/// ConnectionSupport, which history comparisons rely on.
	/// </summary>
	public void Dispose() {
		Dispose(true);
		System.GC.SuppressFinalize(this);
	}

	private void Dispose(bool disposing) {
		if (!isDisposed) {
			if (disposing)
				owner = null;
			isDisposed = true;
		}
	}

	~SummaryHistoryEntry() {
		Dispose(false);
	}

	#endregion IDisposable Members

	public IDataConnectionSupport ConnectionSupport {
		get { return owner; }
	}

	public int Index {
		get { return FIndex; }
	}

	public ISummaryController Controller {
		get { return sumController; }
	}

	public string OwnerName {
		get { return ownerObjectFullName; }
	}

	public string OwnerType {
		get { return ownerObjectTreeName; }
	}

	public string ObjectName {
		get { return objectFullName; }
	}

	public string ItemType {
		get { return objectTreeName; }
	}

	/// <summary>
	/// For an Index the name is rebuilt as three parts with the quoted owner name in the middle.
	/// For example "s.ix" with owner t becomes s, "t", ix joined by the converter. Other part
	/// counts keep the name unchanged.
	/// </summary>
	private void SetChainItem(IDbObject dbObject) {
		owner = dbObject.ConnectionSupport;
		if (dbObject.OwnerObject == null) {
			ownerObjectFullName = dbObject.FullName;
			ownerObjectTreeName = dbObject.ObjectType;
			return;
		} else {
			ownerObjectFullName = dbObject.OwnerObject.FullName;
			ownerObjectTreeName = dbObject.OwnerObject.ObjectType;
			string objName = dbObject.FullName;
			if (dbObject.ObjectType == "Index") {
				ISchemaObjectNameConverter converter = (ISchemaObjectNameConverter)((IFactory)owner.Factory).CreateObject("SchemaObjectNameConverter");
                string[] objNames = converter.Split(objName, false);
				if (objNames.Length == 2) {
					objectFullName = converter.Build(new string[] { objNames[0], converter.Validate( dbObject.OwnerObject.Name, ValidateOptions.ValidateCase|ValidateOptions.AddQuotes), objNames[1] });
				} else {
					objectFullName = objName;
				}
			} else {
				objectFullName = objName;
			}
		}
		objectTreeName = dbObject.ObjectType;
		
	}

	private void SetChainItem(IDbObjectCollection owner) {
		this.owner = owner.OwnerObject.ConnectionSupport;

		IDbObject ownerObject = owner.OwnerObject as IDbObject;
		if (ownerObject != null) {
			ownerObjectFullName = ownerObject.FullName;
			ownerObjectTreeName = ownerObject.ObjectType;
			objectFullName = owner.ItemType;
			objectTreeName = null;
			return;
		}
		// For nested collections the loop climbs to the outermost collection. Its item type
		// becomes the object name and the innermost item type becomes the tree name.
		IDbObjectCollection ownerCollection = owner.OwnerObject as IDbObjectCollection;
		if (ownerCollection != null) {
			IDbObjectCollection ownerCollectionNext;
			while ((ownerCollectionNext = ownerCollection.OwnerObject as IDbObjectCollection) != null)
				ownerCollection = ownerCollectionNext;
			ownerObject = ownerCollection.OwnerObject as IDbObject;
			if (ownerObject != null) {
				ownerObjectFullName = ownerObject.FullName;
				ownerObjectTreeName = ownerObject.ObjectType;
				objectFullName = ownerCollection.ItemType;
				objectTreeName = owner.ItemType;
				return;
			}
		} else if (owner.OwnerObject is IDataConnectionSupport) {
			objectFullName = ((IContainerObject)owner).Name;
			return;
		}
		// This is reached when the outermost collection isn't owned by an IDbObject, or when the
		// owner is some other type.
		throw new System.NotSupportedException();
	}

	#region ICloneable Members

	/// <summary>
	/// Clone shares owner and controller references and copies the names; isDisposed starts false
	/// on the copy.
	/// </summary>
	public object Clone() {
		SummaryHistoryEntry result = new SummaryHistoryEntry();
		result.FIndex = FIndex;
		result.owner = owner;
		result.ownerObjectFullName = ownerObjectFullName;
		result.ownerObjectTreeName = ownerObjectTreeName;
		result.objectFullName = objectFullName;
		result.objectTreeName = objectTreeName;
		result.sumController = sumController;
		return result;
	}

	#endregion ICloneable Members
}
