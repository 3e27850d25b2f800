/*
 * Reads values from a program paused in the Visual Studio debugger through the EnvDTE automation
 * model and turns them into local .NET objects. TryEvaluateExpression routes by the target type.
 * Arrays go through EvaluateSerialized and list types through EvaluateList; everything else goes
 * through TryEvaluate, which parses the debugger's display text with ConvertValue. The serialized
 * path declares temporary variables with random names in the debuggee and has it produce a Base64
 * string. That string is decoded locally by a BinaryFormatter whose binder admits only a fixed set
 * of types.
 */
using Devart.LinqInsight;
using EnvDTE;
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

namespace DebuggerIntegration
{
	internal sealed class DebuggerBridge : IDebuggerIntegration, IDisposable
	{
		/// <summary>
		/// Set to null by Dispose; after that, Enabled and every evaluation that reads it throw
		/// NullReferenceException.
		/// </summary>
		private DTE dte;

		internal DebuggerBridge(DTE dte)
		{
			this.dte = dte;
		}

		public void Dispose()
		{
			dte = null;
		}

		public bool Enabled
		{
			get
			{
				Debugger debugger = dte.Debugger;
				return debugger.CurrentMode == dbgDebugMode.dbgBreakMode;
			}
		}

		public bool TryEvaluateExpression(string expression, Type type, out object value)
		{
			bool result;
			// Any exception from the debugger, from deserialization or from conversion lands in
			// the catch, so failure is reported as false with a null value rather than thrown.
			try
			{
				Debugger debugger = dte.Debugger;
				// The array test runs first, so only non-array types reach the list check.
				if (type.IsArray)
				{
					result = DebuggerBridge.EvaluateSerialized(debugger, expression, out value);
					return result;
				}
				if (ReflectionUtils.IsList(type))
				{
					result = EvaluateList(expression, type, out value);
					return result;
				}
				result = TryEvaluate(debugger, expression, type, out value);
				return result;
			}
			catch (Exception)
			{
			}
			value = null;
			result = false;
			return result;
		}

		private bool EvaluateList(string expression, Type type, out object value)
		{
			Debugger debugger = dte.Debugger;
			string text = CreateVariableName();
			// {0} is the type's full name, {1} the fresh variable name and {2} the expression,
			// placed inside a string literal.
			string statement = string.Format("double {0}{1};{0}double.TryParse(\"{2}\",NCulture,{0}{1});", new object[]
			{
				ReflectionUtils.GetTypeFullName(type, true),
				text,
				expression
			});
			// The third argument false makes the debugger run the text as a statement rather than
			// evaluate it as an expression.
			debugger.ExecuteStatement(statement, -1, false);
			return DebuggerBridge.EvaluateSerialized(debugger, text, out value);
		}

		private static bool EvaluateSerialized(Debugger debugger, string expression, out object value)
		{
			// A GUID-based name keeps repeated evaluations from colliding with each other or with
			// the debuggee's own variables.
			string text = CreateVariableName();
			debugger.ExecuteStatement(string.Format("System.String {0};", new object[]
			{
				text
			}), -1, false);
			string format = string.Format("@@@@{0} =@@@@\r\n @@@@ \r\n\"{1}\".AsString() @@@@\r\n @@@@;", new object[]
			{
				text,
				expression
			});
			debugger.ExecuteStatement(format, -1, false);
			bool result = false;
			value = null;
			string serialized;
			// The Base64 expression is written twice so that an empty result yields null instead
			// of an empty string; ConvertValue strips the quotes the debugger shows around string
			// values before decoding.
			if (DebuggerBridge.TryGetValue<string>(debugger, string.Format("String.IsNullOrEmpty(Convert.ToBase64String((System.Byte[])System.Text.Encoding.Unicode.GetBytes({0}).Serialize())) ? null : Convert.ToBase64String((System.Byte[])System.Text.Encoding.Unicode.GetBytes({0}).Serialize())", text), out serialized))
			{
				byte[] buffer = Convert.FromBase64String(serialized);
				using (MemoryStream memoryStream = new MemoryStream(buffer))
				{
					value = new BinaryFormatter { Binder = new ValueBinder() }.Deserialize(memoryStream);
				}
				result = true;
			}
			// Clears the temporary variable in the debuggee so it no longer holds the serialized
			// string.
			debugger.ExecuteStatement(text + " = null;", -1, false);
			return result;
		}

		/// <summary>
		/// Unresolvable type names and types outside the allowed set abort deserialization with
		/// SerializationException.
		/// </summary>
		private sealed class ValueBinder : SerializationBinder
		{
			public override Type BindToType(string assemblyName, string typeName)
			{
				Type type = Type.GetType(typeName + ", " + assemblyName, false);
				if (type == null || !IsAllowed(type))
				{
					throw new SerializationException(typeName);
				}
				return type;
			}

			/// <summary>
			/// Works recursively, e.g. int?[] passes (array, then Nullable&lt;int&gt;, then
			/// primitive int), while Dictionary&lt;string,int&gt; fails the generic-definition
			/// test.
			/// </summary>
			private static bool IsAllowed(Type type)
			{
				if (type.IsArray)
				{
					return IsAllowed(type.GetElementType());
				}
				if (type.IsGenericType)
				{
					Type definition = type.GetGenericTypeDefinition();
					return (definition == typeof(List<>) || definition == typeof(Nullable<>)) && IsAllowed(type.GetGenericArguments()[0]);
				}
				return type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(decimal) || type == typeof(DateTime) || type == typeof(DateTimeOffset) || type == typeof(TimeSpan) || type == typeof(Guid);
			}
		}

		private static string CreateVariableName()
		{
			return "__LinqInsight__" + Guid.NewGuid().ToString("N");
		}

		private static bool TryGetValue<T>(Debugger debugger, string expression, out T value)
		{
			object obj;
			if (DebuggerBridge.TryEvaluate(debugger, expression, typeof(T), out obj))
			{
				value = (T)obj;
				return true;
			}
			value = default(T);
			return false;
		}

		private static bool TryEvaluate(Debugger debugger, string text, Type type, out object value)
		{
			// An expression the debugger cannot evaluate has IsValidValue false, giving false with
			// a null value.
			Expression expression = debugger.GetExpression(text, false, -1);
			if (expression.IsValidValue)
			{
				value = ConvertValue(expression.Value, type);
				return true;
			}
			value = null;
			return false;
		}

		private static object ConvertValue(string value, Type type)
		{
			if (type == typeof(object))
			{
				return value;
			}
			if (type == typeof(string))
			{
				string text = value;
				// A display value of "a""b" in outer quotes becomes a"b; a single-character value
				// is left as is.
				if (text.Length > 1 && text[0] == '"' && text[text.Length - 1] == '"')
				{
					text = text.Substring(1, text.Length - 2).Replace("\"\"", "\"");
				}
				return text;
			}
			// Convert.ChangeType parses with the current culture and throws on text it cannot
			// parse, e.g. "abc" to int.
			return Convert.ChangeType(value, type);
		}
	}
}
