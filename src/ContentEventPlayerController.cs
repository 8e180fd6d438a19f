/*
 * Moves the local player's avatar between level nodes in the content event view. MoveTo turns the
 * animal toward the node, and the rotation's completion passes the node to RotateFinished, which
 * walks the avatar there. MoveFinished then turns it toward the event camera and clears IsMoving.
 * UpdatePosition moves the avatar only when the active event's progress differs from LevelNumber.
 */
using UnityEngine;

public class ContentEventPlayerController : PlayerController
{
	public void Init(string animalName, string hatName)
	{
		// Scale is set before loading, and an empty animal name leaves the avatar without an
		// animal.
		gameObject.transform.localScale = GameConfig.instance.LocalWorldAnimalSize * Vector3.one;

		IsLocal = true;
		if(!string.IsNullOrEmpty(animalName))
		{
			LoadPlayerAnimal(animalName, false);
		}
	}

	public void UpdatePosition(LevelNode node)
	{
		ContentEvent contentEvent = ServiceManager.SocialEventsManager.GetActiveEvent<ContentEvent>();

		if (contentEvent != null)
		{
			if (contentEvent.Progress != LevelNumber)
			{
				MoveTo(node);
			}
		}
	}

	public void MoveTo(LevelNode node)
	{
		if(node != null)
		{
			PRTransform dest = new PRTransform(node.transform.position, node.transform.rotation);

			Vector3 pos1 = gameObject.transform.position - dest.pos;
			// Nodes already within epsilon of the avatar are ignored, so no move starts.
			if(pos1.sqrMagnitude > Mathf.Epsilon)
			{
				IsMoving = true;
				LeanTween.cancel(gameObject);
				
				float t = GameConfig.instance.AvatarRotateTime;
				
				// The look target uses the avatar's own height, so the turn stays level.
				Quaternion lookRotation = Quaternion.LookRotation (new Vector3 (dest.pos.x, transform.position.y, dest.pos.z) - transform.position);
				
				if (PlayerAnimal != null)
				{	
					LeanTween.rotate(PlayerAnimal.gameObject, lookRotation.eulerAngles, t)
					.setEase(LeanTweenType.linear)
					.setOnComplete(RotateFinished)
					.setOnCompleteParam(node);
				PlayerAnimal.Turn(t);
				}
				else
				{
					// Without an animal there is nothing to turn, so the walk starts immediately.
					RotateFinished(node);
				}
			}
		}
	}
	
	void RotateFinished(object arg)
	{
		LevelNode node = (LevelNode)arg;
		PRTransform dest = new PRTransform(node.transform.position, node.transform.rotation);
		
		float t = GameConfig.instance.AvatarMoveTime;
		float delay = 0f;
		
		// The avatar stops 1.5 units along x from the node.
		LeanTween.move(gameObject, dest.pos + new Vector3(1.5f, 0f, 0f), t).setDelay(delay).setEase(LeanTweenType.linear).setOnComplete(MoveFinished);
		if (PlayerAnimal != null)
			PlayerAnimal.WalkToNextLevel(t+delay);
	}

	void MoveFinished()
	{
		FaceCamera();

		IsMoving = false;
	}

	void FaceCamera()
	{
		if (PlayerAnimal != null)
		{
			// ContentEventMenuController.instance and its EventCam must exist here.
			var camPos = ContentEventMenuController.instance.EventCam.transform.position;
			var camXZ = new Vector3(camPos.x, this.transform.position.y, camPos.z);

			Quaternion lookRotation = Quaternion.LookRotation(camXZ - this.transform.position);

			LeanTween.cancel(PlayerAnimal.gameObject);

			LeanTween.rotate(PlayerAnimal.gameObject, lookRotation.eulerAngles, GameConfig.instance.AvatarRotateTime)
					 .setEase(LeanTweenType.linear)
					 .setOnComplete(PlayerAnimal.GoIdle);

			if (PlayerAnimal != null)
			{
				PlayerAnimal.Turn(GameConfig.instance.AvatarRotateTime);
			}
		}
	}
	
	public ContentEventPlayerController() { }
}
