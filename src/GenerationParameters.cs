/*
 * On a chip's prefab: the key by which a level's object portions name it.
 */
using UnityEngine;

public class GenerationParameters : MonoBehaviour
{
    public string Key;
}
