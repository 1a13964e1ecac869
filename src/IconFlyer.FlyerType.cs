/*
 * The kinds of icon a flyer can carry; Unknown stands apart at 100.
 */
using UnityEngine;

public partial class IconFlyer : MonoBehaviour
{
    public enum FlyerType
    {
        Character,
        Gold,
        Wood,
        Mana,
        Gem,
        Life,
        Moves,
        Voucher,
        Time,
        Unknown = 100
    }
}
