/*
 * The kinds of building a collection groups.
 */
public enum BuildingType
{
    Unknown,
    Building,
    Character,
    Obstacle,
}
