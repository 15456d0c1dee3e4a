// Stand-in for the analytics plug-in's AnalyticsWizard component (global namespace): the events
// the scripts send. It sends nothing; each event is written to the log.
using UnityEngine;

public class AnalyticsWizard : MonoBehaviour
{
    static AnalyticsWizard instance;

    /// <summary>The AnalyticsWizard in the scene (the scripts then get its AnalyticsWindow), or null.</summary>
    public static AnalyticsWizard Instance
    {
        get
        {
            Object current = instance;
            if (current == null) instance = FindObjectOfType<AnalyticsWizard>();
            return instance;
        }
    }

    public void TapResume()
    {
        Debug.Log("Analytics: TapResume");
    }

    public void NoMoney()
    {
        Debug.Log("Analytics: NoMoney");
    }

    public void BuyItem(int item, int number)
    {
        Debug.Log("Analytics: BuyItem item " + item + " number " + number);
    }

    public void BuyUpgrade(int item, int number, float progress)
    {
        Debug.Log("Analytics: BuyUpgrade item " + item + " number " + number + " progress " + progress);
    }
}
