/*
 * Declares a bootstrap that runs against an Injector and raises Completed. It also declares a part
 * that supplies a keyed request dictionary and receives a dictionary back.
 */
using System;
using System.Collections.Generic;
using gs.di;

namespace gs.bootstrap
{
	public interface Bootstrap
	{
		event EventHandler<BootstrapEventArgs> Completed;

		void Bootstrap(Injector injector);
	}

	public interface Bootstrappable
	{
		string BootstrapKey { get; }
		IDictionary<string, object> BootstrapRequest();
		void Bootstrap(IDictionary<string, object> obj);
	}
}
