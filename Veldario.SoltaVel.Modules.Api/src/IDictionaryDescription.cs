/*
 * Describes one dictionary by identifier, element type and name, with factories for view models, a
 * synchronizer, a repository sync and a query response, plus an XSLT document for PDF output. The
 * generic form re-declares the synchronizer, repo sync and response with new, typed to T; callers
 * holding only the base interface get the untyped members.
 */
using System;
using System.Collections.Generic;
using System.Xml.XPath;
using Veldario.SoltaVel.Modules.Api.UI;

namespace Veldario.SoltaVel.Modules.Api
{
    public interface IDictionaryDescription
	{
		string RecId { get; }
		Type Type { get; }
		string Name { get; }
		object GetViewModel(object instance);
		ViewModelBase GetTableViewModel();
	    ISynchronizer GetSynchronizer();
	    IRepoSync GetRepoSync();
        XPathDocument XmlToPdfXsltTransformation { get; }
        object GetDictionaryResponse(IDictionary<string, string> queries, string typeName);
    }


	public interface IDictionaryDescription<T> : IDictionaryDescription
	{
		new ISynchronizer<T> GetSynchronizer();
		new IRepoSync<T> GetRepoSync();
		new IDictionaryResponse<T> GetDictionaryResponse(IDictionary<string, string> queries, string typeName);
	}
}
