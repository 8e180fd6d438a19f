using System.Collections.Generic;
using LitJson;

//Holds data that the server sends down to get specific objective drop data
[System.Serializable]
public class ObjectiveWeightModel
{
	public System.Collections.Generic.List<BlockValuePair> BlockWeightDistribution
	{
		get {return _blockWeightDistr;}
		set {_blockWeightDistr = value;}
	}
	public System.Collections.Generic.Dictionary<BlockModel, float> WeightedValues
	{
		get {return _weights;}
		set {_weights = value;}
	}
	public System.Collections.Generic.Dictionary<BlockModel, float> WeightedProgress
	{
		get {return _weightedProgress;}
		set {_weightedProgress = value;}
	}
	private const string JSON_WEIGHT_DISTR = "bw_distr";
	//List of objectives and associated drop values
	[JsonInclude]
	private System.Collections.Generic.List<BlockValuePair> _blockWeightDistr;
	//Objective Model that contains objectives with associated weights
	private System.Collections.Generic.Dictionary<BlockModel, float> _weights;
	//Objectives with current progress, after weighting is portioned out
	private System.Collections.Generic.Dictionary<BlockModel, float> _weightedProgress;
	
	public ObjectiveWeightModel()
	{
		BlockWeightDistribution = new System.Collections.Generic.List<BlockValuePair>();
		// Both dictionaries use BlockModel.EqualityComparer, so keys match through that comparer
		// rather than by reference.
		WeightedValues = new System.Collections.Generic.Dictionary<BlockModel, float>(new BlockModel.EqualityComparer());
		WeightedProgress = new System.Collections.Generic.Dictionary<BlockModel, float>(new BlockModel.EqualityComparer());;
	}
	
	//public method to find the weighted objective that matches a block
	public BlockModel GetWeightedObjective(BlockModel bm)
	{
		BlockModel toReturn = null;

		if(WeightedProgress != null)
		{
			// An exact match wins. Otherwise a colorless key of the same type stands in, and if
			// several qualify the last one enumerated is returned. Null if nothing matches.
			if(WeightedProgress.ContainsKey(bm))
			{
				toReturn = bm;
			}
			
			if(toReturn == null)
			{
				//This might be a tile objective
				foreach(BlockModel b in WeightedProgress.Keys)
				{
					if(b.Color == BlockColors.NONE && b.Type == bm.Type)
					{
						toReturn = b;
					}
				}
			}
		}
		
		return toReturn;
	}

	//Iterate through block weight distribution and add them to the active objectives
	public System.Collections.Generic.Dictionary<BlockModel, int> GetActiveObjectives()
	{
		// Stays null when there is no distribution. A block listed twice makes Add throw, so each
		// block may appear only once.
		System.Collections.Generic.Dictionary<BlockModel, int> newObjectives = null;
		if(BlockWeightDistribution != null)
		{
			newObjectives = new System.Collections.Generic.Dictionary<BlockModel, int>(new BlockModel.EqualityComparer());
			for(int i = 0; i < BlockWeightDistribution.Count; i++)
			{
				BlockValuePair bvp = BlockWeightDistribution[i];
				if (bvp != null)
				{
					//We have no count right now, so just throw in 0
					newObjectives.Add(bvp.Block, 0);
				}
			}
		}
		
		return newObjectives;	
	}

	/// <summary>
	/// Call once per instance, because a second call throws on Add for keys already present. Every
	/// key of objectiveCount must also be in the distribution.
	/// </summary>
	public void CalculateWeightedValues(System.Collections.Generic.Dictionary<BlockModel, int> objectiveCount)
	{
		if(BlockWeightDistribution != null && WeightedValues != null)
		{
			//Add up all weight values
			float totalWeight = 0;
			for(int i = 0; i < BlockWeightDistribution.Count; i++)
			{
				BlockValuePair bvp = BlockWeightDistribution[i];
				if(bvp != null)
				{
					totalWeight += bvp.Value;
				}
			}
			
			//Divide Weights by total to get relative value to add to progress for each instance of an
			//objective
			for(int i = 0; i < BlockWeightDistribution.Count; i++)
			{
				BlockValuePair bvp = BlockWeightDistribution[i];
				if(bvp != null)
				{
					// Example: weights 2 and 6 give a total of 8, so the two blocks are worth 0.25
					// and 0.75 of the whole goal.
					float blockValue = bvp.Value / totalWeight;
					WeightedValues.Add(bvp.Block, blockValue);
				}
			}
			
			//Find Amount of progress worth for each instance of the "block" (color can vary)
			foreach(BlockModel b in objectiveCount.Keys)
			{
				//Make sure we are using the same objectives
				Assert.That(WeightedValues.ContainsKey(b), "Mismatched Dictionary in ObjectiveWeightModel");
				// Continuing the example, if the first block needs 5 pieces, each piece adds 0.25
				// / 5 = 0.05. Collecting every counted piece of every objective sums to 1.
				WeightedValues[b] = WeightedValues[b] / objectiveCount[b];
				// WeightedProgress gains keys only here, alongside WeightedValues, so any key
				// found in it also has a weighted value.
				WeightedProgress.Add(b, 0);
			}
		}
	}
	
	//public method to update progress, "Remove" blocks can set advance to false to subtract progress
	//returns full progress
	public float UpdateProgress(BlockModel block, bool advance)
	{
		float fullProgress = 0;
		
		// A block that is not an objective leaves progress untouched and returns 0, not the
		// current total.
		if(WeightedProgress.ContainsKey(block))
		{
			if(advance)
			{
				WeightedProgress[block] += WeightedValues[block];
			}
			else
			{
				WeightedProgress[block] -= WeightedValues[block];
			}
			//Going to loop through the progress dictionary to find progress. This was easier and quicker to code
			//assuming that the dictionary will have less than like ten heterogeneous objects. I'm concerned that
			//Dictionary.Key garbage collection will be based on the amount of items in the dict.
			foreach(BlockModel bm in WeightedProgress.Keys)
			{
				fullProgress += WeightedProgress[bm];
			}  

			Log.Debug(this, "Objective Progress for " + block.ToString() + " is: " + fullProgress);
		}
		return fullProgress;
	}
	
	/// <summary>
	/// Writes only the property and its array, so the caller must already have an object open on
	/// wr. Null pairs are skipped.
	/// </summary>
	public void ToJson(JsonWriter wr)
	{
		Assert.That(wr != null, "Null JSON Writer detected!");
		if (BlockWeightDistribution != null)
		{
			wr.WritePropertyName(JSON_WEIGHT_DISTR);
			wr.WriteArrayStart();
			for (int i=0; i < BlockWeightDistribution.Count; i++)
			{
				BlockValuePair bvp = BlockWeightDistribution[i];
				if (bvp != null)
				{
					bvp.ToJson(true, wr);
				}
			}
			wr.WriteArrayEnd();
		}
	}
	
	public static ObjectiveWeightModel FromJson(JsonData json)
	{
		ObjectiveWeightModel owm = new ObjectiveWeightModel();
		
		// Without this key the model comes back with an empty distribution.
		if (System.Linq.Enumerable.Contains(json.Keys, JSON_WEIGHT_DISTR))
		{
			for (int i=0; i < json[JSON_WEIGHT_DISTR].Count; i++)
			{
				BlockValuePair bvp = BlockValuePair.FromJson(json[JSON_WEIGHT_DISTR][i]);
				owm.BlockWeightDistribution.Add(bvp);
			}
		}
		return owm;
	}
}
