/*
 * Deletes mail by id through the "DeleteMessagesOp" endpoint. Success yields null, and
 * EmptyGSResponse is the empty typed response.
 */
namespace LANVANIA.GameServices
{
    public class DeleteMessagesOp : Op<EmptyGSResponse, EmptyGSResponse>
    {
        public DeleteMessagesOp(string[] mailIds)
            : base("DeleteMessagesOp")
        {
            Params.Add("ids", mailIds);
        }

        public override EmptyGSResponse ProcessSuccessfulResponse(EmptyGSResponse rawData)
        {
            return null;
        }
    }

    public class EmptyGSResponse { }
}
