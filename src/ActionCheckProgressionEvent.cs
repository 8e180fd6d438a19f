/*
 * Finds the first tier of the active progression event that is complete, uncollected and has a
 * chest on the track, then queues chest open and show states, grants the tier's rewards and saves
 * the tier as collected; at most one tier is handled per entry, and the state exits in every case.
 */
using System.Collections.Generic;
using UnityEngine;

public class ActionCheckProgressionEvent : FSMBase
{
    public ActionCheckProgressionEvent() { }

    public override void OnEnter()
    {
        ProgressionEvent progressionEvent = ServiceManager.SocialEventsManager.GetActiveEvent<ProgressionEvent>();
        if (progressionEvent != null && progressionEvent.IsActive() && progressionEvent.Tiers != null)
        {
            for (int i = 0; i < progressionEvent.Tiers.Count; i++)
            {
                PETier peTier = progressionEvent.Tiers[i];
                if (peTier != null)
                {
                    CardChestController cCC = TrackManager.GetChest(peTier.Tier);
                    if (peTier.IsComplete && !peTier.Collected && cCC != null)
                    {
                        _myFSM.PushNext(new ActionShowNextProgressionChest());
                        _myFSM.PushNext(new ActionOpenProgressionChest(peTier));

                        List<RedeemableItem> items = RedeemableItem.Create(peTier.Rewards);
                        if (items != null)
                        {
                            for (int ri = 0; ri < items.Count; ri++)
                            {
                                progressionEvent.GiveReward(items[ri]);
                            }
                        }

                        // Collected is set and saved after the rewards are given, so the next
                        // entry skips this tier.
                        peTier.Collected = true;
                        progressionEvent.SavePersistedData();
                        // Any later tier that is ready is left for a later entry.
                        break;
                    }
                }
            }
        }

        this.ExitState();
    }
}
