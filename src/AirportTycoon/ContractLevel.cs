using UnityEngine;

namespace AirportTycoon
{
    /// <summary>
    /// Many fields are Vector2, which likely hold a min/max range per contract, but the shown code
    /// never reads them, so treat that as unconfirmed. The level fields are minimum requirements.
    /// </summary>
    [System.Serializable]
    /// <summary>
    /// Класс уровнея контракта
    /// </summary>
    public class ContractLevel
    {        
        public int[] airplaneTypes;//Типы самолетов на контракте
        public TimeOfDay[] timeOfDay;//Время  на контракте
        public Vector2 peopleArriving;//Пассажиров всего
        public Vector2 baggageArriving; //Багажа всего
        public Vector2 fuelArriving; //Сколько надо заправить самолетов
        public Vector2 bonusTime; //Бонус за время
        public Vector2 bonusMoney;//Бонус за деньги
        public Vector2 passengerBonus; //Бонус за гигиену
        public Vector2 fine; //Штраф

        public int starsLevel;//Какой минимум звездный уровень
        public int terminalLevel;//Какой минимум уровень Терминала
        public int towerLevel;//Какой минимум уровень Башни

        public Vector2 airplaneCount;//Количество самолетов на контракте
    }
}
