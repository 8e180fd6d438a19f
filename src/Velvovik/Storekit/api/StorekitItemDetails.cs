namespace Velvovik.Storekit.api
{
    /// <summary>
    /// One item of an offer preview: its type, the amount bought and the balance after buying.
    /// </summary>
    public class StorekitItemDetails
    {
        public readonly string Type;
        public readonly string Amount;
        public readonly string PreviewBalance;

        public StorekitItemDetails(string type, string amount, string previewBalance)
        {
            Type = type;
            Amount = amount;
            PreviewBalance = previewBalance;
        }
    }
}
