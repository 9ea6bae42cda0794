/*
 * Device quality tiers Low, Medium and High, numbered 0 to 2, with None at -1.
 */
using UnityEngine;

public enum DeviceProfile
{
    None = -1,
    Low,
    Medium,
    High
}
