/*
 * Sends mail of one category to several friends. Ids are wrapped by Data.Arr, the category is sent
 * as its enum name, and "params" is added only for non-null data. Success yields null.
 */
#region

using gs.data;

#endregion

namespace LANVANIA.GameServices
{
    public class SendMessageToFriendsOp : Op<EmptyGSResponse, EmptyGSResponse>
    {
        public SendMessageToFriendsOp(string[] friendIds, MailCategory category, string subject, object data)
            : base("SendMessageToFriendsOp")
        {
            Params.Add("target", Data.Arr(friendIds));
            Params.Add("type", category.ToString());
            Params.Add("subject", subject);

            if (data != null)
            {
                Params.Add("params", data);
            }

        }

        public override EmptyGSResponse ProcessSuccessfulResponse(EmptyGSResponse rawData)
        {
            return null;
        }
    }
}
