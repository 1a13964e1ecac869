/*
 * The colours an object gives the effects it makes.
 */
using UnityEngine;

public class ZXColorGetter : MonoBehaviour
{
    public Color StartColor = Color.white;
    public Color FinishColor = Color.white;
}
