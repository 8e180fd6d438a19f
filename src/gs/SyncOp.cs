/*
 * Declares a single operation whose execute call gets a shared state dictionary, call parameters
 * and a services object.
 */
using System.Collections.Generic;

namespace gs
{
    public interface SyncOp
    {
        void execute(IDictionary<string, object> state, IDictionary<string, object> parameters, SyncOpServices services);
    }
}
