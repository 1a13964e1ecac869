// Stand-in for SpriteAlphaMaskHelper (sprite alpha mask asset): switched on and off only, nothing is masked.
using UnityEngine;

public class SpriteAlphaMaskHelper : Behaviour
{
}
