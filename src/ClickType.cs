/// <summary>
/// Twelve click kinds whose lower-case names come back from ToString() as written.
/// </summary>
public enum ClickType
{
	ok,
	close,
	quit,
	play,
	park,
	buy,
	weibo,
	open,
	next,
	cancel,
	taskmenu,
	unlock
}
