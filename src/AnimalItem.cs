/*
 * Represents an animal unlock reward whose type is the animal id itself. Balance is 1 once the
 * animal is unlocked and 0 before, and redeeming unlocks it whatever Amount is. The name and icon
 * both come from the id with the leading "animal" removed.
 */
using UnityEngine;

public class AnimalItem : RedeemableItem
{
	private readonly string _animalId;

    public AnimalItem(string animalId, int amount) : base(amount)
    {
		_animalId = animalId;
    }

    public override string Type
	{
        get { return _animalId; }
    }

    public override int Balance
    {
        get
        {
            int count = 0;
            if (PlayerState.IsAnimalUnlocked(Type))
            {
                count = 1;
            }
            return count;
        }
    }


    public override bool Redeem(bool isPurchased)
	{
        PlayerState.UnlockAnimal(Type);
        return true;
    }

    public override string GetLocalization()
    {
		string animalName = string.Empty;
		const string animalStart = "animal";
        if(_animalId.StartsWith(animalStart))
		{
            // For example "animalLion" becomes "lion" and the key "animal_lion". Ids without the
            // prefix get an empty name.
            string animal = _animalId.Substring(animalStart.Length).ToLowerInvariant();
            string locKey = "animal_" + animal;
            animalName = Localizer.Key(locKey);
        }
		return animalName;
    }

	public override Sprite GetRewardSprite()
	{
		string spriteName = null;
		const string animalStart = "animal";
		string id;
		//THIS MUST MATCH WHAT'S IN GACHAMENU
		if (Type.Length > animalStart.Length)
		{
			// Cuts six characters without checking the prefix, so "animalLion" gives "iconLion".
			// Ids of six characters or fewer get a null sprite.
			id = Type.Substring(animalStart.Length);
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
