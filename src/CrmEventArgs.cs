/// <summary>
/// Four CRM events: popup shown and dismissed, and map badge shown and hidden.
/// </summary>
public enum CrmEventArgs
{
	PopupShown,
	PopupDismissed,
	MapBadgeShown,
	MapBadgeHidden
}
