/*
 * Saves the execution plans selected in the profiler control to a single .sqlplan file chosen by
 * the user. The plans are walked in reverse order. The first one walked becomes the output
 * document and gets an XML declaration. Each later plan contributes only the first child of its
 * BatchSequence element, which is appended to the output's BatchSequence. Any exception while
 * building or saving is shown as an error and the action reports failure.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Devart.Diagram;
using Devart.SytaTor.SqlServer;
using Devart.SytaTor.SqlServer.Profiler;
using Devart.SytaTor.SqlServer.Profiler.Models;
using System.Xml;

namespace Devart.SytaTor
{
	internal class SaveExecutionPlanAction : Devart.Diagram.Action
	{
		private MsSqlProfilerControl _profilerControl;

		public SaveExecutionPlanAction(ControllerService controllerService) : 
			base(controllerService)
		{
			this._profilerControl = controllerService. GetService<MsSqlProfilerControl>();
		}

		public override string Name
		{
			get 
			{
                return MsSqlProfilerSR.SaveExecutionPlanCmdText;
			}
		}

		public override bool Enabled
		{
			get { return true; }
		}

		/// <summary>
		/// The action is shown only while the profiler control says a plan can be saved, and it is
		/// otherwise always enabled.
		/// </summary>
		public override bool Visible
		{
			get
			{ 
				return _profilerControl.CanSaveExecutePlan; 
			}
		}

		protected override bool InternalExecute()
		{
			IEnumerable<ShowPlanXML> plans = _profilerControl.GetSelectedPlans();
			string fileName;

			using (SaveFileDialog saveFileDialog = new SaveFileDialog())
			{
				saveFileDialog.Filter = "|*.sqlplan";
				saveFileDialog.FileName = "Plan";
				
				// A cancelled dialog ends the action with false and writes nothing.
				if (saveFileDialog.ShowDialog() != DialogResult.OK)
					return false;

				fileName = saveFileDialog.FileName;
			}

			try
			{
				XmlDocument fullDocument = null;

				// Walking in reverse makes the last selected plan the container, so its batch
				// comes first in the saved file, followed by the other plans from last to first.
				foreach (ShowPlanXML statement in plans.Reverse())
				{
					XmlDocument statementDocument = new XmlDocument();
					// Clearing the resolver stops external resources from being resolved while the
					// plan text is loaded.
					statementDocument.XmlResolver = null;
					statementDocument.LoadXml(statement.Xml);

					//create main node
					if (fullDocument == null)
					{
						XmlNode xmldeclaration = statementDocument.CreateXmlDeclaration("1.0", "UTF-16", null);
						XmlElement root = statementDocument.DocumentElement;
						statementDocument.InsertBefore(xmldeclaration, root);

						fullDocument = statementDocument;
					}
					//create additional node
					else
					{
						// Any plan that lacks the showplan root, a BatchSequence, or a child under
						// it aborts the whole save with false.
						XmlNode sourceBatchSequenceNode = GetBatchSequenceNode(statementDocument);
						if (sourceBatchSequenceNode == null)
							return false;

						XmlNode sourceNode = sourceBatchSequenceNode.FirstChild;
						if (sourceNode == null) 
							return false;

						XmlNode batchSequenceNode = GetBatchSequenceNode(fullDocument);
						if (batchSequenceNode == null)
							return false;

						batchSequenceNode.AppendChild(fullDocument.ImportNode(sourceNode, true));
					}
				}

				//save document
				fullDocument.Save(fileName);
			}
			catch(Exception ex)
			{
				Devart.Shell.ServiceManager.Messages.ShowError(_profilerControl, ex);
				return false;
			}

			return true;
		}

		/// <summary>
		/// Returns the first BatchSequence element in the showplan namespace, or null when the root
		/// is not a ShowPlanXML element in that namespace or no BatchSequence exists.
		/// </summary>
		private XmlNode GetBatchSequenceNode(XmlDocument doc)
		{
			XmlNamespaceManager nsmgr = new XmlNamespaceManager(doc.NameTable);
			nsmgr.AddNamespace("plan", "http://schemas.microsoft.com/sqlserver/2004/07/showplan");

			XmlNode showPlanXmlNode = doc.SelectSingleNode("/plan:ShowPlanXML", nsmgr);
			if (showPlanXmlNode == null)
				return null;

			// The leading "//" searches the whole document, not just below the root node.
			XmlNode batchSequenceNode = showPlanXmlNode.SelectSingleNode("//plan:BatchSequence", nsmgr);
			if (batchSequenceNode == null)
				return null;

			return batchSequenceNode;
		}
	}
}
