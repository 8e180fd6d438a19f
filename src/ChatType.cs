/// <summary>
/// Each number is explicit, so reordering members keeps their values; 4, 13 and 14 have no member,
/// and a second range starts at 1001.
/// </summary>
public enum ChatType
{
	Text = 1,
	RequestGift = 2,
	ReceiveGift = 3,
	JoinRequest = 5,
	JoinInvite = 6,
	JoinUninvite = 7,
	JoinAccept = 8,
	JoinDecline = 9,
	Joined = 10,
	Left = 11,
	Kick = 12,
	ClanPromote = 15,
	ClanDemote = 16,
	ProposedInvite = 1001,
	ProposedUninvite = 1002,
	Achievement = 1003,
	Score = 1004,
	CancelGift = 1005,
	EventRankUp = 1006,
	EventRankDown = 1007
}
