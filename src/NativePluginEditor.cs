/*
 * Implements INativePlugin for every platform that NativePluginMgr doesn't treat as Android or
 * iPhone. It returns fixed values for device level, meta-data, network type and IP address. The
 * device ID comes from Unity or, failing that, from a network adapter's physical address.
 */
using System.Net.NetworkInformation;
using UnityEngine;

public class NativePluginEditor : INativePlugin
{
    /// <summary>
    /// 取得設備的唯一ID
    /// </summary>
    /// <returns></returns>
    public string GetDeviceId()
    {
        // Unity reports n/a when it has no unique identifier; in that case the MAC address serves
        // as the ID, and that address may itself be empty.
        if (SystemInfo.deviceUniqueIdentifier != "n/a")
            return SystemInfo.deviceUniqueIdentifier;
        else
            return GetMacAdress();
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
        return "Editor";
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
        // Fixed at 1, which NativePluginMgr maps to WIFI.
        return 1;
    }

    /// <summary>
    /// 取得設備的IP位址
    /// </summary>
    /// <returns></returns>
    public string GetIpAdress()
    {
        return string.Empty;
    }

    /// <summary>
    /// 取得設備的網卡位址
    /// </summary>
    /// <returns></returns>
    public string GetMacAdress()
    {
        string macAddress = "";
        foreach (var adapter in NetworkInterface.GetAllNetworkInterfaces())
        {
            // An adapter described as en0 ends the search even if its address is empty. Otherwise
            // the first adapter with a non-empty address is taken. If none has one, the result
            // stays empty, including when there are no adapters at all.
            if (adapter.Description == "en0")
            {
                macAddress = adapter.GetPhysicalAddress().ToString();
                break;
            }
            else
            {
                macAddress = adapter.GetPhysicalAddress().ToString();
                if (!string.IsNullOrEmpty(macAddress))
                    break;
            }
        }
        return macAddress;
    }
}
