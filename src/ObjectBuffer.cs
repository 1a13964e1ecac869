/*
 * The field objects that are alive now (blocks, generators, trailers ...), by type.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ObjectBuffer : MonoBehaviour
{
    public static ObjectBuffer main;

    readonly List<Object> mObjects = new List<Object>();

    void Awake()
    {
        main = this;
    }

    public void AddObject(Object obj)
    {
        if (!mObjects.Contains(obj))
            mObjects.Add(obj);
    }

    public void RemoveObject(Object obj)
    {
        mObjects.Remove(obj);
    }

    /// <summary>
    /// The live objects of that type; with a name, only those of that name.
    /// </summary>
    public List<T> GetObjectsOfType<T>(string name) where T : Object
    {
        return mObjects.OfType<T>().Where(x => x && (name == null || x.name == name)).ToList();
    }
}
