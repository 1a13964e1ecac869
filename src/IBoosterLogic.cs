/*
 * A booster whose logic runs as a coroutine until the player has picked its target.
 */
using System.Collections;

public abstract class IBoosterLogic : IBoosterLogicPrimitive
{
    public abstract IEnumerator Logic();

    public virtual void FinishingBoosterLogic()
    {
    }
}
