/*
 * Serves a fixed list of the numbers 1 to 10 as strings through a static Instance, which is set by
 * the last ListBank to wake.
 */
using UnityEngine;

public class ListBank : MonoBehaviour
{
    public static ListBank Instance;

    int[] contents = new int[10] { 1, 2, 3, 4, 5, 6, 7, 8, 9, 10 };

    void Awake()
    {
        Instance = this;

    }

    public string getListContent(int index)
    {
        return contents[index].ToString();
    }

    public int getListLength()
    {
        return contents.Length;
    }
}
