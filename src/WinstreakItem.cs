/// <summary>
/// Reward that adds Amount to the player's win streak and always reports it as redeemable and
/// redeemed. A positive amount also marks a win-streak game as in progress. Its icon is the
/// "winstreakfill" sprite from GameResourceManager, which is null if that sprite is not registered.
/// </summary>
public class WinstreakItem : RedeemableItem {
    public WinstreakItem(int amount) : base(amount) {
    }
    public override string Type {
        get {
            return "winstreak_fill";
        }
    }
    public override bool CanRedeem() {
        return true;
    }
    public override bool Redeem(bool isPurchased) {
        if (Amount > 0) {
            PlayerState.IsWinStreakGameInProgress = true;
        }
        PlayerState.IncrementWinStreak(Amount);
        return true;
    }
    public override string GetLocalization() {
        // The plural key is used only when Amount is above 1, so an amount of 0 or 1 uses the
        // singular text.
        return Localizer.PluralKey("win_streak_win", "win_streak_wins", (Amount > 1), new string[]{Amount.ToString()});
    }
    public override UnityEngine.Sprite GetRewardSprite() {
        Log.Error((object)this, "winstreak fill icon doesn't exist yet");
        return GameResourceManager.instance.LoadSprite("winstreakfill");
    }
}
