// Stands in for the billing SDK's AndroidHelper: the Java IAP manager object, here that of a Google Play build.
using UnityEngine;

public static class AndroidHelper
{
	const int GooglePlay = 32;

	public static AndroidJavaObject getIapManagerAndroidObject()
	{
		AndroidJavaObject.s_statics.TryAdd("platformCode", GooglePlay);
		return new AndroidJavaObject("IapManager");
	}
}
