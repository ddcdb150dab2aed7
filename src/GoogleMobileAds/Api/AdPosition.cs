/*
 * Top or Bottom placement value that CreateBannerView accepts for banners.
 */
namespace GoogleMobileAds.Api
{
    public enum AdPosition
    {
        Top,
        Bottom
    }
}
