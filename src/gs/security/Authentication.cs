/*
 * Turns a NetworkRequest into string key/value pairs for signing and accepts an updated identifier
 * string.
 */
using System.Collections.Generic;
using gs.net;

namespace gs.security
{
    public interface Authentication
	{
        void UpdateIdentifier(string identifier);

        IDictionary<string,string> SignRequest(NetworkRequest request);
	}
}
