/*
 * Shows an animal's icon and localized title, and when selected makes that animal the player's
 * favorite if it is unlocked and not already the favorite, then hides itself.
 */
using UnityEngine;
using UnityEngine.UI;

public class AnimalStreakInfo : MonoBehaviour
{
    [SerializeField] private Text _titleText;
    [SerializeField] private Image _animalIcon;

    private AnimalData _data;

    public void Init(AnimalData data)
    {
        _data = data;

        if (_data != null)
        {
            if (_animalIcon != null)
            {
                Log.Error(this, "this no longer works, we should NOT be using this!");
                _animalIcon.sprite = GameResourceManager.instance.LoadSprite("icon" + _data.IconID);
            }
            if (_titleText != null)
            {
                _titleText.text = Localizer.Key(_data.NameLocalizerKey);
            }
        }
    }

    public void OnSelected()
    {
        // Favoriting is skipped for missing data, locked animals or the current favorite, but the
        // panel hides in every case.
        if (_data != null && PlayerState.IsAnimalUnlocked(_data.Name) && PlayerState.GetFavoriteCreature() != _data.Name)
        {
            favorite();
        }

        this.gameObject.SetActive(false);
    }

    private void favorite()
    {
        if (_data != null)
        {
            PlayerState.FavoriteCreature(_data.Name);
        }
    }
}
