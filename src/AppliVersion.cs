/*
 * Reads the running Android app's version name through JNI. GetPackageInfo walks from the Unity
 * player's current activity to the application context, asks its package manager for this
 * package's info, and Get returns that object's versionName field.
 */
using UnityEngine;

public class AppliVersion {
	// アプリケーションバージョン取得
	public static string Get(){
		AndroidJavaObject packageInfo = GetPackageInfo();
		string versionName = packageInfo.Get<string>("versionName");

		return versionName;
	}

	static AndroidJavaObject GetPackageInfo(){
		AndroidJavaClass  activityClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject activity = activityClass.GetStatic<AndroidJavaObject>("currentActivity");
        AndroidJavaObject context = activity.Call<AndroidJavaObject>("getApplicationContext");
        AndroidJavaObject packageManager = context.Call<AndroidJavaObject>("getPackageManager");
        // GET_ACTIVITIES is read from PackageManager and passed as the flags argument; only
        // versionName is read from the returned info.
        AndroidJavaObject packageInfo = packageManager.Call<AndroidJavaObject>
                ("getPackageInfo", context.Call<string>("getPackageName"), packageManager.GetStatic<int>("GET_ACTIVITIES"));

		return packageInfo;
	}
}
