using System.Collections.Generic;
using System.Linq;
using UnityEngine;


namespace AirportTycoon
{


    /// <summary>
    /// Класс для управления страницей предметов или страницей мостика
    /// -> забодь предметов
    /// -> спавн
    /// </summary>
    public class ItemManager : PreservableObject
    {

        [HideInInspector]
        public List<AirplaneItem> allItems = new List<AirplaneItem>();//Список всех предметов на странице
        public GameObject[] ItemPrefabs;//Массив префабов

        public int MaxItem = 5;//Максимальное количество предметов
        public int Number;

        /// <summary>
        /// Функция спавна на старте
        /// </summary>
        void Start()
        {

            // Spawns one random prefab for each bought slot, at that slot's back point.
            for (int i = 0; i < MaxItem; i++)
            {
                if (Shop.Instance.isBuy(Number, i))
                {
                    NewItem();
                }

            }
        }

        /// <summary>
        /// Функция обновления
        /// </summary>
        void Update()
        {
        }

        /// <summary>
        /// Функция повышения уровня предмета
        /// </summary>
        public void LevelUp(int Number)
        {
            allItems[Number].Level++;
        }

  

        /// <summary>
        /// НОвый предмет по номеру
        /// </summary>
        /// <param name="NumberGangway">Номер предмета</param>
        /// <returns></returns>
        public AirplaneItem NewItemByNumber(int NumberGangway)
        {
            // The slot is the first bought one that has no item yet; allItems is indexed by slot,
            // with null at the slots not bought.
            int index = 0;
            while (index < MaxItem && (index < allItems.Count && allItems[index] != null || !Shop.Instance.isBuy(Number, index)))
                index++;
            //1) Проверяем можем ли создать предмет
            if (index < MaxItem)
            {
                // This slot selects both the child back point and the level lookup, so a child
                // transform must exist for each slot up to MaxItem.

                //3) Берем трансформ бэка у нужного порядкового индекса
                Transform backPoint = this.transform.GetChild(index);

                //4) Создаем объект и все что с ним связанно
                GameObject newGangway = Instantiate(ItemPrefabs[NumberGangway],
                    backPoint.position, ItemPrefabs[NumberGangway].transform.rotation);

                Auto auto = newGangway.GetComponent<Auto>();
                auto.BackPoint = backPoint;
                // The level is read with this manager's Number, not the prefab index passed in.
                auto.Level = Shop.Instance.getItemLevel(Number,index);

                //Возвращаем созданное
                while (allItems.Count <= index)
                    allItems.Add(null);
                allItems[index] = auto;
                return auto;
            }
            // Returns null when all MaxItem slots are full.
            return null;
        }

        /// <summary>
        /// Новый рандомный предмет
        /// </summary>
        /// <returns></returns>
        public AirplaneItem NewItem()
        {
            // Unity's int Random.Range excludes the max, so every prefab index can be chosen.
            return NewItemByNumber(Random.Range(0, ItemPrefabs.Length));
        }


        protected override string[] PreservedStrings()
        {
            return null;
        }

        protected override void RestoreStrings(string[] stored)
        {

        }

        protected override List<PreservableObject>[] PreservedSubjects()
        {
            // One list of subjects, the bought items in slot order. RestoreSubjects relies on that
            // order.
            return new List<PreservableObject>[]{
                allItems.Where(w => w != null).Select(w => (PreservableObject)w).ToList()
        };
        }

        protected override void RestoreSubjects(List<int>[] records)
        {
            // Loads saved records into the items that already exist, in slot order. This requires
            // Start to have spawned at least as many items as were saved.
            List<AirplaneItem> bought = allItems.Where(w => w != null).ToList();
            for (int i = 0; i < records[0].Count; i++)
            {
                SampleSaveManager.LoadSubject(records[0][i], bought[i]);
            }
        }
    }

}
