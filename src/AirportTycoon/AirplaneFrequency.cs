using UnityEngine;

namespace AirportTycoon
{
    [System.Serializable]
    /// <summary>
    /// Класс Частота появления самолетов
    /// </summary>
    public class AirplaneFrequency
    {
        public float firstSpawn;//Время первого появления     

        public float A;//Коэфициент модификации функции
        public float B;//Коэфициент модификации функции

        /// <summary>
        /// Spawn frequency falls off as a power of elapsed time. With A=10, B=0.5 and time=4 the
        /// result is 5. At time 0 with a positive B it divides by zero.
        /// </summary>
        public float GetFrequency(float time)//Вычисление частоты появления
        {
            return A / Mathf.Pow(time, B);
        }
    }
}
