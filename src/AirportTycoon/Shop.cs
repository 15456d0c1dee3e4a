/*
 * Keeps the player's money and the purchase level of every shop item, reads them from PlayerPrefs
 * and writes them back after each purchase. Awake collects the stands, fills levelItems from saved
 * keys, builds one slot per entry in each content panel, then applies the saved levels to the
 * stands' telescopic ladders, the terminal and the tower. BuyItem is the only method here that
 * raises a level. Level 0 means not owned, reaching 1 registers a new item, and higher levels are
 * upgrades. OpenStage and OpenShop both go through StartShop, which shows the window and lets
 * SetWindow choose the panel by ShopWindows index.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using Gamelogic.Extensions;

namespace AirportTycoon
{
  public class Shop : MonoBehaviour
  {
    private static Shop _instance;
    /// <summary>
    /// Finds the scene's Shop the first time it is read and caches it. It stays null if no Shop
    /// exists.
    /// </summary>
    public static Shop Instance
    {
      get
      {
        if (_instance == null)
          _instance = FindObjectOfType<Shop>();

        return _instance;
      }
    }

    public GameObject ShopWindow;
    public ShopParams shopParams;
    public GameObject SlotPrefab;
    public Text[] moneyTexts;

    private float _money;
    /// <summary>
    /// Setting money refreshes every label in moneyTexts with the value rounded to a whole number,
    /// so 12.6 shows "13". Nothing is saved here; SaveMoney does that.
    /// </summary>
    [HideInInspector]
    public float money
    {
      get
      {
        return _money;
      }

      set
      {
        _money = value;
        foreach (Text t in moneyTexts)
          t.text = _money.ToString ("0");
      }
    }

    public Transform StandsDir;
    private Stand[] stands;

    public GameObject Bookmarks;

    /// <summary>
    /// Holds one list per ShopWindows value, indexed by its int value. Each element is an item's
    /// level: 0 means not bought, and BuyItem caps it at 5.
    /// </summary>
    private List<int>[] levelItems = new List<int>[6];

    public GameObject[] shopWindows;

    /// <summary>
    /// Indexed by ShopWindows value like levelItems; DrawShop puts one slot per level entry under
    /// shopContents[j].
    /// </summary>
    public GameObject[] shopContents;

    public Sprite PlusSprite;

    public enum StagesOfLoading
    {
      DroppedPassengers,
      UnloadedBuggage,
      Refueled,
      UploadedBuggage,
      UploadedPassengers
    }
    [HideInInspector]
    public StagesOfLoading currentStage;

    [HideInInspector]
    public bool isShop;

    [HideInInspector]
    public ShopWindows currentWindow;
    public enum ShopWindows
    {
      TelescopicLadders,
      AutoLadders,
      Refuelers,
      BuggageCarriers,
      Terminal,
      Tower
    }

    public GameObject NoMoney;

    void Awake()
    {
      // Must run before LoadShop, because the telescopic ladder list is sized by stands.Length.
      stands = StandsDir.GetComponentsInChildren<Stand>();

      LoadShop();
      DrawShop();

      // Telescopic ladders are per stand, so ladder index i belongs to stands[i].
      for (var i = 0; i < stands.Length; i++)
      {
        if (isBuy((int)ShopWindows.TelescopicLadders, i))
        {
          stands[i].isTelescopicLadder = true;
          stands[i].telescopicLadder.GetComponent<AirplaneItem>().Level = getItemLevel ((int)ShopWindows.TelescopicLadders, i);
        }
      }

      shopParams.Terminal.Level = getItemLevel((int)ShopWindows.Terminal, 0);
      shopParams.Tower.Level = getItemLevel((int)ShopWindows.Tower, 0);
    }

    void Start()
    {
    }

    /// <summary>
    /// Deletes only the keys for entries currently in levelItems, so LoadShop must have run. The
    /// in-memory money and levels are left unchanged.
    /// </summary>
    public void ClearAll()
    {
      PlayerPrefs.DeleteKey ("Money");

      for (var i = 0; i < levelItems.Length; i++)
      {
        for (int j = 0; j < levelItems[i].Count; j++)
          PlayerPrefs.DeleteKey ("levelItems_" + i + "_" + j);
      }
    }

    public void SaveMoney()
    {
      PlayerPrefs.SetFloat ("Money", money);
    }

    public void LoadMoney()
    {
      // The default starting amount depends on whether ads are enabled. A first run then stores
      // that default so later loads find a key.
      if (AdmobWizard.IsAdsEnabled ())
        money = PlayerPrefs.GetFloat ("Money", shopParams.StartMoney);
      else
        money = PlayerPrefs.GetFloat ("Money", shopParams.AmazonStartMoney);

      if (!PlayerPrefs.HasKey ("Money"))
        SaveMoney ();
    }

    public void LoadShop()
    {
      // Column 0 is how many leading items start owned and column 1 is the list length. Terminal
      // and tower each have a single entry that is always owned.
      int[,] ItemsParams = new int[levelItems.Length,2];
      ItemsParams [0, 0] = shopParams.StartTelescopicLadders;
      ItemsParams [0, 1] = stands.Length;
      ItemsParams [1, 0] = shopParams.StartAutoLadders;
      ItemsParams [1, 1] = shopParams.AutoLaddersManager.MaxItem;
      ItemsParams [2, 0] = shopParams.StartRefuelers;
      ItemsParams [2, 1] = shopParams.RefuelersManager.MaxItem;
      ItemsParams [3, 0] = shopParams.StartBuggageCarriers;
      ItemsParams [3, 1] = shopParams.BuggageCarriersManager.MaxItem;
      ItemsParams [4, 0] = 1;
      ItemsParams [4, 1] = 1; 
      ItemsParams [5, 0] = 1;
      ItemsParams [5, 1] = 1; 

      for (var i = 0; i < levelItems.Length; i++)
        LoadItem (i, ItemsParams [i, 0], ItemsParams [i, 1]);
    }

    public void DrawShop()
    {
      for (int j = 0; j < levelItems.Length; j++)
      {
        for (var i = 0; i < levelItems[j].Count; i++)
        {
          GameObject go = Instantiate (SlotPrefab, shopContents [j].transform);
          ShopSlot sl = go.GetComponent<ShopSlot> ();
          sl.window = (ShopWindows)j;
          sl.Number = i;
        }
      }
    }

    /// <summary>
    /// Reads Max saved levels with 0 as the default, then lifts the first Min to at least level 1.
    /// For example, Min 2, Max 4 and saved [0,3,0,0] gives [1,3,0,0]. Min must not exceed Max, or
    /// the second loop indexes past the list.
    /// </summary>
    void LoadItem(int item, int Min, int Max)
    {
      levelItems[item] = new List<int>();
      for (int j = 0; j < Max; j++)
        levelItems[item].Add (PlayerPrefs.GetInt ("levelItems_" + item + "_" + j, 0));

      for (int j = 0; j < Min; j++)
      {
        if (levelItems[item][j] <= 0)
          levelItems[item][j] = 1;
      }
    }

    /// <summary>
    /// Key names match those read in LoadItem. Money is not written here.
    /// </summary>
    void SaveShop()
    {
      for (var i = 0; i < levelItems.Length; i++)
      {
        for (int j = 0; j < levelItems[i].Count; j++)
          PlayerPrefs.SetInt ("levelItems_" + i + "_" + j, levelItems[i][j]);
      }

      SampleSaveManager.Instance.SaveAll ();
    }

	  public bool isBuy (int item, int number)
	  {
		  return levelItems[item][number] > 0;
	  }

    public int getItemLevel(int item, int number)
    {
      return levelItems [item] [number];
    }

    /// <summary>
    /// When money is below price, only the no-money analytics and the NoMoney object run. At level
    /// 5 the call does nothing: no charge and no save. Terminal and tower start at level 1, so they
    /// always take the upgrade branch.
    /// </summary>
    public void BuyItem(int item, int number, int price)
    {
		  if (money >= price)
      {
        if (levelItems[item][number] < 5)
        {
          money -= price;
          levelItems[item][number]++;
          // A level of exactly 1 after the increment means a first purchase. Analytics receives
          // 1-based item and slot numbers.
          if (levelItems[item][number] == 1)
          {
            AnalyticsWizard.Instance.BuyItem (item + 1, number + 1);
            if (item == (int)ShopWindows.TelescopicLadders)
              stands[number].isTelescopicLadder = true;
            if (item == (int)ShopWindows.AutoLadders)
              shopParams.AutoLaddersManager.NewItem();
            if (item == (int)ShopWindows.Refuelers)
              shopParams.RefuelersManager.NewItem();
            if (item == (int)ShopWindows.BuggageCarriers)
              shopParams.BuggageCarriersManager.NewItem();
          }
          else
          {
            // The upgrade is reported as a fraction of the level cap, for example level 3 gives
            // 0.6.
            AnalyticsWizard.Instance.BuyUpgrade (item + 1, number + 1, getItemLevel(item, number) / 5f);
            if (item == (int)ShopWindows.TelescopicLadders)
              stands[number].telescopicLadder.GetComponent<AirplaneItem>().Level++;
            if (item == (int)ShopWindows.AutoLadders)
              shopParams.AutoLaddersManager.LevelUp (number);
            if (item == (int)ShopWindows.Refuelers)
              shopParams.RefuelersManager.LevelUp (number);
            if (item == (int)ShopWindows.BuggageCarriers)
              shopParams.BuggageCarriersManager.LevelUp (number);
            if (item == (int)ShopWindows.Terminal)
              shopParams.Terminal.Level++;
            if (item == (int)ShopWindows.Tower)
              shopParams.Tower.Level++;
          }

          SaveShop ();
        }
      }
		  else
      {
        AnalyticsWizard.Instance.NoMoney();
        AnalyticsWizard.Instance.GetComponent<AnalyticsWindow>()
          .ApplyWindow (7);
		    NoMoney.SetActive(true);
      }
    }

    void Update()
    {
    }

    /// <summary>
    /// For the passenger stages, the panel depends on the current airplane's stand: the telescopic
    /// ladder panel if the stand has one, otherwise auto ladders.
    /// </summary>
    public void OpenStage(StagesOfLoading stage)
    {
      currentStage = stage;
      if (stage == StagesOfLoading.DroppedPassengers || stage == StagesOfLoading.UploadedPassengers)
      {
        if (AirplaneManager.Instance.currentAirplane.stand.isTelescopicLadder)
          StartShop (false, ShopWindows.TelescopicLadders);
        else
          StartShop (false, ShopWindows.AutoLadders);
      }
      else if (stage == StagesOfLoading.UnloadedBuggage || stage == StagesOfLoading.UploadedBuggage)
        StartShop(false, ShopWindows.BuggageCarriers);
      else if (stage == StagesOfLoading.Refueled)
        StartShop(false, ShopWindows.Refuelers);
    }

    public void OpenShop()
    {
      StartShop (true, ShopWindows.TelescopicLadders);
    }

    /// <summary>
    /// This overload only switches panels and does not filter the telescopic ladder slots.
    /// </summary>
    public void SetWindow(int window)
    {
      currentWindow = (ShopWindows)window;

      for (int i = 0; i < shopWindows.Length; i++)
        shopWindows [i].SetActive (i == window);
    }

    public void SetWindow(ShopWindows window)
    {
      currentWindow = window;

      for (int i = 0; i < shopWindows.Length; i++)
        shopWindows [i].SetActive (i == (int)window);

      // Outside the full shop, only the slot whose index equals the current stand's position among
      // StandsDir's children stays visible. This relies on DrawShop creating the slots in stand
      // order.
      if (!isShop && window == ShopWindows.TelescopicLadders)
      {
        for (int i = 0; i < shopContents[0].transform.childCount; i++)
        {
          if (StandsDir.GetChildren().IndexOf(AirplaneManager.Instance.currentAirplane.stand.transform) == i)
            shopContents [0].transform.GetChild (i).gameObject.SetActive (true);
          else
            shopContents [0].transform.GetChild (i).gameObject.SetActive (false);
        }
      }
    }

    void StartShop(bool isShop, ShopWindows window)
    {
      // isShop must be set before SetWindow reads it. In full-shop mode every telescopic slot is
      // re-enabled, undoing the filtering from an earlier stage view.
      this.isShop = isShop;
      if (isShop)
      {
        for (int i = 0; i < shopContents[0].transform.childCount; i++)
          shopContents [0].transform.GetChild (i).gameObject.SetActive (true);
      }
      ShopWindow.SetActive(true);
      // Bookmarks appear only in the full shop, so the player cannot switch panels during a
      // loading stage.
      Bookmarks.SetActive (isShop);
      SetWindow (window);
    }

    public void GetReward()
    {
      // Goes through the money setter, so the labels update, but the new amount is not saved.
      money += shopParams.RewardMoney;
    }
  }
}
