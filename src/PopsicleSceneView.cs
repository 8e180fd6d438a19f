/*
 * Lays out nests along two branch markers and tracks which bird belongs to which nest.
 * InitFromPopsicleModeModel computes one position per popsicle. AddCreature then instantiates a
 * nest at the next free position and records the creature and nest under the popsicle id in
 * NestInfos. Revealed birds ask for a nest by id, or claim the next unclaimed one when
 * FillPerchesInOrder is set, and ask GetCreatureRoute for a flight path. The view also moves
 * itself beside the board on landscape rotation and computes offsets that push flying birds apart.
 */
using UnityEngine;
using System.Collections.Generic;

public class PopsicleSceneView : MonoBehaviour {
    
    public GameObject NestPrefab;
    public CreatureRouteConfig RouteConfig;
    public bool FillPerchesInOrder = false;
    public GameObject NestParent;
    public GameObject CreatureParent;
    public Transform TopBranchStart;
    public Transform TopBranchEnd;
    public Transform BottomBranchStart;
    public Transform BottomBranchEnd;

    public Dictionary<int, NestSceneInfo> NestInfos = new Dictionary<int, NestSceneInfo>();  // This is a dictionary mapping ice
	// cage ids to the nests their birds should go to, and which creatures are currently in those nests.
    public int NumClaimedNests = 0;
    /// <summary>
    /// Grows with each random route request, so two birds asking in the same frame get different
    /// paths.
    /// </summary>
    private int randOffset = 0;
    // --------------------------
    // Nests
    private Vector3[] NestPositions;
    /// <summary>
    /// Index of the next entry in NestPositions for AddCreature to use; it is never reset here.
    /// </summary>
    private int NestCount = 0;

    /// <summary>
    /// Must run before AddCreature, which reads NestPositions.Length. NestInfos is not cleared
    /// here.
    /// </summary>
    public void InitFromPopsicleModeModel(List<PopsicleModel> popsicles) {
        NumClaimedNests = 0;
        Assert.That(popsicles != null && !(popsicles.Count < 0), "Number of nests must be a positive number");
        NestPositions = calculateNestPositions(popsicles.Count);
    }
    
    public GameObject GetNest(int popsicleId) {
        Assert.That(popsicleId >= 0, "Popsicle number must be a positive number");
        GameObject returnNest = null;

        if (NestInfos != null) {
            if (NestInfos.ContainsKey(popsicleId)) {
                returnNest = NestInfos[popsicleId].Nest;
                Assert.That(returnNest != null, "All birds should have a nest");
            } else {
                Log.Error(this, "Popsicle number has no corresponding nest.");
            }
        }
        else {
            Log.Error(this, "Trying to get a nest position before nests have been set up.");
        }

        return returnNest;
    }

    public bool HasNest(int popsicleId) {
        return NestInfos.ContainsKey(popsicleId);
    }

    public bool CanClaimNest() {
        // False whenever ordered filling is off, so callers fall back to GetNest.
        return FillPerchesInOrder && NestInfos != null && NumClaimedNests < NestInfos.Count;
    }

    /// <summary>
    /// On success, the nest returned is marked claimed and counted. With ordered filling off, it
    /// logs an error and returns null without claiming.
    /// </summary>
    public GameObject ClaimNextNest() {
        Assert.That(NumClaimedNests < NestInfos.Count, "All nests have already been claimed!");

        GameObject returnNest = null;
        if (NestInfos != null) {
            NestSceneInfo unclaimedNest = getUnclaimedNest();
            Assert.That(unclaimedNest != null, "NumClaimedNests appears to be counting incorrectly: " + NumClaimedNests);

            if (FillPerchesInOrder) {
                returnNest = unclaimedNest.Nest;
                unclaimedNest.IsClaimed = true;
                ++NumClaimedNests;
            }
            else {
                Log.Error(this, "You cannot claim a nest unless FillPerchesInOrder is enabled.");
            }
        }
        else {
            Log.Error(this, "Trying to claim a nest before nests have been set up.");
        }

        return returnNest;
    }

    /// <summary>
    /// There is no break, so the last unclaimed entry in the dictionary's enumeration is returned;
    /// null if all are claimed.
    /// </summary>
    private NestSceneInfo getUnclaimedNest() {
        NestSceneInfo unclaimedNest = null;

        foreach (NestSceneInfo nestInfo in NestInfos.Values) {
            if (!nestInfo.IsClaimed) {
                unclaimedNest = nestInfo;
            }
        } // ~for each nest

        return unclaimedNest;
    }
    
    public PopsiclePath GetCreatureRoute(int popsicleId){
        Assert.That(popsicleId >= 0, "Popsicle number must be a positive number");
        Assert.That(PopsicleCreature.Paths.Length > 0, "We must have paths to choose from.");

        PopsiclePath path;
        switch (RouteConfig) {
            case CreatureRouteConfig.AllSame:
            path = PopsicleCreature.Paths[0];
            break;

            case CreatureRouteConfig.Random:
            // Make sure we don't index out of bounds!
            int count = PopsicleCreature.Paths.Length;
            // Index = (frame + offset) mod 9. For example, at frame 100 with offset 0 this is 100
            // % 9 = 1, giving Path_02; a second request in the same frame gives 2, giving Path_03.
            int ID = (Time.frameCount + randOffset) % count;
            ++randOffset;
            path = PopsicleCreature.Paths[ID];
            break;

            default:
            Log.Warning(this, "Unsupported route config: " + RouteConfig);
            path = null;
            break;
        } // ~switch RouteConfig
        return path;
    }
    
    public void AddCreature(PopsicleCreature creature, int id) {
        // Does nothing if the creature or prefab is missing or all positions are used. The
        // position index advances before the id check, so a duplicate id still creates a nest at a
        // position but records nothing new.
        if (creature != null && NestPrefab != null && NestCount < NestPositions.Length) {
            creature.transform.SetParent(CreatureParent.transform);

            // Create nest
            GameObject nest = (GameObject)Instantiate(NestPrefab, NestPositions[NestCount++], Quaternion.identity);
            if (nest != null) {
                nest.transform.SetParent(NestParent.transform);

                if (!NestInfos.ContainsKey(id)) {
                    NestSceneInfo nestInfo = new NestSceneInfo(creature, nest);
                    NestInfos.Add(id, nestInfo);
                }
                else {
                    Log.Error(this, "Level is invalid, two popsicles share the id " + id);
                }
            } // nest not null
        } // creature and transform not null
    } // ~addCreature()

    /// <summary>
    /// Splits the nests as floor(n/2) on top and ceil(n/2) on the bottom, spacing each group evenly
    /// inside the top branch's direction vector. For example, 5 nests put 2 at 1/3 and 2/3 along
    /// the top branch and 3 at 1/4, 2/4 and 3/4 of that same vector from BottomBranchStart;
    /// BottomBranchEnd is not read here. Missing markers yield an array of zero vectors.
    /// </summary>
    private Vector3[] calculateNestPositions(int numNests) {
        Vector3[] nestPositions = new Vector3[numNests];
        if (TopBranchEnd != null && TopBranchStart != null && BottomBranchStart != null && BottomBranchEnd != null) {
            int topBranchNests = numNests / 2;
            int bottomBranchNests = (numNests + 1) / 2;
            // Direction vector of branches

            Vector3 branchDirection = TopBranchEnd.position - TopBranchStart.position;
            
            // Fill top branch
            
            
            int numTopRegions = topBranchNests + 1;
            for (int i = 0; i < topBranchNests; ++i) {
                nestPositions[i] = TopBranchStart.position + (i + 1) * branchDirection / numTopRegions;
            }

            // Fill bottom branch
            int numBottomRegions = bottomBranchNests + 1;
            for (int i = 0; i < bottomBranchNests; ++i) {
                nestPositions[topBranchNests + i] = BottomBranchStart.position + (i + 1) * branchDirection / numBottomRegions;
            }
        }
        else {
            Log.Error(this, "Cannot calculate nest positions without markers for where to put them");
        }

        return nestPositions;
    }

    void Start() {
        DeviceManager.instance.DeviceOrientationChangedEvent.Register(OnRotation);
    }
    
    void OnDestroy() {
        DeviceManager.instance.DeviceOrientationChangedEvent.UnRegister(OnRotation);
        LeanTween.cancel(gameObject);
    }
    
    /// <summary>
    /// Portrait resets the view to the origin. Landscape places it 1.75 units below and 1.75 units
    /// left of the board, minus the rightmost branch end's local x. For example, a board at (0, 2)
    /// with a rightmost end at 6 gives (-7.75, 0.25, 0).
    /// </summary>
    private void OnRotation(bool portrait) {
        if (portrait) {
            transform.position = new Vector3(0f, 0f, 0f);
        }
        else {
            if (BottomBranchEnd != null && TopBranchEnd != null) {
                Vector3 boardPosition = BoardUtil.BoardView.transform.position;
                // max of the local position means the board it appends from the same side no matter how wide it is
                float rightMost = Mathf.Max(TopBranchEnd.transform.localPosition.x,
                                    BottomBranchEnd.transform.localPosition.x);
                transform.position = new Vector3(boardPosition.x - rightMost - 1.75f, boardPosition.y - 1.75f, 0f);
            }
        }
    } // ~OnRotation

    // build an offset vector such that the birds will move apart from each other
    public Vector3 CalculateSeparationOffset(PopsicleCreature creature){
        // Only other birds that are free but not landed and lie within 5 units count. Each adds
        // the negated x and y of the vector to it, and the sum is doubled and divided by the
        // count. For example, neighbours at (+3, 0) and (0, +4) sum to (-3, -4), then ×2/2 gives
        // (-3, -4). Z is ignored, and the result is zero when no bird qualifies.
        Transform transform = creature.transform;
        Vector3 offset = Vector3.zero;
        int numDisjoint = 0;
        foreach(KeyValuePair<int, NestSceneInfo> entry in NestInfos){
            PopsicleCreature otherCreature = (PopsicleCreature)entry.Value.Creature;
            if (entry.Key != creature.Id && otherCreature.IsFreeFromBoard && otherCreature.IsLanded == false) {
                Transform otherTransform = entry.Value.Creature.transform;
                Vector3 target = otherTransform.position - transform.position;
                if (target.magnitude < 5.0f) {
                    numDisjoint++;
                    float xOffset = -target.x;
                    float yOffset = -target.y;
                    offset += new Vector3(xOffset,yOffset,0f);
                }
            }


        }

        Vector3 average = Vector3.zero;
        if (numDisjoint > 0)
        {
            average = offset*2.0f/(float)numDisjoint;
        }
        return average;
    }
} // ~PopsicleSceneView
