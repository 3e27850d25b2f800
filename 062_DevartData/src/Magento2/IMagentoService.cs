/*
 * Declares a disposable Magento service contract that executes, creates, updates and deletes
 * queries with parameters, returning JSON tokens for every operation except deletion.
 */
using System;
using Newtonsoft.Json.Linq;

namespace Devart.Data.Magento2
{
	internal interface IMagentoService : IService, IDisposable
	{
		JToken Execute(MagentoQuery query, IParameters parameters);
		JToken Create(MagentoQuery query, IParameters parameters);
		JToken Update(MagentoQuery query, IParameters parameters);
		void Delete(MagentoQuery query, IParameters parameters);
	}
}
