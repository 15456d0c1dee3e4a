// Stand-in for the ads plug-in's AdmobWizard: IsAdsEnabled() answers that ads are on, as for a
// player who has bought nothing. Nothing is shown; a test may set AdsEnabled itself.
public static class AdmobWizard
{
    /// <summary>True unless a test sets it otherwise.</summary>
    public static bool AdsEnabled = true;

    public static bool IsAdsEnabled()
    {
        return AdsEnabled;
    }
}
