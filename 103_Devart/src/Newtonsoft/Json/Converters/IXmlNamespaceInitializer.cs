/*
 * Declares internal interfaces for building and resolving a node tree. The builder's add, set and
 * begin methods each return IJsonNodeBase, so calls can chain on the result. Its FindNode,
 * FindChild and Root give back resolvers, which map a name to a string and attach nodes. A
 * separate properties interface exposes settable Name and Path and a read-only Label, and every
 * interface inherits Combine from the base.
 */
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Utilities;

namespace Newtonsoft.Json.Converters
{
	internal interface IJsonNodeBase
	{
		IJsonNodeBase Combine(IJsonNodeBase node);
	}

	internal interface IJsonNodeBuilder : IJsonNodeBase
	{
		IJsonNodeBase AddRange(string first, string second, string third, string fourth);

		IJsonNodeBase SetValue(string name, string value);

		IJsonNodeBase SetField(string prefix, string name, string value);

		IJsonNodeBase AddPair(string name, string value);

		IJsonNodeBase AddDate(string first, string second, string third);

		IJsonNodeBase AddBoolean(string value);

		IJsonNodeResolver FindNode(string name);

		IJsonNodeResolver FindChild(string prefix, string name);

		IJsonNodeBase AddNumber(string value);

		IJsonNodeBase AddString(string value);

		IJsonNodeBase BeginArray(string value);

		IJsonNodeBase BeginObject(string value);

		IJsonNodeResolver Root { get; }
	}

	internal interface IJsonNodeProperties : IJsonNodeBase
	{
		string Name { get; set; }

		string Path { get; set; }

		string Label { get; }
	}

	internal interface IJsonNodeResolver : IJsonNodeBase
	{
		string Resolve(string name);

		void Attach(IJsonNodeBase node);
	}
}
