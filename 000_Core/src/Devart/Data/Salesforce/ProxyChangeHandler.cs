// Called when a Salesforce connection's proxy settings change (SalesforceConnection2 rewrites its connection string then).
namespace Devart.Data.Salesforce
{
	internal delegate void ProxyChangeHandler();
}
