using System.Collections.Generic;

namespace Velvovik.Storekit.api
{
    /// <summary>
    /// The offer preview of one product: the player's level context and what the product gives.
    /// </summary>
    public class StorekitProductDetails
    {
        public readonly string NextLevel;
        public readonly string SelectedLevel;
        public readonly string Attempts;
        public readonly List<StorekitItemDetails> Items;

        public StorekitProductDetails(string nextLevel, string selectedLevel, string attempts, List<StorekitItemDetails> items)
        {
            NextLevel = nextLevel;
            SelectedLevel = selectedLevel;
            Attempts = attempts;
            Items = items;
        }
    }
}
