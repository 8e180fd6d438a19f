/*
 * Spawns the game's visual effects and drives screen-wide light and warp pulses. Callers pass a
 * position plus a block type, color or combo layout, and the class picks one of its
 * inspector-assigned EffectData entries. It spawns that entry through CreateEffect or
 * CreateLineEffect, which load the prefab, take it from the shared PrefabPoolManager or
 * instantiate it, parent it under this object, and attach a pool-return or self-destruct component
 * timed to the effect's duration. The light and warp pulses tween global shader values and are
 * gated by two playing flags, so overlapping requests are dropped unless forced. Combo effects
 * schedule later stages with LeanTween delayed calls on this GameObject, and OnDestroy cancels
 * those calls before resetting the shader globals.
 */
using System.Collections.Generic;
using UnityEngine;

public class ParticleManager : MonoBehaviour
{
    // Whether effects will play on screen
    public static bool AllowParticles = true;

    /// <summary>
    /// Public, so it shows in the inspector, but Start overwrites it with a fresh pool. Until Start
    /// has run, SpawnEffectPoolPrefab returns null, so pooled effects only appear after that point.
    /// </summary>
    public PrefabPoolManager ParticlesPool;

    // Gamepiece break effects
    [Header("Gamepiece Break Effects")]
    public EffectData BlockBreakGenericPrefab;
    /// <summary>
    /// The six color entries from here down are chosen by GetBlockBreakAnimationDataFromColor, and
    /// only for MATCH pieces. Other breakable types use the dedicated fields that follow.
    /// </summary>
    public EffectData BlockBreakBlueEffect;
    public EffectData BlockBreakRedEffect;
    public EffectData BlockBreakGreenEffect;
    public EffectData BlockBreakOrangeEffect;
    public EffectData BlockBreakPurpleEffect;
    public EffectData BlockBreakYellowEffect;
    public EffectData BlockBreakIceEffect;
    public EffectData BlockBreakSnowEffect;
    public EffectData BlockBreakObstacleBuilderEffect;
    public EffectData BlockBreakMetalEffect;
    public EffectData BlockBreakCageEffect;
    public EffectData BlockBreakRockEffect;
    public EffectData BlockBreakFlanEffect;
    public EffectData BlockBreakColoredPieEffect;
    public EffectData BlockBreakBlockHiderEffect;
    public EffectData MetalRockBlockerEffect;
    /// <summary>
    /// Indexed directly by the layerIndex passed to CreateLayerBreakEffect, so entry 0 plays for
    /// layer 0. An index outside the array logs a warning instead of playing. The rock, flan and
    /// block hider arrays below follow the same rule for their block types.
    /// </summary>
    public EffectData[] SnowLayerBreakEffects;
    public EffectData[] RockLayerBreakEffects;
    public EffectData[] FlanLayerBreakEffects;
    public EffectData[] BlockHiderLayerBreakEffects;

    // Gamepiece idle effects
    [Header("GamePiece Idle Effects")]
    public EffectData BlockIdleShoeEffect;
    public EffectData BlockIdleButterflyEffect;
    public EffectData BlockIdleLineColumnEffect;
    public EffectData BlockIdleLineRowEffect;
    public EffectData BlockIdleXEffect;
    public EffectData BlockIdleBombEffect;
    public EffectData BlockIdleRainbowEffect;
    public EffectData BlockIdleGeneratorEffect;

    // Special gamepiece break effects
    [Header("Special Gamepiece Effects")]
    public EffectData BombEffect;
    public EffectData LineBreakerFlashEffect;
    /// <summary>
    /// Shared by every straight and diagonal line stage in this class. Distances and thickness are
    /// only applied when its prefab carries a LineEffectController, because CreateLineEffect checks
    /// for that type.
    /// </summary>
    public EffectData LineBreakerEffect;
    public EffectData XBreakerFlashEffect;
    /// <summary>
    /// Build-up effects that play at once for line-line and line-X combos, before the delayed line
    /// stages fire.
    /// </summary>
    public EffectData LineLineBreakerBuildUpEffect;
    public EffectData LineXBreakerBuildUpEffect;

    // Butterfly specific effects
    public EffectData ButterflyTrailEffect;
    public EffectData ButterflyImpactEffect;
    public EffectData ButterflyRowEffect;
    public EffectData ButterflyColumnEffect;
    public EffectData ButterflyXEffect;
    public EffectData ButterflyBombEffect;

    // Shoe specific effects
    public EffectData ShoeImpactEffect;
    public EffectData ShoeTrailEffect;
    public EffectData ShoeBreakEffect;

    public EffectData BlockFusionEffect;

    // Special gamepiece effects
    public EffectData RainbowBaseEffect;
    public EffectData RainbowBaseExplodeEffect;
    public EffectData RainbowImpactEffect;
    public EffectData RainbowExplodeEffect;
    /// <summary>
    /// Whatever prefab this names needs a TendrilEffect component; without one SetUpTendrilEffect
    /// only logs a warning and the tendril is left unconfigured.
    /// </summary>
    public EffectData RainbowTendrilEffect;
    public EffectData RainbowTendrilEnergyEffect;

    public EffectData DoubleRainbowBaseEffect;
    public EffectData DoubleRainbowExplodeEffect;
    public EffectData DoubleRainbowExplodeSecondaryEffect;
    public EffectData DoubleRainbowHorizontalMergeEffect;
    public EffectData DoubleRainbowVerticalMergeEffect;

    /// <summary>
    /// The three combo entries are spawned and cast to ComboGamepieceEffectController so they can
    /// be initialised with the two merging block models. Any other controller type just plays
    /// without that Init.
    /// </summary>
    public EffectData ComboBombBombEffect;
    public EffectData ComboBombLineBreakerEffect;
    public EffectData ComboBombXBreakerEffect;

    [Header("Mechanic Gamepiece Effects")]
    public EffectData GeneratorLootTrailEffect;
    public EffectData GeneratorBreakEffect;
    public EffectData GeneratorFlashEffect;
    public EffectData GeneratorLootImpactEffect;
    public EffectData GeneratorResetEffect;

    public EffectData MiniAmuletActivateEffect;
    public EffectData MiniAmuletTendrilActivateEffect;
    public EffectData MiniAmuletLightUpEffect;

    public EffectData LargeAmuletPreActivateEffect;
    public EffectData LargeAmuletActivateEffect;
    public EffectData LargeAmuletLightUpEffect;
    public EffectData LargeAmuletExplodeEffect;

    /// <summary>
    /// Spawned by CreateWishingWellTendrilEffect and configured through the same tendril path as
    /// the rainbow tendril, but with an explicit duration.
    /// </summary>
    public EffectData WishingWellTendrilEffect;

    public EffectData GeneratorActivateEffect;

    public EffectData ColorPieExplodeEffect;
    public EffectData ColorPieSliceLightUpEffect;
    public EffectData ColorPieSliceLightTrailEffect;
    public EffectData ColorPieBuildUpEffect;
    public EffectData colorPieSliceBuildUpEffect;

    [Header("Parakeet Mode Effects")]
    public EffectData BirdRevealEffect;

    [Header("Path/Race Mode Effects")]
    public EffectData RivalChargeEffect;
    public EffectData RivalZsEffect;
    public EffectData TrophyRevealEffect;
    public EffectData TrophyImpactEffect;
    public EffectData TrophyGoalImpactEffect;
    public EffectData TrophyCelebrateEffect;
    public EffectData TrophyLiftEffect;

    public EffectData IceChamberStompEffect;

    [Header("Hippo Mode Effects")]
    public EffectData HippoSubmergeEffect;
    public EffectData HippoEmergeEffect;
    public EffectData HippoUnderwaterEffect;
    public EffectData HippoIdleEffect;
    public EffectData HippoShakeEffect;
    public EffectData HippoFrogSplashEffect;
    public EffectData HippoFrogRevealEffect;
    public EffectData HippoFrogSceneRevealEffect;

    public EffectData CrocIdleEffect;
    public EffectData CrocMirrorIdleEffect;
    public EffectData CrocSubmergeEffect;
    public EffectData CrocMirrorSubmergeEffect;
    public EffectData CrocEmergeEffect;
    public EffectData CrocMirrorEmergeEffect;
    public EffectData CrocUnderwaterEffect;
    public EffectData CrocMirrorUnderwaterEffect;
    public EffectData CrocShakeEffect;
    public EffectData CrocMirrorShakeEffect;

    [Header("Panda Mode Effects")]
    public EffectData PandaWaffleLandEffect;
    public EffectData PandaWaffleEatEffect;

    [Header("Penguin Mode Effects")]
    public EffectData AdjacentBuilderBlizzardEffect;
    public EffectData EggBreakEffect;
    public EffectData BabyPenguinLandingEffect;
    public EffectData BabyPenguinLightLandingEffect;
    public EffectData BabyPenguinSlidingEffect;
    public EffectData BabyPenguinStepEffect;

    // UI effects
    [Header("UI Effects")]
    public EffectData StarActivateEffect;
    public EffectData StarIdleEffect;
    public EffectData GoalActivateEffect;
    public EffectData BoosterHighlightEffect;
    /// <summary>
    /// Expected to carry a PostGameLeaf component, which CreatePostGameLeafEffect uses to fly the
    /// spawned leaf along its path.
    /// </summary>
    public EffectData PostGameLeafEffect;
    public EffectData PostGameStarEffect;
    public EffectData PostGameCheckMarkEffect;
    public EffectData PostGameCurrencyIconEffect;
    public EffectData PostGameLeafIconEffect;
    public EffectData StarChestStarImpactEffect;
    public EffectData StarChestStarTrailEffect;
    public EffectData StarChestRewardCollectionEffect;
    public EffectData StarChestRewardCollectionEndEffect;
    public EffectData PurchaseLivesEffect;
    public EffectData WatchAdLivesEffect;
    public EffectData FTUEBoosterHighlightEffect;
    public EffectData SafariParkRewardDismissEffect;
    public EffectData StarRewardExplosionEffect;
    public EffectData SafariParkUpgradeCurrencyEffect;
    public EffectData SafariParkUpgradeCurrencyIconEffect;
    public EffectData SafariParkAnimalRankUpEffect;
    public EffectData AddMovesEffect;
    public EffectData PurchaseBoostEffect;
    public EffectData BoosterToAnimalEffect;
    public EffectData BoosterToAnimalImpactEffect;
    public EffectData ExtraRewardToAnimalEffect;
    public EffectData ExtraRewardBoosterToIconEffect;
    public EffectData BoostIconFlash;
    public EffectData BundleEffect1;
    public EffectData BundleEffect2;
    public EffectData BundleEffect3;
    public EffectData BundleEffect4;
    public EffectData BundleEffect5;
    public EffectData BundleEffect6;
    public EffectData BundleEffect7;

    public EffectData FTUERivalZsEffect;
    public EffectData FTUERivalChargeEffect;

    public EffectData WinStreakTierIconActivateEffect;
    public EffectData CloudPopEffect;

    public EffectData WinStreakAnimalSelectEffect;

    public EffectData TaskMenuBarEffect;
    public EffectData TaskMenuBarExplosionEffect;

    public EffectData DialogSceneDustCloudEffect;

    public EffectData StarChestMenuBarEffect;
    public EffectData StarChestIdleEffect;

    public EffectData PlusMovesImpactEffect;

    [Header("Safari Park Effects")]
    public EffectData SafariParkRipplesEffect;
    public EffectData SafariParkUnlockEffect;
    public EffectData SafariParkSignExplosionEffect;
    public EffectData SafariParkAnimalUnlockEffect;
    public EffectData AnimalTokenImpactEffect;
    public EffectData RankUpEnergizeEffect;
    public EffectData RankUpLevitateEffect;
    public EffectData HatChangeEffect;
    public EffectData SignReadyEffect;
    public EffectData SafariParkUpgradeEffectLarge;
    public EffectData SafariParkUpgradeEffectMedium;
    public EffectData SafariParkUpgradeEffectSmall;
    public EffectData AnimalSpecialPropChangeEffect;
    public EffectData HungryChatBubblePoofEffect;
    public EffectData AnimalRankupReadyEffect;
    public EffectData SafariGiftBoxRevealEffect;
    public EffectData SafariGiftBoxHideEffect;
    public EffectData SafariGiftBoxDustEffect;
    public EffectData SafariWorldDustEffect;
    public EffectData SafariAnimalEmergeEffect;
    public EffectData AnimalCurrentlySelectedEffect;

    //Common Safari Scenery Effects
    [Header("Safari Scenry Common Effects")]
    public EffectData CommonDust3DLiteEffect;
    public EffectData CommonDust3DEffect;
    public EffectData CommonDust2DEffect;
    public EffectData CommonLeafBurstEffect;
    public EffectData CommonLeafFallEffect;
    public EffectData CommonRockBurstEffect;
    public EffectData CommonHayBitsEffect;
    public EffectData CommonSplashEffect;
    public EffectData CommonFlashEffect;
    public EffectData CommonMistEffect;
    public EffectData CommonRippleEffect;
    public EffectData CommonGroundRumbleEffect;
    public EffectData CommonFireEffect;
    public EffectData CommonStarBurstEffect;
    public EffectData CommonSandBurstEffect;
    public EffectData CommonReflectionEffect;
    public EffectData CommonSwirlCWEffect;
    public EffectData CommonSwirlCCWEffect;
    public EffectData CommonLargeSplashEffect;
    public EffectData CommonSnowBitsEffect;
    public EffectData CommonSnowBitsLiteEffect;
    public EffectData CommonPineNeedleEffect;
    public EffectData CommonGlowEffect;

    // Booster effects
    [Header("Booster Effects")]
    public EffectData BoosterSingleChargeEffect;
    public EffectData BoosterSingleLandEffect;
    public EffectData BoosterSingleSelectionHighlightEffect;
    public EffectData BoosterSingleTrailEffect;
    public EffectData BoosterCrossTileEffect;
    public EffectData BoosterCrossTileCenterEffect;
    public EffectData BoosterCrossSelectionHighlightEffect;
    public EffectData BoosterCrossTrailHighlightEffect;
    public EffectData BoosterRainbowChargeEffect;
    public EffectData BoosterRainbowStompEffect;
    public EffectData BoosterRainbowLandEffect;
    public EffectData BoosterRainbowTrailEffect;
    public EffectData BoosterRainbowIntroEffect;
    public EffectData BoosterRainbowExplodeEffect;
    public EffectData BoosterRainbowSelectionHighlightEffect;
    public EffectData BoosterDoubleRainbowLandingEffect;
    public EffectData BoosterDoubleRainbowBaseEffect;
    public EffectData BoosterDoubleRainbowBuildUpEffect;
    public EffectData BoosterDoubleRainbowExplodeEffect;
    public EffectData BoosterCompleteEffect;
    public EffectData BoosterIllegalSelectionHighlightEffect;
    public EffectData BoosterRainbowPurchaseTrailEffect;
    public EffectData BoosterAnimalChargeEffect;
    public EffectData BoosterAnimalChargeEndEffect;
    public EffectData BoosterAnimalTrailEffect;
    public EffectData BoosterAnimalImpactEffect;
    public EffectData BoosterAnimalDustTrailEffect;
    public EffectData BoosterMovesCounterEffect;
    public EffectData WinStreakTrailEffect;
    public EffectData BoosterAnimalLandedEffect;

    // Gacha
    [Header("Gacha Effects")]
    public EffectData CardChestRevealCommonEffect;
    public EffectData CardChestRevealUncommonEffect;
    public EffectData CardChestRevealRareEffect;
    public EffectData CardChestRevealEpicEffect;
    public EffectData CardChestRevealLegendaryEffect;

    public EffectData CardChestBuildupCommonEffect;
    public EffectData CardChestBuildupUncommonEffect;
    public EffectData CardChestBuildupRareEffect;
    public EffectData CardChestBuildupEpicEffect;
    public EffectData CardChestBuildupLegendaryEffect;

    public EffectData CardIdleCommonEffect;
    public EffectData CardIdleUncommonEffect;
    public EffectData CardIdleRareEffect;
    public EffectData CardIdleEpicEffect;
    public EffectData CardIdleLegendaryEffect;    
    public EffectData CardRevealCommonEffect;
    public EffectData CardRevealUncommonEffect;
    public EffectData CardRevealRareEffect;
    public EffectData CardRevealEpicEffect;
    public EffectData CardRevealLegendaryEffect;

    public EffectData CardChestIdleLowEffect;
    public EffectData CardChestIdleMediumffect;
    public EffectData CardChestIdleHighEffect;

    public EffectData GachaHatGlowUncommonEffect;
    public EffectData GachaHatGlowRareEffect;
    public EffectData GachaHatGlowEpicEffect;
    public EffectData GachaAnimalGlowLegendaryEffect;

    public EffectData DuplicateConvertCommonEffect;
    public EffectData DuplicateConvertUncommonEffect;
    public EffectData DuplicateConvertRareEffect;
    public EffectData DuplicateConvertEpicEffect;

    public EffectData DuplicateHatBuildupEffect;

    public EffectData OverviewHatGlowUncommonEffect;
    public EffectData OverviewHatGlowRareEffect;
    public EffectData OverviewHatGlowEpicEffect;
    public EffectData OverviewAnimalLegendaryEffect;

    public EffectData CardChestDropEffect;
    public EffectData TreasureChestLowTrailEffect;
    public EffectData TreasureChestMediumTrailEffect;
    public EffectData TreasureChestHighTrailEffect;

    [Header("Story Effects")]
    public EffectData StoryCrownSilverGlowEffect;
    public EffectData StoryCrownGoldGlowEffect;
    public EffectData StoryCrownImpactEffect;
    public EffectData AnimalSpecialPropUnlockEffect;
    public EffectData AnimalBoosterSignActivatedEffect;

    [Header("Map Effects")]
    public EffectData MapChestIdleLowEffect;
    public EffectData MapChestIdleMediumEffect;
    public EffectData MapChestIdleHighEffect;
    public EffectData MapStarActivatedEffect;
    public EffectData MapTransitionEffect;
    public EffectData MapLevelWinStreakSegmentEffect;
    public EffectData MapAnimalRainbowChargeLowEffect;
    public EffectData MapAnimalRainbowChargeMediumEffect;
    public EffectData MapAnimalRainbowChargeHighEffect;
    public EffectData WinStreakLevelNodeEffect;

    // Misc effects
    [Header("Misc Effects")]
    public EffectData WinEffect;
    public EffectData MovesCounterEffect;
    public EffectData FlyingBonusEffect;
    public EffectData RaceModeBonusTileEffect;

    public EffectData LevelUnlockEffect;

    public EffectData PowerupCreationTileEffect;
    public EffectData PowerupCreationChangeEffect;
    public EffectData SwapEffect;
    public EffectData InvalidSwapEffect;

    /// <summary>
    /// Spawned by CreateScoreTextEffect, then reparented under the board root and initialised
    /// through its ScoreText component when one is present.
    /// </summary>
    public EffectData ScoreTextEffectPrefab;

    public EffectData HintHighlightEffect;
    public EffectData HintHighlightEdgeEffect;
    public EffectData PathHighlightEffect;

    public EffectData ComplimentaryTextEffect;

    public EffectData NoMatchesEffect;

    public EffectData TotemMedalRevealEffect;
    public EffectData TotemItemMagicDustEffect;
    public EffectData TotemItemMagicPuffEffect;

    public EffectData LeaderBoardItemMagicDustEffect;
    public EffectData LeaderBoardItemMagicPuffEffect;

    public EffectData HardLevelEffect;
    public EffectData HardLevelLockedEffect;
    public EffectData ExtraHardLevelEffect;

    public EffectData PiggyBankCoinCollectEffect;
    public EffectData PiggyBankCoinRejectEffect;
    public EffectData PiggyBankSwitchSmallEffect;
    public EffectData PiggyBankSwitchMedEffect;
    public EffectData PiggyBankSwitchBigEffect;

    public EffectData MatchMarathonFriendLandEffect;
    public EffectData MatchMarathonFriendTileEffect;
    public EffectData MatchMarathonFriendBumpEffect;
    public EffectData MatchMarathonFriendTrailEffect;

    // Gamepiece models
    [Header("Gamepiece Models")]
    public GameObject YellowModel;
    public GameObject RedModel;
    public GameObject OrangeModel;
    public GameObject BlueModel;
    public GameObject PurpleModel;
    public GameObject GreenModel;
    public GameObject CrossModel;
    public GameObject BombModel;

    // List of PREFABS to preload
    [Header("Preloaded Effects")]
    public string[] Preloaded;

    /// <summary>
    /// A singleton object for the scripts which need to easily access the particle manager
    /// </summary>
    public static ParticleManager instance { get; private set; }

    /// <summary>
    /// Set as soon as a light pulse is requested, and cleared by that pulse's completion or by
    /// ResetWarpEffect. While it is set, every non-forced light request is ignored, including
    /// during the delay before the pulse visibly starts.
    /// </summary>
    private bool _lightEffectPlaying = false;
    /// <summary>
    /// The warp counterpart of the light flag, shared by SetUpWarpFX, SetUpBounceWarpFX and
    /// SetUpDoubleRainbowWarpFX. Only SetUpWarpFX can bypass it, through its force argument.
    /// </summary>
    private bool _warpEffectPlaying = false;

    void Awake()
    {
        // Each Awake overwrites the singleton, so with more than one manager alive the static
        // property refers to whichever one woke last.
        instance = this;
    }

    public void ResetSpawnPool()
    {
        // Nothing is cleared before Start has built the pool, or when the current quality setting
        // does not ask for lean memory. With other settings, pooled objects stay cached across
        // calls.
        if (ParticlesPool != null && QualityConfig.Current.LeanMemory)
        {
            ParticlesPool.Clear();
        }
    }

    void Start()
    {
        // Replaces whatever the field held with a new pool. It then zeroes the shared shader light
        // and warp values and clears both playing flags, so the first pulse starts from a known
        // state.
        ParticlesPool = new PrefabPoolManager(0, 10);
        ResetWarpEffect();
    }

    public void PreloadEffects()
    {
        if (Preloaded == null)
        {
            return;
        }

        // Entries are tried in order and a failure does not stop the loop. The prefab returned by
        // each load is only checked for null and then dropped.
        for (int i = 0; i < Preloaded.Length; i++)
        {
            if (!string.IsNullOrEmpty(Preloaded[i]))
            {
                GameObject prefab = PersistentResources.Load<GameObject>(Preloaded[i]);
                if (prefab == null)
                {
                    Log.Warning(this, "Failed to preload " + Preloaded[i]);
                }
            }
        }
    }

    public void DoEffect(Vector3 pos, BlockColors color, BlockTypes effectType, float[] distances)
    {
        // Every effect from this entry point is placed at z = -10, whatever z the caller passed.
        // CreateLineBreakerEffect applies the same clamp again for direct callers.
        pos = new Vector3(pos.x, pos.y, -10);
        // Types without a case produce nothing. CROSS_BREAKER makes two line-breaker calls in the
        // same frame: the first sets both playing flags, so the second call's non-forced light and
        // warp requests are refused and only one pulse plays for the pair.
        switch (effectType)
        {
            // Rows use a 90 degree turn around z and columns the identity rotation, so the
            // unrotated line effect runs along the column axis.
            case BlockTypes.ROW_BREAKER:
                CreateLineBreakerEffect(pos, Quaternion.Euler(0, 0, 90), distances);
                break;
            case BlockTypes.COLUMN_BREAKER:
                CreateLineBreakerEffect(pos, Quaternion.identity, distances);
                break;
            case BlockTypes.X_BREAKER:
                CreateXBreakerEffect(pos, distances);
                break;
            case BlockTypes.CROSS_BREAKER:
                CreateLineBreakerEffect(pos, Quaternion.Euler(0, 0, 90), distances);
                CreateLineBreakerEffect(pos, Quaternion.identity, distances);
                break;
            case BlockTypes.BOMB_BREAKER:
                CreateBombEffect(pos);
                break;
        }
    }

    public EffectController CreateBlockBreakEffect(Vector3 position, BlockColors blockColor, BlockTypes blockType)
    {
        // Stays null when the type has no mapping, when the prefab cannot be loaded or spawned, or
        // when particles are disabled. Callers get no controller in any of those cases.
        EffectController spawnedEffect = null;

        // SHOE, OBSTACLE_BUILDER, ROCK, FLAN and BLOCK_HIDER are tested first, and only the
        // remaining types reach the switch below. A type matched by neither part returns null.
        if (blockType == BlockTypes.SHOE)
        {
            spawnedEffect = CreateEffect(ShoeBreakEffect, position, Quaternion.identity);
        }
        else if (blockType == BlockTypes.OBSTACLE_BUILDER)
        {
            spawnedEffect = CreateEffect(BlockBreakObstacleBuilderEffect, position, Quaternion.identity);
        }
        else if (blockType == BlockTypes.ROCK)
        {
            spawnedEffect = CreateEffect(BlockBreakRockEffect, position, Quaternion.identity);
        }
        else if (blockType == BlockTypes.FLAN)
        {
            spawnedEffect = CreateEffect(BlockBreakFlanEffect, position, Quaternion.identity);
        }
        else if (blockType == BlockTypes.BLOCK_HIDER)
        {
            spawnedEffect = CreateEffect(BlockBreakBlockHiderEffect, position, Quaternion.identity);
        }
        else
        {
            switch (blockType)
            {
                case BlockTypes.MATCH:
                    // Only MATCH breaks depend on color. A NONE color hands CreateEffect a newly
                    // constructed EffectData rather than one of the color fields.
                    EffectData colorEffect = GetBlockBreakAnimationDataFromColor(blockColor);
                    spawnedEffect = CreateEffect(colorEffect, position, Quaternion.identity);
                    break;
                case BlockTypes.ICE:
                    spawnedEffect = CreateEffect(BlockBreakIceEffect, position, Quaternion.identity);
                    break;
                case BlockTypes.SPREADABLE:
                    spawnedEffect = CreateEffect(BlockBreakSnowEffect, position, Quaternion.identity);
                    break;
                case BlockTypes.METAL_ROCK:
                    spawnedEffect = CreateEffect(BlockBreakMetalEffect, position, Quaternion.identity);
                    break;
                case BlockTypes.CAGE:
                    spawnedEffect = CreateEffect(BlockBreakCageEffect, position, Quaternion.identity);
                    break;
            }
        }
        return spawnedEffect;
    }

    public void CreateLayerBreakEffect(Vector3 position, int layerIndex, BlockTypes blockType)
    {
        // Only the four layered block types are handled; any other type does nothing and logs
        // nothing.
        switch (blockType)
        {
            case BlockTypes.SPREADABLE:
                // Example: with three snow effects assigned, layer indices 0, 1 and 2 play, while
                // 3 or -1 only produce the warning below.
                if (layerIndex >= 0 && layerIndex < SnowLayerBreakEffects.Length)
                {
                    EffectData effect = SnowLayerBreakEffects[layerIndex];
                    CreateEffect(effect, position, Quaternion.identity);
                }
                else
                {
                    Log.Warning(this, "Effect not found for snow break layer " + layerIndex);
                }
                break;

            case BlockTypes.ROCK:
                if (layerIndex >= 0 && layerIndex < RockLayerBreakEffects.Length)
                {
                    CreateEffect(RockLayerBreakEffects[layerIndex], position, Quaternion.identity);
                }
                else
                {
                    Log.Warning(this, "Effect not found for rock break layer " + layerIndex);
                }
                break;

            case BlockTypes.FLAN:
                if (layerIndex >= 0 && layerIndex < FlanLayerBreakEffects.Length)
                {
                    CreateEffect(FlanLayerBreakEffects[layerIndex], position, Quaternion.identity);
                }
                else
                {
                    Log.Warning(this, "Effect not found for flan break layer " + layerIndex);
                }
                break;

            case BlockTypes.BLOCK_HIDER:
                if (layerIndex >= 0 && layerIndex < BlockHiderLayerBreakEffects.Length)
                {
                    CreateEffect(BlockHiderLayerBreakEffects[layerIndex], position, Quaternion.identity);
                }
                else
                {
                    Log.Warning(this, "Effect not found for block hider break layer " + layerIndex);
                }
                break;
        }
    }

    public EffectController CreateBlockIdleEffect(Vector3 position, BlockTypes blockType)
    {
        EffectController spawnedEffect = null;

        // ROCKET maps to the butterfly idle effect. Types with no idle effect, such as plain MATCH
        // pieces, return null, so callers must handle a missing controller.
        switch (blockType)
        {
            case BlockTypes.SHOE:
                spawnedEffect = CreateEffect(BlockIdleShoeEffect, position, Quaternion.identity);
                break;
            case BlockTypes.ROCKET:
                spawnedEffect = CreateEffect(BlockIdleButterflyEffect, position, Quaternion.identity);
                break;
            case BlockTypes.COLUMN_BREAKER:
                spawnedEffect = CreateEffect(BlockIdleLineColumnEffect, position, Quaternion.identity);
                break;
            case BlockTypes.ROW_BREAKER:
                spawnedEffect = CreateEffect(BlockIdleLineRowEffect, position, Quaternion.identity);
                break;
            case BlockTypes.X_BREAKER:
                spawnedEffect = CreateEffect(BlockIdleXEffect, position, Quaternion.identity);
                break;
            case BlockTypes.BOMB_BREAKER:
                spawnedEffect = CreateEffect(BlockIdleBombEffect, position, Quaternion.identity);
                break;
            case BlockTypes.RAINBOW:
                spawnedEffect = CreateEffect(BlockIdleRainbowEffect, position, Quaternion.identity);
                break;
            case BlockTypes.GENERATOR:
                spawnedEffect = CreateEffect(BlockIdleGeneratorEffect, position, Quaternion.identity);
                break;
        }

        return spawnedEffect;
    }

    /// <summary>
    /// Plays explode bomb animation at position given
    /// </summary>
    /// <param name="position">Position to place effect at</param>
    public void CreateBombEffect(Vector3 position)
    {
        // The light and warp pulses that follow are not forced. They are skipped entirely if
        // another pulse is already playing or still waiting on its delay.
        CreateEffect(BombEffect, position, Quaternion.identity);

        CreateBombWarpAndLightEffects(position);
    }

    public void CreateXBreakerEffect(Vector3 position, float[] distances)
    {
        // Unlike CreateLineBreakerEffect, this method does not clamp z. Through DoEffect the
        // position already arrives at z = -10.
        CreateEffect(XBreakerFlashEffect, position);
        // distances holds four reach values: entries 3 and 1 drive the +45 degree diagonal, and
        // entries 0 and 2 drive the -45 degree one. Each guard only checks that its highest index
        // exists. A three-entry array therefore draws just the -45 diagonal, and a shorter array
        // draws only the flash.
        if (distances.Length > 3)
        {
            CreateLineEffect(LineBreakerEffect, position, Quaternion.Euler(0, 0, 45), distances[3], distances[1], 0.71f);
        }
        if (distances.Length > 2)
        {
            CreateLineEffect(LineBreakerEffect, position, Quaternion.Euler(0, 0, -45), distances[0], distances[2], 0.71f);
        }

        //Set Light effect for both in one go. the fragment shader already accounting for overlap.
        float lightIntensity = GameConfig.instance.Board.LineBreakerLightIntensity;
        float lightRange = GameConfig.instance.Board.LineBreakerLightRange;
        float lightDuration = GameConfig.instance.Board.LineBreakerLightDuration;

        // One light request and one warp request cover both diagonals. Delay is 0 and force is
        // false, so neither plays if a pulse of that kind is already active.
        SetUpLightFX(position, lightIntensity, lightRange, lightDuration, 0);

        float warpIntensity = GameConfig.instance.Board.LineBreakerWarpIntensity;
        float warpRange = GameConfig.instance.Board.LineBreakerWarpRange;
        float warpDuration = GameConfig.instance.Board.LineBreakerWarpDuration;

        SetUpWarpFX(position, warpIntensity, warpRange, warpDuration, 0);
    }

    public void CreateLineBreakerEffect(Vector3 position, Quaternion rotation, float[] distances)
    {
        // Clamps z to -10 so direct callers land at the same depth as DoEffect. distances must
        // have at least two entries: entry 0 becomes distUp and entry 1 distDown for the single
        // line.
        position = new Vector3(position.x, position.y, -10);
        CreateEffect(LineBreakerFlashEffect, position, rotation);
        CreateLineEffect(LineBreakerEffect, position, rotation, distances[0], distances[1]);

        //Set Light effect for both in one go. the fragment shader already accounting for overlap.
        float lightIntensity = GameConfig.instance.Board.LineBreakerLightIntensity;
        float lightRange = GameConfig.instance.Board.LineBreakerLightRange;
        float lightDuration = GameConfig.instance.Board.LineBreakerLightDuration;

        SetUpLightFX(position, lightIntensity, lightRange, lightDuration, 0);

        float warpIntensity = GameConfig.instance.Board.LineBreakerWarpIntensity;
        float warpRange = GameConfig.instance.Board.LineBreakerWarpRange;
        float warpDuration = GameConfig.instance.Board.LineBreakerWarpDuration;

        SetUpWarpFX(position, warpIntensity, warpRange, warpDuration, 0);
    }

    public EffectController CreateRainbowTendrilEffect(Vector3 position, float length, float vOffset, Quaternion rotation)
    {
        EffectController effect = CreateEffect(RainbowTendrilEffect, position, rotation);
        // No duration is given here, so SetUpTendrilEffect passes its default of -1 on to
        // StartTendrilAnimation.
        SetUpTendrilEffect(effect, length, vOffset);

        return effect;
    }

    public EffectController CreateWishingWellTendrilEffect(Vector3 position, float length, float vOffset, float duration, Quaternion rotation)
    {
        EffectController effect = CreateEffect(WishingWellTendrilEffect, position, rotation);
        // Unlike the rainbow tendril, the caller's duration is forwarded, so the wishing-well
        // tendril's animation length is set per call.
        SetUpTendrilEffect(effect, length, vOffset, duration);

        return effect;
    }

    /// <summary>
    /// Does nothing when the spawn returned null, for example when particles are disabled. When the
    /// spawned object lacks a TendrilEffect, it only logs a warning and leaves the effect playing
    /// as spawned.
    /// </summary>
    private void SetUpTendrilEffect(EffectController effect, float length, float vOffset, float duration = -1)
    {
        if (effect != null)
        {
            TendrilEffect tendril = effect.gameObject.GetComponent<TendrilEffect>();
            if (tendril != null)
            {
                // Offset and tiling are set before the animation starts and scroll speed after it.
                // Tiling and scroll speed come from the board config for both rainbow and
                // wishing-well tendrils; the trailing 0 is passed as StartTendrilAnimation's third
                // argument.
                tendril.SetVOffset(vOffset);
                tendril.SetVTiling(GameConfig.instance.Board.RainbowTendrilVTile);
                tendril.StartTendrilAnimation(length, duration, 0f);
                tendril.SetVScrollSpeed(GameConfig.instance.Board.RainbowTendrilVScrollSpeed);
            }
            else
            {
                Log.Warning(this, "TendrilEffect not attached to gameobject " + effect.name);
            }
        }
    }

    public void CreateComboCrossEffect(Vector3 position, float[] rowDistances, float[] columnDistances)
    {
        // The build-up plays at once. The row line, column line and combo pulse follow together
        // after LineLineMatchBreakDelay seconds.
        float delay = GameConfig.instance.Board.LineLineMatchBreakDelay;
        CreateEffect(LineLineBreakerBuildUpEffect, position);

        // If either array does not have exactly two entries, only the build-up plays and no
        // delayed call is scheduled.
        if (columnDistances.Length == 2 && rowDistances.Length == 2)
        {
            // The delayed call is registered on this GameObject, so OnDestroy's LeanTween.cancel
            // drops it if the manager is destroyed before it fires.
            LeanTween.delayedCall(gameObject, delay,
                () =>
                {
                    CreateLineEffect(LineBreakerEffect, position, Quaternion.Euler(0, 0, 90), rowDistances[0], rowDistances[1], 0.71f);
                    CreateLineEffect(LineBreakerEffect, position, Quaternion.Euler(0, 0, 0), columnDistances[0], columnDistances[1], 0.71f);

                    CreateLineComboWarpAndLightEffects(position);
                });
        }
    }

    public void CreateComboAsteriskEffect(Vector3 position, float[] rowDistances, float[] columnDistances, float[] xDistances)
    {
        // Two stages follow the build-up: straight lines after delay, and diagonals after delay
        // plus secondDelay. For example, delays of 0.3 and 0.2 give lines at 0.3 s and diagonals
        // at 0.5 s after the call.
        float delay = GameConfig.instance.Board.LineXMatchBreakDelay;
        float secondDelay = GameConfig.instance.Board.LineXComboSecondDelay;
        CreateEffect(LineXBreakerBuildUpEffect, position);

        // All three arrays must have their exact sizes, 2, 2 and 4, or neither stage is scheduled
        // and only the build-up plays.
        if (rowDistances.Length == 2 && columnDistances.Length == 2 && xDistances.Length == 4)
        {
            LeanTween.delayedCall(gameObject, delay,
                () =>
                {
                    CreateLineEffect(LineBreakerEffect, position, Quaternion.Euler(0, 0, 90), rowDistances[0], rowDistances[1], 0.71f);
                    CreateLineEffect(LineBreakerEffect, position, Quaternion.Euler(0, 0, 0), columnDistances[0], columnDistances[1], 0.71f);

                    CreateLineComboWarpAndLightEffects(position);
                });

            LeanTween.delayedCall(gameObject, delay + secondDelay,
                () =>
                {
                    // Same index pairing as CreateXBreakerEffect: entries 3 and 1 for the +45
                    // diagonal, and 0 and 2 for the -45 diagonal.
                    CreateLineEffect(LineBreakerEffect, position, Quaternion.Euler(0, 0, 45), xDistances[3], xDistances[1], 0.71f);
                    CreateLineEffect(LineBreakerEffect, position, Quaternion.Euler(0, 0, -45), xDistances[0], xDistances[2], 0.71f);

                    // This second pulse is not forced, so each half of it only plays if the
                    // matching light or warp pulse from the first stage has finished. With a 0.5 s
                    // combo light duration and a 0.2 s second delay, for example, the second light
                    // is refused.
                    CreateLineComboWarpAndLightEffects(position);
                });
        }
    }


    /// <summary>
    /// Reads the LineCombo settings and issues one non-forced light request and one non-forced warp
    /// request, both after the same delay. Either request can be dropped independently if its flag
    /// is held.
    /// </summary>
    public void CreateLineComboWarpAndLightEffects(Vector3 position, float delay = 0)
    {
        // Set light effect
        float lightIntensity = GameConfig.instance.Board.LineComboLightIntensity;
        float lightRange = GameConfig.instance.Board.LineComboLightRange;
        float lightDuration = GameConfig.instance.Board.LineComboLightDuration;

        SetUpLightFX(position, lightIntensity, lightRange, lightDuration, delay);

        // Set warp effect
        float warpIntensity = GameConfig.instance.Board.LineComboWarpIntensity;
        float warpRange = GameConfig.instance.Board.LineComboWarpRange;
        float warpDuration = GameConfig.instance.Board.LineComboWarpDuration;

        SetUpWarpFX(position, warpIntensity, warpRange, warpDuration, delay);
    }

    /// <summary>
    /// Plays explode bomb bomb animation at position given
    /// </summary>
    /// <param name="position">Position to place effect at</param>
    public void CreateDoubleBombEffect(BlockModel bm1, BlockModel bm2, Vector3 position)
    {
        // The spawned controller is cast to ComboGamepieceEffectController. If the prefab carries
        // a different controller, or nothing spawned, the cast gives null and Init is skipped
        // while any spawned effect still plays.
        ComboGamepieceEffectController comboGamepieceEffectController = CreateEffect(ComboBombBombEffect, position) as ComboGamepieceEffectController;

        if (comboGamepieceEffectController != null)
        {
            comboGamepieceEffectController.Init(bm1, bm2);
        }

        // Two pulse stages follow. The ordinary bomb pulse starts at firstDelay and can be dropped
        // if another pulse holds the flags. The stronger double-bomb pulse starts at firstDelay +
        // secondDelay and is forced. For example, 0.2 and 0.5 start the pulses at 0.2 s and 0.7 s.
        float firstDelay = GameConfig.instance.Board.BombBombMatchFirstDelay;

        CreateBombWarpAndLightEffects(position, firstDelay);

        float secondDelay = GameConfig.instance.Board.BombBombMatchSecondDelay;

        CreateDoubleBombWarpAndLightEffects(position, firstDelay + secondDelay);

    }

    public void CreateBombWarpAndLightEffects(Vector3 position, float delay = 0)
    {
        // Set light effect
        float lightIntensity = GameConfig.instance.Board.BombBreakerLightIntensity;
        float lightRange = GameConfig.instance.Board.BombBreakerLightRange;
        float lightDuration = GameConfig.instance.Board.BombBreakerLightDuration;

        SetUpLightFX(position, lightIntensity, lightRange, lightDuration, delay);

        // Set warp effect
        float warpIntensity = GameConfig.instance.Board.BombBreakerWarpIntensity;
        float warpRange = GameConfig.instance.Board.BombBreakerWarpRange;
        float warpDuration = GameConfig.instance.Board.BombBreakerWarpDuration;

        SetUpWarpFX(position, warpIntensity, warpRange, warpDuration, delay);
    }

    private void CreateDoubleBombWarpAndLightEffects(Vector3 position, float delay = 0)
    {
        float lightIntensity = GameConfig.instance.Board.BombBombLightIntensity;
        float lightRange = GameConfig.instance.Board.BombBombLightRange;
        float lightDuration = GameConfig.instance.Board.BombBombLightDuration;

        // force is true, so this pulse starts even while the earlier bomb pulse still holds the
        // flags. Both tweens then write the same shader globals each frame, and whichever
        // completes first zeroes the intensity and clears the flag.
        SetUpLightFX(position, lightIntensity, lightRange, lightDuration, delay, true);

        // Set warp effect
        float warpIntensity = GameConfig.instance.Board.BombBombWarpIntensity;
        float warpRange = GameConfig.instance.Board.BombBombWarpRange;
        float warpDuration = GameConfig.instance.Board.BombBombWarpDuration;

        SetUpWarpFX(position, warpIntensity, warpRange, warpDuration, delay, true);
    }

    public void CreateCrossBombEffect(BlockModel bm1, BlockModel bm2, Vector3 position, float[] colDistances, float[] rowDistances)
    {
        ComboGamepieceEffectController comboGamepieceEffectController = CreateEffect(ComboBombLineBreakerEffect, position) as ComboGamepieceEffectController;

        // Init runs only when the cast succeeds and both block models are non-null; otherwise the
        // combo effect plays without them.
        if (comboGamepieceEffectController != null && bm1 != null && bm2 != null)
        {
            comboGamepieceEffectController.Init(bm1, bm2);
        }

        float explosionDelay = GameConfig.instance.Board.LineBombMatchExplosionDelay;
        float explosionDuration = GameConfig.instance.Board.LineBombMatchExplosionDuration;

        // Rows appear after explosionDelay. The column call is scheduled from inside the row call,
        // so columns appear explosionDelay + explosionDuration after the rows rather than after
        // this call. With 0.3 and 0.4, rows appear at 0.3 s and columns at 1.0 s.
        LeanTween.delayedCall(gameObject, explosionDelay,
            () =>
            {
                var quat = Quaternion.Euler(0, 0, 90);
                // rowDistances needs exactly six entries: 1 and 4 give the reach of the center
                // row, 2 and 5 the row one unit up, and 0 and 3 the row one unit down. Any other
                // size skips the rows, but the column stage is still scheduled.
                if (rowDistances != null && rowDistances.Length == 6)
                {
                    CreateLineEffect(LineBreakerEffect, position, quat, rowDistances[1], rowDistances[4]);
                    CreateLineEffect(LineBreakerEffect, position + Vector3.up, quat, rowDistances[2], rowDistances[5]);
                    CreateLineEffect(LineBreakerEffect, position + Vector3.down, quat, rowDistances[0], rowDistances[3]);
                }

                LeanTween.delayedCall(gameObject, explosionDuration + explosionDelay,
                    () =>
                    {
                        // colDistances uses the same six-entry layout: 1 and 4 for the center
                        // column, 2 and 5 for the column one unit right, and 0 and 3 for the one
                        // unit left.
                        if (colDistances != null && colDistances.Length == 6)
                        {
                            CreateLineEffect(LineBreakerEffect, position, new Quaternion(), colDistances[1], colDistances[4]);
                            CreateLineEffect(LineBreakerEffect, position + Vector3.right, new Quaternion(), colDistances[2], colDistances[5]);
                            CreateLineEffect(LineBreakerEffect, position + Vector3.left, new Quaternion(), colDistances[0], colDistances[3]);
                        }
                    });
            }
        );


        // The pulse timing matches the line stages. The first call times its explosion light and
        // warp at explosionDelay, and the second at explosionDelay + explosionDuration +
        // explosionDelay. With 0.3 and 0.4 that second time is 1.0 s, the same moment the columns
        // appear.
        CreateLineBombWarpAndLightEffects(position, 0, explosionDelay);

        CreateLineBombWarpAndLightEffects(position, explosionDelay + explosionDuration, explosionDelay);
    }

    public void CreateXBombEffect(BlockModel[] blockModels, Vector3 position, float[] crossDistances)
    {
        // The combo prefab is spawned turned -45 degrees around z. blockModels must hold exactly
        // two non-null entries for Init to run.
        ComboGamepieceEffectController comboGamepieceEffectController = CreateEffect(ComboBombXBreakerEffect, position, Quaternion.Euler(0, 0, -45)) as ComboGamepieceEffectController;

        if (comboGamepieceEffectController != null && blockModels != null && blockModels.Length == 2)
        {
            BlockModel bm1 = blockModels[0];
            BlockModel bm2 = blockModels[1];
            if (bm1 != null && bm2 != null)
            {
                comboGamepieceEffectController.Init(blockModels[0], blockModels[1]);
            }
        }

        float explosionDelay = GameConfig.instance.Board.LineBombMatchExplosionDelay;
        float explosionDuration = GameConfig.instance.Board.LineBombMatchExplosionDuration;

        LeanTween.delayedCall(gameObject, explosionDelay,
            () =>
            {


                // crossDistances needs exactly twelve entries, six per diagonal. The check sits
                // inside the outer delayed call, so a wrong size skips both diagonal stages,
                // although the light and warp pulses scheduled below still play.
                if (crossDistances != null && crossDistances.Length == 12)
                {
                    // Half-tile steps along x and y. Combined, they shift a line about 0.707 units
                    // sideways, perpendicular to the diagonal it runs along.
                    Vector3 dX = Vector3.right * 0.5f;
                    Vector3 dy = Vector3.up * 0.5f;


                    Quaternion rot1 = Quaternion.Euler(0, 0, 45);
                    Quaternion rot2 = Quaternion.Euler(0, 0, -45);

                    float rockDiameter = 1.414f; // from 1x1 in the middle to the diagonal of a tile, multiplied √2

                    // The center line uses half of 1.414, about 0.707, as its thickness. The two
                    // side lines use the full 1.414 and sit on either side of it.
                    CreateLineEffect(LineBreakerEffect, position, rot1, crossDistances[0], crossDistances[3], rockDiameter * 0.5f);
                    // First-diagonal reach pairs are center 0/3, lower-left 2/4 and upper-right
                    // 1/5.
                    CreateLineEffect(LineBreakerEffect, position - dX - dy, rot1, crossDistances[2], crossDistances[4], rockDiameter);
                    CreateLineEffect(LineBreakerEffect, position + dX + dy, rot1, crossDistances[1], crossDistances[5], rockDiameter);

                    // As in CreateCrossBombEffect, the second diagonal fires explosionDelay +
                    // explosionDuration after the first. That lines up with the second pulse call
                    // below.
                    LeanTween.delayedCall(gameObject, explosionDuration + explosionDelay,
                        () =>
                        {
                            // Second-diagonal reach pairs are center 6/9, upper-left 7/11 and
                            // lower-right 8/10. The lines are offset in the mirrored direction so
                            // they stay perpendicular to the -45 degree line.
                            CreateLineEffect(LineBreakerEffect, position, rot2, crossDistances[6], crossDistances[9], rockDiameter * 0.5f);
                            CreateLineEffect(LineBreakerEffect, position - dX + dy, rot2, crossDistances[7], crossDistances[11], rockDiameter);
                            CreateLineEffect(LineBreakerEffect, position + dX - dy, rot2, crossDistances[8], crossDistances[10], rockDiameter);
                        }
                    );
                }
            }
        );

        CreateLineBombWarpAndLightEffects(position, 0, explosionDelay);

        CreateLineBombWarpAndLightEffects(position, explosionDelay + explosionDuration, explosionDelay);
    }

    /// <summary>
    /// Each call schedules three forced pulses. A build-up light starts at initialDelay +
    /// LineBombLightBuildupDelay, shaped by the configured frequency and curve. The explosion light
    /// and the warp both start at initialDelay + explodeDelay. Forcing lets the build-up and
    /// explosion lights overlap even though they share one flag.
    /// </summary>
    private void CreateLineBombWarpAndLightEffects(Vector3 position, float initialDelay = 0, float explodeDelay = 0)
    {
        // Set light effect
        float lightIntensity = GameConfig.instance.Board.LineBombLightIntensity;
        float lightRange = GameConfig.instance.Board.LineBombLightRange;
        float lightDuration = GameConfig.instance.Board.LineBombLightDuration;

        float lightBuildUpIntensity = GameConfig.instance.Board.LineBombLightBuildupIntensity;
        float lightBuildUpRange = GameConfig.instance.Board.LineBombLightBuildupRange;
        float lightBuildUpDuration = GameConfig.instance.Board.LineBombLightBuildupDuration;
        float lightBuildUpFrequency = GameConfig.instance.Board.LineBombLightBuildupFrequency;
        AnimationCurve lightBuildUpCurve = GameConfig.instance.Board.LineBombLightBuildupCurve;
        float lightBuildUpDelay = GameConfig.instance.Board.LineBombLightBuildupDelay;

        SetUpLightFX(position, lightBuildUpIntensity, lightBuildUpRange, lightBuildUpDuration, initialDelay + lightBuildUpDelay, true, lightBuildUpFrequency, lightBuildUpCurve);
        SetUpLightFX(position, lightIntensity, lightRange, lightDuration, initialDelay + explodeDelay, true);

        // Set warp effect
        float warpIntensity = GameConfig.instance.Board.LineBombWarpIntensity;
        float warpRange = GameConfig.instance.Board.LineBombWarpRange;
        float warpDuration = GameConfig.instance.Board.LineBombWarpDuration;

        SetUpWarpFX(position, warpIntensity, warpRange, warpDuration, initialDelay + explodeDelay, true);
    }


    public void CreateScoreTextEffect(Vector3 position, int points, BlockColors color)
    {
        // Score text is only shown while the in-game view and its menu both exist; otherwise
        // nothing is spawned and the method returns quietly.
        if (BoardUtil.InGameView == null || BoardUtil.InGameView.InGameMenu == null)
        {
            return;
        }

        EffectController effect = CreateEffect(ScoreTextEffectPrefab, position, Quaternion.identity);
        if (effect != null)
        {
            // Runs after the spawn helper has already parented the object under the manager, so
            // this later call wins and the text ends up under the board root.
            effect.gameObject.transform.SetParent(BoardUtil.BoardRoot.transform);

            // Without a ScoreText component the spawned effect is left as it is, with no points or
            // color applied.
            ScoreText text = effect.GetComponent<ScoreText>();
            if (text != null)
            {
                text.InitFromScore(points, color);
            }
        }
    }

    /// <summary>
    /// Returns the effect data corresponding to a breaking block's color
    /// Used to identify the correct visual for match breaks
    /// </summary>
    /// <returns>Effect data corresponding to a given color</returns>
    private EffectData GetBlockBreakAnimationDataFromColor(BlockColors blockColor)
    {
        // Starts from a new EffectData, so the NONE case, which assigns nothing, returns that
        // instance instead of a field. Unknown colors take the same path after logging a warning.
        EffectData effectData = new EffectData();
        switch (blockColor)
        {
            case BlockColors.BLUE:
                effectData = BlockBreakBlueEffect;
                break;
            case BlockColors.RED:
                effectData = BlockBreakRedEffect;
                break;
            case BlockColors.GREEN:
                effectData = BlockBreakGreenEffect;
                break;
            case BlockColors.ORANGE:
                effectData = BlockBreakOrangeEffect;
                break;
            case BlockColors.PURPLE:
                effectData = BlockBreakPurpleEffect;
                break;
            case BlockColors.YELLOW:
                effectData = BlockBreakYellowEffect;
                break;
            case BlockColors.NONE:
                //do nothing, let the default animation data prefab to fill in
                break;
            default:
                Log.Warning(null, "Unknown block color " + blockColor);
                break;
        }

        return effectData;
    }


    /// <summary>
    /// Loads the effect prefab and spawns it from the pool or instantiates it, depending on the effect data
    /// </summary>
    /// <param name="data">Effect data holding the prefab to spawn</param>
    /// <param name="position">Position to spawn at</param>
    /// <param name="rotation">Rotation</param>
    /// <returns>Controller associated with the spawned object</returns>
    public EffectController CreateEffect(EffectData data, Vector3 position = new Vector3(), Quaternion rotation = new Quaternion(), float overrideDuration = -1)
    {
        GameObject prefab = null;
        // This local named instance hides the static singleton property for the rest of this
        // method.
        EffectController instance = null;
        // SpawnFromPool on the data picks the path: pooled effects are recycled, and the rest are
        // instantiated and later self-destructed. overrideDuration only reaches the instantiate
        // path; pooled effects are timed by their own overall duration.
        prefab = data.LoadEffect();

        if (prefab != null)
        {
            if (data.SpawnFromPool)
            {
                instance = SpawnEffectPoolPrefab(prefab, position, rotation);
            }
            else
            {
                instance = InstantiateEffectPrefab(prefab, position, rotation, overrideDuration);
            }
        }
        else
        {
            Log.Warning(null, "Could not load effect prefab");
        }
        // Null comes back for a missing prefab, disabled particles, a pool not yet created, or a
        // prefab without an EffectController.
        return instance;
    }

    /// <summary>
    /// Defaults give a 10 unit reach on each side and a 0.5 thickness. Spawning works as in
    /// CreateEffect, except that there is no duration override.
    /// </summary>
    public EffectController CreateLineEffect(EffectData data, Vector3 position = new Vector3(), Quaternion rotation = new Quaternion(), float distUp = 10, float distDown = 10, float thickness = 0.5f)
    {
        GameObject prefab = null;
        EffectController instance = null;
        prefab = data.LoadEffect();

        if (prefab != null)
        {
            if (data.SpawnFromPool)
            {
                instance = SpawnEffectPoolPrefab(prefab, position, rotation);
            }
            else
            {
                instance = InstantiateEffectPrefab(prefab, position, rotation);
            }
        }
        else
        {
            Log.Warning(null, "Could not load effect prefab");
        }

        // Only a LineEffectController gets PlayLineEffect. Any other controller, or null, is
        // returned without the distances and thickness being applied.
        LineEffectController lineController = instance as LineEffectController;
        if (lineController != null)
        {
            lineController.PlayLineEffect(distUp, distDown, thickness);
        }

        return instance;
    }

    /// <summary>
    /// private function to handle generating and initializing the effects from pool
    /// generally effects that are short-lived and frequently repeated (particle effects)
    /// use this
    /// </summary>
    /// <param name="prefab">Prefab Effect to instantiate</param>
    /// <param name="position">Position to spawn at</param>
    /// <param name="rotation">Rotation</param>
    /// <returns>Controller associated with the spawned object</returns>
    private EffectController SpawnEffectPoolPrefab(GameObject prefab, Vector3 position, Quaternion rotation)
    {
        EffectController instance = null;

        // this != null uses Unity's destroyed-object comparison, so a destroyed manager reached
        // through a stale reference spawns nothing and returns null.
        if (AllowParticles && ParticlesPool != null && this != null)
        {
            if (prefab != null)
            {
                GameObject newPart = ParticlesPool.Spawn(prefab, position, rotation);

                if (newPart != null)
                {
                    instance = newPart.GetComponent<EffectController>();
                    if (instance != null)
                    {
                        // Parenting and pool-return setup happen only when the spawned object has
                        // an EffectController. A spawn without one is left where the pool put it,
                        // and null is returned.
                        ParentToManager(newPart);

                        // Add script to return self to pool after effect ends
                        EffectPoolObject poolObject = newPart.GetComponent<EffectPoolObject>();
                        // The pool-return component is only added and initialised the first time
                        // an object comes through here. A recycled object that already carries one
                        // gets no new Init call from this method.
                        if (poolObject == null)
                        {
                            poolObject = newPart.AddComponent<EffectPoolObject>();
                            if (poolObject != null)
                            {
                                poolObject.Init(instance.GetOverallDuration());
                            }
                        }
                    }
                    else
                    {
                        Log.Warning(this, "No EffectController script attached to effect for " + newPart.name);
                    }
                }
                else
                {
                    Log.Warning(null, "Could not spawn effect prefab " + prefab.name);
                }
            }
            else
            {
                Log.Warning(null, "Effect prefab not attached to Particle Manager");
            }
        }

        return instance;
    }

    /// <summary>
    /// Private function to handle generating and initializing the effects from GameObject
    /// generally for effects that may be less commonly needed and should be cleared out
    /// after use
    /// </summary>
    /// <param name="prefab">Prefab Effect to instantiate</param>
    /// <param name="position">Position to spawn at</param>
    /// <param name="rotation">Rotation</param>
    /// <returns>Controller associated with the spawned object</returns>
    private EffectController InstantiateEffectPrefab(GameObject prefab, Vector3 position, Quaternion rotation, float durationOverride = -1)
    {
        EffectController instance = null;
        // Unlike the pooled path, this path does not depend on the pool existing, so non-pooled
        // effects can be created before Start has run.
        if (AllowParticles)
        {
            if (prefab != null)
            {
                GameObject newObject = GameObject.Instantiate(prefab, position, rotation);

                if (newObject != null)
                {
                    instance = newObject.GetComponent<EffectController>();
                    if (instance != null)
                    {
                        ParentToManager(newObject);

                        // Persistent effects get no self-destruct and stay under the manager until
                        // something else removes them.
                        if (!instance.IsPersistent())
                        {
                            EffectSelfDestruct poolReturn = newObject.AddComponent<EffectSelfDestruct>();
                            if (poolReturn != null)
                            {
                                // Only a positive override wins. The default -1, or a 0, falls
                                // back to the effect's overall duration, while an override of 2.5
                                // destroys the object after 2.5 seconds.
                                if (durationOverride > 0f)
                                {
                                    poolReturn.StartSelfDestruct(durationOverride);
                                }
                                else
                                {
                                    poolReturn.StartSelfDestruct(instance.GetOverallDuration());
                                }
                            }
                        }
                    }
                    else
                    {
                        Log.Warning(this, "No EffectController script attached to effect for " + newObject.name);
                    }
                }
                else
                {
                    Log.Warning(null, "Could not instantiate effect prefab " + prefab.name);
                }
            }
            else
            {
                Log.Warning(null, "Effect prefab not attached to Particle Manager");
            }
        }
        return instance;
    }


    /// <summary>
    /// Keep the spawned object organized under the particle manager
    /// </summary>
    /// <param name="newPart">The object we wish to parent</param>
    private void ParentToManager(GameObject newPart)
    {
        // Because every spawned effect becomes a child of this transform, destroying the manager's
        // GameObject also destroys any effects still alive under it.
        newPart.transform.parent = transform;
    }

    #region FX API


    private class LightEffectInfo
    {
        public float intensity;
        public float range = 1;
        public Color color = Color.white;
        public Vector3 pos = Vector3.zero;
    }

    /// <summary>
    /// Animates the global shader light at the given position over the duration
    /// </summary>
    /// <param name="pos">Position of the light</param>
    /// <param name="intensity">Peak intensity of the light</param>
    /// <param name="range">Range of the light</param>
    public void SetUpLightFX(Vector3 pos, float intensity, float range, float duration, float delay, bool force = false, float frequency = 1f, AnimationCurve curve = null)
    {
        // The flag is set at request time rather than when the tween starts moving. During the
        // delay, every non-forced light request is already refused.
        if (!_lightEffectPlaying || force)
        {
            _lightEffectPlaying = true;

            // value runs linearly from 0 to 1 over duration, after the delay. Each update rewrites
            // intensity, position and range, so a later forced pulse moves the light to its own
            // position while it runs.
            LeanTween.value(gameObject, 0f, 1f, duration)
                .setOnUpdate((value) =>
                {
                    float curIntensity = 0f;
                    if (curve != null)
                    {
                        // With a curve, the curve is sampled at times from 0 up to frequency and
                        // scaled by intensity. The default frequency of 1 samples exactly the 0 to
                        // 1 span.
                        curIntensity = curve.Evaluate(value * frequency) * intensity;
                    }
                    else
                    {
                        // Without a curve the pulse is a sine arc. With frequency 1 and intensity
                        // 2 it reads 0 at the start, about 1.414 at value 0.25, 2 at the midpoint
                        // and 0 at the end. Frequency 2 turns the second half negative, reaching
                        // -2 at value 0.75.
                        curIntensity = Mathf.Sin(Mathf.PI * value * (frequency)) * intensity;
                    }
                    Shader.SetGlobalFloat("_LightIntensity", curIntensity);
                    Shader.SetGlobalVector("_LightPos", pos);
                    Shader.SetGlobalFloat("_LightRange", range);

                })
                .setOnComplete(() =>
                {
                    // Completion zeroes only the intensity; position and range keep their last
                    // values. Clearing the flag here is what lets the next non-forced request run.
                    Shader.SetGlobalFloat("_LightIntensity", 0);
                    _lightEffectPlaying = false;

                })
                .setDelay(delay)
                .setEase(LeanTweenType.linear);
        }
    }

    public void SetUpWarpFX(Vector3 pos, float intensity, float range, float duration, float delay, bool force = false)
    {
        // Uses the same gating as SetUpLightFX but with its own flag, so a light pulse never
        // blocks a warp pulse or the reverse.
        if (!_warpEffectPlaying || force)
        {
            _warpEffectPlaying = true;
            LeanTween.value(gameObject, 0f, 1f, duration)
                .setOnUpdate((value) =>
                {
                    // Always a single sine arc that peaks at full intensity halfway through, with
                    // no frequency or curve option. It writes the same _LightPos global as the
                    // light pulse, so both effects share one centre.
                    float curIntensity = Mathf.Sin(Mathf.PI * value) * intensity;
                    Shader.SetGlobalFloat("_WarpIntensity", curIntensity);
                    Shader.SetGlobalVector("_LightPos", pos);
                    Shader.SetGlobalFloat("_WarpRange", range);

                })
                .setOnComplete(() =>
                {
                    Shader.SetGlobalFloat("_WarpIntensity", 0);
                    _warpEffectPlaying = false;

                })
                .setDelay(delay)
                .setEase(LeanTweenType.linear);
        }
    }

    /// <summary>
    /// Never forced: it only starts when no warp pulse is active or pending. It shapes intensity
    /// with the board config's bounce curve, sampled from 0 to 1 over the duration.
    /// </summary>
    public void SetUpBounceWarpFX(Vector3 pos, float intensity, float range, float duration, float delay)
    {
        if (!_warpEffectPlaying)
        {
            _warpEffectPlaying = true;
            LeanTween.value(gameObject, 0f, 1f, duration)
                .setOnUpdate((value) =>
                {
                    float curIntensity = intensity * GameConfig.instance.Board.WarpBounceAnimationCurve.Evaluate(value);
                    Shader.SetGlobalFloat("_WarpIntensity", curIntensity);
                    Shader.SetGlobalVector("_LightPos", pos);
                    Shader.SetGlobalFloat("_WarpRange", range);

                })
                .setOnComplete(() =>
                {
                    Shader.SetGlobalFloat("_WarpIntensity", 0);
                    _warpEffectPlaying = false;

                })
                .setDelay(delay)
                .setEase(LeanTweenType.linear);
        }
    }

    /// <summary>
    /// Two chained tweens share one flag: a vortex tween for vortexDuration, then an explode tween
    /// delayed by vortexDuration. Position and range are written once up front instead of on every
    /// update.
    /// </summary>
    public void SetUpDoubleRainbowWarpFX(Vector3 pos, float intensity, float amp, float frequency, float range, float vortexDuration, float explodeDuration)
    {
        if (!_warpEffectPlaying)
        {
            _warpEffectPlaying = true;

            Shader.SetGlobalVector("_LightPos", pos);
            Shader.SetGlobalFloat("_WarpRange", range);

            LeanTween.value(gameObject, 0f, 1f, vortexDuration)
                .setOnUpdate((val) =>
                {
                    // Intensity ramps linearly toward -intensity, with a sine of val × frequency
                    // radians, scaled by amp, riding on top. With intensity 1 and amp 0 it ends
                    // the vortex at -1.
                    float curIntensity = -val * intensity + Mathf.Sin(val * frequency) * amp;
                    Shader.SetGlobalFloat("_WarpIntensity", curIntensity);
                })
                ;

            LeanTween.value(gameObject, 0f, 1f, explodeDuration)
                .setOnUpdate((val) =>
                {
                    // Sweeps from -intensity to +intensity across the explode stage. With
                    // intensity 1, val 0 gives -1, val 0.5 gives 0 and val 1 gives 1.
                    Shader.SetGlobalFloat("_WarpIntensity", val * intensity * 2 - intensity);
                })
                .setDelay(vortexDuration)
                .setOnComplete(() =>
                {
                    // Only the explode tween's completion clears the flag, so the warp stays
                    // claimed for vortexDuration + explodeDuration in total.
                    Shader.SetGlobalFloat("_WarpIntensity", 0);
                    _warpEffectPlaying = false;

                })
            .animationCurve = GameResourceManager.instance.DoubleRainbowWarpExplosionCurve;
        }
    }

    /// <summary>
    /// Mirrors SetUpDoubleRainbowWarpFX, using the light globals and the light flag instead.
    /// </summary>
    public void SetUpDoubleRainbowLightFX(Vector3 pos, float intensity, float amp, float frequency, float range, float vortexDuration, float explodeDuration)
    {
        if (!_lightEffectPlaying)
        {
            _lightEffectPlaying = true;

            Shader.SetGlobalVector("_LightPos", pos);
            Shader.SetGlobalFloat("_LightRange", range);

            LeanTween.value(gameObject, 0f, 1f, vortexDuration)
                .setOnUpdate((val) =>
                {
                    // The absolute value keeps the vortex light non-negative even when the sine
                    // term outweighs the linear ramp.
                    float curIntensity = Mathf.Abs(val * intensity - Mathf.Sin(val * frequency) * amp);
                    Shader.SetGlobalFloat("_LightIntensity", curIntensity);
                })
           ;

            // This tween runs from 1 to 2 rather than 0 to 1, so the same formula spans intensity
            // to 3 × intensity. With intensity 1, val 1 gives 1 and val 2 gives 3.
            LeanTween.value(gameObject, 1f, 2f, explodeDuration)
                .setOnUpdate((val) =>
                {
                    Shader.SetGlobalFloat("_LightIntensity", val * intensity * 2 - intensity);
                })
                .setDelay(vortexDuration)
                .setOnComplete(() =>
                {
                    Shader.SetGlobalFloat("_LightIntensity", 0);
                    // As with the warp version, the flag is held until the explode stage ends,
                    // covering both durations.
                    _lightEffectPlaying = false;

                })
                .animationCurve = GameResourceManager.instance.DoubleRainbowWarpExplosionCurve;
        }
    }

    public EffectController CreatePostGameLeafEffect(Vector3 sourcePosition, Vector3 midPosition, Vector3 destPosition)
    {
        // The leaf spawns at the source point. If it carries a PostGameLeaf, it is sent through
        // the mid point to the destination; otherwise it stays where it spawned.
        EffectController effect = CreateEffect(PostGameLeafEffect, sourcePosition);
        if (effect != null)
        {
            PostGameLeaf leaf = effect.GetComponent<PostGameLeaf>();
            if (leaf != null)
            {
                leaf.FlyLeaf(midPosition, destPosition);
            }
        }

        return effect;
    }

    #endregion

    #region Park and scene effects

    public GameObject CreateSafariParkUnlockEffect(Vector3 position)
    {
        // Returns the spawned GameObject, or null when nothing could be spawned, for callers that
        // need the object itself rather than its controller.
        return effectObject(CreateEffect(SafariParkUnlockEffect, position));
    }

    public GameObject CreateSafariParkUpgradeCurrencyEffect(Vector3 position)
    {
        return effectObject(CreateEffect(SafariParkUpgradeCurrencyEffect, position));
    }

    public void CreateSafariParkRewardDismissEffect(Vector3 position)
    {
        CreateEffect(SafariParkRewardDismissEffect, position);
    }

    public void CreateSafariParkSignExplosionEffect(Vector3 position)
    {
        CreateEffect(SafariParkSignExplosionEffect, position);
    }

    /// <summary>
    /// The dust of something landing on the park's ground.
    /// </summary>
    public void PlaceGroundSmokeEffect(Vector3 position)
    {
        CreateEffect(SafariWorldDustEffect, position);
    }

    public void PlaceBirdRevealEffect(Vector3 position)
    {
        CreateEffect(BirdRevealEffect, position);
    }

    public void CreatePandaWaffleLandEffect(Vector3 position)
    {
        CreateEffect(PandaWaffleLandEffect, position);
    }

    /// <summary>
    /// Null-safe unwrap used by the park helpers that return a GameObject instead of a controller.
    /// </summary>
    private static GameObject effectObject(EffectController effect)
    {
        return effect != null ? effect.gameObject : null;
    }

    #endregion

    public void ResetWarpEffect()
    {
        // Zeroes both intensities and the light range and clears both flags, so the next
        // non-forced light or warp request starts at once. A tween that is still running keeps
        // writing the globals until it ends.
        Shader.SetGlobalFloat("_LightIntensity", 0);
        Shader.SetGlobalFloat("_WarpIntensity", 0);
        Shader.SetGlobalVector("_LightPos", new Vector3(-100, 0, 0));
        Shader.SetGlobalFloat("_LightRange", 0);
        _lightEffectPlaying = false;
        _warpEffectPlaying = false;
    }

    private void OnDestroy()
    {
        // Cancelling first stops every tween and delayed call owned by this GameObject, including
        // pending combo stages and pulse tweens. None of them can then write the shader globals
        // after the reset that follows.
        LeanTween.cancel(gameObject);
        ResetWarpEffect();
    }
}
