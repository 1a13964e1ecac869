/*
 * Two strings set together in the editor: a key and its value.
 */
using System;

[Serializable]
public class Pair
{
    public string a;
    public string b;
}
