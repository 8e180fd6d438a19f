/*
 * Fetches inbox messages, passing isClearing as the "clear" flag with "messages" as the data key.
 * Raw entries go through Mail.FromObject, failed parses are skipped, and a null list gives an
 * empty array.
 */
#region

using System.Collections.Generic;

#endregion

namespace LANVANIA.GameServices
{
    public class RetrieveInboxMessagesOp : Op<IList<object>, Mail[]>
    {
        public RetrieveInboxMessagesOp(bool isClearing)
            : base("RetrieveInboxMessagesOp", "messages")
        {
            Params.Add("clear", isClearing);
        }

        public override Mail[] ProcessSuccessfulResponse(IList<object> rawInboxData)
        {
            var parsedData = new List<Mail>();

            if (rawInboxData != null)
            {
                for (var i = 0; i < rawInboxData.Count; i++)
                {
                    var rawDataObject = rawInboxData[i];

                    var mail = Mail.FromObject(rawDataObject);
                    if (mail != null)
                        parsedData.Add(mail);
                }
            }

            return parsedData.ToArray();
        }
    }
}
