using System;
using System.Collections.Generic;
using UnityEngine;
using AirportTycoon;

/// <summary>
/// Менеджер сохранений
/// </summary>
public class SampleSaveManager : MonoBehaviour 
{
    private static SampleSaveManager _instance;
    private static int privateRecordIndex = 0;

    /// <summary>
    /// Объекты для сохранения
    /// </summary>
	[SerializeField] private List<PreservableObject> objectsToSave;

    /// <summary>
    /// Префикс для записей
    /// </summary>
    private const string keyRecordsPrefix = "_KeyRecord_";

    /// <summary>
    /// Префикс для сохранения
    /// </summary>
	private const string prefsPrefix = "_SaveData_";
    
	public GameObject saveWindow;

    /// <summary>
    /// Функция для записи
    /// 1. Индекс записи
    /// 2. Строка с объектом
    /// </summary>
	private static Action<int, SampleCoder.Code> io;

	public float saveTime = 3;

    /// <summary>
    /// Интерфейс менеджера сохранений
    /// </summary>
    public static SampleSaveManager Instance
    {
        get
        {
			if(_instance == null)
			{
				_instance = FindObjectOfType<SampleSaveManager>();
			}
            return _instance;
        }
    }

	public static int RecordIndex
	{
		get
		{
			// Post-increment means each read hands out the next index, starting at 0. Three reads
			// give 0, 1 and 2. SaveAll resets it to 0.
			return privateRecordIndex++;
		}
	}

    private void Start() 
	{
		// Saved progress is applied as soon as the scene starts.
		LoadAll();
	}

	private void Update()
	{
		// Unscaled time keeps the countdown running even when Time.timeScale is 0.
		saveTime -= Time.unscaledDeltaTime;

		if(saveTime <= 0)
		{
			saveWindow.SetActive(false);
		}
		else
		{
			saveWindow.SetActive(true);
		}
	}

	/// <summary>
	/// Очистить все сохраненные данные
	/// </summary>
	public void ClearAll()
	{
		/*Удаляем значения сохраненных данных*/
		int curPrefIndex = 0;
		// Deletion stops at the first missing index, so keys after a gap are left in place.
		while (PlayerPrefs.HasKey(prefsPrefix + curPrefIndex)) 
		{
			PlayerPrefs.DeleteKey(prefsPrefix + curPrefIndex);
			curPrefIndex++;
		}
		
		/*Удаляем ключи, в соответствии с которыми было сохранение*/
		int curRecordIndex = 0;
		while (PlayerPrefs.HasKey(keyRecordsPrefix + curRecordIndex)) 
		{
			PlayerPrefs.DeleteKey(keyRecordsPrefix + curRecordIndex);
			curRecordIndex++;
		}
		
	}

    /// <summary>
    /// Сохранить все указанные объекты
    /// </summary>
    public void SaveAll()
    {
		// Shows the save window for 3 seconds.
		saveTime = 3f;
		// Time and money are saved before the null check, so they persist even without
		// objectsToSave.
		TimeKeeper.Instance.SaveTime();
		Shop.Instance.SaveMoney();
        if (objectsToSave == null)
        {
			Debug.Log("<color=red>Не указаны объекты для сохранения!</color>");
            return;
        }

        /*Очищаем прошлое сохранение*/
        int curPrefIndex = 0;
        while (PlayerPrefs.HasKey(prefsPrefix + curPrefIndex))
        {
            PlayerPrefs.DeleteKey(prefsPrefix + curPrefIndex);
            curPrefIndex++;
        }

        int curRecordIndex = 0;
        while (PlayerPrefs.HasKey(keyRecordsPrefix + curRecordIndex))
        {
            PlayerPrefs.DeleteKey(keyRecordsPrefix + curRecordIndex);
            curRecordIndex++;
        }

        /*Сбрасываем индекс записи*/
        privateRecordIndex = 0;

        /*Массив с индексами записи данных*/
        List<int> keyRecord = new List<int>();

        /*Записываем данные с помощью шаблонов объектов*/
        for (int i = 0; i < objectsToSave.Count; i++)
        {
            PreservableObject curObject = objectsToSave[i];

            if (curObject != null)
            {
                /*Добавляем в запись*/
                keyRecord.Add(curObject.Write((prefsIndex, prefsValue) => PlayerPrefs.SetString(prefsPrefix + prefsIndex, (string)prefsValue)));
            }
        }

        /*Записываем массив записанных данных для активных объектов*/
        for (int i = 0; i < keyRecord.Count; i++)
        {
            // Entry i belongs to the i-th non-null object in objectsToSave.
            PlayerPrefs.SetInt(keyRecordsPrefix + i, keyRecord[i]);
        }

    }

    /// <summary>
    /// Загрузить все указанные объекты
    /// </summary>
    public void LoadAll()
    {
		TimeKeeper.Instance.LoadTime();
		Shop.Instance.LoadMoney();
        if (objectsToSave == null)
        {
			Debug.Log("<color=red>Не указаны объекты для сохранения!</color>");
            return;
        }

		// Without entry 0 there is no save, and the objects keep their current state.
		if(!PlayerPrefs.HasKey(keyRecordsPrefix + 0))
		{
			return;
		}

        int curIndex = 0;

        /*Загружаем данные активных объектов*/
        for (int i = 0; i < objectsToSave.Count; i++)
        {
            PreservableObject curObject = objectsToSave[i];

            if (curObject != null)
            {
                /*Читаем запись*/
                int curRecordIndex = PlayerPrefs.GetInt(keyRecordsPrefix + curIndex);
                //Записываем в объект
                curObject.TemplateRead(new SampleCoder.Code(PlayerPrefs.GetString(prefsPrefix + curRecordIndex)));

                // This advances only for non-null objects, mirroring SaveAll. The list order and
                // its nulls must match between saving and loading, or records reach the wrong
                // objects.
                curIndex++;
            }
        }
    }

    /// <summary>
    /// Загрузить данные по индексу записи и объекту
    /// </summary>
    public static void LoadSubject(int index, PreservableObject subject)
    {
        // index is a raw record index, not a position in objectsToSave.
        subject.TemplateRead(new SampleCoder.Code(PlayerPrefs.GetString(prefsPrefix + index)));
    }
}
