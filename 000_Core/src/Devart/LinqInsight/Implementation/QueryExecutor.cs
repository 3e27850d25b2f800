using System;
using System.CodeDom.Compiler;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using Devart.LinqInsight.Proxy;

namespace Devart.LinqInsight.Implementation
{
	/// <summary>
	/// Runs one query of the source: the analyser (PrepareInternal) finds it and what it reads, this
	/// class writes the program around it, the analyser compiles it (CompileInternal), and Execute
	/// runs it and answers its value.
	/// </summary>
	public abstract class QueryExecutor : IQueryExecutor
	{
		internal const string QueryClassName = "LinqInsightQuery";
		private string workingDirectory;

		protected QueryExecutor(SourceCodeInfo sourceCode, IQueryExecutorClient client, IDebuggerIntegration debugger)
		{
			SourceCode = sourceCode;
			Client = client;
			Debugger = debugger;
		}

		public SourceCodeInfo SourceCode { get; private set; }
		protected IQueryExecutorClient Client { get; private set; }
		protected IDebuggerIntegration Debugger { get; private set; }
		protected string ConnectionString { get; set; }

		protected abstract ExecutionBlock PrepareInternal(SourceCodeInfo sourceCode, CancellationToken cancellationToken, string workingDir);

		protected abstract string CompileInternal(ExecutionBlock executionBlock, string code, string tempDirPath, CancellationToken cancellationToken, out CompilerErrorCollection errors);

		/// <summary>
		/// Null when cancelled, or when the user chose no query.
		/// </summary>
		public ExecutionBlock Prepare(CancellationToken cancellationToken)
		{
			workingDirectory = Path.Combine(Path.GetTempPath(), "LinqInsight", Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(workingDirectory);
			ExecutionBlock block = PrepareInternal(SourceCode, cancellationToken, workingDirectory);
			if (block != null && block.Provider != null && ConnectionString == null)
				ConnectionString = block.Provider.PossibleConnectionString;
			return block;
		}

		public string Compile(ExecutionBlock block, CancellationToken cancellationToken, out CompilerErrorCollection errors)
		{
			return CompileInternal(block, GenerateCode(block), workingDirectory, cancellationToken, out errors);
		}

		/// <summary>
		/// The class that the query is compiled into: the parameters are read from the dictionary
		/// that Execute passes, the data context is made, and the query's value is answered.
		/// </summary>
		public string GenerateCode(ExecutionBlock block)
		{
			var code = new StringBuilder();
			foreach (string ns in new[] { "System", "System.Collections.Generic", "System.Linq" }.Union(block.Usings ?? new HashSet<string>()))
				code.AppendLine("using " + ns + ";");
			code.AppendLine("public sealed class " + QueryClassName + " : " + typeof(QueryBase).FullName);
			code.AppendLine("{");
			code.AppendLine("    public override object Execute(IDictionary<string, object> __parameters)");
			code.AppendLine("    {");
			foreach (QueryParameter parameter in block.Parameters)
				code.AppendFormat("        {0} {1} = ({0})__parameters[\"{1}\"];", TypeName(parameter.Type), parameter.Name).AppendLine();
			if (block.Provider != null)
				code.AppendLine("        " + block.Provider.GetCreationCode(ConnectionString));
			if (!String.IsNullOrEmpty(block.LocalsCode))
				code.AppendLine(block.LocalsCode);
			code.AppendLine("        return " + block.MainCode + ";");
			code.AppendLine("    }");
			code.AppendLine("}");
			return code.ToString();
		}

		/// <summary>
		/// Runs the compiled query; a sequence is read to its end and answered as a list. A
		/// parameter takes the debugged program's value where the debugger is in break mode, else
		/// the value the source gives it.
		/// </summary>
		public object Execute(string assemblyPath, ExecutionBlock block)
		{
			var parameters = new Dictionary<string, object>();
			foreach (QueryParameter parameter in block.Parameters)
			{
				object value;
				if (Debugger == null || !Debugger.Enabled || !Debugger.TryEvaluateExpression(parameter.Name, parameter.Type, out value))
					value = parameter.Value;
				parameters[parameter.Name] = value;
			}
			Assembly assembly = Assembly.LoadFrom(assemblyPath);
			var query = (QueryBase)Activator.CreateInstance(assembly.GetType(QueryClassName, true));
			object result = query.Execute(parameters);
			var sequence = result as IEnumerable;
			if (sequence != null && !(result is string))
				return sequence.Cast<object>().ToList();
			return result;
		}

		private static string TypeName(Type type)
		{
			Type underlying = Nullable.GetUnderlyingType(type);
			return underlying != null ? underlying.FullName + "?" : type.FullName;
		}
	}
}
