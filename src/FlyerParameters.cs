/*
 * Holds an IconFlyerData per object, whose count, split multiplier, fan angle, hang delay, radius
 * range and scale-out feed FlyerHelper.LaunchHangingFromTemplate.
 */
using System;
using UnityEngine;

public class FlyerParameters : MonoBehaviour
{
    [SerializeField]
    public IconFlyerData FlyerData;
}

[Serializable]
public class IconFlyerData
{
    public string key;

    public Vector3 startPos;

    public int itemCount;

    public string inventoryName;

    public float correctAngle;

    public float hangDelay = 0.5f;

    public bool scaleToZero = true;

    public int itemMultiplyer = 1;

    public float radiusMin = 20f;

    public float radiusMax = 30f;
}
