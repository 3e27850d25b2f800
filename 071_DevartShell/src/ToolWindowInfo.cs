/*
 * Holds a tool window's id, owning module id, caption and image index, all set by the constructor.
 */
using System;

namespace Devart.Shell
{
	#region ToolWindowInfo class

	internal sealed class ToolWindowInfo
	{
		public Guid Id;
		public Guid ModuleId;
		public string Caption;
		public int ImageId;

		public ToolWindowInfo(Guid id, Guid moduleId, string caption, int imageId)
		{
			Id = id;
			ModuleId = moduleId;
			Caption = caption;
			ImageId = imageId;
		}
	}
	#endregion //ToolWindowInfo class
}
