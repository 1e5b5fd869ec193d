/*
 * Holds the game's popup message texts and the in-app purchase product ids for three stores, and
 * picks the id set for the store in use. Each Iapid_ property asks getPlatformCode for a
 * PlatFormType and returns that store's id, falling back to the iOS id for any value it does not
 * match. In the macOS or Windows editor getPlatformCode answers Google Play at once. Otherwise it
 * reads the static int platformCode from the Android IAP manager object and maps 33 to Amazon and
 * everything else to Google Play.
 */
using UnityEngine;

/// <summary>
/// app configuration setting
/// 内购配置文件，平台配置
/// </summary>
public class AppConfigs
{
	
    public const string Privacy_Url = "http://www.otherstudio.example/privacy-policy/";
    /// <summary>
    /// Fixed popup texts; being const, they can be used wherever a compile-time constant is
    /// required.
    /// </summary>
    public const string Video_NotAvailable = " Sorry! There is no video clip available.";
    public const string Net_NotAvailable = "Please connect to internet and try again!";
    public const string Net_NotAvailable2 = "Unlocking requires an internet connection yet it seems like you are not connected to the internet. Please check your settings or try again later.";
    public const string Coins_NotEnough = "Sorry, you don't have enough coins!Keep playing to earn more coins.";
	public const string GoMap_tips = "Are you sure you want to return to the map?";
    public const string SkipLevel_tips = "You have not used all of the tools! Are you sure you want to skip current level? ";
    public const string UnlockDayByVideo = "You didn't finish the previous level.Do you want to watch the video to unlock this level?";
    /// <summary>
    /// Product ids are static fields rather than const, so they can be reassigned at runtime; the
    /// Iapid_ properties read whatever value they hold at the moment of the call.
    /// </summary>
    public static string ios_full_version = "com.samplestudio.sparkleprincesscandy.unlockall";
    public static string ios_all_food = "com.samplestudio.sparkleprincesscandy.food";
    public static string ios_all_decoration = "com.samplestudio.sparkleprincesscandy.decorations";
    public static string ios_no_ads = "com.samplestudio.sparkleprincesscandy.noads";

    /// <summary>
    /// PurchaseController compares purchase callback ids to the Iapid_ values with ==, so a
    /// returned id unlocks content only if it equals one of these strings exactly, case included.
    /// </summary>
    public static string gp_full_version = "com.samplestudio.sparkle_princess_candy.unlockkall";
    public static string gp_all_food = "com.samplestudio.sparkle_princess_candy.food";
    public static string gp_all_decoration = "com.samplestudio.sparkle_princess_candy.decorations";
    public static string gp_no_ads = "com.samplestudio.sparkle_princess_candy.noads";

    public static string amazon_full_version = "com.samplestudio.sparkleprincess_candy.unlockall";
    public static string amazon_all_food = "com.samplestudio.sparkleprincess_candy.food";
    public static string amazon_all_decoration = "com.samplestudio.sparkleprincess_candy.decorations";
    public static string amazon_no_ads = "com.samplestudio.sparkleprincess_candy.noads";

    /// <summary>
    /// Calls getPlatformCode on every read, so on a device each access queries the Android object
    /// and writes a log line.
    /// </summary>
    public static string Iapid_food{
		get{
			PlatFormType platform = getPlatformCode ();
			if (platform == PlatFormType.Unity_IOS) {
				return ios_all_food;
			}else if(platform == PlatFormType.Unity_GOOGLEPLAY){
				return gp_all_food;
			}else if(platform == PlatFormType.Unity_AMAZON){
				return amazon_all_food;
			}
			return ios_all_food;
		}
	}
	public static string Iapid_decoration{
		get{
			PlatFormType platform = getPlatformCode ();
			if (platform == PlatFormType.Unity_IOS) {
				return ios_all_decoration;
			}else if(platform == PlatFormType.Unity_GOOGLEPLAY){
				return gp_all_decoration;
			}else if(platform == PlatFormType.Unity_AMAZON){
				return amazon_all_decoration;
			}
			return ios_all_decoration;
		}
	}
	public static string Iapid_ads{
		get{
			PlatFormType platform = getPlatformCode ();
			if (platform == PlatFormType.Unity_IOS) {
				return ios_no_ads;
			}else if(platform == PlatFormType.Unity_GOOGLEPLAY){
				return gp_no_ads;
			}else if(platform == PlatFormType.Unity_AMAZON){
				return amazon_no_ads;
			}
			return ios_no_ads;
		}
	}
	public static string Iapid_unlockall{
		get{
			PlatFormType platform = getPlatformCode ();
			if (platform == PlatFormType.Unity_IOS) {
				return ios_full_version;
			}else if(platform == PlatFormType.Unity_GOOGLEPLAY){
				return gp_full_version;
			}else if(platform == PlatFormType.Unity_AMAZON){
				return amazon_full_version;
			}
			return ios_full_version;
		}
	}

    /// <summary>
    /// The editor check comes first so that play mode never touches the Java side; editor runs
    /// therefore always use the Google Play ids.
    /// </summary>
    public static PlatFormType getPlatformCode() {
        if (Application.platform == RuntimePlatform.OSXEditor || Application.platform == RuntimePlatform.WindowsEditor) {
            return PlatFormType.Unity_GOOGLEPLAY;
        }

        // Reads a static int field named platformCode from the Java object that AndroidHelper
        // returns.
        int platformCode = AndroidHelper.getIapManagerAndroidObject().GetStatic<int>("platformCode");

		Debug.Log ("platformCode---------->" + platformCode);

        // Default for every code except 33: for example 32 yields Unity_GOOGLEPLAY, 33 yields
        // Unity_AMAZON, and any other number such as 40 also yields Unity_GOOGLEPLAY.
        PlatFormType type = PlatFormType.Unity_GOOGLEPLAY;

        switch (platformCode)
        {
            case 32:
                type = PlatFormType.Unity_GOOGLEPLAY;
                break;
            case 33:
                type = PlatFormType.Unity_AMAZON;
                break;
        }

        return type;
    }

    /// <summary>
    /// Nested in AppConfigs, so outside code refers to it as AppConfigs.PlatFormType.
    /// </summary>
    public enum PlatFormType
    {
        Unity_IOS,
        Unity_GOOGLEPLAY,
        Unity_AMAZON,
    }
}
