/*
 * The popup of the level picked on the map; its leaderboard knows by it that no level was just played.
 */
using UnityEngine;

public class LevelSelectedPopUp : MonoBehaviour
{
}
