/*
 * Queries device details from native platform code: id, level, app metadata, network type, and IP
 * and MAC addresses.
 */
using UnityEngine;

public interface INativePlugin
{
    public string GetDeviceId();

    public int GetDeviceLevel();

    public string GetApplicationMetaDataValue(string key);

    public int GetNetworkType();

    public string GetIpAdress();

    public string GetMacAdress();
}
