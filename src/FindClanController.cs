using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The screen for a player without a clan: browse the open clans, search clans by name, or
/// create one. Each found clan is listed as a ClanListElement, which opens the clan's card.
/// </summary>
public class FindClanController : MonoBehaviour
{
	public GameObject Panel;
	// Browse, search and create, in tab order.
	public GameObject[] Tabs;
	public RectTransform ListContent;
	public ClanListElement ClanListElementPrefab;
	public InputField SearchInput;
	public InputField CreateNameInput;
	public InputField CreateMottoInput;
	// Like the clan settings: each badge option's image is named after the badge.
	public Dropdown CreateBadgeField;
	public Dropdown CreateTypeField;
	public Dropdown CreateRegionField;

	private int _tab;
	private List<ClanListElement> _elements = new List<ClanListElement>();

	/// <summary>
	/// Set in Awake while the screen is open.
	/// </summary>
	public static FindClanController instance { get; private set; }

	private void Awake()
	{
		instance = this;
	}

	private void Start()
	{
		ShowTab(0);
		BrowsePressed();
	}

	private void OnDestroy()
	{
		if (instance == this)
		{
			instance = null;
		}
	}

	public void ShowPanel(bool show)
	{
		if (Panel != null)
		{
			Panel.SetActive(show);
		}
	}

	public void NextTab()
	{
		if (Tabs != null && Tabs.Length > 0)
		{
			ShowTab((_tab + 1) % Tabs.Length);
		}
	}

	public void ShowTab(int tab)
	{
		_tab = tab;
		if (Tabs != null)
		{
			for (int i = 0; i < Tabs.Length; i++)
			{
				if (Tabs[i] != null)
				{
					Tabs[i].SetActive(i == tab);
				}
			}
		}
	}

	public void BrowsePressed()
	{
		ServiceManager.ClanService.Search(null, null, true, showResults);
	}

	public void SearchPressed()
	{
		if (SearchInput != null && !string.IsNullOrEmpty(SearchInput.text))
		{
			ServiceManager.ClanService.Search(SearchInput.text, null, false, showResults);
		}
	}

	public void CreatePressed()
	{
		if (CreateNameInput != null && !string.IsNullOrEmpty(CreateNameInput.text))
		{
			ClanModel clan = new ClanModel(null);
			clan.ClanName = CreateNameInput.text;
			clan.Motto = CreateMottoInput != null ? CreateMottoInput.text : string.Empty;
			if (CreateBadgeField != null && CreateBadgeField.options.Count > 0)
			{
				clan.Badge = CreateBadgeField.options[CreateBadgeField.value].image.name;
			}
			if (CreateTypeField != null)
			{
				clan.JoinPermissions = (ClanJoinPermission)CreateTypeField.value;
			}
			if (CreateRegionField != null)
			{
				clan.Region = (ClanRegion)CreateRegionField.value;
			}
			ServiceManager.ClanService.Create(clan, createResult);
		}
	}

	private void showResults(ClanSearchResult result)
	{
		foreach (ClanListElement element in _elements)
		{
			if (element != null)
			{
				Destroy(element.gameObject);
			}
		}
		_elements.Clear();

		if (result.clans != null && ClanListElementPrefab != null && ListContent != null)
		{
			foreach (ClanModel clan in result.clans)
			{
				ClanListElement element = Instantiate(ClanListElementPrefab);
				element.transform.SetParent(ListContent, false);
				element.Init(clan);
				_elements.Add(element);
			}
		}
	}

	/// <summary>
	/// A new clan makes the player its leader, and the clan screens take over.
	/// </summary>
	private void createResult(ClanUpdateResult result)
	{
		if (result.error != null)
		{
			MenuManager.ShowWarning(Localizer.Key("clan_warning_connection"));
		}
		else
		{
			GameObject obj = MenuManager.PushMenu("PackJoinedPopup", true);
			if (obj != null)
			{
				obj.GetComponent<PackJoinedMenuController>().Init(CreateNameInput.text);
			}
		}
	}
}
