/*
 * Builds one GameConfig object holding every tunable the game reads, from a string-keyed
 * dictionary that comes either from GS's live config or from the JSON text asset shipped under
 * Resources. The dictionary is written back out as JSON text and handed to the mapper, which fills
 * public fields by name, so each JSON key and nested section must match a field here. The instance
 * getter builds it on first use, and each later CreateInstance swaps in a whole new object; a
 * caller that kept the old reference keeps reading the old values.
 */
using System;
using System.Collections.Generic;
using LANVANIA.Purchasing;
using LitJson;
using UnityEngine;

/// <summary>
/// The game's settings. Once GS is up they come from its config (config0, the shipped
/// Resources/GameConfig, with the server's changes over it); before that from the shipped file
/// alone. Keys left out of the file keep the defaults below.
/// </summary>
[Serializable]
public class GameConfig
{
	/// <summary>
	/// Resource path of the shipped TextAsset, relative to a Resources folder and without
	/// extension, as Resources.Load expects.
	/// </summary>
	private const string RESOURCE_NAME = "GameConfig";

	/// <summary>
	/// Null until the first read through instance or the first CreateInstance; replaced as a whole
	/// on each rebuild, never edited in place.
	/// </summary>
	private static GameConfig _instance;

	public static GameConfig instance
	{
		get
		{
			// If GS is not up yet at the first access, this builds from the shipped file alone; a
			// later CreateInstance replaces that object.
			if (_instance == null)
			{
				CreateInstance();
			}
			return _instance;
		}
	}

	/// <summary>
	/// Rebuilds the settings; called again whenever GS reports a config change.
	/// </summary>
	public static void CreateInstance()
	{
		// The source is chosen only by whether gs.GS.Api exists at the moment of the call, not by
		// checking the config it holds.
		IDictionary<string, object> config = gs.GS.Api != null ? gs.GS.Api.Config : LoadJsonToObj();
		// The config is first read before the launch object registers the bindings: the mapper
		// must know the game's JSON attributes before it meets the sections.
		UnityTypeBindings.Register();
		// The mapper here reads JSON text, hence the round trip through Stringify. It creates the
		// GameConfig with its parameterless constructor, so field initializers run first and only
		// keys present in the text overwrite them. A section such as Board is therefore never null
		// when its key is absent, while fields with no initializer, such as ClanGifts or
		// LevelsThatGoToSafari, stay null.
		_instance = JsonMapper.ToObject<GameConfig>(gs.data.JSON.Stringify(config));
		// Logged on every rebuild, so repeated lines show each config change that reached this
		// method.
		Log.Info(typeof(GameConfig), "Game config created");
	}

	/// <summary>
	/// The shipped config as plain JSON objects; it is the config0 that GS starts from.
	/// </summary>
	public static IDictionary<string, object> LoadJsonToObj()
	{
		// Resources.Load returns null when no TextAsset of this name exists, and the next line
		// would then throw on asset.text, so the file has to be present in every build.
		TextAsset asset = Resources.Load<TextAsset>(RESOURCE_NAME);
		// Parsed into plain nested dictionaries and lists rather than into GameConfig, which is
		// the shape CreateInstance also gets from gs.GS.Api.Config.
		return gs.data.JSON.Parse<IDictionary<string, object>>(asset.text);
	}

	// Curves are not written in the config file; each starts as a straight 0 to 1 ramp.
	private static AnimationCurve Linear()
	{
		// Keyframe takes time, value, in-tangent and out-tangent: points (0,0) and (1,1) with
		// slope 1 at both ends make a straight line, so Evaluate(0.25) gives 0.25. Each call makes
		// a new curve, so no two fields share one object, and changing one curve at run time
		// leaves the others as they were.
		return new AnimationCurve(new Keyframe(0f, 0f, 1f, 1f), new Keyframe(1f, 1f, 1f, 1f));
	}

	/// <summary>
	/// The URL and key strings below stay null when they are absent from the config, so readers
	/// have to handle null as well as empty.
	/// </summary>
	public string SupportUrl;
	// The oldest client version that may still play (ForceUpdate).
	public string ForceUpdateVersion;
	public string TermsUrl;
	public string PrivacyPolicyUrl;
	public string WeiboUrl;
	public string BenefitsTitleKey;
	public string BenefitDescriptionKey;
	public string APP_RATER_AFTER_ANIMAL_UNLOCK_TYPE;
	/// <summary>
	/// GdprLocales stays null, not empty, when its key is left out.
	/// </summary>
	public string[] GdprLocales;

	/// <summary>
	/// Integers are plain JSON numbers; any that are absent read as 0, so a level gate such as
	/// LevelToJoinClans is 0 when it is missing from the config.
	/// </summary>
	public int DEFAULT_LIVES_COUNT;
	public int LIVES_RECHARGE_TIME_SECONDS;
	public long UnlimitedLivesPurchaseCooldownSeconds;
	public int UnlimitedLifeRewardForParks;
	public int MaxAvailableLevel;
	public int MaxResidentLevel;
	/// <summary>
	/// HardLevels defaults to an empty array, so a loop or a search over it works when the key is
	/// absent; LevelsThatGoToSafari and SoftRewardForStars have no default and are null then.
	/// </summary>
	public int[] HardLevels = new int[0];
	public int[] LevelsThatGoToSafari;
	public int[] SoftRewardForStars;
	public int LevelRequirementForSoft;
	public int AnimalBoosterMinLevel;
	public int LevelToCRM;
	public int LevelToJamSocial;
	public int LevelToJoinClans;
	public int LevelToShowSocial;
	public int LevelToShowSafariTutorial;
	public int LevelToShowSafariTwoTutorial;
	public int LevelToShowAnimalChangeReminder;
	public int LevelToStartSafariReminder;
	public int WinStreakEarlyLevel;
	public int WinStreakMinimumLevel;
	public int MaxMapPlayers;
	public int MaxFriendsPerLevelNode;
	public int MaxFriendsOnSocialMap;
	public int NUM_ROCKETS;
	public int NUM_TICKS_FOR_ADJACENT_BUILDER;

	/// <summary>
	/// Booleans read false when absent, so each flag here is off unless the config turns it on.
	/// </summary>
	public bool HINT_ON;
	public bool SKIP_FTUE;
	public bool COLLECT_ANIMATION;
	public bool BREAK_WEB_STOP_SPIDERS;
	public bool FAKE_TOTEM_LEADERBOARD;
	public bool ArePopsiclesNukingBlocks;
	public bool AutoPopupPreGame;
	public bool NextButtonCanGoToSafari;
	public bool SafariParkReminder;
	public bool ShowClanTutorialInEditor;
	public bool TurtleTracksEnabled;

	/// <summary>
	/// Float timings and sizes read 0 when absent; nothing here checks their ranges or signs.
	/// </summary>
	public float AvatarMoveTime;
	public float AvatarRotateTime;
	public float BonusDelay;
	public float BonusFlyTime;
	public float BonusFlyExplodeDelay;
	public float DelayToShowNodeArrow;
	public float FriendWorldAnimalSize;
	public float FriendWorldNodeOffset;
	public float LocalWorldAnimalSize;

	public int ClanMaxMembers;
	public int ClanMaxGiftsDefault;
	public int ClanGiftResetTime;
	public int ClanGiftRequestCooldown;
	/// <summary>
	/// The member names of the JSON object become the dictionary keys; a missing ClanGiftLimits
	/// section leaves the dictionary null.
	/// </summary>
	public Dictionary<string, int> ClanGiftLimits;
	public List<SerializedRedeemableItem> ClanGifts;

	/// <summary>
	/// These gift and reward lists are null when absent, unlike Boosters further down, which starts
	/// as an empty list.
	/// </summary>
	public List<SerializedRedeemableItem> FirstStartupGifts;
	public List<SerializedRedeemableItem> SocialLoginGifts;
	public List<SerializedRedeemableItem> ResetGifts;
	public SerializedRedeemableItem AskForLivesGift;
	public SerializedRedeemableItem SendLivesGift;
	public List<RewardContainer> NamedRewards;

	/// <summary>
	/// Each exchange is a single nested JSON object whose members the mapper fills by name, the
	/// same way as the top level.
	/// </summary>
	public InventoryExchange AddLivesExchange;
	public InventoryExchange AddMovesExchange;
	public InventoryExchange AddMediumChest;
	public InventoryExchange AddHighChest;
	public InventoryExchange AddAnimalMeterFull;
	public InventoryExchange[] SafariParkExchanges;

	/// <summary>
	/// These two start as empty arrays, so their Length is 0 rather than a null reference when the
	/// config has neither; BundleAdditions has no such default.
	/// </summary>
	public StoryPageModel[] AnimalStories = new StoryPageModel[0];
	public AnimalDialog[] RandomAnimalDialogs = new AnimalDialog[0];
	public BundleOTA[] BundleAdditions;
	/// <summary>
	/// An enum field; it reads as the enum's zero value when absent.
	/// </summary>
	public AdProviderType AdProvider;

	/// <summary>
	/// Each section is created here, so it exists even when the JSON has no key for it, and its own
	/// fields then keep their defaults. The JSON key must equal the field name, for example Events
	/// rather than EventConfig, because the mapper matches by member name; renaming a field stops
	/// its section from being read.
	/// </summary>
	public BoardConfig Board = new BoardConfig();
	public UIConfig UI = new UIConfig();
	public CamConfig Cam = new CamConfig();
	public EnvironmentConfig Environment = new EnvironmentConfig();
	public ModeConfig Mode = new ModeConfig();
	public AbTestsConfig AbTests = new AbTestsConfig();
	public AnimalLevelConfig AnimalLevel = new AnimalLevelConfig();
	public ProductConfig Product = new ProductConfig();
	public PiggyBankConfig PiggyBank = new PiggyBankConfig();
	public StarChestConfig StarChest = new StarChestConfig();
	public EconomyConfig Economy = new EconomyConfig();
	public FastUpgradeConfig FastUpgrade = new FastUpgradeConfig();
	public MatchMarathonConfig MatchMarathon = new MatchMarathonConfig();
	public SkipConfig SkipConfig = new SkipConfig();
	public AutoPopupTaskMenuConfig AutoPopupTaskMenuConfig = new AutoPopupTaskMenuConfig();
	public DesperationTiersConfig DesperationTiers = new DesperationTiersConfig();
	public AttributionConfig Attribution = new AttributionConfig();
	public AdcolonyConfig Adcolony = new AdcolonyConfig();
	public IronSourceConfig IronSource = new IronSourceConfig();
	public NotificationOptInConfig NotificationOptIn = new NotificationOptInConfig();
	public GachaConfig Gacha = new GachaConfig();
	public AnimalFinishReactionConfig AnimalFinishReactionConfig = new AnimalFinishReactionConfig();
	public EventConfig Events = new EventConfig();
	/// <summary>
	/// Boosters is a list rather than an array; either one takes a JSON array.
	/// </summary>
	public List<BoosterDefinition> Boosters = new List<BoosterDefinition>();
	public AdjustConfig Adjust = new AdjustConfig();
	public GoogleAchievementsConfig GoogleAchievements = new GoogleAchievementsConfig();

	/// <summary>
	/// Nested section classes follow, each with public fields that the mapper sets by name from the
	/// JSON object stored under the key named by its field above.
	/// </summary>
	[Serializable]
	public class AbTestsConfig
	{
		public bool AnimalBoosters;
		public bool AnimalBoostersReset;
		public bool HideMainBenefitsButton;
		public bool HideMainMenuConnectButton;
		public bool HideMainMenuLogoutButton;
		public bool HideStorageSupportLink;
		public bool WinStreaks;
	}

	/// <summary>
	/// Element type of AnimalLevel.AnimalRankSettings; nothing here stops two entries from carrying
	/// the same AnimalName.
	/// </summary>
	[Serializable]
	public class AnimalRankSetting
	{
		public string AnimalName;
		public int HungryCooldownSeconds;
	}

	/// <summary>
	/// The arrays here start empty, so a config without a Product section still gives empty arrays
	/// rather than nulls.
	/// </summary>
	[Serializable]
	public class ProductConfig
	{
		public ShopLayoutType ShopLayoutType;
		public int DynamicLayoutNumStandardItems;
		public ProductDefinition[] ProductDefinitions = new ProductDefinition[0];
		public ShopProductDisplayInfo[] StandardLayoutItems = new ShopProductDisplayInfo[0];
		public ShopProductDisplayInfo[] DefaultLayoutItems = new ShopProductDisplayInfo[0];
		public InventoryExchange[] ShopExchanges = new InventoryExchange[0];
	}

	/// <summary>
	/// Rewards, the only reference field in this section, is null when absent, and Active reads
	/// false then.
	/// </summary>
	[Serializable]
	public class DesperationTiersConfig
	{
		public bool Active;
		public bool DynamicFirstTier;
		public int LevelReq;
		public int PrefailLowLimit;
		public int PrefailUpperLimit;
		public int BelowLowerLimit;
		public int AboveUpperLimit;
		public List<InventoryExchange> Rewards;
	}

	/// <summary>
	/// Four level numbers, each 0 when absent.
	/// </summary>
	[Serializable]
	public class AttributionConfig
	{
		public int EntranceLevel;
		public int FinalTutorialLevel;
		public int DayOneMediaLevel;
		public int FirstPinchPointLevel;
	}

	/// <summary>
	/// Only the Android key is held here; it is null when absent.
	/// </summary>
	[Serializable]
	public class IronSourceConfig
	{
		public string AppKeyAndroid;
	}

	/// <summary>
	/// Plain number and bool fields in this section read 0 or false when absent, while every
	/// AnimationCurve starts as Linear(), so a curve the config leaves out is never null.
	/// </summary>
	[Serializable]
	public class BoardConfig
	{
		public bool AllowPlayFromSafariPark;
		public bool PlayFromParkOnly;
		public bool ShowFastPlayInSettings;
		// The board's speed while the player has fast gameplay on.
		public float FastGameplaySpeed;
		public bool UseSpecularGamePieces;
		public int BoosterCrossLandscapeColumnStartOffset;
		public int BoosterCrossLandscapeRowEndOffset;
		public int BoosterCrossLandscapeRowStartOffset;
		public int BoosterCrossPortraitColumnStartOffset;
		public int BoosterCrossPortraitRowEndOffset;
		public int BoosterCrossPortraitRowStartOffset;
		public int BounceCount;
		public int CascadeThresholdHigh;
		public int CascadeThresholdLow;
		public int CascadeThresholdMiddle;
		public int ColorPieBuildupColorCycles;
		public float AdjacentBuilderBuildupDuration;
		public float AdjacentBuilderRevertDelay;
		public float BabyPenguinHatchDelay;
		public float BabyPenguinIdleDuration;
		public float BabyPenguinWalkDuration;
		public float BalanceDelay;
		public float BlockFusionAniticipationDuration;
		public float BlockFusionLightDuration;
		public float BlockFusionLightIntensity;
		public float BlockFusionLightRange;
		public float BlockFusionMoveDuration;
		public float BlockFusionSettleDuration;
		public float BlockHighlightPulseDuration;
		public float BlockHighlightPulseScale;
		public float BombBombLightDuration;
		public float BombBombLightIntensity;
		public float BombBombLightRange;
		public float BombBombMatchCascadeMultiplier;
		public float BombBombMatchFirstDelay;
		public float BombBombMatchSecondDelay;
		public float BombBombWarpDuration;
		public float BombBombWarpIntensity;
		public float BombBombWarpRange;
		public float BombBreakerActivateDelay;
		public float BombBreakerBreakDelay;
		public float BombBreakerCascadeDelay;
		public float BombBreakerLightDuration;
		public float BombBreakerLightIntensity;
		public float BombBreakerLightRange;
		public float BombBreakerWarpDuration;
		public float BombBreakerWarpIntensity;
		public float BombBreakerWarpRange;
		public float BoosterAnimalChargeDuration;
		public float BoosterCrossBreakDelay;
		public float BoosterCrossCascadeDelay;
		public float BoosterDoubleRainbowCelebrateDuration;
		public float BoosterDoubleRainbowExplodeDelay;
		public float BoosterDoubleRainbowJumpDuration;
		public float BoosterRainbowAnticipationOffset;
		public float BoosterRainbowDefaultAnimalScale;
		public float BoosterRainbowEndingJumpDuration;
		public float BoosterRainbowMaxJumpDuration;
		public float BoosterRainbowMaxJumpHeight;
		public float BoosterSequenceAnticipationDuration;
		public float BoosterSequenceDefaultAnimalScale;
		public float BoosterSequenceJumpAwayAnimalScale;
		public float BoosterSequenceJumpAwayDuration;
		public float BoosterSequenceJumpDuration;
		public float BoosterSequenceStartEffectDuration;
		public float BoosterSequencFollowThroughDuration;
		public float BoosterSingleCelebrateDuration;
		public float BounceAmount;
		public float BounceAmountDampen;
		public float BounceGravity;
		public float ButterflyCurveAmp;
		public float ButterflyCurveFrequency;
		public float ButterflyFlappingFrequency;
		public float ButterflyPeakScale;
		public float ButterflySpeed;
		public float ColorPieBuildupDuration;
		public float ColorPieSliceExplosionOffsetZ;
		public float CompanionMoveDelaySeconds;
		public float CompanionMoveSeconds;
		public float ConveyorJiggleOvershootAmount;
		public float ConveyorJiggleRecoveryDuration;
		public float ConveyorMoveDuration;
		public float ConveyorRecoveryDuration;
		public float DoubleRainbowBreakDelay;
		public float DoubleRainbowCascadeMultiplier;
		public float DoubleRainbowExplodeDelay;
		public float DoubleRainbowLightAmp;
		public float DoubleRainbowLightIntensity;
		public float DoubleRainbowLightRange;
		public float DoubleRainbowShakeFrequency;
		public float DoubleRainbowWarpAmp;
		public float DoubleRainbowWarpDelay;
		public float DoubleRainbowWarpExplodeDuration;
		public float DoubleRainbowWarpIntensity;
		public float DoubleRainbowWarpRange;
		public float DoubleRainbowWarpVortexDuration;
		public float EggMoveDuration;
		public float EggRotationDegreeRange;
		public float FallDelay;
		public float FrogDelaySeconds;
		public float FrogJumpIntoWaterSeconds;
		public float FrogLandingScale;
		public float FrogLandingSeconds;
		public float FrogVictoryLandingSeconds;
		public float GeneratorActivateDelay;
		public float GeneratorEndDelay;
		public float GeneratorLootArcHeight;
		public float GeneratorLootCascadeDelay;
		public float GeneratorLootFlyDuration;
		public float GeneratorLootMaxScale;
		public float GeneratorStartScale;
		public float Gravity;
		public float HintShakeAmount;
		public float HintStrainDistance;
		public float HippoEmergeBreakDelay;
		public float HippoEmergeDelay;
		public float HippoWarpDuration;
		public float HippoWarpIntensity;
		public float HippoWarpRange;
		public float LargeAmuletExplodeBreakDelay;
		public float LargeAmuletExplodeEffectDelay;
		public float LargeAmuletWarpExplodeDuration;
		public float LargeAmuletWarpIntensity;
		public float LineBombLightBuildupDelay;
		public float LineBombLightBuildupDuration;
		public float LineBombLightBuildupFrequency;
		public float LineBombLightBuildupIntensity;
		public float LineBombLightBuildupRange;
		public float LineBombLightDuration;
		public float LineBombLightIntensity;
		public float LineBombLightRange;
		public float LineBombMatchExplosionDelay;
		public float LineBombMatchExplosionDuration;
		public float LineBombWarpDuration;
		public float LineBombWarpIntensity;
		public float LineBombWarpRange;
		public float LineBreakerActivateDelay;
		public float LineBreakerBreakDelay;
		public float LineBreakerCascadeDelay;
		public float LineBreakerLightDuration;
		public float LineBreakerLightIntensity;
		public float LineBreakerLightRange;
		public float LineBreakerWarpDuration;
		public float LineBreakerWarpIntensity;
		public float LineBreakerWarpRange;
		public float LineComboLightDuration;
		public float LineComboLightIntensity;
		public float LineComboLightRange;
		public float LineComboWarpDuration;
		public float LineComboWarpIntensity;
		public float LineComboWarpRange;
		public float LineLineMatchBreakDelay;
		public float LineLineMatchCascadeDelay;
		public float LineXComboSecondDelay;
		public float LineXMatchBreakDelay;
		public float MiniAmuletRainbowActivateDelay;
		public float MiniAmuletRainbowTendrilCascadeDelay;
		public float MiniAmuletRainbowTendrilReachDuration;
		public float MiniAmuletRainbowTendrilRetractDuration;
		public float movesPanelMaxScale;
		public float movesPanelScaleDuration;
		public float PandaBambooFlyDuration;
		public float PandaBambooGrowDuration;
		public float PandaBambooScaleMax;
		public float PandaBambooScaleMin;
		public float ParakeetFinalScale;
		public float ParakeetInitialScaleSeconds;
		public float ParakeetLandingRotationRange;
		public float ParakeetRevealSeconds;
		public float PenguinVictoryDelaySeconds;
		public float PenguinVictoryScale;
		public float PenguinVictorySeconds;
		public float PlusMovesFlyDuration;
		public float PlusMovesIntroTimeFraction;
		public float PlusMovesMaxScale;
		public float PlusMovesRotationAmount;
		public float PowerupCreationMoveTime;
		public float RaceModeBonusPathTintDuration;
		public float RainbowActivateDelay;
		public float RainbowBreakCascadeDelay;
		public float RainbowLightIntensity;
		public float RainbowLightRange;
		public float RainbowPieceBreakDelay;
		public float RainbowPowerUpBreakCascadeDelay;
		public float RainbowPowerupDespawnDuration;
		public float RainbowTendrilCascadeDelay;
		public float RainbowTendrilIdleAnimLength;
		public float RainbowTendrilReachAnimLength;
		public float RainbowTendrilRetractAnimLength;
		public float RainbowTendrilVOffsetCascade;
		public float RainbowTendrilVScrollSpeed;
		public float RainbowTendrilVTile;
		public float RivalMoveSeconds;
		public float RivalZsPauseDuration;
		public float ShoeFlyDuration;
		public float ShoeGrowDuration;
		public float ShoeScaleMax;
		public float ShoeScaleMin;
		public float ShoeSpinDuration;
		public float ShuffleAnimationDuration;
		public float ShuffleAnimationSequcneDelay;
		public float ShuffleAnticipationDuration;
		public float ShuffleCascadeDuration;
		public float SideFallVelocity;
		public float SleepyIdleSeconds;
		public float SoClosePercentageRequirement;
		public float SwapDistance;
		public float SwapRotationAmount;
		public float SwapRotationDuration;
		public float TendrilAnimationDuration;
		public float TokenIntroDuration;
		public float TokenIntroRotationAmount;
		public float TokenIntroScale;
		public float TrophyCelbrationCenterMoveDuration;
		public float TrophyCelbrationIdleDuration;
		public float TrophyCelebrationGoalMoveDuration;
		public float TrophyCelebrationScale;
		public float TrophyHighlightDelay;
		public float TrophyHighlightDownDuration;
		public float TrophyHighlightDuration;
		public float TrophyHighlightLiftDistance;
		public float TrophyHighlightScale;
		public float TrophyHighlightUpDuration;
		public float TrophyLiftDistance;
		public float TrophyLiftDuration;
		public float TrophyLiftScale;
		public float XBreakerActivateDelay;
		public float XBreakerBreakDelay;
		public float XBreakerCascadeDelay;
		public float XXMatchBreakDelay;
		/// <summary>
		/// Vector3 and Color are structs, so absent keys leave them all zero, which for a Color
		/// means transparent black; the Color arrays stay null.
		/// </summary>
		public Vector3 BoosterJumpOffScreenPosition;
		public Vector3 PenguinWalkRotation;
		public Color RaceModeBonusPathTint;
		public Color[] ColorPieAdditiveColors;
		public Color[] ColorPieBaseColors;
		public Color[] ColorPieLiteralColors;
		public Color[] ColorPieShadingColors;
		public AnimationCurve BlockHiderShakeCurve = Linear();
		public AnimationCurve BlockHighlightAnimationCurve = Linear();
		public AnimationCurve BlockRainbowImpactRotateAnimationCurve = Linear();
		public AnimationCurve BlockRainbowImpactTranslateAnimationCurve = Linear();
		public AnimationCurve ConveyorJiggleRecoveryCurve = Linear();
		public AnimationCurve ConveyorRotationRecoveryCurve = Linear();
		public AnimationCurve ConveyorTranslateRecoveryCurve = Linear();
		public AnimationCurve EaseInQuadOutElastic = Linear();
		public AnimationCurve GamePieceBobRotationAnimationCurve = Linear();
		public AnimationCurve HintShakeCurve = Linear();
		public AnimationCurve HintStrainCurve = Linear();
		public AnimationCurve LineBombLightBuildupCurve = Linear();
		public AnimationCurve PandaBambooMoveCurve = Linear();
		public AnimationCurve PandaBambooScaleCurve = Linear();
		public AnimationCurve ShoeScaleCurve = Linear();
		public AnimationCurve ShuffleAnticipationAnimationCurve = Linear();
		public AnimationCurve ShuffleRecoveryAnimationCurve = Linear();
		public AnimationCurve TokenIdleCurve = Linear();
		public AnimationCurve TokenIntroShakeCurve = Linear();
		public AnimationCurve TrophyCelebrationScaleCurve = Linear();
		public AnimationCurve WarpBounceAnimationCurve = Linear();
	}

	/// <summary>
	/// Camera settings; its bools, numbers and vectors all read as zero values when the Cam key or
	/// any one of its members is absent.
	/// </summary>
	[Serializable]
	public class CamConfig
	{
		public bool CameraMovementEnabled;
		public bool TaskGoesToPark;
		public bool ToggleAnimalZoom;
		public bool TogglePlayButton;
		public bool ToParkButton;
		public int IntroLevelStart;
		public float CameraLocatorSpeed;
		public float CameraSpeedDivisor;
		public float DampingTime;
		public float FOVLandscape;
		public float FOVPortrait;
		public float FOVPostgamePortrait;
		public float FOVPregamePortrait;
		public float FOVSafariLandscape;
		public float FOVSafariPortrait;
		public float FOVZoomLandscape;
		public float FOVZoomPortrait;
		public float IntroEndFOV;
		public float IntroTime;
		public float MapTravelTime;
		public float MapTravelTimeFast;
		public float MapTravelTimeSlow;
		public float MaxSlideDistance;
		public float MoveInTime;
		public float MoveOutTime;
		public float ScrollSpeed;
		public float SmoothPower;
		public Vector3 IntroStartPos;
		public Vector3 IntroStartRot;
	}

	/// <summary>
	/// UI timings; its two curves start linear, like the board's.
	/// </summary>
	[Serializable]
	public class UIConfig
	{
		public bool ProfilePicInDialogScene;
		public float BoosterIconEmissionInterval;
		public float BoosterIconFreezeDuration;
		public float BoosterPurchaseIconMoveDuration;
		public float ExtraRewardBoosterIconMoveDuration;
		public float ExtraRewardBoosterRewardCascade;
		public float ExtraRewardPlayOnIconMoveDuration;
		public float ExtraRewardPlayOnRewardCascade;
		public float FadeOutAnimTime;
		public float FadeOutQuicklyAnimTime;
		public float MoveOutAnimTime;
		public float NewParkUnlockDuration;
		public float OutOfMovesPurchaseMovesDuration;
		public float PiggyBankCoinDropDuration;
		public float PiggyBankCoinDropInterval;
		public float PiggyBankSwapPauseDuration;
		public float SafariParkNotificationEffectDuration;
		public float SafariTimeUntilResumingFromUpgrade;
		public float SafariUnlockUIAnimBarGrowTime;
		public float SafariUnlockUIAnimLeafFlyTime;
		public float TaskLeafDeductTime;
		public float TaskLeafFlyTime;
		public float TaskLeafSpawnDelay;
		public float TotemAnimationDelay;
		public float TotemMovementDuration;
		public AnimationCurve SafariParkAnimalStoryFlash = Linear();
		public AnimationCurve TotemSlamAnimationCurve = Linear();
	}

	/// <summary>
	/// The Color fields here are structs and read as transparent black when absent, and the vectors
	/// as zero.
	/// </summary>
	[Serializable]
	public class EnvironmentConfig
	{
		public float Cloud1RotateSpeed;
		public float Cloud2RotateSpeed;
		public float Cloud3RotateSpeed;
		public float CloudsHeight;
		public float DialogCloudsHeight;
		public float GateLockAnimationExitTime;
		public float StarCascadeDelay;
		public float StarScaleDuration;
		public float StarStateDuration;
		public float WinStreakPathSegmentIntroDuration;
		public Vector3 CloudsScale;
		public Vector3 DialogCloudsScale;
		public Color DialogSceneCharacterAmbientColor;
		public Color DialogSceneEnvAmbientColor;
		public AnimationCurve StarScaleCurve = Linear();
	}

	/// <summary>
	/// Rarity ranges come as separate Minimum and Maximum fields that the mapper copies as given,
	/// so nothing here checks that a minimum stays at or below its maximum. LevelThresholds and
	/// AnimalRankSettings have no default and are null when absent.
	/// </summary>
	[Serializable]
	public class AnimalLevelConfig
	{
		public int CommonMaximum;
		public int CommonMinimum;
		public int LegendaryMaximum;
		public int LegendaryMinimum;
		public int LevelRequirement;
		public int RareMaximum;
		public int RareMinimum;
		public int UncommonMaximum;
		public int UncommonMinimum;
		public int[] LevelThresholds;
		public float TokenAutoCollectDelay;
		public Vector3 LevelNodeChestOffset;
		public AnimalRankSetting[] AnimalRankSettings;
	}

	/// <summary>
	/// Element type of GachaConfig.FtueChestCards: one redeemable item paired with a rarity.
	/// </summary>
	[Serializable]
	public class FtueCard
	{
		public SerializedRedeemableItem Item;
		public RarityType Rarity;
	}

	/// <summary>
	/// The arrays start empty and the three chest sections start as objects, so a config without a
	/// Gacha section still gives non-null members; the rarity colours read as transparent black
	/// when absent.
	/// </summary>
	[Serializable]
	public class GachaConfig
	{
		public int MaxCardTutorialStep;
		public FtueCard[] FtueChestCards = new FtueCard[0];
		public ChestConfig[] Chests = new ChestConfig[0];
		public HatData[] Hats = new HatData[0];
		public UniqueRarityConfig[] GachaAnimals = new UniqueRarityConfig[0];
		public UniqueRarityConfig[] Powerups = new UniqueRarityConfig[0];
		public CountableRarityConfig[] AnimalCardAmounts = new CountableRarityConfig[0];
		public CountableRarityConfig[] CoinAmounts = new CountableRarityConfig[0];
		public CountableRarityConfig[] UnlimitedLivesAmounts = new CountableRarityConfig[0];
		public RandomChestConfig RandomChest = new RandomChestConfig();
		public NodeChestConfig NodeChest = new NodeChestConfig();
		public TimedChestConfig TimedChest = new TimedChestConfig();
		public Color CommonColor;
		public Color UncommonColor;
		public Color RareColor;
		public Color EpicColor;
		public Color StoryColor;
	}

	/// <summary>
	/// Google is the only platform held here; it has no default, so it is null when absent.
	/// </summary>
	[Serializable]
	public class AdjustConfig
	{
		public AdjustPlatformConfig Google;
	}

	/// <summary>
	/// Achievements start as an empty array, so a missing section leaves Length at 0.
	/// </summary>
	[Serializable]
	public class GoogleAchievementsConfig
	{
		public GoogleAchievement[] Achievements = new GoogleAchievement[0];
	}
}
