using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The social panel's messages tab: one row per mail in the mailbox, its sender and gift; a row's
/// button accepts its mail.
/// </summary>
public class InboxController : MonoBehaviour
{
	public RectTransform ListContent;
	public GameObject MailPrefab;

	private List<GameObject> _rows = new List<GameObject>();

	private void OnEnable()
	{
		ServiceManager.Mail.MailUpdatedEvent.Register(Refresh);
		Refresh();
	}

	private void OnDisable()
	{
		ServiceManager.Mail.MailUpdatedEvent.UnRegister(Refresh);
	}

	public void Refresh()
	{
		foreach (GameObject row in _rows)
		{
			Destroy(row);
		}
		_rows.Clear();

		foreach (Mail mail in ServiceManager.Mail.Mailbox)
		{
			GameObject row = Instantiate(MailPrefab);
			row.transform.SetParent(ListContent, false);
			string gift = mail.Gift != null ? mail.Gift.Amount + " " + mail.Gift.GetLocalization() : mail.Message;
			row.GetComponentInChildren<Text>().text = ServiceManager.Mail.GetSenderFromMail(mail).Name + ": " + gift;
			row.GetComponentInChildren<Button>().onClick.AddListener(mail.Accept);
			_rows.Add(row);
		}
	}
}
