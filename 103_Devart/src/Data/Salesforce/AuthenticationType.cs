/*
 * Public enum of Salesforce authentication methods, valued 0, 1 and 2 in declaration order.
 */
namespace Devart.Data.Salesforce
{
	public enum AuthenticationType
	{
		UserNamePassword,
		AccessRefreshToken,
		SessionId
	}
}
