/*
 * Settings of this variant of the game.
 */
using UnityEngine;

public class GameVariant : MonoBehaviour
{
    public static GameVariant main;

    public GameplayMode DominantGameplayMode;
    public bool CanUserChangeMode;

    void Awake()
    {
        main = this;
    }
}
