/*
 * Jam spread on a slot by a chip that carries it (Chip.jamType): the slot keeps its type.
 */
using UnityEngine;

public class Jam : MonoBehaviour
{
    public string type;

    /// <summary>
    /// Spreads jam of that type ("" for none) on the slot.
    /// </summary>
    public static void JamIt(Slot slot, string jamType)
    {
        if (!slot || string.IsNullOrEmpty(jamType))
            return;
        if (!slot.jam)
            slot.jam = slot.gameObject.AddComponent<Jam>();
        slot.jam.type = jamType;
    }

    public static string GetType(Slot slot)
    {
        return slot && slot.jam ? slot.jam.type : string.Empty;
    }
}
