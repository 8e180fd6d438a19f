/*
 * Defines the base of every reward item. Each subclass supplies a type string and a Redeem action,
 * and may override balance, redeem check, analytics type, name and sprite. Create maps a type
 * string and amount to a subclass by testing an ordered chain of exact names, enum parses and
 * substring matches. Empty or unknown types fall back to NullRedeemableItem. The list overloads
 * send serialized entries through the same factory, and GetTotalAmount sums the amounts of one
 * subclass.
 */
using UnityEngine;
using System.Collections.Generic;


public abstract class RedeemableItem
{
    /// <summary>
    /// Set once in the constructor and only read afterwards.
    /// </summary>
    private int _amount;
    public abstract string Type
    {
        get;
    }

    /// <summary>
    /// Returns whether the reward was applied; LivesItem and MovesItem can return false.
    /// </summary>
    public abstract bool Redeem (bool isPurchased);

    protected RedeemableItem(int amount)
    {
        _amount = amount;
    }

    public int Amount
    {
        get { return _amount; }
    }

    public virtual int Balance
    {
        // Items with no stored count report 0.
        get { return 0; }
    }

    /// <summary>
    /// How analytics counts the item; most items are kept as a balance.
    /// </summary>
    public virtual AnalyticsItemType AnalyticsType()
    {
        return AnalyticsItemType.Storable;
    }

    public virtual bool CanRedeem ()
    {
        return true;
    }

    public virtual string GetLocalization()
    {
        // Default for items without a name. It logs an error and returns null, so callers must
        // handle null.
        Log.Error(this, "Item is not localized:" + Type);
        return null;
    }

    public virtual Sprite GetRewardSprite()
    {
        // Default for items without an icon. It logs an error and returns null.
        Log.Error(this, "Item has no reward sprite:" + Type);
        return null;
    }

    public override string ToString()
    {
        // For example, a HardCurrencyItem of 50 prints "HardCurrency 50".
        return (string.Format("{0} {1}", Type, _amount));
    }

    public static RedeemableItem Create(string type, int amount)
    {
        RedeemableItem rewardItem;
        // Order matters here. Exact names and enum parses are tried before substring tests.
        // "StageProgress" and "animalCards" are tested before "animal", because "animalCards_x"
        // also contains "animal".
        if (!string.IsNullOrEmpty(type))
        {
            if (isEqual(type, ResourceType.HardCurrency))
            {
                rewardItem = new HardCurrencyItem(amount);
            }
            else if (isEqual(type, ResourceType.Leaves))
            {
                rewardItem = new LeavesCurrencyItem(amount);
            }
            else if (Util.ParseEnum<BoosterType>(type, BoosterType.NONE, true) != BoosterType.NONE)
            {
                rewardItem = new BoosterItem(Util.ParseEnum<BoosterType>(type, BoosterType.NONE, true), amount);
            }
            else if (isEqual(type, "moves"))
            {
                rewardItem = new MovesItem(amount);
            }
            else if (isEqual(type, "PlayOnLineItem"))
            {
                rewardItem = new PlayOnLineItem(amount);
            }
            else if (isEqual(type, "PlayOnRainbowItem"))
            {
                rewardItem = new PlayOnRainbowItem(amount);
            }
            else if (isEqual(type, "PlayOnBombItem"))
            {
                rewardItem = new PlayOnBombItem(amount);
            }
            else if (isEqual(type, "piggybank"))
            {
                // The piggy bank ignores the given amount and always uses 1.
                rewardItem = new PiggyBankItem();
            }
            else if (isEqual(type, "lives"))
            {
                rewardItem = new LivesItem(amount);
            }
            else if (isEqual(type, "UnlimitedLives"))
            {
                rewardItem = new UnlimitedLivesItem(amount);
            }
            else if (isEqual(type, "BasicSpins"))
            {
                rewardItem = new SpinsItem(amount);
            }

			else if (isEqual(type, "AnimalMeterFullItem"))
			{
				// The amount is forced to 1 whatever the input says.
				rewardItem = new AnimalMeterFullItem(1);
			}	
			//NOTE: right now StageProgress is used for RaceEvents
			else if (Util.Contains(type, "StageProgress", System.StringComparison.OrdinalIgnoreCase))
			{
				rewardItem = new StageProgressItem(type, amount);
			}
			else if (Util.Contains(type, "animalCards", System.StringComparison.OrdinalIgnoreCase))
			{
				rewardItem = new AnimalCardItem(type, amount);
			}
			else if (Util.Contains(type, "animal", System.StringComparison.OrdinalIgnoreCase))
            {
                // Any remaining type containing "animal" in any case becomes an animal unlock. A
                // type containing both "animal" and "hat" lands here, not on the hat branch.
                rewardItem = new AnimalItem(type, amount);
            }
            else if (Util.Contains(type, "hat", System.StringComparison.OrdinalIgnoreCase))
            {
                // This is a substring match, so any remaining type with "hat" anywhere, such as
                // "hat_top" or "TopHat", becomes a hat.
                rewardItem = new HatItem(type, amount);
            }
			else if (Util.Contains(type, "newClan", System.StringComparison.OrdinalIgnoreCase))
			{
				rewardItem = new CreateClanItem(amount);
			}
            else if (Util.Contains(type, "winstreak_fill", System.StringComparison.OrdinalIgnoreCase))
            {
                rewardItem = new WinstreakItem(amount);
            }
            else if (Util.ParseEnum(type, ChestType.None, true) != ChestType.None)
            {
                rewardItem = new ChestItem(Util.ParseEnum<ChestType>(type, ChestType.None, true), amount);
            }
			else if (Util.ParseEnum<PregameItemType>(type, PregameItemType.None, true) != PregameItemType.None)
			{
				rewardItem = new PregameItem(Util.ParseEnum<PregameItemType>(type, PregameItemType.None, true), amount);
			}
            else
            {
                // Unknown types are logged, reported to analytics and replaced by the placeholder
                // rather than throwing.
                Log.Warning(typeof(RedeemableItem), "Unknown award item type: " + type);
				ServiceManager.Analytics.AppError("invalid_redeemable_type", type);
                rewardItem = new NullRedeemableItem();
            }
        }
        else
        {
            // Null or empty types get the placeholder without any log.
            rewardItem = new NullRedeemableItem();
        }

        return rewardItem;
    }

    public static RedeemableItem Create(SerializedRedeemableItem inventory)
    {
        return Create(inventory.Id, inventory.Count);
    }

    public static List<RedeemableItem> Create(List<SerializedRedeemableItem> inventory)
    {
        // Returns null, not an empty list, when the input list is null.
        List<RedeemableItem> rewards = null;
        if (inventory != null)
        {
            rewards = new List<RedeemableItem>(inventory.Count);
            foreach (SerializedRedeemableItem item in inventory)
            {
                RedeemableItem newItem = Create(item);
                rewards.Add(newItem);
                // Unparsed entries stay in the list as placeholders, so the result keeps the
                // input's count and order.
                if (newItem is NullRedeemableItem)
                {
                    Log.Warning(typeof(RedeemableItem), "Item could not be parsed: " + item.Id);
                }
            }
        }
        return rewards;
    }

    public static List<RedeemableItem> Create(SerializedRedeemableItem[] inventory)
    {
        // Builds each item from Id and Count like the single-item overload, without the per-item
        // parse warning.
        List<RedeemableItem> rewards = new List<RedeemableItem>(inventory.Length);
        foreach (SerializedRedeemableItem item in inventory)
        {
            rewards.Add(Create(item.Id, item.Count));
        }
        return rewards;
    }

    public static int GetTotalAmount<T>(List<RedeemableItem> items) where T: RedeemableItem
    {
        int amount = 0;
        for (int i = 0; i < items.Count; i++)
        {
            RedeemableItem item = items[i];
            // The is-test also matches subclasses of T, so T = RedeemableItem sums every amount.
            if (item is T)
            {
                amount += item.Amount;
            }
        }
        return amount;
    }

    private static bool isEqual(string first, object second)
    {
        // Compares ignoring case against ToString of the value. For example, "hardcurrency"
        // matches ResourceType.HardCurrency.
        return first.Equals(second.ToString(), System.StringComparison.OrdinalIgnoreCase);
    }
}
