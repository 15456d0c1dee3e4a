/*
 * Sets the Analytics singleton's current menu, either at once or one frame later through a
 * coroutine. The integer overloads cast their argument to the Menu enum.
 */
using UnityEngine;
using System.Collections;
using AnalyticsPack;

public class AnalyticsWindow : MonoBehaviour
{
    private static void _ApplyWindow(int target)
    {
        MonoSingleton<Analytics>.Instance.CurrentMenu = (Menu)target;
    }

    public void ApplyWindowDelayed(int target)
    {
        StartCoroutine(_ApplyWindowDelayed(target));
    }
    IEnumerator _ApplyWindowDelayed(int target)
    {
        // This waits one frame before applying, so the change lands after the rest of this frame's
        // work.
        yield return null;
        _ApplyWindow(target);
    }

    public void ApplyWindowDelayed(Menu target)
    {
        StartCoroutine(_ApplyWindowDelayed(target));
    }
    IEnumerator _ApplyWindowDelayed(Menu target)
    {
        yield return null;
        ApplyWindow(target);
    }

    public static void ApplyWindow(Menu target)
    {
        MonoSingleton<Analytics>.Instance.CurrentMenu = target;
    }
    
    public void ApplyWindow(int target)
    {
        _ApplyWindow(target);
    }
}
