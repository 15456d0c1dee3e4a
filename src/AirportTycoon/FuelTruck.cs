using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
namespace AirportTycoon
{

    /// <summary>
    /// Класс заправщика, реализует перемещения к талику, с последующей заправкой самолета
    /// </summary>
    public class FuelTruck : Auto
    {
        public UnityEngine.Canvas canvas;//Холст полосы заполнения верхней части заправщика
        public Slider progress;//Полоска заполнени верхней части заправщика
        public Image FuelIcon;//Фигурка заливки топлива в верхнюю часть заправщика
        RectTransform FuelIconRect;//Положение фигурки заливки топлива в верхнюю часть заправщика
        [HideInInspector]
        public float Fuel = -5;//Количество топлива в заправщике

        public bool isFueling;//true - Заправщик заливает топливо, false - заправщик выливает топливо

        float t = 0;
        private void Awake()
        {
            // Set in Awake so a new truck starts out refilling at its base. RestoreStrings may
            // overwrite this later.
            isFueling = true;
        }

        void Start()
        {
            AutoStart();//Запуск

            if(Fuel < 0)
            {
                // Level starts at 1, so Level - 1 indexes the shop arrays. A Level of 0 or one
                // above the array length throws.
                Fuel = Shop.Instance.shopParams.CapacityRefuelers[Level - 1];
            }

            FuelIconRect = FuelIcon.GetComponent<RectTransform>();

        }

        void Update()
        {
            // Keeps the refuel toggle of the selected aircraft in sync with its refueled flag
            // every frame.
            if (airplane == AirplaneManager.Instance.currentAirplane && airplane != null)
            {
                AirplaneManager.Instance.refueled.SetOn(airplane.refueled);
                AirplaneManager.Instance.refueled.SetInteractable(true);
            }

            // Billboard: faces the canvas away from the camera's forward direction so the progress
            // bar stays readable.
            canvas.gameObject.transform.LookAt(canvas.gameObject.transform.position - Camera.main.transform.forward);//Поворот холста к камере

            AutoUpdate();//Основная часть обновления Auto

            if (isFueling)//Если заполняем топливо
            {               
                // t cycles from 0 to 1 each second and drives the fill icon's rise and growth
                // animation.
                t += Time.deltaTime;
                if (t > 1)//Фигурка заливки топлива в верхнюю часть заправщика анимация передвижения
                {
                    t = 0;
                }
                FuelIcon.gameObject.SetActive(true);
                FuelIconRect.localPosition = new Vector3(0, Mathf.Lerp(-20, 50, t), 0);
                FuelIconRect.localScale = Vector3.one * Mathf.Lerp(1, 5, t);
                Fuel += Shop.Instance.shopParams.RefuelersLoadingSpeeds[Level - 1] * Time.deltaTime;//Заполняем топливо
                // Clamps to capacity. The icon hides at full, but the next frame shows it again
                // while isFueling stays true.
                if (Fuel >= Shop.Instance.shopParams.CapacityRefuelers[Level - 1])//Если Топливо заполнено
                {
                    FuelIcon.gameObject.SetActive(false);
                    Fuel = Shop.Instance.shopParams.CapacityRefuelers[Level - 1];//Топливо равно максимальному запасу                   
                }              
                ParamUpdate();
            }

            else //Если не заполняем топливо
            {
                FuelIcon.gameObject.SetActive(false);                
                if (isUploading)//Если заливаем самолет
                {
                    // The truck is only sent when it holds what the plane needs (ShopSlot), and
                    // the last frame's surplus goes back to the truck.
                    airplane.fuel += Shop.Instance.shopParams.RefuelersUploadingSpeeds[Level - 1] * Time.deltaTime;//Заливаем самолет
                    Fuel -= Shop.Instance.shopParams.RefuelersUploadingSpeeds[Level - 1] * Time.deltaTime;//Вычитаем топливо у заправщика
                    // Stops at fuelMax, then finishes service, which sends the truck back to base.
                    if (airplane.fuel >= airplane.fuelMax)//Обработка когда полностью залили самолет
                    {
                        Fuel += airplane.fuel - airplane.fuelMax;
                        airplane.fuel = airplane.fuelMax;
                        isUploading = false;
                        OnUploadingEnd();
                    }
                    ParamUpdate();
                    if (airplane == AirplaneManager.Instance.currentAirplane)
                    {
                        // Blocks the toggle while fuel is flowing, so the player can't change it
                        // mid-transfer.
                        AirplaneManager.Instance.refueled.SetInteractable(false);
                    }
                }
            }
        }

        /// <summary>
        /// Действия когда начинаем обслуживание
        /// </summary>
        /// <param name="airplane"> Самолет </param>
        protected override void StartServiced(Airplane airplane)
        {
            base.StartServiced(airplane);
            airplane.myView.GetComponent<AirplaneView>().isFuelService = true;
        }

        /// <summary>
        /// Действия когда заканчиваем обслуживание
        /// </summary>
        /// <param name="airplane"> Самолет </param>
        protected override void EndServiced(Airplane airplane)
        {
            base.EndServiced(airplane);
            airplane.myView.GetComponent<AirplaneView>().isFuelService = false;
        }

        /// <summary>
        /// Логика на случай если вызвали заправщик когда он занат
        /// </summary>
        protected override void Moving()
        {
            base.Moving();

            // Locks the toggle only while driving to an aircraft, not while returning to base.
            if (airplane == AirplaneManager.Instance.currentAirplane && !isMoveToBase)
            {
                AirplaneManager.Instance.refueled.SetInteractable(false);
            }

            // Any movement stops refilling. It resumes only when EndPath reaches the base.
            isFueling = false;
        }

        protected override void MoveToTarget()
        {
            base.MoveToTarget();
            // Drive speed is scaled by this truck level's refueler speed multiplier.
            agent.speed = BaseSpeed * Shop.Instance.shopParams.SpeedRefuelers[Level - 1];
        }//Мод Скорости передвижения навмеха агента

        /// <summary>
        /// Действия когда заправщик закончил заливку самолета
        /// </summary>
        private void OnUploadingEnd()
        {
            airplane.refueled = true;
            if (airplane == AirplaneManager.Instance.currentAirplane && airplane != null)
            {
                AirplaneManager.Instance.refueled.SetOn(airplane.refueled);
                AirplaneManager.Instance.refueled.SetInteractable(true);
            }
            ParamUpdate();
            MoveToBase();
        }

        //Смена обстановки
        protected override void SetTarget()
        {
            base.SetTarget();
            isUploading = false;
            isFueling = false;
            Target = airplane.FuelPoint;
            // This uses the SpeedAutoLadders table, not SpeedRefuelers. MoveToTarget and
            // MoveToBase set the speed again.
            agent.speed = BaseSpeed * Shop.Instance.shopParams.SpeedAutoLadders[Level - 1];
            FindNewPath(Target.transform.position);//Строим путь до точки заправки
        }


        protected override void MoveToBase()
        {
            base.MoveToBase();
            agent.speed = BaseSpeed * Shop.Instance.shopParams.SpeedRefuelers[Level - 1];
        }//Мод Скорости передвижения навмеха агента






        protected override void EndPath()
        { //Смена обстановки
            base.EndPath();
            // Arriving at the aircraft starts the transfer. Arriving at base resumes refilling and
            // turns the truck to match the Target's rotation.
            if (!isMoveToBase)//Если еще не на базе
            {
                isFueling = false;
                StartUploading();
            }
            else
            {
                isFueling = true;
                isMoveToBase = false;
                iTween.RotateTo(gameObject, Target.transform.eulerAngles, 1);
            }
            // Cleared after use because the base branch still reads Target for the rotation.
            Target = null;
        }
        //Обновление параметров
        protected override void ParamUpdate()
        {
            base.ParamUpdate();
            // Fill fraction of capacity, for example 30 of 120 shows 0.25.
            progress.value = Fuel / Shop.Instance.shopParams.CapacityRefuelers[Level - 1];
        }

        /// <summary>
        /// Массив строк содержащих текущее состояние полей заправщика
        /// </summary>
        protected override string[] PreservedStrings()
        {
            string[] baseString = base.PreservedStrings();
            // Two extra slots hold Fuel and isFueling at fixed indexes 11 and 12. This assumes the
            // base returns exactly 11 strings. Any other length misplaces or overflows them.
            string[] str = new string[baseString.Length + 2];

            for (int i = 0; i < baseString.Length; i++)
            {
                str[i] = baseString[i];
            }

            str[11] = SampleCoder.Convert.FloatToString(Fuel);
            str[12] = SampleCoder.Convert.BoolToString(isFueling);

            return str;
        }

        /// <summary>
        /// Массивы со ссылками на управляемые объекты, способные сохранить свое состояние
        /// </summary>
        protected override List<PreservableObject>[] PreservedSubjects()
        {
            return null;
        }

        /// <summary>
        /// Функция задания текущего состояния полей заправщика из массива строк
        /// </summary>
        /// <param name="stored"> Массив строк содержащий состояние полей заправщика </param>
        protected override void RestoreStrings(string[] stored)
        {
            // AutoStart runs before the base restore so that restored fields are not reset by the
            // startup logic afterward.
            AutoStart();
            base.RestoreStrings(stored);
            // Loading Fuel here sets it to zero or more, which keeps Start from refilling the
            // truck to capacity.
            Fuel = SampleCoder.Convert.StringToFloat(stored[11]);
            isFueling = SampleCoder.Convert.StringToBool(stored[12]);
        }

        /// <summary>
        /// Массив, содержащий набор номеров сохраняемых объектов для каждого списка
        /// </summary>
        protected override void RestoreSubjects(List<int>[] records)
        {
            //Нет подчиненных
        }
    }
}
