using System.Linq;
using System.Net.NetworkInformation;
using UnityEngine;
using Xunit;

namespace Tests
{
	public class DeviceTests
	{
		[Fact]
		public void ManagerAnswersThroughThisPlatformsPlugin()
		{
			var device = NativePluginMgr.Instance;
			Assert.Equal(Application.platform.ToString(), device.GetPlatform());
			// The expected MAC is the first interface with a non-empty physical address, or "" if
			// none has one.
			var mac = NetworkInterface.GetAllNetworkInterfaces().Select(a => a.GetPhysicalAddress().ToString()).FirstOrDefault(a => a.Length > 0) ?? "";
			var id = SystemInfo.deviceUniqueIdentifier;
			// The id is the machine id, or the MAC when SystemInfo reports "n/a".
			Assert.Equal(id == "n/a" ? mac : id, device.GetDeviceId());
			Assert.Equal(2, device.GetDeviceLevel());
			Assert.Equal("Editor", device.GetApplicationMetaDataValue("channel"));
			Assert.Equal("WIFI", device.GetNetworkType());
			Assert.Equal("", device.GetIpAdress());
			Assert.Equal(mac, device.GetMacAdress());

			// On Android the manager answers through the Android plugin, here with its fallbacks.
			var previous = System.Environment.GetEnvironmentVariable("UNITY_PLATFORM");
			System.Environment.SetEnvironmentVariable("UNITY_PLATFORM", "Android");
			try
			{
				// Passing true lets Activator call a non-public constructor, so this new manager
				// is built while Application.platform reads Android.
				var onAndroid = (NativePluginMgr)System.Activator.CreateInstance(typeof(NativePluginMgr), true);
				Assert.Equal("Android", onAndroid.GetPlatform());
				Assert.Equal("ANDROID_NULL", onAndroid.GetApplicationMetaDataValue("channel"));
				Assert.Equal("N/A", onAndroid.GetNetworkType());
			}
			finally
			{
				// Application.platform reads the process-wide variable on every call, so it is
				// restored in finally even when an assertion fails.
				System.Environment.SetEnvironmentVariable("UNITY_PLATFORM", previous);
				System.Activator.CreateInstance(typeof(NativePluginMgr), true);
			}
		}

		[Fact]
		public void MobilePluginsFallBack()
		{
			// With no Java VM the plugin gives the SystemInfo id, level 1, network type -1 and
			// "N/A" addresses.
			var android = new NativePluginAndroid();
			Assert.Equal(SystemInfo.deviceUniqueIdentifier, android.GetDeviceId());
			Assert.Equal(1, android.GetDeviceLevel());
			Assert.Equal("ANDROID_NULL", android.GetApplicationMetaDataValue("channel"));
			Assert.Equal(-1, android.GetNetworkType());
			Assert.Equal("N/A", android.GetIpAdress());
			Assert.Equal("N/A", android.GetMacAdress());

			var ios = new NativePluginIOS();
			// The iOS plugin reports DeviceProfile.High as its int value and "IOS" as its channel.
			Assert.Equal((int)DeviceProfile.High, ios.GetDeviceLevel());
			Assert.Equal("IOS", ios.GetApplicationMetaDataValue("channel"));
		}
	}
}
