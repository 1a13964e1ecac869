/*
 * A list of string pairs set in the editor.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class StringPairContainer
{
    public List<Pair> container = new List<Pair>();
}
