using DevExpress.XtraTab;
using System;

namespace Devart.Shell.Controls
{
	 internal sealed class DocumentTabInfo
	{
		private System.Guid _id;
		private string _names;
		private string _caption;
		private int _imageId;
		
		public DocumentTabInfo( System.Guid gID, string names, string caption, int imageid )
		{
			Id = gID;
			// The names argument is stored and exposed as ArsenalNames. Private setters keep every
			// value fixed after construction.
			ArsenalNames = names;
			Caption = caption;
			ImageId = imageid;
		}

		public System.Guid Id
		{
			get { return _id; }
			private set { _id = value; }
		}

		public string ArsenalNames
		{
			get { return _names; }
			private set { _names = value; }
		}

		public string Caption
		{
			get { return _caption; }
			private set { _caption = value; }
		}

		public int ImageId
		{
			get{ return _imageId; }
			private set { _imageId = value; }
		}
	}
}
