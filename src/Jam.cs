/*
 * The jam spread on a slot in a duel: its kind ("Jam A" the player's, "Jam B" the opponent's).
 */
using UnityEngine;

public class Jam : MonoBehaviour
{
    public string type;

    /// <summary>
    /// The kind of jam on the slot, or an empty string when it has none.
    /// </summary>
    public static string GetType(Slot slot)
    {
        Jam jam = slot ? slot.GetComponentInChildren<Jam>() : null;
        return jam ? jam.type : string.Empty;
    }
}
