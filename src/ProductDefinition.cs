using System.Collections.Generic;
using LitJson;

[System.Serializable]
public class ProductDefinition
{
    [JsonInclude]
    public string ProductId;
    [JsonInclude]
    public string Title;
    [JsonInclude]
    public string Description;
    [JsonInclude]
    public string BundleIcon;
    [JsonInclude]
    public int Id;
    [JsonInclude]
    public int CanvasCostPennies;
    [JsonInclude]
    public string FacebookObjectId;
    [JsonInclude]
    public int DynamicRank;
    [JsonInclude]
    public List<SerializedRedeemableItem> Items = new List<SerializedRedeemableItem>();

    /// <summary>
    /// Get dynamic shop sort value. If the dynamic rank set on the card, there will always be priority to that.
    /// Otherwise the first found digit in the product id is passed back.
    /// </summary>
    public int GetDynamicRank()
    {
        // int.TryParse sets rank to 0 on each failed character, so a ProductId with no digit gives
        // 0. Only a null or empty ID keeps 1. For example, "pack12_gold" gives 1 (first digit
        // only) and "starter" gives 0.
        int rank = 1;
        if (DynamicRank == 0)
        {
            if (!string.IsNullOrEmpty(ProductId))
            {
                for (int i = 0; i < ProductId.Length; i++)
                {
                    if (int.TryParse(ProductId[i].ToString(), out rank))
                        break;
                }
            }
        }
        else
        {
            rank = DynamicRank;
        }
        return rank;
    }
}
