using UnityEngine;
using UnityEngine.UI;
namespace AirportTycoon
{

    /// <summary>
    /// Plain serializable holder of UI references for the current contract panel. It has no logic,
    /// and all fields are wired in the inspector.
    /// </summary>
    [System.Serializable]
    /// <summary>
    /// Класс кнтракта 
    /// </summary>
    public class CurentContractView
    {
        public Text airline;//Авиакомпания
        public Text codename;//Код авиакомпании
        public Text passengerBonus;//Бонус за гигиену
        public Text baggageBonus;//Бонус за перегон багажа
        public Text bonusTime;//Бонус за время
        public Text bonusMoney;//Бонус за деньги
        public Text timeOfDay;//Врямя суток

        public Text starsLevel;//Минимальных звзд уровень
        public Text terminalLevel;//Минимальных Терминала уровнеь
        public Text towerLevel;//Минимальных Башни уровень 

        /// <summary>
        /// Shows the price the player pays to decline the contract.
        /// </summary>
        public Text declinePrice;//Цена отказа

        /// <summary>
        /// Each requirement has an On and an Off object, so which one is active shows whether the
        /// requirement is met.
        /// </summary>
        public GameObject starsLevelOn;//Звезда включена
        public GameObject starsLevelOff;//Звезда выключена
        public GameObject terminalLevelOn;//Уровень терминала включина
        public GameObject terminalLevelOff;//Уровень терминала выключена
        public GameObject towerLevelOn;//Уровень Башни включина
        public GameObject towerLevelOff;//Уровень Башни выключена
        public GameObject acceptButton;//Кнопка принятия
        public GameObject declineButton;//Кнопка отказа
        public GameObject declineWindow;//Окошко с отказом
    }

}
