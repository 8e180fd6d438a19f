/*
 * Redeems animal card rewards by adding Amount to the player's count for one card and loading that
 * card's icon from Resources. The card id is the text after the single underscore in the reward
 * type.
 */
using UnityEngine;

public class AnimalCardItem : RedeemableItem
{
	private string _animalId;

	public string AnimalId
	{
		get { return _animalId; }
	}

	public AnimalCardItem(string type, int amount) : base(amount)
	{
		// For "animalCards_animalLion" the parts are "animalCards" and "animalLion", so the id
		// becomes "animalLion". Any other underscore count leaves the id null.
		string[] parts = type.Split('_');
		if (parts.Length == 2)
		{
			_animalId = parts[1];
		}
	}

	public override string Type
	{
		get
		{
			return ("animalCards_" + _animalId);
		}
	}

	public override int Balance
	{
		get
		{
			int count = PlayerState.GetAnimalCardCount(_animalId);
			return count;
		}
	}


	public override bool Redeem(bool isPurchased)
	{
		PlayerState.IncrementAnimalCard(_animalId, Amount);
		return true;
	}

	public override Sprite GetRewardSprite()
	{
		string spriteName = null;
		const string animalStart = "animal";
		string id;
		//THIS MUST MATCH WHAT'S IN GACHAMENU
		if (_animalId != null && _animalId.Length > animalStart.Length)
		{
			// Drops the first six characters without checking them, so "animalLion" gives the
			// sprite "iconLion".
			id = _animalId.Substring(animalStart.Length);
			spriteName = "icon" + id;
		}

		Sprite sprite = null;
		if (!string.IsNullOrEmpty(spriteName))
		{
			sprite = Resources.Load<Sprite>("Textures/AnimalIcons/" + spriteName);
		}

		return sprite;
	}

}
