using UnityEngine;
using UnityEngine.UI;
namespace AirportTycoon
{


    /// <summary>
    /// Класс предсталвения класса Контракта, предсталвение для меню контрактов
    /// </summary>

    public class ContractView : MonoBehaviour
    {
        public Text airlines;//Авиакомпания
        public Text codename;//Код авиакомпании
        public Text starsLevel;//Минимальных звзд уровень
        public GameObject starOn;//Звезда включена
        public GameObject starOff;//Звезда выключена
        public Contract contract;//Контракт
        public GameObject NotCurrent;//Контракт не текущий если включен

        public Text planesLeftText;//Осталось самолетов текст
        public Image planesLeftProgress;//Осталось самолетов прогресс бар

        public void Click()
        {
            ContractManager.Instance.SetCurrentContract(contract);
        }//Выбор Контракта

        private void Update()
        {
            // Compared by reference, so the overlay is hidden only for the exact contract instance
            // held by ContractManager.
            NotCurrent.SetActive(ContractManager.Instance.currentContract != contract);
            planesLeftText.text = "PLANES LEFT: " + (contract.airplaneCount - contract.arrivedCount).ToString();
            // Cast to float avoids integer division, which would give 0 or 1. For example, 3
            // arrived of 12 gives a fill of 0.25. An airplaneCount of zero gives NaN or infinity.
            planesLeftProgress.fillAmount = (float)contract.arrivedCount / contract.airplaneCount;
        }//Обновление 
    }


}
