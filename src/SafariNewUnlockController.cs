/*
 * Runs the new-park unlock popup. Start aims the canvas at the safari panel's render camera, sets
 * the label from the panel's unlock key, spawns the player's favourite creature under AnimalNode,
 * and arms skipping after _skipDelay seconds. PanelPressed does nothing before skipping is armed.
 * After that it drops the animal out of view, despawns it when the drop ends, fires
 * PARK_UNLOCK_DISMISSED and pops the menu. OnDestroy cancels the pending SetSkip call and the
 * tweens on AnimalNode.
 */
using UnityEngine;
using UnityEngine.UI;

public class SafariNewUnlockController : MonoBehaviour
{
    public Text Label;
    public Canvas MainCanvas;
    public Transform AnimalNode;

    private GameObject _spawnedAnimal;
    private bool _canSkip;
    private const float _skipDelay = 1f;

    void Start()
    {
        SoundManager.PlaySFX("popup_open");
        if (SafariPanelController.instance != null)
        {
            MainCanvas.worldCamera = SafariPanelController.instance.RenderCam;

            string unlockKey = SafariPanelController.instance.GetSafariUnlockKey();
            // With an empty or missing key, the label keeps its existing text.
            if (!string.IsNullOrEmpty(unlockKey))
            {
                Label.text = Localizer.Key(unlockKey);
            }
        }

        LoadAnimal();
        // Taps that arrive before SetSkip runs are ignored by PanelPressed.
        Util.Invoke(this, SetSkip, _skipDelay);
    }

    private void LoadAnimal()
    {
        if (AnimalNode != null)
        {
            // The spawn reports back through the callback, which ignores a null result. Without an
            // AnimalNode, no animal is loaded.
            AssetLoader.Spawn<WorldAnimalLoader>(gameObject, AnimalConfig.instance.GetAnimal(PlayerState.GetFavoriteCreature()).PrefabName, (animal) => {
                if (animal != null)
                {
                    _spawnedAnimal = animal;
                    Util.SetLayerAll(animal, LayerMask.NameToLayer("SafariPark"));

                    // Disable the collider and anything we might put on them
                    if (animal.GetComponent<BoxCollider>() != null)
                    {
                        animal.GetComponent<BoxCollider>().enabled = false;
                    }

                    // Need to set the parent before the position because the animator will take over and move it out of place
                    animal.transform.SetParent(AnimalNode);
                    animal.transform.localScale = Vector3.one;
                    animal.transform.localPosition = Vector3.zero;
                    animal.transform.localRotation = Quaternion.identity;
                }
            });
        }
    }

    private void SetSkip()
    {
        _canSkip = true;
    }

    public void PanelPressed()
    {
        if (_canSkip)
        {
            if (AnimalNode != null)
            {
                // The node drops 500 units over 0.3 s, matching the 0.3 s menu pop below. The
                // animal is despawned only once the drop completes.
                LeanTween.moveLocalY(AnimalNode.gameObject, -500f, 0.3f).setEase(LeanTweenType.easeInBack).setOnComplete(() =>
                {
                    if (_spawnedAnimal != null)
                    {
                        AssetLoader.Despawn(gameObject, _spawnedAnimal);
                    }
                });
            }

            WorldEventManager.TriggerEvent(WorldEventType.PARK_UNLOCK_DISMISSED);
            SoundManager.PlaySFX("popup_close");
            MenuManager.PopMenu(gameObject, 0.3f, false);
        }
    }

    private void OnDestroy()
    {
        Util.CancelInvoke(this, SetSkip);
        if (AnimalNode != null)
        {
            LeanTween.cancel(AnimalNode.gameObject);
        }
    }
}
