/*
 * The states of a block: each hit takes a level off it, and the last one (or a forced hit)
 * destroys it.
 */
using UnityEngine;

public class BlockStateController : MonoBehaviour
{
    /// <summary>
    /// The block is being destroyed.
    /// </summary>
    public bool destroying;

    BlockBase mBlock;

    public void Initialize(BlockBase block)
    {
        mBlock = block;
    }

    public void HitBlock(bool force)
    {
        if (destroying || !mBlock.Destroyable)
            return;
        if (force || mBlock.Level <= 1)
            mBlock.HideAndDestroy(true);
        else
            mBlock.Level--;
    }
}
