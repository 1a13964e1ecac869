/*
 * A chip's blast physics: while ActivePhisics is off, nothing throws the chip (an exchange carries it).
 */
using UnityEngine;

public class ExplosionPhysics : MonoBehaviour
{
    public bool ActivePhisics = true;
}
