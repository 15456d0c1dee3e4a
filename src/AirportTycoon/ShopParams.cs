/*
 * Serializable set of shop settings: starting and reward money, then for each equipment type its
 * purchase prices, upgrade prices, per-level stat values, the icons shown beside those stats, and
 * the managers or items that hold the bought objects.
 */
using UnityEngine;

namespace AirportTycoon
{
    [System.Serializable]
    public class ShopParams
    {
        [Header("Settings")]
        public int StartMoney;
        public int AmazonStartMoney;
        public int RewardMoney;

        [Header("Shop")]

        [Header("TelescopicLadders")]
        public Sprite TelescopicSprite;
        public int StartTelescopicLadders;
        /// <summary>
        /// Purchase price per slot, indexed by the slot's Number while that slot is not yet bought.
        /// </summary>
        public int[] PricesTelescopicLadders;
        /// <summary>
        /// Upgrade prices and the stat arrays below are indexed by the item's current level;
        /// ShopSlot reads them only at levels up to 4, so each needs at least five entries.
        /// </summary>
        public int[] PricesUpdateTelescopicLadders;
        public float[] TelescopicLaddersUploadingSpeeds;
        public Sprite telescopicLaddersUploadingSpeedsImage;

        [Header("AutoLadders")]
        public int StartAutoLadders;
        public int[] PricesAutoLadders;
        public int[] PricesUpdateAutoLadders;
        /// <summary>
        /// ShopSlot reads allItems[Number] for the slot's sprite and for its engaged flag.
        /// </summary>
        public ItemManager AutoLaddersManager;
        public float[] SpeedAutoLadders;
        public Sprite speedAutoLaddersImage;
        public float[] AutoLaddersUploadingSpeeds;
        public Sprite autoLaddersUploadingSpeedsImage;



        [Header("Refuelers")]
        public int StartRefuelers;
        public int[] PricesRefuelers;
        public int[] PricesUpdateRefuelers;
        public ItemManager RefuelersManager;

        /// <summary>
        /// Shown as a stat row only; the refuel check in ShopSlot uses the FuelTruck component's
        /// Fuel value instead.
        /// </summary>
        public float[] CapacityRefuelers;
        public Sprite capacityRefuelersImage;
        public float[] SpeedRefuelers;
        public Sprite speedRefuelersImage;
        public float[] RefuelersUploadingSpeeds;
        public float[] RefuelersLoadingSpeeds;
        public Sprite refuelersLoadingSpeedsImage;

        [Header("BaggageCarriers")]
        public int StartBuggageCarriers;
        public int[] PricesBuggageCarriers;
        public int[] PricesUpdateBuggageCarriers;
        public ItemManager BuggageCarriersManager;
        public float[] SpeedBuggageCarriers;
        public Sprite speedBuggageCarriersImage;
        public float[] BuggageCarriersUploadingSpeeds;

        [Header("Terminal")]
        public Sprite TerminalSprite;
        public int[] PricesUpdateTerminal;
        public AirplaneItem Terminal;
        public float[] CapacityTerminal;
        public Sprite capacityTerminalImage;
        public float[] TerminalUploadingSpeeds;
        public Sprite terminalUploadingSpeedsImage;

        [Header("Tower")]
        public Sprite TowerSprite;
        public int[] PricesUpdateTower;
        public AirplaneItem Tower;
        public float[] SpeedAirplane;
        public Sprite speedAirplaneImage;
    }
}
