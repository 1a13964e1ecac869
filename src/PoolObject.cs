/*
 * An object that PoolManager handed out, by the name of its pool.
 */
using UnityEngine;

public class PoolObject : MonoBehaviour
{
    public string PoolName;

    public void ReturnToPool()
    {
        PoolManager.main.Return(this);
    }
}
