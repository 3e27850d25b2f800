/*
 * Holds a declaration's name, type, value, comment and alias, all starting as empty strings, plus
 * an enabled flag that starts true. DefaultDeclaration is a distinct type with no members of its
 * own, and Import stores its notes as that type.
 */
namespace VelneNo.Syntax
{
    internal class Declaration : IDeclaration
    {
        private string name = string.Empty;

        private string type = string.Empty;

        private string value = string.Empty;

        private string comment = string.Empty;

        private bool enabled = true;

        private string alias = string.Empty;

        public string GetName()
        {
            return name;
        }

        public void SetName(string value)
        {
            name = value;
        }

        /// <summary>
        /// The new modifier hides object.GetType. Called through a Declaration-typed reference, it
        /// returns this type string. Called through object, it still returns the runtime Type.
        /// </summary>
        public new string GetType()
        {
            return type;
        }

        public void SetType(string value)
        {
            type = value;
        }

        public string GetValue()
        {
            return this.value;
        }

        public void SetValue(string value)
        {
            this.value = value;
        }

        public string GetComment()
        {
            return comment;
        }

        public void SetComment(string value)
        {
            comment = value;
        }

        /// <summary>
        /// New declarations start enabled; only SetEnabled(false) turns one off.
        /// </summary>
        public bool IsEnabled()
        {
            return enabled;
        }

        public void SetEnabled(bool value)
        {
            enabled = value;
        }

        public string GetAlias()
        {
            return alias;
        }

        public void SetAlias(string value)
        {
            alias = value;
        }
    }

    internal class DefaultDeclaration : Declaration, IDefaultDeclaration, IDeclaration
    {
    }
}
