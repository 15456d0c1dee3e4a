// Stand-in for the developer console plug-in: the static DevConsole.OnClearPrefs and
// DevConsole.OnAddMoney events that UIManager listens to. The host raises them from its typed
// console commands through ClearPrefs() and AddMoney(int).
using System;

public static class DevConsole
{
    public static event Action OnClearPrefs;
    public static event Action<int> OnAddMoney;

    /// <summary>Raises OnClearPrefs (the console's "clear prefs" command).</summary>
    public static void ClearPrefs()
    {
        var handler = OnClearPrefs;
        if (handler != null) handler();
    }

    /// <summary>Raises OnAddMoney with the amount (the console's "add money" command).</summary>
    public static void AddMoney(int amount)
    {
        var handler = OnAddMoney;
        if (handler != null) handler(amount);
    }
}
