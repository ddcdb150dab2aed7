// Stand-in for the ad plug-in's AdSize and AdRequest (GoogleMobileAds.Api): the ad service is not rebuilt.
namespace GoogleMobileAds.Api
{
	public class AdSize
	{
	}

	public class AdRequest
	{
	}
}
