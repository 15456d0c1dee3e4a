// Stand-in for the ads plug-in's Adverts: the static OnClearPrefs event that MainMenu listens
// to. The host raises it through ClearPrefs().
using System;

public static class Adverts
{
    public static event Action OnClearPrefs;

    /// <summary>Raises OnClearPrefs.</summary>
    public static void ClearPrefs()
    {
        var handler = OnClearPrefs;
        if (handler != null) handler();
    }
}
