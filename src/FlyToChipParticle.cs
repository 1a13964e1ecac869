/*
 * The trail of an object that flies onto a chip of the field.
 */
public class FlyToChipParticle : FlyParticleBase
{
}
