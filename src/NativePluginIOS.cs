using UnityEngine;

/// <summary>
/// No native call is made; every value here comes from Unity or is fixed.
/// </summary>
public class NativePluginIOS : INativePlugin
{
    /// <summary>
    /// 取得設備的唯一ID
    /// </summary>
    /// <returns></returns>
    public string GetDeviceId()
    {
        return SystemInfo.deviceUniqueIdentifier;
    }

    /// <summary>
    /// 取得設備的等級
    /// </summary>
    /// <returns></returns>
    public int GetDeviceLevel()
    {
        return (int)DeviceProfile.High;
    }

    /// <summary>
    /// 取得AndroidManifest.mata-data對應的值
    /// </summary>
    /// <param name="key"></param>
    /// <returns></returns>
    public string GetApplicationMetaDataValue(string key)
    {
        return "IOS";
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
        // Always 1, which the manager reports as "WIFI".
        return 1;
    }

    /// <summary>
    /// 取得設備的IP位址
    /// </summary>
    /// <returns></returns>
    public string GetIpAdress()
    {
        // Empty, unlike the "N/A" returned for the hardware address.
        return string.Empty;
    }

    /// <summary>
    /// 取得設備的網卡位址
    /// </summary>
    /// <returns></returns>
    public string GetMacAdress()
	{
		return "N/A";
	}
}
