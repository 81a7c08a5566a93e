/*
 * On press-down, logs a referral store open and launches an Android activity through JNI, starting
 * it from Unity's current activity.
 */
using UnityEngine;

public class ReferralStoreButton : MonoBehaviour
{
	[SerializeField] string panelAfter;
	public void OnPress(bool isDown)
	{
		if(!isDown)
		{
			return;
		}
		FlurryHandler.TrackReferralStoreOpen();
		COpenDMNReferralStore();
	}
	
	public static void COpenDMNReferralStore()
	{
		using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
		{
		    AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
		    AndroidJavaObject intent = new AndroidJavaObject("android.content.Intent", new object[2] {
		        jo, new AndroidJavaClass("com.mobilenetwork.referralstore.DMNReferralStoreActivity")}
		    );
		    // Android's clear-top flag, so an existing instance of the activity is brought forward
		    // and the activities above it are closed.
		    int FLAG_ACTIVITY_CLEAR_TOP = 0x04000000;
		    intent.Call<AndroidJavaObject>("addFlags", FLAG_ACTIVITY_CLEAR_TOP);
		 
		    // Passes the calling activity's class name to the new activity as an extra.
		    intent.Call<AndroidJavaObject>("putExtra",
		        "unityplayer.Activity",
		        jo.Call<AndroidJavaObject>("getClass").Call<string>("getName"));
		 
		    jo.Call("startActivity", intent);
		 
		    // handle exceptions
		    if (AndroidJNI.ExceptionOccurred() != System.IntPtr.Zero)
		    {
		        Debug.LogError("Exception occurred while attempting to start DownloaderActivity - is the AndroidManifest.xml incorrect?");
		        AndroidJNI.ExceptionDescribe();
		        AndroidJNI.ExceptionClear();
		    }
		}
	}
}
