using UnityEngine;

/// <summary>
/// An animal's sounds: when tapped, while idle and when played with in the park. Only one plays at a
/// time.
/// </summary>
public class AnimalSFX : MonoBehaviour
{
    public string TapSFX;
    public string IdleSFX;
    public string SafariInteractSFX;

    private string _playing;

    public void PlayTap(float delay)
    {
        play(TapSFX, delay);
    }

    public void PlayIdle(float delay)
    {
        play(IdleSFX, delay);
    }

    public void PlaySafariInteract(float delay)
    {
        play(SafariInteractSFX, delay);
    }

    public void Stop()
    {
        if (!string.IsNullOrEmpty(_playing))
        {
            SoundManager.StopSFX(_playing);
            _playing = null;
        }
    }

    private void play(string sfx, float delay)
    {
        if (!string.IsNullOrEmpty(sfx))
        {
            _playing = sfx;
            SoundManager.PlaySFX(sfx, delay, gameObject);
        }
    }
}
