/*
 * Holds an item id and count, which LitJson serializes as fields, and converts them to and from an
 * "id:count" text form.
 */
using LitJson;
using System;

[Serializable]
public class SerializedRedeemableItem
{
  [JsonInclude]
  public int Count;
  [JsonInclude]
  public string Id = string.Empty;

  public SerializedRedeemableItem()
  {
  }

  public SerializedRedeemableItem(string id, int count)
  {
    this.Id = id;
    this.Count = count;
  }

  [JsonIgnore]
  public string ColonSeparatedString
  {
    get
    {
      return string.Format("{0}:{1}", (object) this.Id, (object) this.Count);
    }
  }

  public static SerializedRedeemableItem FromColonSeparatedString(string input)
  {
    SerializedRedeemableItem redeemableItem = (SerializedRedeemableItem) null;
    if (!string.IsNullOrEmpty(input))
    {
      string[] strArray = input.Split(':');
      if (strArray.Length > 1)
      {
        redeemableItem = new SerializedRedeemableItem();
        redeemableItem.Id = strArray[0];
        // Parts after the second are ignored, so "abc:2:3" gives Count 2. A non-numeric count such
        // as "abc:x" falls back to 1, while input with no colon returns null.
        if (!int.TryParse(strArray[1], out redeemableItem.Count))
          redeemableItem.Count = 1;
      }
    }
    return redeemableItem;
  }
}
