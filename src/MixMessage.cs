/*
 * Plain data message naming two combined chips, an extra chip and an effect key.
 */
using Match3;
using UnityEngine;

public class MixMessage
{
    public Chip Secondary;
    public string EffectKey;
    public Chip ChipFrom;
    public Chip ChipTo;
}
