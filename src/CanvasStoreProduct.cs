/// <summary>
/// Store product that also carries a Facebook object id, set once in the constructor and read-only
/// afterwards.
/// </summary>
public class CanvasStoreProduct : StoreProduct
    {
        public CanvasStoreProduct( string productId, string localizedPrice, string facebookObjectId ) : base(productId, localizedPrice)
        {
            FacebookObjectId  = facebookObjectId;
        }

        public string FacebookObjectId { get; private set; }
    }
