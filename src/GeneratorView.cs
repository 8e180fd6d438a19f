/*
 * Shows a generator block whose sprite and particle effects follow the model's Breaks count. Break
 * compares Breaks with the last value seen and, on a change, schedules a callback. That callback
 * plays a sound, swaps the sprite and spawns a break effect at a locator. When Breaks reaches zero
 * it starts a persistent activate effect, and when Breaks equals Charges it ends that effect.
 * InitFromBlockModel seeds the last value seen so the starting state is not played as a break.
 */
using UnityEngine;
using System.Collections.Generic;

public class GeneratorView : LayeredBlockView
{
	public const string BG_RENDERER_CHILD = "generator_bg";
	public const string FG_RENDERER_CHILD = "generator_fg";

	public GeneratorModel MyGenerator;

	public static Sprite FOREGROUND_SPRITE;

	public System.Collections.Generic.List<Transform> EffectLocators;

	private GamePieceEffectController _activateEffect = null;
	private int _currentBreak = 0;

	public override BlockModel Model
	{
		get 
		{
			return MyGenerator;
		}
		set
		{
			MyGenerator = value as GeneratorModel;
		}
	}


	protected override LayeredBlockModel LayeredBlock {
		get {
			return MyGenerator;
		}
	}
    public override void SetSpriteForBreaks()
    {
        // Example: Breaks 3 gives sprite 0 and Breaks 0 gives sprite 3. Values outside the atlas
        // array leave the sprite unchanged.
        int index = 3 - MyGenerator.Breaks;
        if(SpritesFromAtlas != null && index < SpritesFromAtlas.Length && index >= 0)
		{
			SetSprite(SpritesFromAtlas[index] as Sprite);
        }
    }

    public override void Break(float delay)
    {
        if (MyGenerator != null && MyGenerator.Breaks != _currentBreak)
        {
			LeanTween.delayedCall(gameObject,delay, () =>
            {
                // Unity's null check catches a view destroyed before the delay elapsed.
                if (this != null)
                {
					SoundManager.PlaySFX("wishingwell_match");
                    SetSpriteForBreaks();

                    // Locators are indexed by the new Breaks value, so each remaining break count
                    // can have its own effect position.
                    if(EffectLocators != null && MyGenerator.Breaks < EffectLocators.Count)
                    {
						ParticleManager.instance.CreateEffect(ParticleManager.instance.GeneratorBreakEffect,EffectLocators[MyGenerator.Breaks].position, default(Quaternion), -1.0f);
                    }

                    //Dirt was cleared
                    if(MyGenerator.Breaks == 0 && _activateEffect == null)
                    {
						LeanTween.delayedCall(gameObject, GameConfig.instance.Board.GeneratorActivateDelay, () =>
                        {
                            // _activateEffect is checked again here because two breaks could each
                            // schedule this callback before either runs.
                            if(this != null && _activateEffect == null)
                            {
								SoundManager.PlaySFX("wishingwell_hover");
                                Vector3 locPos = this.transform.position + new Vector3(0,0,-29.5f);
								_activateEffect = ParticleManager.instance.CreateEffect(ParticleManager.instance.GeneratorActivateEffect, locPos, default(Quaternion), -1.0f) as GamePieceEffectController;
                                if(_activateEffect != null && _childSprite != null)
                                {
                                    _activateEffect.SetGamePieceSprite(_childSprite.sprite);
                                    // Parenting keeps the effect following the generator's
                                    // transform.
                                    _activateEffect.transform.SetParent(this.transform);
                                }
                            }
                        });
                    }

                    //Activate was cleared
					if(MyGenerator.Breaks == MyGenerator.Charges)
                    {
                        float activateLength = 0.5f;
                        if(_activateEffect != null)
                        {
                            // The end waits GeneratorEndDelay plus the remaining "Activate"
                            // playback, capped at 0.5 seconds.
                            activateLength = Mathf.Min(0.5f,_activateEffect.getRemainingPlayBackTime(0, "Activate"));
                        }

                        LeanTween.delayedCall(gameObject, GameConfig.instance.Board.GeneratorEndDelay + activateLength, () =>
                        {
                            if(this != null && _activateEffect != null)
                            {
                                _activateEffect.StopEffect();
                                _activateEffect.DestroyEffect(1.5f);
                                // The hover sound stops after the same 1.5 seconds the effect is
                                // given before it is destroyed.
                                LeanTween.delayedCall(gameObject, 1.5f, () =>
                                {
									SoundManager.StopSFX("wishingwell_hover");
                                });
                            }
                        });
                    }
                }
            });
            // Recorded at once, not in the callback, so repeated Break calls with an unchanged
            // count do not queue duplicates.
            _currentBreak = MyGenerator.Breaks;
        }
    }

    public void playTendrilHoverAnimation()
    {
        if(_activateEffect != null)
        {
            _activateEffect.PlayAnimation(1, "GeneratorTendril");
        }
    }

	public override void InitFromBlockModel (BlockModel model)
	{
		MyGenerator = model as GeneratorModel;
        base.InitFromBlockModel(model);
        // Seeds the last value seen so the first real change triggers Break.
        _currentBreak = MyGenerator.Breaks;
    }
}
