/*
 * Gives callers static entry points for analytics: game, purchase, gem, time, navigation,
 * page-view, error and referral events, plus a server report. Callers reach them by class name, as
 * the cart tabs do for navigation. The static fields hold a player ID, which defaults to
 * "unknown", and a last location, which starts at MenuPanel, and both are shared across every
 * call.
 */
using UnityEngine;

public class FlurryHandler : MonoBehaviour {

	/// <summary>
	/// A separate API key is set for each platform in the inspector.
	/// </summary>
	public string iosApiKey;
	public string androidApiKey;
	public static string playerID = "unknown";
	public static string lastLocation = "MenuPanel";
	private static bool ignoreNextNavigation = false;
	
	void Start () {
	}

	public static void TrackGameEvent(string context,string action,string message="n/a"){
	}

	public static void TrackMoneyEvent(string currency,string locale,string amount_paid,int itemID,string type,string subtype,string context="n/a"){
	}

	public static void TrackGemEvent(double amount,int itemID,string type, string subtype,int level,string context="n/a",double balance=-1){
	}

	public static void TrackTimeEvent(string location,double time){
	}

	public static void IgnoreNextNavigation(){
	}

	public static void TrackNavigationEvent(string button_pressed,string to_location){
	}

	public static void TrackPageView(string location, bool saveLocation = true){
	}

	public static void TrackErrorMessage(string error){
	}
	
	public static void TrackReferralStoreOpen(){
	}

	public static void ReportToServer(){
	}
	
}
