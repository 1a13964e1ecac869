/*
 * The kinds of task, one a TaskLogic class: the inspector's task list picks a kind and its logic.
 */
public enum TaskTypes
{
    CurrentLevel,
    LevelsCoins,
    Building,
    BuildingItems,
    Character,
    Mine,
    Altar,
    AllResidents,
    AllChests
}
