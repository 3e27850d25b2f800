/*
 * Pairs an authentication method with the text shown for it in the authentication combo box. The
 * combo shows ToString, so the caption is what the user sees, while Method is what the editor
 * reads back.
 */
namespace Devart.SytaTor.SqlServer.Connections
{
    partial class SqlDataConnectionEditor
    {
        private class AuthenticationItem
        {
            private string caption;
            private readonly Devart.Data.SqlServer.SqlAuthenticationMethod method;
            public AuthenticationItem(Devart.Data.SqlServer.SqlAuthenticationMethod method, string caption)
            {
                this.method = method;
                this.caption = caption;
            }
            public Devart.Data.SqlServer.SqlAuthenticationMethod Method
            {
                get
                {
                    return this.method;
                }
            }
            public override string ToString()
            {
                return this.caption;
            }
        }
    }
}
