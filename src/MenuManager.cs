/*
 * Keeps a stack of open menu GameObjects and controls how they appear, take input and are
 * destroyed. PushMenu loads a prefab from Resources under "Menus/", appends it as the new top and
 * fades it in through its CanvasGroup alpha. PopMenu takes an entry off the stack, fades it out
 * and hands it to KillMenu for destruction. Menus still fading are tracked in FadingMenus so that
 * PopAll can destroy them too. After every push and pop, UpdateMenus walks the stack from the top
 * down to decide which menus are interactable and to recompute HasModal, HasBlur and HasDim. The
 * ShowWarning and PushMenuState helpers do not touch the stack; they queue ActionMenu states on
 * GameManager.ActionFSM.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public static class MenuManager
{
  /// <summary>
  /// Pairs a menu object with a name; PushMenu sets the name from the prefab name.
  /// </summary>
  public struct MenuEntry
  {
    public string MenuName;
    public GameObject MenuGameObject;

    public MenuEntry(string menuName, GameObject menuGameObject)
    {
      MenuName       = menuName;
      MenuGameObject = menuGameObject;
    }

  }

  /// <summary>
  /// PushMenu adds nothing while this is false. Init sets it, and PopAll clears it only for the
  /// length of its teardown.
  /// </summary>
  private static bool initialized = false;

  /// <summary>
  /// The last node is the top menu. An entry can hold a destroyed object when a menu destroys
  /// itself; UpdateMenus prunes those entries.
  /// </summary>
  private static LinkedList<MenuEntry>     MenuStack     = new LinkedList<MenuEntry>();
  /// <summary>
  /// Keyed by instance ID. It holds popped menus whose fade tween has not yet finished, and
  /// KillMenu removes each entry once the tween completes.
  /// </summary>
  private static Dictionary<int, GameObject> FadingMenus = new Dictionary<int, GameObject>();

  /// <summary>
  /// UpdateMenus recomputes these after each push and pop. Init and PopAll also clear HasModal.
  /// </summary>
  public static bool HasModal { get; private set; }
  public static bool HasBlur  { get; private set; }
  public static bool HasDim   { get; private set; }

  /// <summary>
  /// Each event passes the menu name. MenuKilledEvent passes null when the object was already
  /// destroyed before KillMenu ran.
  /// </summary>
  public static LANVANIAEvent<string> MenuPushedEvent = new LANVANIAEvent<string>();
  public static LANVANIAEvent<string> MenuPoppedEvent = new LANVANIAEvent<string>();
  public static LANVANIAEvent<string> MenuKilledEvent = new LANVANIAEvent<string>();

  /// <summary>
  /// Clears the bookkeeping without destroying any menu objects still in the scene.
  /// </summary>
  public static void Init()
  {
    initialized = true;
    MenuStack.Clear();
    FadingMenus.Clear();
    HasModal = false;
    HasBlur  = false;
    HasDim   = false;
  }

  public static bool IsMenuOpen()
  {
    // With only the HUD on the stack (count 1), this reports false.
    return MenuStack.Count > 1; //Assume base hud counts as a menu
  }

  public static GameObject TopMenu()
  {
    // Walks down from the top past destroyed entries. If even the bottom entry is destroyed, the
    // result is null.
    GameObject menu = null;
    var it = MenuStack.Last;
    if(it != null)
    {
      while(it.Value.MenuGameObject == null && it.Previous != null)
      {
        it = it.Previous;
      }
      menu = it.Value.MenuGameObject;
    }
    return menu;
  }

  /// <summary>
  /// Returns the highest menu whose LANVANIAMenuProperty has Passive false. Menus without the
  /// component are skipped. The walk stops at the first null or destroyed entry, and the result is
  /// null when nothing qualifies.
  /// </summary>
  public static GameObject TopActiveMenu()
  {
    GameObject menu = null;
    var it = MenuStack.Last;
    var done = false;

    while(!done && it != null && !Util.IsNullOrDestroyed(it.Value.MenuGameObject))
    {
      var entry = it.Value;
      var prop = entry.MenuGameObject.GetComponent<LANVANIAMenuProperty>();
      if(prop != null && !prop.Passive)
      {
        done = true;
        var cur = it.Value;
        menu = cur.MenuGameObject; 
      }      
      if(!done)
      {
        it = it.Previous;
      }
    }
    return menu;
  }

  public static LinkedList<MenuEntry> GetMenuStack()
  {
    // Returns the live list, not a copy, so callers that edit it bypass UpdateMenus.
    return MenuStack;
  }

  public static void ShowWarning(string message)
  {
    // Every ShowWarning overload builds an ActionWarningMenu and queues it through the action FSM
    // instead of pushing it onto the stack directly.
    ActionWarningMenu warningMenu = new ActionWarningMenu(string.Empty, message, WarningController.ButtonCategories.Okay);
    PushMenuState(warningMenu);
  }
  public static void ShowWarning(string title,string message)
  {
    ActionWarningMenu warningMenu = new ActionWarningMenu(title, message, WarningController.ButtonCategories.Okay);
    PushMenuState(warningMenu);
  }

  public static void ShowWarning(string title, string message, WarningController.ButtonCategories buttonTypes)
  {
    ActionWarningMenu warningMenu = new ActionWarningMenu(title, message, buttonTypes);
    PushMenuState(warningMenu);
  }

  public static void ShowWarning(string title, string message, WarningController.ButtonCategories buttonTypes,
      Action acceptCallback, Action declineCallback = null)
  {
    ActionWarningMenu warningMenu = new ActionWarningMenu(title, message, buttonTypes, acceptCallback, declineCallback);
    PushMenuState(warningMenu);
  }

  public static void ShowWaitingMenu(float timeoutSeconds)
  {
    // This is a singleton push, so a second call reuses the open WaitingMenu and only resets its
    // timeout.
    var go = MenuManager.PushMenu("WaitingMenu");
    if(go != null)
    {
      var wc = go.GetComponent<WaitingController>();
      if(wc != null)
      {
        wc.UserBlockSeconds = timeoutSeconds;
      }
    }
  }
  public static void HideWaitingMenu()
  {
    // Pops the first entry named WaitingMenu; when none is open, nothing happens.
    MenuManager.PopMenu("WaitingMenu", GameConfig.instance.UI.FadeOutQuicklyAnimTime);
  }

  public static GameObject PushMenu(string menuName, bool singleton = true)
  {
    // Uses a 0.1 second fade at the origin with no rotation.
    return PushMenu(menuName, Vector3.zero, Quaternion.identity, 0.1f, singleton);
  }

  public static void PushMenuState(string menuName, GameStateGroup groupState = GameStateGroup.NONE, bool popAll = false)
  {
    // Nothing happens when there is no ActionFSM. With popAll, the FSM is emptied first, so the
    // new menu becomes its only state.
    if (GameManager.ActionFSM != null)
    {
      if (popAll)
        GameManager.ActionFSM.PopAll();
      ActionMenu actionMenu = new ActionMenu(menuName, groupState);
      GameManager.ActionFSM.PushState(actionMenu);
    }
  }

  public static void PushMenuState(ActionMenu actionMenu, bool popAll = false)
  {
    if (GameManager.ActionFSM != null)
    {
      if (popAll)
        GameManager.ActionFSM.PopAll();
      GameManager.ActionFSM.PushState(actionMenu);
    }
  }

  public static void PushMenuStateNext(ActionMenu actionMenu, bool popAll = false)
  {
    if (GameManager.ActionFSM != null)
    {
      if(popAll)
        GameManager.ActionFSM.PopAll();
      // Follows the same guards as PushMenuState but hands the menu to the FSM's PushNext.
      GameManager.ActionFSM.PushNext(actionMenu);
    }
  }

  /// <summary>
  /// The social login incentive: the benefits popup, which shows itself only to a player it suits.
  /// </summary>
  public static void CheckLoginIncentive()
  {
    PushMenuState(new ActionConnectBenefitsMenu());
  }

  public static void ChainMenuState(ActionMenu actionMenu)
  {
    // Without an FSM the menu is silently dropped.
    if (GameManager.ActionFSM != null)
      GameManager.ActionFSM.Chain(actionMenu);
  }

  public static GameObject PushMenu(string menuName, Vector3 pos, Quaternion rot, float fadeTime, bool singleton = true)
  { 
    GameObject menu = null;

    // don't add a menu if the game is paused!
    if (initialized && !CommonStartup.AppIsPaused && !CommonStartup.AppIsShuttingDown)
    {
      // When a menu with the same name is already open, it is returned as-is, with no fade, no
      // analytics call and no event.
      if (singleton)
        menu = GetMenu(menuName);

      if(menu == null)
      {
        // The prefab path resolves to Resources/Menus/<menuName>; a missing prefab logs an error
        // and returns null.
        string menuPath = "Menus/" + menuName;
        var menuPrefab = Resources.Load(menuPath) as GameObject;
        if (menuPrefab != null)
        {
          menu = GameObject.Instantiate(menuPrefab,pos,rot);
          if(menu != null)
          {
            SetMaterials(menu);
            // Renaming the instance drops the "(Clone)" suffix that Instantiate adds, so GetMenu
            // and PopMenu by name match the prefab name.
            menu.name = menuPrefab.name;
            MenuStack.AddLast(new MenuEntry(menu.name, menu));

            float fadeLength = fadeTime;
            if(fadeLength > 0)
            {
              // The tween drives FadeUpdate from 0 to 1. The direct call with 0 hides the menu at
              // once, before the tween's first update.
              LeanTween.value(menu, 0, 1, fadeLength).setEase(LeanTweenType.linear).
                setOnUpdate(FadeUpdate).setOnUpdateParam(menu);
              FadeUpdate(0, menu);
            }

            // Recomputed after the append so the new top menu becomes interactable and the menus
            // under it are masked.
            UpdateMenus();

            ServiceManager.Analytics.AppPopupShowed(menu.name, typeof(MenuManager).ToString());

            MenuPushedEvent.Invoke(menu.name);
          }
          else {
            Log.Error(typeof(MenuManager), "Menu failed to instantiate.");
          }
        }
        else {
          Log.Error(typeof(MenuManager), "Menu prefab " + menuName + " not found in resources.");
        }
      }
    }

    return menu;
  }

  // Get Asset Material and Menu (which should be instantiated), set materials properly.
  private static void SetMaterials(GameObject menu)
  {
    // terrible attempt to fix some menu color issues
    if(CommonStartup.instance != null && menu != null)
    {
      // Both shared UI materials are reset to white on every push, which affects every image that
      // already uses them.
      Material _uiMask = CommonStartup.instance.UI_Mask_Mat;
      Material _uiColor = CommonStartup.instance.UI_Color_Mat;
      _uiMask.SetColor("_Color", Color.white);
      _uiColor.SetColor("_Color", Color.white);

      Util.ForObjectAndChildren(menu, (GameObject obj) => {
        var img = obj.GetComponent<UnityEngine.UI.Image>();
        // Only images whose material name contains "Default UI" are swapped. Images with a Mask
        // component get the mask material and all others get the color material.
        if(img != null && img.material.name.Contains("Default UI"))
        {
          bool ishmask = obj.GetComponent<UnityEngine.UI.Mask>() != null;
          if(ishmask)
          {
            img.material = _uiMask;
          }
          else {
            img.material = _uiColor;
          }
        }
      });
    }
    
  }

  public static GameObject GetMenu(string name)
  {
    GameObject ret = null;
    // Scans from the bottom, so when non-singleton pushes have left duplicates, the lowest match
    // is returned.
    foreach(MenuEntry entry in MenuStack)
    {
      if(entry.MenuGameObject != null && entry.MenuGameObject.name == name)
      {
        ret = entry.MenuGameObject;
        break;
      }
    }
    return ret;
  }

  public static GameObject GetMenuByNameSubStr(string nameSubStr)
  {
    GameObject ret = null;
    foreach(MenuEntry entry in MenuStack)
    {
      // Uses a case-sensitive substring match, also scanning from the bottom.
      if(entry.MenuGameObject != null && entry.MenuGameObject.name.Contains(nameSubStr))
      {
        ret = entry.MenuGameObject;
        break;
      }
    }
    return ret;
  }

  public static bool PopNow(string menuName)
  {
    // A zero fade makes PopMenu destroy the menu immediately through KillMenu.
    return PopMenu(menuName, 0f);
  }

  public static bool PopMenu(string menuName, float fadeTime = 0.25f, bool moveOut = false)
  { 
    bool actuallyRemoved = false;
    if(MenuStack.Count > 0)
    {
      GameObject found = null;
      // A null or empty name pops the top menu that has not been destroyed.
      if(string.IsNullOrEmpty(menuName))
      { 
        found = TopMenu();
      }
      else 
      {
        foreach(MenuEntry entry in MenuStack)
        { 
          if(entry.MenuGameObject != null && entry.MenuGameObject.name == menuName)
          {
            found = entry.MenuGameObject;
            break;
          }
        }
      }


      // When no name matches, found stays null and the overload returns false.
      actuallyRemoved = PopMenu(found,fadeTime,moveOut);
    }
    return actuallyRemoved;
  }
  
  public static bool PopMenu(GameObject menu, float fadeTime = 0.25f, bool moveOut = false)
  {
    if(moveOut)
      moveOut = false;
      
    bool actuallyRemoved = false;
    if(menu != null)
    {
      bool found = false;
      // Matches by reference. A menu that is no longer on the stack, for example one already
      // popped and still fading, returns false, so popping twice does nothing further.
      var node = MenuStack.First;
      while(node != null && !found)
      {
        if(node.Value.MenuGameObject == menu)
        {
          found = true;
        }
        else 
          node = node.Next;
      }
      if(found)
      {
        actuallyRemoved = true;
        MenuStack.Remove(node);
        // The menu is made non-interactable before its fade, so the outgoing menu takes no input
        // while it disappears.
        ActivateMenu(menu,false);

        UpdateMenus();

        MenuPoppedEvent.Invoke(menu.name);

        // This is an exact comparison with 0; every other value, including a negative one, goes
        // through a tween.
        if(fadeTime == 0f)
        {
          KillMenu(menu);
        }
        else {
          if(moveOut)
          {
            LeanTween.moveLocalY(menu, -1000, fadeTime).setEase(LeanTweenType.easeInBack).setOnComplete(KillMenu).setOnCompleteParam(menu);
          }
          else 
          {
            float fadeLength = fadeTime;
            // Fades the alpha from 1 to 0 and then destroys the menu through KillMenu.
            LeanTween.value(menu, 1, 0, fadeLength).setEase(LeanTweenType.linear).
            setOnUpdate(FadeUpdate).setOnUpdateParam(menu).
            setOnComplete(KillMenu).setOnCompleteParam(menu);
          }

          // Tracked so PopAll can destroy the menu mid-fade; KillMenu removes the entry.
          FadingMenus[menu.GetInstanceID()] = menu;
        }
      }
    }
    return actuallyRemoved;
  }

  /// <summary>
  /// A menu is interactable when it is the top menu, when it sits only under passive menus, or when
  /// it is Resident or NonMaskable. Once a modal menu has been seen above it, only NonMaskable
  /// menus stay interactable. Example, bottom to top: [HUD(Resident), Shop(Modal)]. Shop is the top
  /// menu, so it is active, and HasModal becomes true. HUD is Resident but not NonMaskable, so it
  /// is masked.
  /// </summary>
  private static void UpdateMenus()
  {
    HasModal = false; //We'll determine this below
    var it = MenuStack.Last;
    bool topActivated = true;

    bool hasBlur = false;
    bool hasDim  = false;
     
    while(it != null)
    {
      var entry = it.Value;
      // A destroyed entry is removed in place. The iterator moves to Previous before Remove, so
      // the walk continues.
      if(entry.MenuGameObject == null)
      {
        Log.Warning(typeof(MenuManager), "Null menu object found on " + it.Value.MenuName + ". Menus must only remove themselves via MenuManager.");
        LinkedListNode<MenuEntry> toRemove = it;
        it = it.Previous;
        MenuStack.Remove(toRemove);
      } else { 
        var mProps        = entry.MenuGameObject.GetComponent<LANVANIAMenuProperty>();
        bool residentFlag = false;
        bool maskingFlag = false;
        if(mProps != null)
        {
          residentFlag = mProps.Resident;
          maskingFlag  = mProps.NonMaskable;
          
          hasBlur |= mProps.BlurBackground;
          hasDim  |= mProps.DimBackground;
        }
        // maskingFlag here is the NonMaskable property, not a mask.
        var activated = ((topActivated || residentFlag || maskingFlag) && (!HasModal ? true : maskingFlag));

        ActivateMenu(it.Value.MenuGameObject,activated);
        // A menu without LANVANIAMenuProperty counts as non-passive and ends the top run.
        if(mProps == null || !mProps.Passive)
          topActivated = false; //Wasn't a top active menu or a subsequent activated menu        
        if(mProps != null && mProps.Modal) //If this menu was modal, we're still in a modal state
          HasModal = true;
        it = it.Previous;
      }
    }

      HasBlur = hasBlur;
      HasDim  = hasDim;
  }
  
  //Immediately removes all the menus
  public static void PopAll()
  {
    // PushMenu refuses to add menus until this is set back to true at the end.
    initialized = false;
    HasModal = false;
    foreach(MenuEntry entry in MenuStack)
    {
      if(entry.MenuGameObject != null)
      {
        GameObject.Destroy(entry.MenuGameObject);
      }
    }
    // Destroys the fading menus as well as the stacked ones. No popped or killed events are raised
    // here.
    GameObject[] menus = new GameObject[FadingMenus.Count];
    FadingMenus.Values.CopyTo(menus, 0);
    for(int i = 0; i < menus.Length; i++)
    {
      if(menus[i] != null)
      {
        GameObject.Destroy(menus[i]);
      }
    }
    MenuStack.Clear();
    FadingMenus.Clear();
    initialized = true;
  }

  public static void MessageUserIfError(ResponseCode status)
  {
    // Only Timeout, Failed and NoConnection show a popup; every other status is ignored. For
    // Timeout and Failed, the no-connection text is chosen when DeviceManager is missing or
    // offline.
    switch(status)
    {
    case ResponseCode.Timeout:
    case ResponseCode.Failed:
      if( (DeviceManager.instance == null) || !DeviceManager.instance.IsConnectedToNetwork)
        ShowWarning(Localizer.Key("popup_error_title"),Localizer.Key("popup_no_connection_desc"));
      else
        ShowWarning(Localizer.Key("popup_error_title"),Localizer.Key("popup_connection_error_desc"));
      break;
    case ResponseCode.NoConnection:
      ShowWarning(Localizer.Key("popup_error_title"),Localizer.Key("popup_no_connection_desc"));
      break;    
    }
  }

  /// <summary>
  /// Tween update callback. It does nothing when the menu is gone or has no CanvasGroup.
  /// </summary>
  private static void FadeUpdate(float value, object menuObj)
  {
    GameObject menu = menuObj as GameObject;
    if(menu != null)
    {
      var canvasGroup = menu.GetComponent<CanvasGroup>();
      if(canvasGroup != null)
      {
        canvasGroup.alpha = value;
      }
    }
  }

  /// <summary>
  /// Toggles only CanvasGroup.interactable; visibility and alpha are left alone.
  /// </summary>
  private static void ActivateMenu(GameObject menu, bool enabled)
  {
    if(menu != null)
    {
      CanvasGroup canvasGroup = menu.GetComponent<CanvasGroup>();
      if(canvasGroup != null)
      {
        canvasGroup.interactable = enabled;
      }
    }
  }

  /// <summary>
  /// Tween completion callback and the immediate path of PopMenu.
  /// </summary>
  private static void KillMenu(object menuObj)
  {
    GameObject menu = menuObj as GameObject;
    string menuName = null;
    if(menu != null)
    {
      menuName = menu.name;
      GameObject.Destroy(menu);
    }
    // ReferenceEquals tests the raw reference instead of Unity's overloaded null check, so the
    // FadingMenus entry is still removed after the object has been destroyed.
    if(!ReferenceEquals(menu, null) && FadingMenus.ContainsKey(menu.GetInstanceID()))
    {
      FadingMenus.Remove(menu.GetInstanceID());
    }

    MenuKilledEvent.Invoke(menuName);
  }
}
