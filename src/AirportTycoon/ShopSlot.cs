/*
 * Drives one card in the shop grid. DrawItem shows either a purchase offer (plus sprite and
 * per-slot price) or, for an owned item, its star level, next upgrade price and stat rows cloned
 * from a template row, all read from Shop.Instance.shopParams. Outside shop mode, Update sets each
 * frame whether the card's main button works, based on the current airplane, the loading stage and
 * whether the item is engaged. ButtonPress starts the current stage on the current airplane with
 * this slot's Number, and ButtonPressBuyUpdate buys or upgrades through Shop and then redraws.
 */
using UnityEngine;
using UnityEngine.UI;

namespace AirportTycoon
{
    public class ShopSlot : MonoBehaviour
    {

        public Image MainImage;
        public Transform Stars;
        /// <summary>
        /// Every label here gets the same price text at the end of DrawItem.
        /// </summary>
        public Text[] Prices;
        /// <summary>
        /// Cast to int into Item, which is passed to Shop as the category index.
        /// </summary>
        public Shop.ShopWindows window;

        [HideInInspector]
        public int Number;
        [HideInInspector]
        public int Item;

        public Text Max;
        public GameObject UpdateButton;
        public GameObject BuyButton;
        public Button MainButton;
        public Button buyButton;

        public GameObject fuelOff;
        public GameObject peopleOff;


        /// <summary>
        /// Cached by DrawItem for ButtonPressBuyUpdate; a window or level with no price branch
        /// leaves it unchanged.
        /// </summary>
        int price;

        /// <summary>
        /// Inactive template row; its parent also holds the generated stat rows that DrawItem
        /// rebuilds on each draw.
        /// </summary>
        public GameObject itemPrefab;

        void Start()
        {

        }

        void OnEnable()
        {
            // Redraws whenever the card is shown, so it reflects the Shop state at that moment.
            DrawItem();
        }

        public void DrawItem()
        {
            Item = (int)window;




            // The Update and Buy buttons are mutually exclusive, and stars appear only for owned
            // items.
            UpdateButton.SetActive(Shop.Instance.isBuy(Item, Number));
            BuyButton.SetActive(!Shop.Instance.isBuy(Item, Number));
            Stars.gameObject.SetActive(Shop.Instance.isBuy(Item, Number));
            if (!Shop.Instance.isBuy(Item, Number))
            {
                // Unbought: plus icon and this slot's purchase price; Terminal and Tower have no
                // purchase branch.
                MainImage.sprite = Shop.Instance.PlusSprite;
                if (window == Shop.ShopWindows.TelescopicLadders)
                {
                    price = Shop.Instance.shopParams.PricesTelescopicLadders[Number];
                }
                else if (window == Shop.ShopWindows.AutoLadders)
                {
                    price = Shop.Instance.shopParams.PricesAutoLadders[Number];
                }
                else if (window == Shop.ShopWindows.Refuelers)
                {
                    price = Shop.Instance.shopParams.PricesRefuelers[Number];
                }
                else if (window == Shop.ShopWindows.BuggageCarriers)
                {
                    price = Shop.Instance.shopParams.PricesBuggageCarriers[Number];
                }
            }
            else
            {
                // The level drives the stars and selects the entry in every per-level array, e.g.
                // level 2 reads index 2 of the upgrade prices and stats.
                int level = Shop.Instance.getItemLevel(Item, Number);
                SetLevel(level);
                GameObject[] children = new GameObject[itemPrefab.transform.parent.childCount];
                for (int i = 0; i < children.Length; i++)
                {
                    children[i] = itemPrefab.transform.parent.GetChild(i).gameObject;
                }

                // Only active children are destroyed, which clears the previous draw's rows while
                // keeping the inactive template; Destroy takes effect at the end of the frame.
                for (int i = 0; i < children.Length; i++)
                {
                    if (children[i].activeInHierarchy)
                        Destroy(children[i]);
                }


                if (window == Shop.ShopWindows.TelescopicLadders)
                {
                    MainImage.sprite = Shop.Instance.shopParams.TelescopicSprite;
                 // Below level 5 one row per stat is added and price becomes the upgrade cost; at
                 // level 5 no rows are built.
                 if (level<=4)
                    {
                        
                        GameObject row = Instantiate(itemPrefab, itemPrefab.transform.parent);
                        // The clone copies the template's inactive state, so it has to be switched
                        // on.
                        row.SetActive(true);
                        Text text = row.GetComponentInChildren<Text>();
                        Image image = row.GetComponentInChildren<Image>();

                        // The upgrade price is taken at the current level, the same index as the
                        // stat shown beside it.
                        price = Shop.Instance.shopParams.PricesUpdateTelescopicLadders[level];
                        float val = Shop.Instance.shopParams.TelescopicLaddersUploadingSpeeds[level];
                        image.sprite = Shop.Instance.shopParams.telescopicLaddersUploadingSpeedsImage;
                        text.text = val.ToString();
                    }

                }
                else if (window == Shop.ShopWindows.AutoLadders)
                {
                    // Auto ladders, refuelers and baggage carriers take the card sprite from the
                    // slot's managed item instead of a fixed sprite.
                    MainImage.sprite = Shop.Instance.shopParams.AutoLaddersManager.allItems[Number].sprite;
                   if (level<=4)
                    {
                        GameObject row = Instantiate(itemPrefab, itemPrefab.transform.parent);
                        row.SetActive(true);
                        Text text = row.GetComponentInChildren<Text>();
                        Image image = row.GetComponentInChildren<Image>();

                        float val = Shop.Instance.shopParams.SpeedAutoLadders[level];
                        image.sprite = Shop.Instance.shopParams.speedAutoLaddersImage;
                        text.text = val.ToString();

                        row = Instantiate(itemPrefab, itemPrefab.transform.parent);
                        row.SetActive(true);
                        text = row.GetComponentInChildren<Text>();
                        image = row.GetComponentInChildren<Image>();

                        // Rows appear in creation order: movement speed first, then uploading
                        // speed.
                        price = Shop.Instance.shopParams.PricesUpdateAutoLadders[level];
                        val = Shop.Instance.shopParams.AutoLaddersUploadingSpeeds[level];
                        image.sprite = Shop.Instance.shopParams.autoLaddersUploadingSpeedsImage;
                        text.text = val.ToString();
                    }

                }
                else if (window == Shop.ShopWindows.Refuelers)
                {
                    MainImage.sprite = Shop.Instance.shopParams.RefuelersManager.allItems[Number].sprite;
                    if (level <= 4)
                    {
                        GameObject row = Instantiate(itemPrefab, itemPrefab.transform.parent);
                        row.SetActive(true);
                        Text text = row.GetComponentInChildren<Text>();
                        Image image = row.GetComponentInChildren<Image>();

                        // Refuelers get three rows: capacity, loading speed, then speed.
                        float val = Shop.Instance.shopParams.CapacityRefuelers[level];
                        image.sprite = Shop.Instance.shopParams.capacityRefuelersImage;
                        text.text = val.ToString();

                       
                        row = Instantiate(itemPrefab, itemPrefab.transform.parent);
                        row.SetActive(true);
                        text = row.GetComponentInChildren<Text>();
                        image = row.GetComponentInChildren<Image>();

                        val = Shop.Instance.shopParams.RefuelersLoadingSpeeds[level];
                        image.sprite = Shop.Instance.shopParams.refuelersLoadingSpeedsImage;
                        text.text = val.ToString();

                        row = Instantiate(itemPrefab, itemPrefab.transform.parent);
                        row.SetActive(true);
                        text = row.GetComponentInChildren<Text>();
                        image = row.GetComponentInChildren<Image>();

                        price = Shop.Instance.shopParams.PricesUpdateRefuelers[level];
                        val = Shop.Instance.shopParams.SpeedRefuelers[level];
                        image.sprite = Shop.Instance.shopParams.speedRefuelersImage;
                        text.text = val.ToString();
                    }

                }
                else if (window == Shop.ShopWindows.BuggageCarriers)
                {
                    MainImage.sprite = Shop.Instance.shopParams.BuggageCarriersManager.allItems[Number].sprite;
                    if (level <= 4)
                    {
                        GameObject row = Instantiate(itemPrefab, itemPrefab.transform.parent);
                        row.SetActive(true);
                        Text text = row.GetComponentInChildren<Text>();
                        Image image = row.GetComponentInChildren<Image>();

                        price = Shop.Instance.shopParams.PricesUpdateBuggageCarriers[level];
                        float val = Shop.Instance.shopParams.SpeedBuggageCarriers[level];
                        image.sprite = Shop.Instance.shopParams.speedBuggageCarriersImage;
                        text.text = val.ToString();
                    }

                }
                else if (window == Shop.ShopWindows.Terminal)
                {
                    MainImage.sprite = Shop.Instance.shopParams.TerminalSprite;
                    if (level <= 4)
                    {
                        GameObject row = Instantiate(itemPrefab, itemPrefab.transform.parent);
                        row.SetActive(true);
                        Text text = row.GetComponentInChildren<Text>();
                        Image image = row.GetComponentInChildren<Image>();

                        // Terminal shows capacity first, then uploading speed.
                        float val = Shop.Instance.shopParams.CapacityTerminal[level];
                        image.sprite = Shop.Instance.shopParams.capacityTerminalImage;
                        text.text = val.ToString();
                        row = Instantiate(itemPrefab, itemPrefab.transform.parent);
                        row.SetActive(true);
                        text = row.GetComponentInChildren<Text>();
                        image = row.GetComponentInChildren<Image>();

                        price = Shop.Instance.shopParams.PricesUpdateTerminal[level];
                        val = Shop.Instance.shopParams.TerminalUploadingSpeeds[level];
                        image.sprite = Shop.Instance.shopParams.terminalUploadingSpeedsImage;
                        text.text = val.ToString();
                    }

                }
                else if (window == Shop.ShopWindows.Tower)
                {
                    MainImage.sprite = Shop.Instance.shopParams.TowerSprite;
                    if (level <= 4)
                    {
                        GameObject row = Instantiate(itemPrefab, itemPrefab.transform.parent);
                        row.SetActive(true);
                        Text text = row.GetComponentInChildren<Text>();
                        Image image = row.GetComponentInChildren<Image>();

                        // The Tower's single row shows the airplane speed for this level.
                        price = Shop.Instance.shopParams.PricesUpdateTower[level];
                        float val = Shop.Instance.shopParams.SpeedAirplane[level];
                        image.sprite = Shop.Instance.shopParams.speedAirplaneImage;
                        text.text = val.ToString();
                    }

                }


            }

            foreach (var item in Prices)
            {
                // Price is not recomputed at level 5, so the labels show whatever value price last
                // held.
                item.text = price.ToString();
            }
        }

        private void SetLevel(int level)
        {
            // Level 5 is the maximum: buying is disabled, both buttons are hidden and the Max
            // label is shown; lower levels rely on the button states DrawItem set just before.
            if(level == 5)
            {
                buyButton.interactable = false;
                UpdateButton.SetActive(false);
                BuyButton.SetActive(false);
                Max.gameObject.SetActive(true);
            }
            for (var i = 0; i < 5; i++)
            {
                // Fills the first level stars: level 3 fills stars 0 to 2 and empties stars 3 and
                // 4.
                SetStar(i, i + 1 <= level);
            }

        }

        private void SetStar(int i, bool has)
        {
            // Each of the first five children of Stars needs a second child, the fill mark toggled
            // here.
            var star = Stars.GetChild(i);
            star.GetChild(1).gameObject.SetActive(has);
        }

        void Update()
        {
            // In shop mode every card is clickable and both warning overlays are hidden; otherwise
            // only owned items are evaluated each frame.
            if (!Shop.Instance.isShop)
            {
                if (Shop.Instance.isBuy(Item, Number))
                {
                    if (window == Shop.ShopWindows.AutoLadders)
                    {
                        // With no current airplane the button and overlay keep their last state.
                        if (AirplaneManager.Instance.currentAirplane != null)
                        {
                            // Blocked, with the people overlay shown, when the terminal cannot
                            // reserve the current airplane during the UploadedPassengers stage.
                            if (!Terminal.Instance.CanReserved(AirplaneManager.Instance.currentAirplane) && Shop.Instance.currentStage == Shop.StagesOfLoading.UploadedPassengers)
                            {
                                MainButton.interactable = false;
                                peopleOff.SetActive(true);

                            }
                            else
                            {
                                // Otherwise an engaged ladder still keeps the button disabled.
                                MainButton.interactable = !Shop.Instance.shopParams.AutoLaddersManager.allItems[Number].engaged;
                                peopleOff.SetActive(false);
                            }
                        }
                    }
                    else if (window == Shop.ShopWindows.TelescopicLadders)
                    {
                        // Telescopic ladders are blocked as auto ladders are. The ladder stays
                        // bound to its stand's plane, so its engaged flag doesn't block it.
                        if(AirplaneManager.Instance.currentAirplane != null)
                        if (!Terminal.Instance.CanReserved(AirplaneManager.Instance.currentAirplane)  && Shop.Instance.currentStage == Shop.StagesOfLoading.UploadedPassengers)
                        {
                            MainButton.interactable = false;
                            peopleOff.SetActive(true);

                        }
                        else
                        {
                            // This else belongs to the inner if, so without a current airplane
                            // neither branch runs.
                            MainButton.interactable = true;
                            peopleOff.SetActive(false);
                        }
                        
                    }
                    else if (window == Shop.ShopWindows.Refuelers)
                    {
                        if (AirplaneManager.Instance.currentAirplane!=null)
                        {
                            float max = AirplaneManager.Instance.currentAirplane.fuelMax;
                            float fuel = AirplaneManager.Instance.currentAirplane.fuel;
                            // Blocked when the fuel still missing exceeds what this truck carries:
                            // fuelMax 100 and fuel 30 leave 70, so a truck with Fuel 50 is
                            // blocked, and one with Fuel 80 is usable unless engaged.
                            if(max - fuel> Shop.Instance.shopParams.RefuelersManager.allItems[Number].GetComponent<FuelTruck>().Fuel)
                            {
                                MainButton.interactable = false;
                                fuelOff.SetActive(true);
                            }
                            else
                            {
                                MainButton.interactable = !Shop.Instance.shopParams.RefuelersManager.allItems[Number].engaged;
                                fuelOff.SetActive(false);
                            }
                        }
                    }

                    else if (window == Shop.ShopWindows.BuggageCarriers)
                    {
                        // Baggage carriers need no airplane check; only the engaged flag matters.
                        // Update does not change Terminal and Tower cards.
                        MainButton.interactable = !Shop.Instance.shopParams.BuggageCarriersManager.allItems[Number].engaged;
                    }
                }
                
            }
            else
            {
                MainButton.interactable = true;
                peopleOff.SetActive(false);
                fuelOff.SetActive(false);
            }
        }

        public void ButtonPress()
        {
            SoundManager.Instance.Click();

            // In shop mode the press only plays the click.
            if (Shop.Instance.isShop)
            {
                

            }
            else
            {
                // Starts the current loading stage with this slot's Number as the chosen item; a
                // current airplane must exist.
                AirplaneManager.Instance.currentAirplane.StartStage(Shop.Instance.currentStage, Number);
            }

        }

        public void ButtonPressBuyUpdate()
        {
            SoundManager.Instance.Click();

            // Uses the price cached by the last DrawItem, then redraws so the buttons, stars,
            // stats and price match the new state.
            Shop.Instance.BuyItem(Item, Number, price);
            DrawItem();
        }
    }
}
