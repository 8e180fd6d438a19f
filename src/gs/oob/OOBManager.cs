/*
 * Declares a manager that registers sources by key and handles request and response dictionaries.
 * Each source is a PriorityService that builds an untyped request and receives an untyped
 * response.
 */
using System.Collections.Generic;
using gs.util;
using gs.di;

namespace gs.oob
{
	public interface OOBManager
	{		
		
		/// <summary>
		/// register and unregister both use the same string key.
		/// </summary>
		void register(string key, OOBSource source);

		void unregister(string key);
	
		void processRequest(IDictionary<string, object> request);

		void processResponse(IDictionary<string, object> response);
	}

	public interface OOBSource : PriorityService
	{		
		object oobBuildRequest();
		void oobProcessResponse(object response);
	}
}
