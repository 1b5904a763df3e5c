// Stands in for the Unity Ads library: UnityAdService imports this namespace and calls nothing from it.
// A namespace with no type is not seen from another assembly, so each holds one internal marker.
namespace UnityEngine.Advertisements
{
    internal static class Marker
    {
    }
}

// Stands in for the SD library: LeaderboardUIManager, MenuPage and SpinnerPrizePanel import it and call nothing from it.
namespace SD
{
    internal static class Marker
    {
    }
}
