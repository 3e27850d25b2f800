using System.IO;

using Devart.Shell;
using Devart.SytaTor;
using Devart.Shell.Common.Utils;

namespace QZ
{
	/// <summary>
	/// Provides a mechanism to associates files that have the specified extension witha specified type of document window. 
	/// It also verify a specified file before opening the corresponding document
	/// </summary>
	[DocumentFileVerifier(Extension = "sql", Priority = 0)]
	internal class SqlFileVerifier : IDocumentFileVerifier
	{
		public bool Verify(string fileName)
		{
			// Without the ExecuteScript feature the file opens with no prompt.
			if (!ServiceManager.Features.IsAvailable("ExecuteScript"))
			{
				return true;
			}
			// A relative or missing path keeps length 0, so it never counts as large.
			int fileLength = 0;
			if (Path.IsPathRooted(fileName))
			{
				if (File.Exists(fileName))
				{
					fileLength = FileUtils.GetFileLength(fileName);
				}
			}
			bool largeScript = fileLength > 50;
			if (largeScript)
			{
				//выбор что делать при открытии большого скрипта 

				string openButton = GlossaryRes.OpenButton;
				string executeButton = GlossaryRes.ExecuteButton;
				string cancelButton = GlossaryRes.CancelButton;
				int res = ServiceManager.Messages.ShowMessage(null, ProviderSR.FileOpenOrExecute, ServiceManager.Messages.DefaultCaption, new string[]
				{
					openButton, executeButton, cancelButton
				}, 0, 2, MessageIcon.Question);

				// Button indexes follow the array order: 0 Open, 1 Execute, 2 Cancel; 0 is the
				// default and 2 the cancel value.
				switch (res)
				{
					case 2: return false; //отмена
					case 1: //выполнить 
						ICommand command = ServiceManager.Commands.FindCommand("ExecuteScript", "ScriptExecution");
						ServiceManager.Commands.InvokeCommand(command, fileName);
						// Thrown after execution starts so the file is not also opened in an
						// editor.
						throw new ExecuteLargeScriptException();

					// Open falls through to return true and opens normally.
					default: break;
				}
			}

			return true;
		}
	}
}
