/*
 * The start: builds what the game's scene would hold, in its plainest working form, and sets it
 * going. The root "Game" carries the assistants; its child "UI" holds the pages (CPanel), one
 * shown at a time, and the map's HUD "LevelListUI" with the coin and life counters.
 */
using UnityEngine;

public static class GameStart
{
    public static void Load()
    {
        GameObject game = new GameObject("Game");
        game.SetActive(false);
        game.AddComponent<ProjectParameters>();
        game.AddComponent<GameVariant>();
        BerryStoreAssistant store = game.AddComponent<BerryStoreAssistant>();
        store.items.Add(new BerryStoreAssistant.ItemInfo { id = "seed", isGlobal = true });
        store.items.Add(new BerryStoreAssistant.ItemInfo { id = "life", isGlobal = true });
        game.AddComponent<ProfileAssistant>();
        game.AddComponent<UIAssistant>();

        Transform ui = AddChild(game.transform, "UI").transform;
        AddPage(ui, "LevelList").SetActive(false);
        Transform hud = AddPage(ui, "LevelListUI").transform;
        AddChild(hud, "Coins").AddComponent<ItemCounter>().itemID = "seed";
        AddChild(hud, "Lives").AddComponent<ItemCounter>().itemID = "life";

        game.SetActive(true);
        UIAssistant.main.ShowPage("LevelList");
    }

    static GameObject AddChild(Transform parent, string name)
    {
        GameObject child = new GameObject(name);
        child.transform.SetParent(parent, false);
        return child;
    }

    static GameObject AddPage(Transform ui, string name)
    {
        GameObject page = AddChild(ui, name);
        page.AddComponent<CPanel>();
        return page;
    }
}
