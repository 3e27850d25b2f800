/*
 * Feeds the parameter-info tooltip from a code completion provider and treats each provider item
 * as one overload. Names come from GetInfoText with "%r %n", and descriptions and types are left
 * empty.
 */
namespace Devart.Shell.Vs
{
    using VelneNo.Syntax.CodeCompletion;
    using Devart.Shell.Repository;
    using Microsoft.VisualStudio;
    using Microsoft.VisualStudio.Package;

    public class MethodList : Methods
    {
        private ICodeCompletionProvider provider;

        public MethodList(ICodeCompletionProvider provider)
        {
            this.provider = provider;
        }

        /// <summary>
        /// Reads the first item, so it needs a non-null provider that holds at least one item.
        /// </summary>
        internal string MethodName
        {
            get
            {
                return (provider[0] as IDeclaration).Name;
            }
        }

        public override int GetCount()
        {
            if (this.provider == null)
            {
                return 0;
            }
            return this.provider.Count;
        }

        public override string GetDescription(int index)
        {
            return string.Empty;
        }

        public override string GetName(int index)
        {
            return (provider[index] as IDeclaration).GetInfoText("%r %n");
        }

        /// <summary>
        /// When the item has a DataType, its first Parameters entry is hidden: three parameters
        /// give a count of two, and parameter 0 in GetParameterInfo reads Parameters[1].
        /// </summary>
        public override int GetParameterCount(int index)
        {
            IListMember method = (IListMember)provider[index];
            if (!string.IsNullOrEmpty(method.DataType))
                return method.Parameters.Count - 1;
            return method.Parameters.Count;
        }

        public override void GetParameterInfo(int index, int parameter, out string name, out string display, out string description)
        {
            IListMember method = (IListMember)provider[index];
            if (!string.IsNullOrEmpty(method.DataType))
                parameter++;
            IParameterMember param = method.Parameters[parameter];
            name = param.Name;
            // Display is the name followed by the type, with any qualifier in front, e.g. "OUT p
            // INT".
            display = param.Name + " " + param.DataType;
            if (!string.IsNullOrEmpty(param.Qualifier))
                display = param.Qualifier + " " + display;
            description = param.Description;
        }

        public override string GetType(int index)
        {
            return string.Empty;
        }
    }
}
