/*
 * Implements INativePlugin on Android by calling static methods of a Java plugin class, passing
 * the current Unity activity as the first argument. Both the plugin instance and the activity are
 * fetched through JNI and cached in static fields shared by all instances. When the plugin
 * instance cannot be obtained, each method returns a fixed value or a Unity-provided one instead
 * of calling Java.
 */
using eltero.core;
using UnityEngine;

public class NativePluginAndroid : INativePlugin
{
    /// <summary>
    /// Cached Java plugin singleton. While the lookup keeps returning null, nothing is cached and
    /// every access repeats the lookup.
    /// </summary>
    private static AndroidJavaObject _nativePluginObject;
    private static AndroidJavaObject _UnityPlayer;

    private static AndroidJavaObject NativePluginObject
    {
        get
        {
            if (_nativePluginObject == null)
            {
                var javaClass = new AndroidJavaClass("com.solrerio.NativePlugin");
                _nativePluginObject = javaClass.GetStatic<AndroidJavaObject>("Instance");
                // A null static field means the plugin isn't available; because nothing is cached,
                // this error is logged again on each access.
                if (_nativePluginObject == null)
                {
                    GameDebug.LogError("Fail to Get com.solrerio.NativePlugin");
                    return null;
                }
            }
            return _nativePluginObject;
        }
    }

    private static AndroidJavaObject UnityPlayer
    {
        get
        {
            if (_UnityPlayer == null)
            {
                var UnityPlayerClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
                // The activity is looked up once, cached, and then passed as the first argument to
                // every plugin call.
                _UnityPlayer = UnityPlayerClass.GetStatic<AndroidJavaObject>("currentActivity");
            }
            return _UnityPlayer;
        }
    }

    /// <summary>
    /// 取得設備的唯一ID
    /// </summary>
    /// <returns></returns>
    public string GetDeviceId()
    {
        // Reading NativePluginObject here may run the lazy lookup, and the call that follows
        // reuses the now-cached object.
        if (NativePluginObject != null)
            return NativePluginObject.CallStatic<string>("GetDeviceID", UnityPlayer);
        else
            return SystemInfo.deviceUniqueIdentifier;
    }

    /// <summary>
    /// 取得設備的等級
    /// </summary>
    /// <returns></returns>
    public int GetDeviceLevel()
    {
        // Without the plugin the level is fixed at Medium.
        if (NativePluginObject != null)
            return NativePluginObject.CallStatic<int>("GetDeviceLevel", UnityPlayer);
        else
            return (int)DeviceProfile.Medium;
    }

    /// <summary>
    /// 取得AndroidManifest.mata-data對應的值
    /// </summary>
    /// <param name="key"></param>
    /// <returns></returns>
    public string GetApplicationMetaDataValue(string key)
    {
        // Without the plugin, the fixed string ANDROID_NULL is returned whatever key was asked
        // for.
        if (NativePluginObject != null)
            return NativePluginObject.CallStatic<string>("GetApplicationMetaDataValue", UnityPlayer, key);
        else
            return "ANDROID_NULL";
    }

    /// <summary>
    /// 取得網路連線狀態
    /// <para>0：無任何網路連線</para>
    /// <para>1：Wifi連線中</para>
    /// <para>2：2G網路連線中</para>
    /// <para>3：3G網路連線中</para>
    /// <para>4：4G網路連線中</para>
    /// </summary>
    /// <returns></returns>
    public int GetNetworkType()
    {
        // -1 marks a missing plugin and lies outside the 0 to 4 codes above, so NativePluginMgr
        // turns it into N/A.
        if (NativePluginObject != null)
            return NativePluginObject.CallStatic<int>("getNetConnectedType", UnityPlayer);
        else
            return -1;
    }

    /// <summary>
    /// 取得設備的IP位址
    /// </summary>
    /// <returns></returns>
    public string GetIpAdress()
	{
		// Falls back to N/A when the Java plugin is missing.
		if (NativePluginObject != null)
			return NativePluginObject.CallStatic<string>("getIpAddress", UnityPlayer);
		else
			return "N/A";
	}

    /// <summary>
    /// 取得設備的網卡位址
    /// </summary>
    /// <returns></returns>
    public string GetMacAdress()
	{
		// Falls back to N/A when the Java plugin is missing.
		if ( NativePluginObject != null )
			return NativePluginObject.CallStatic<string>("getMacAddress", UnityPlayer);
		else
			return "N/A";
	}
}
