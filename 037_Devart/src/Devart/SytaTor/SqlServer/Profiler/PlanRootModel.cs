/*
 * Reads missing-index information from the first child operation of a plan diagram whose base
 * model is a statement view model. Both methods stop at that same match, so a true check means the
 * SQL lookup will not throw.
 */
using System;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using Devart.Diagram;
using Devart.SytaTor.SqlServer.Profiler.Models;

namespace Devart.SytaTor.SqlServer.Profiler
{
	class PlanRootModel : RootModel
	{
		public bool HasMissingIndexes()
		{
			for (int i = 0; i < Children.Count; i++)
			{
				OperationModel operationModel = Children[i] as OperationModel;
				if (operationModel != null)
				{
					StmtSimpleViewModel simpleViewModel = operationModel.BaseModel as StmtSimpleViewModel;
					if (simpleViewModel != null)
					{
						// Later children are never examined, and the result is that view model's
						// warning flag.
						return simpleViewModel.HasWarnings;
					}
				}
			}
			return false;
		}

		public string GetSqlOfMissingIndexes()
		{
			for (int i = 0; i < Children.Count; i++)
			{
				OperationModel operationModel = Children[i] as OperationModel;
				if (operationModel != null)
				{
					StmtSimpleViewModel simpleViewModel = operationModel.BaseModel as StmtSimpleViewModel;
					if (simpleViewModel != null)
					{
						return simpleViewModel.GetMissingIndexesSql();
					}
				}
			}
			throw new InvalidOperationException();
		}
	}
}
