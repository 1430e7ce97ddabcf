/*
 * Lists the license conditions the application can be in.
 */
namespace iTunesCleanup
{
    public enum LicenseState
    {
        InvalidLicense,
        TrialPeriod,
        TrialOver,
        Purchased,
        ExpiredLicense
    }
}
