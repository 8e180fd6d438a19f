using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Data about a parakeet/nest pair. Unclaimed by default.
/// </summary>
public class NestSceneInfo
{
	/// <summary>
	/// Parakeet that belongs to this nest.
	/// </summary>
	public SortedModel Creature;

	/// <summary>
	/// Resting place for a bird.
	/// </summary>
	public GameObject Nest;

	/// <summary>
	/// Is this nest already claimed by a parakeet?
	/// </summary>
	public bool IsClaimed;

	public NestSceneInfo(SortedModel creature, GameObject nest)
	{
		IsClaimed = false;
		Creature = creature;
		Nest = nest;
	}
}

/// <summary>
/// Places nests on two branches, maps popsicle ids to nests and creatures, picks routes, and
/// spreads out birds in flight.
/// </summary>
public class ParakeetSceneView : MonoBehaviour
{

	public GameObject NestPrefab;

	public Dictionary<int, NestSceneInfo> NestInfos = new Dictionary<int, NestSceneInfo>();

	public CreatureRouteConfig RouteConfig;

	public bool FillPerchesInOrder;
	public GameObject NestParent;
	public GameObject CreatureParent;

	/// <summary>
	/// Counts nests handed out by ClaimNextNest. It must not exceed NestInfos.Count.
	/// </summary>
	public int NumClaimedNests;

	public Transform TopBranchStart;
	public Transform TopBranchEnd;
	public Transform BottomBranchStart;
	public Transform BottomBranchEnd;

	/// <summary>
	/// Used to keep the path iteration count even when based off a previous iteration.
	/// </summary>
	private int randOffset = 0;
	private Vector3[] NestPositions;
	private int NestCount;

	/// <summary>
	/// Creates structures necessary to track the current board state.
	/// </summary>
	/// <param name="popsicles"></param>
	public void InitFromParakeetModeModel(List<PopsicleModel> popsicles)
	{
		// Computes one position per popsicle. AddCreature then uses them in order.
		NumClaimedNests = 0;
		Assert.That(popsicles != null && !(popsicles.Count < 0), "Number of nests must be a positive number");
		
		NestPositions = calculateNestPositions(popsicles.Count);
	}

	public GameObject GetNest(int popsicleId)
	{
		Assert.That(popsicleId >= 0, "Popsicle number must be a positive number");
		GameObject nest = null;
		if (NestInfos != null)
		{
			if(NestInfos.ContainsKey(popsicleId))
			{
				nest = NestInfos[popsicleId].Nest;
				Assert.That(nest != null, "All birds should have a nest");
			}
			else
			{
				Log.Error(this, "Popsicle number has no corresponding nest.");
			}
		}
		else
		{
			Log.Error(this, "Trying to get a nest position before nests have been set up.");
		}
		return nest;
	}

	public bool HasNest(int popsicleId)
	{
		return NestInfos.ContainsKey(popsicleId);
	}

	public bool CanClaimNest()
	{
		// Always false when FillPerchesInOrder is off, so RevealFromIce falls back to the nest for
		// the bird's own id.
		return FillPerchesInOrder && NestInfos != null && NumClaimedNests < NestInfos.Count;
	}

	public GameObject ClaimNextNest()
	{
		Assert.That(NumClaimedNests < NestInfos.Count, "All nests have already been claimed!");
		GameObject nest = null;
		if (NestInfos != null)
		{
			NestSceneInfo sceneInfo = getUnclaimedNest();
			Assert.That(sceneInfo != null, "NumClaimedNests appears to be counting incorrectly: " + NumClaimedNests);

			if(FillPerchesInOrder) // defensive check since you shouldn't be calling this unless FillPerchesInOrder
			{
				nest = sceneInfo.Nest;
				sceneInfo.IsClaimed = true;
				NumClaimedNests++;
			}
			else
			{
				Log.Error(this, "You cannot claim a nest unless FillPerchesInOrder is enabled.");
			}
		}
		else
		{
			Log.Error(this, "Trying to claim a nest before nests have been set up.");
		}
		return nest;
	}

	/// <summary>
	/// Returns the last unclaimed entry in dictionary order, or null when every nest is claimed.
	/// </summary>
	private NestSceneInfo getUnclaimedNest()
	{
		NestSceneInfo sceneInfo = null;
		foreach (var info in NestInfos.Values)
		{
			if (!info.IsClaimed)
			{
				sceneInfo = info;
			}
		}
		return sceneInfo;
	}

	public ParakeetPath GetCreatureRoute(int popsicleId)
	{
		Assert.That(popsicleId >= 0, "Popsicle number must be a positive number");
		Assert.That(ParakeetCreature.Paths.Length > 0, "We must have paths to choose from.");

		ParakeetPath path;
		switch (RouteConfig)
		{
			case CreatureRouteConfig.AllSame:
				path = ParakeetCreature.Paths[0];
				break;
			case CreatureRouteConfig.Even:
			{
				int pathCount = ParakeetCreature.Paths.Length;
				// With 9 paths, two calls on frame 100 with offsets 0 and 1 pick indices 1 and 2.
				int pathNumber = (Time.frameCount + randOffset) % pathCount;
				randOffset++; // Ensures that even with checks on the same frame we'll still iterate paths.
				path = ParakeetCreature.Paths[pathNumber];
				break;
			}
			default:
				Log.Warning(this, "Unsupported route config: " + RouteConfig);
				path = null;
				break;
		}

		return path;
	}

	/// <summary>
	/// Creates a nest prefab at the nest location.
	/// </summary>
	/// <param name="creature"></param>
	/// <param name="id"></param>
	public void AddCreature(ParakeetCreature creature, int id)
	{
		// The n-th added creature gets the n-th position, whatever its id. A duplicate id still
		// uses up a position and creates a nest, but the nest is not recorded.
		if (creature != null && NestPrefab != null && NestCount < NestPositions.Length)
		{
			creature.transform.SetParent(CreatureParent.transform);
			GameObject nest = GameObject.Instantiate(NestPrefab, NestPositions[NestCount++], Quaternion.identity);
			if (nest != null)
			{
				nest.transform.SetParent(NestParent.transform);
				
				if (!NestInfos.ContainsKey(id))
				{
					NestSceneInfo info = new NestSceneInfo(creature, nest);
					NestInfos.Add(id, info);
				}
				else
				{
					Log.Error(this, "Level is invalid, two popsicles share the id " + id);
				}
			}
		}
	}

	/// <summary>
	/// Calculates where the nests should be placed depending on the number of nests.
	/// </summary>
	private Vector3[] calculateNestPositions(int numNests)
	{
		// If any marker is missing, every position stays at the origin.
		Vector3[] positions = new Vector3[numNests];

		if (TopBranchEnd != null && TopBranchStart != null && BottomBranchStart != null && BottomBranchEnd != null)
		{
			// The top branch gets the smaller half: 5 nests give 2 on top and 3 on the bottom.
			// Each nest lies (i+1)/(count+1) of its branch's vector from its start marker, so 2 nests
			// sit at 1/3 and 2/3, never on a marker.
			int topCount = numNests / 2;
			int bottomCount = (numNests + 1) / 2; // the bottom branch may have one more nest if it is an uneven number between the two

			// Top branch
			Vector3 topDiff = TopBranchEnd.position - TopBranchStart.position;
			int topBuckets = topCount + 1;
			for (int i = 0; i < topCount; i++)
			{
				positions[i] = TopBranchStart.position + (i + 1) * topDiff / topBuckets;
			}

			// Bottom branch
			Vector3 bottomDiff = BottomBranchEnd.position - BottomBranchStart.position;
			int bottomBuckets = bottomCount + 1;
			for (int i = 0; i < bottomCount; i++)
			{
				positions[topCount + i] = BottomBranchStart.position + (i + 1) * bottomDiff / bottomBuckets;
			}
		}
		else
		{
			Log.Error(this, "Cannot calculate nest positions without markers for where to put them");
		}

		return positions;
	}

	private void Start()
	{
		if (DeviceManager.instance != null)
		{
			DeviceManager.instance.DeviceOrientationChangedEvent.Register(OnRotation);
		}
	}

	private void OnDestroy()
	{
		LeanTween.cancel(gameObject);
		if (DeviceManager.instance != null)
		{
			DeviceManager.instance.DeviceOrientationChangedEvent.UnRegister(OnRotation);
		}
	}

	/// <summary>
	/// In portrait the view sits at the origin. In landscape it moves left of the board by the
	/// farther branch end plus 1.75, and 1.75 down. A board at (0,0) with maxX 4 gives (-5.75,
	/// -1.75, 0).
	/// </summary>
	private void OnRotation(bool portrait)
	{
		if (portrait)
		{
			transform.position = new Vector3(0, 0, 0);

		}
		else
		{
			if (BottomBranchEnd != null && TopBranchEnd != null)
			{
				// Positions all of the positions relative to Board's root
				Vector3 boardPos = BoardUtil.BoardView.transform.position;
				Vector3 topPos = TopBranchEnd.transform.localPosition;
				float maxX = Mathf.Max(topPos.x, BottomBranchEnd.transform.localPosition.x);

				transform.position = new Vector3(boardPos.x - maxX - 1.75f, boardPos.y - 1.75f, 0);
			}
		}
	}

	/// <summary>
	/// Calculates how to push a parakeet (away from other parakeets) according
	/// to the parakeets around them.
	/// </summary>
	public Vector3 CalculateSeparationOffset(ParakeetCreature creature)
	{
		// For each other freed, unlanded bird within 5 units, the opposite of the direction to it
		// is added; the sum is averaged and doubled. One bird 1 unit to the right gives (-2, 0,
		// 0). The z component is always zero.
		Transform thisTransform = creature.transform;
		Vector3 diff = Vector3.zero;
		int num = 0;
		foreach (KeyValuePair<int, NestSceneInfo> entry in NestInfos)
		{
			ParakeetCreature c = (ParakeetCreature)entry.Value.Creature;

			if (entry.Key != creature.Id && // don't calculate force with our own transformation
				c.IsFreeFromBoard &&
				!c.IsLanded) // ignore creatures that have not yet reached their destinations
			{
				Transform otherTransform = entry.Value.Creature.transform;

				Vector3 d = otherTransform.position - thisTransform.position; // calc diff
				if (d.magnitude < 5f) // only when close enough
				{
					num++;
					float x = -d.x;
					float y = -d.y;
					diff += new Vector3(x, y);
				}
			}
		}

		Vector3 result = Vector3.zero;

		if (num > 0)
		{
			result = (diff * 2f) / num;
		}

		return result;
	}
}
