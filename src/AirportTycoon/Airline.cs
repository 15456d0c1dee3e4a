using UnityEngine;

namespace AirportTycoon
{
    /// <summary>
    /// Serializable so a list of airlines with their name and paint colors can be edited in the
    /// inspector.
    /// </summary>
    [System.Serializable]
    /// <summary>
    /// Класс авиакомпании
    /// </summary>
    public class Airline
    {
        public string name;//Имя авиакомпании
        /// <summary>
        /// Aircraft of this airline can only be painted with colors from this array. An empty array
        /// leaves no color to choose.
        /// </summary>
        public Color[] colors;//Набор цветов которыми можно красить самолеты авиакомпании
    }
}
