#region

using System.Collections.Generic;

#endregion

namespace LANVANIA.GameServices
{
    /// <summary>
    ///     Represents a Gift, Help-Wanted, or other type of call you would make against GameServices as part of the daily
    ///     maintenance
    /// </summary>
    /// <typeparam name="VProcessedResponse">
    ///     You want all Ops to have strongly typed parsed responses instead of working with the
    ///     object directly to keep the rest of your code clean.
    /// </typeparam>
    public abstract class Op<TRawResponse, VProcessedResponse>
    {
        /// <summary>
        /// Turns the raw response into the op's typed result.
        /// </summary>
        public abstract VProcessedResponse ProcessSuccessfulResponse(TRawResponse rawRepsonse);

        /// <summary>
        /// Ops with list payloads pass a key here. Ops with an empty response use the one-argument
        /// form, which leaves DataKey null.
        /// </summary>
        public Op(string endpoint, string dataKey)
        {
            Endpoint = endpoint;
            DataKey = dataKey;
            Params = new Dictionary<string, object>();
        }

        public Op(string endpoint)
        {
            Endpoint = endpoint;
            DataKey = null;
            Params = new Dictionary<string, object>();
        }

        public string Endpoint { get; private set; }
        public string DataKey { get; private set; }
        /// <summary>
        /// The setter is private, but the dictionary itself is mutable. Subclasses fill it in their
        /// constructors.
        /// </summary>
        public IDictionary<string, object> Params { get; private set; }
    }
}
