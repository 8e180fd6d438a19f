/*
 * Declares an environment that is initialised from a startup info dictionary and exposes it again,
 * with calls that qualify strings, paths and messages.
 */
using System.Collections.Generic;
using System;

namespace gs.environment
{
	public interface Environment
	{
		void Init(IDictionary<string, object> startupInfo);

		IDictionary<string, object> StartupInfo { get; }

		string Qualify(string s);

		string QualifyPath(string path);

		string QualifyMessage(string msg);
	}
}
