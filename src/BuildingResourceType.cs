/*
 * The resources that mines give.
 */
public enum BuildingResourceType
{
    Wood,
    Mana,
    Gem,
}
