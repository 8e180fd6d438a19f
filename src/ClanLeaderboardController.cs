using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using System.Linq;

// Pack leaderboard for the deck card, trophy challenge, and available for use anywhere we need clan data
public class ClanLeaderboardController : MonoBehaviour
{
    //Event on Panel
    [Header("Event On Panel")]
    public ClanEventController EventPanel;

    [Header("Event Off Panel")]
    public GameObject NoEventPanel;
    public GameObject  LBEntryPrefab;
    public RectTransform   LBScrollView;

    public bool IsPackLeaderboard = true;

    /// <summary>
    /// Per-entry height. LoadNoEventLeaderboard adds 2 units per entry minus 1, so 10 entries give
    /// 50*10 + 19 = 519.
    /// </summary>
    private float _lbEntrySize  = 50; //Entry size for sizing the LB scrollview

    private void OnEnable()
    {
        // Both panels must be assigned; otherwise neither is toggled.
        if(EventPanel != null && NoEventPanel != null)
        {
            //Do we have pack events (NOTE: No current equivalent for Protected data event that is based on total levels
            if(ServiceManager.SocialEventsManager.GetTeamEvents() != null)
            {
                // Any non-null result from GetTeamEvents counts as an event. The fallback list is
                // rebuilt each time the object is enabled without one.
                EventPanel.gameObject.SetActive(true);
                EventPanel.Init();
                //Hide the fallback state
                NoEventPanel.SetActive(false);
            }
            else
            {
                //Load fallback state
                NoEventPanel.SetActive(true);
                LoadNoEventLeaderboard();
                //Turn of the event screen
                EventPanel.gameObject.SetActive(false);
            }
        }
    }

    public void LoadNoEventLeaderboard()
    {
        //Delete old entries
        foreach (Transform child in LBScrollView.transform)
        {
            Destroy(child.gameObject);
        }

        // With no clan the old entries are still cleared and the list stays empty.
        ClanModel model = ServiceManager.ClanService.MyClan;

        if (LBEntryPrefab != null && LBScrollView != null)
        {
            int entryCount = 0;

            if (model != null)
            {
                //Create a sorted list list of leaderboard entries (NOTE, as this is a collection of all the players within that clan and we can't compare clans with event data, this is simply for entertainmnet purposes rather than to show something relevant)
                List<ClanPlayerModel> sortedList = model.ClanPlayers.Values.ToList();
                // Highest MaxLevel first, and places are 1-based, as in the team card.
                sortedList.Sort((x, y) => y.MaxLevel - x.MaxLevel);

                for (int i = 0; i < sortedList.Count; i++)
                {
                    GameObject newEntry = GameObject.Instantiate(LBEntryPrefab);
                    if (newEntry != null)
                    {
                        entryCount++;
                        newEntry.transform.SetParent(LBScrollView.transform);
                        Util.ResetTransformLocal(newEntry);
                        ClanLeaderboardElement element = newEntry.GetComponent<ClanLeaderboardElement>();
                        if (element != null)
                        {
                            element.InitPlayerElement(i + 1, sortedList[i]);
                        }
                    }
                }
            }

            //Size scroll view for total entries
            LBScrollView.sizeDelta = new Vector2(LBScrollView.sizeDelta.x, (_lbEntrySize * entryCount + (2 * entryCount - 1))); //  Take into account spacing (smallest number * amount + spacing height * amount)
        }
    }
}
