/*
 * Holds one world card's state, open time and new-open flag; Clone makes a memberwise shallow
 * copy.
 */
using System;

public class MapCardData : ICloneable
{
        public MapCardData() {}

        public MapCardState State { get; set; }
        public DateTime OpenDate { get; set; }
        public bool NewOpen { get; set; }
        
        public object Clone()
        {
            return MemberwiseClone();
        }
}
