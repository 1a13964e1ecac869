/*
 * Colours an effect's particles from the start colour to the finish colour.
 */
using UnityEngine;

public class ZXParticleColorSetter : MonoBehaviour
{
    public Color StartColor = Color.white;
    public Color FinishColor = Color.white;

    public void SetColor(Color start, Color finish)
    {
        StartColor = start;
        FinishColor = finish;
    }
}
