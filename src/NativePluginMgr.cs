/*
 * Lazily created singleton that picks an INativePlugin implementation from Application.platform
 * once, in its private constructor, and forwards each query to it. If the plugin is null, each
 * method falls back to an empty string, None or N/A. GetNetworkType also converts the numeric code
 * into a text label.
 */
using UnityEngine;

public class NativePluginMgr
{
    private static NativePluginMgr _instance;

	private static AndroidJavaObject _UnityPlayer;

    /// <summary>
    /// Static and assigned only in the constructor, so it becomes non-null once Instance has been
    /// read for the first time.
    /// </summary>
    private static INativePlugin _nativePlugin;

    public static NativePluginMgr Instance
    {
        get
        {
            // The first read of Instance runs the constructor, which fixes the plugin choice for
            // the rest of the process.
            if (_instance == null)
            {
                _instance = new NativePluginMgr();
            }
            return _instance;
        }
    }

    private NativePluginMgr()
    {
        // For example, the Unity editor running on Windows reports WindowsEditor, falls to the
        // default case and gets NativePluginEditor.
        switch (Application.platform)
        {
            case RuntimePlatform.Android:
                _nativePlugin = new NativePluginAndroid();
                break;
            case RuntimePlatform.IPhonePlayer:
                _nativePlugin = new NativePluginIOS();
                break;
            default:
                _nativePlugin = new NativePluginEditor();
                break;
        }
    }

    /// <summary>
    /// 取得平台類型
    /// </summary>
    /// <returns></returns>
    public string GetPlatform()
    {
        // Returns the RuntimePlatform enum name, such as Android or IPhonePlayer.
        return Application.platform.ToString();
    }

    /// <summary>
    /// 取得設備的唯一ID
    /// </summary>
    /// <returns></returns>
    public string GetDeviceId()
    {
        if (_nativePlugin != null)
            return _nativePlugin.GetDeviceId();
        else
            return string.Empty;
    }

    /// <summary>
    /// 取得設備的等級
    /// </summary>
    /// <returns></returns>
    public int GetDeviceLevel()
    {
        // None only applies without a plugin; the shown implementations return High, Medium or the
        // Java plugin's value.
        if (_nativePlugin != null)
            return _nativePlugin.GetDeviceLevel();
        else
            return (int)DeviceProfile.None;
    }

    /// <summary>
    /// 取得AndroidManifest.mata-data對應的值
    /// </summary>
    /// <param name="key"></param>
    /// <returns></returns>
    public string GetApplicationMetaDataValue(string key)
    {
        // With the editor or iOS plugin the key is ignored and Editor or IOS is returned.
        if ( _nativePlugin != null )
            return _nativePlugin.GetApplicationMetaDataValue(key);
        else
            return "N/A";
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
    public string GetNetworkType()
    {
        // N/A remains the result when there is no plugin or the code falls outside 0 to 4. For
        // example, Android's -1 from a missing Java plugin gives N/A, and the editor's fixed 1
        // gives WIFI.
        var networkType = "N/A";
        if (_nativePlugin != null)
        {
            var type = _nativePlugin.GetNetworkType();
            switch (type)
            {
                case 0:
                    networkType = "NONE";
                    break;
                case 1:
                    networkType = "WIFI";
                    break;
                case 2:
                    networkType = "2G";
                    break;
                case 3:
                    networkType = "3G";
                    break;
                case 4:
                    networkType = "4G";
                    break;
            }
        }
        return networkType;
    }

    /// <summary>
    /// 取得設備的IP位址
    /// </summary>
    /// <returns></returns>
    public string GetIpAdress()
	{
		// Returns whatever the plugin returns, so this is empty on editor and iOS, not N/A.
		if ( _nativePlugin != null )
			return _nativePlugin.GetIpAdress();
		else
			return "N/A";
	}

    /// <summary>
    /// 取得設備的網卡位址
    /// </summary>
    /// <returns></returns>
    public string GetMacAdress()
	{
		if ( _nativePlugin != null )
			return _nativePlugin.GetMacAdress();
		else
			return "N/A";
	}
}
