/*
 * Spawns the egg model for the FTUE, hides it when a BREAK clip starts and shows it again when an
 * IDLE clip starts; spawned assets are despawned on destroy.
 */
using UnityEngine;

public class FtueEgg : MonoBehaviour, IFTUEAnimListener
{
    private const string IDLE_ANIM = "Idle";
	
	private GameObject _eggObj;
	
	private void Awake()
	{
		FTUEAnimalLoader.Spawn(gameObject, "Pfegg_geo.prefab", eggLoaded);
	}
	
	public void OnClipStarted(FTUEAnimClip clip)
	{
		if(_eggObj != null && clip != null)
		{
			switch(clip.Type)
			{
				case AnimationType.BREAK:
				{
					_eggObj.SetActive(false);
				}
			    break;
				
				case AnimationType.IDLE:
				{
					_eggObj.SetActive(true);
				}
				break;
			}
		}
	}
	
	private void eggLoaded(GameObject eggObj)
	{
		if(eggObj != null)
		{
			_eggObj = eggObj;
			Animator anim = eggObj.GetComponent<Animator>();
			if(anim != null)
			{
				// Layer -1 lets the Animator pick the layer; normalized time 1 starts at the end
				// of the idle clip.
				anim.Play(IDLE_ANIM, -1, 1f);
			}
		}
	}
	
	private void OnDestroy()
	{
		AssetLoader.DespawnAll(gameObject);
	}
}
