/*
 * Reports a session to analytics with the client, notification and advertiser ids, the locale, the
 * reachability and a session type. The session type is install, upgrade or none, found by
 * comparing the stored last version with the running one. The initial report is sent once per
 * instance, while reachability updates send on every call.
 */
using UnityEngine;

public class SessionDataMonitor
{
  private bool _hasSentSessionData;

  public void TrySendInitialSessionData()
  {
    if (this._hasSentSessionData)
      return;
    this.sendSessionDataInternal();
    this._hasSentSessionData = true;
  }

  public void TrySendReachabilityUpdate()
  {
    this.sendSessionDataInternal();
    this._hasSentSessionData = true;
  }

  private void sendSessionDataInternal()
  {
    string str1 = ServiceManager.M3AClient.ClientId ?? string.Empty;
    string str2 = ServiceManager.NotificationService.RegistrationId ?? PlayerPrefs.GetString("notification_token_id");
    string str3 = ServiceManager.AttributionService.AdvertiserId ?? string.Empty;
    // Nothing is sent when there is no DeviceManager instance, yet both callers still set the sent
    // flag.
    if (!((Object) DeviceManager.instance != (Object) null))
      return;
    SessionType sessionType = this.getSessionType();
    NetworkReachability reachability = DeviceManager.instance.Reachability;
    string str4 = Locale.GetLocale() ?? string.Empty;
    ServiceManager.Analytics.SessionData(sessionType, reachability, str1, str4, str2, str3);
    // The current version is stored only after an install or upgrade report, so later sessions on
    // the same version report NONE.
    if (sessionType == SessionType.NONE)
      return;
    DeviceState.SetLastVersion(Application.version);
  }

  private SessionType getSessionType()
  {
    string lastVersion = DeviceState.GetLastVersion();
    string version = Application.version;
    SessionType sessionType;
    if (string.IsNullOrEmpty(lastVersion))
      sessionType = SessionType.IN;
    else if (lastVersion != version)
      sessionType = SessionType.UP;
    else
      sessionType = SessionType.NONE;
    return sessionType;
  }

  private void updateSessionType()
  {
    DeviceState.SetLastVersion(Application.version);
  }
}
