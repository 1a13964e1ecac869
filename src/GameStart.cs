/*
 * The start: builds what the game's scene would hold, in its plainest working form, and sets it
 * going. The root "Game" carries the assistants; its child "UI" holds the pages (CPanel), one
 * shown at a time, and the map's HUD "LevelListUI". A button's onClick wired here stands for the
 * event wired in the missing prefab.
 */
using System.Linq;
using Newtonsoft.Json;
using TMPro;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;

/// <summary>
/// Assembles the whole game in code from one call to Load: a root object named Game carrying the
/// assistants, a UI child that holds every page as a direct child, and the map, level, reward and
/// chip prefabs, many of them read from JSON text assets in Resources. The helpers below create
/// children and components, fill their fields and wire button listeners. They find earlier parts
/// again by name, through Transform.Find or ui.parent, so the order of the calls in Load matters.
/// The nested data classes give the shapes the JSON files must have.
/// </summary>
public static class GameStart
{
    /// <summary>
    /// The gold packs of the buy-coins page: the store's product id and the coins it gives.
    /// </summary>
    static readonly (string productId, int coins)[] goldPacks = { ("gold_100", 100), ("gold_300", 300), ("gold_800", 800), ("gold_2000", 2000) };

    /// <summary>
    /// Meant to run once: each call makes another root named Game, and components that set a static
    /// main in Awake, such as FieldAssistant and DialogCloudAssistant, would then point at the
    /// newest one. The later calls are ordered by what each finds: AddWorldMaps gives the map
    /// prefabs that the select-map, tutorial, reward and collection steps read, AddFieldPages makes
    /// the Field page later steps look up, and AddMail, through the level popup, needs the win
    /// pages, the map cut-scene and the time-bomb chip prefabs built before it.
    /// </summary>
    public static void Load()
    {
        GameObject game = new GameObject("Game");
        // The root stays inactive while it is filled, so Unity runs no Awake of the components
        // added below until the root is activated at the end of Load; FieldAssistant's Awake, for
        // example, sets main and calls ClearField only then, when the whole tree is already in
        // place.
        game.SetActive(false);
        game.AddComponent<ProjectParameters>().firstFBLoginReward.container.Add(new Pair { a = "seed", b = "200" });
        game.AddComponent<GameVariant>().CanUserChangeMode = true;
        // seed, life and voucher are registered as global store items; they are the ids that the
        // coin, life and voucher counters built later in Load read through ItemCounter, so seed is
        // what every Coins counter here shows.
        BerryStoreAssistant store = game.AddComponent<BerryStoreAssistant>();
        store.items.Add(new BerryStoreAssistant.ItemInfo { id = "seed", isGlobal = true });
        store.items.Add(new BerryStoreAssistant.ItemInfo { id = "life", isGlobal = true });
        store.items.Add(new BerryStoreAssistant.ItemInfo { id = "voucher", isGlobal = true });
        game.AddComponent<ProfileAssistant>();
        UIAssistant uiAssistant = game.AddComponent<UIAssistant>();
        // Resources.Load gives null when Resources holds no texture named Cursor, and the cursor
        // field then stays null.
        uiAssistant.cursor = Resources.Load<Texture2D>("Cursor");
        game.AddComponent<AudioAssistant>();
        game.AddComponent<LocalizationAssistant>();
        // ContentAssistant is added before AddFieldObjects, which fetches it from the root with
        // GetComponent. Its cItems list collects the prefabs built during Load, and they are found
        // again by the names given here: DialogCloudAssistant asks for DialogCloud plus a
        // direction, and FieldAssistant.GetNewBomb checks cItems for a name made of kind plus
        // colour.
        AddContent(game.AddComponent<ContentAssistant>());
        AddFieldObjects(game);
        game.AddComponent<GamePauseController>();
        game.AddComponent<MapEventAssistant>();
        game.AddComponent<Online>();
        game.AddComponent<AnalyticsAssistant>();
        game.AddComponent<ControlAssistant>();
        // SessionAssistant is created before the target priorities are filled and before the field
        // camera exists; later steps of Load keep adding to its TargetPriorities,
        // TargetGlobalIgnores and BoosterRewards, and set its BaseUI to the UI object.
        SessionAssistant session = game.AddComponent<SessionAssistant>();
        AddTargetPriorities(session);
        game.AddComponent<DialogCloudAssistant>();
        // The field camera is a child of the root, not of UI. FieldAssistant.ShakeField moves it
        // through SessionAssistant, AddFieldHud puts GameCamera on it, and both the level
        // cut-scene and the map cut-scene copy this same reference as their fieldCamera.
        session.FieldCamera = AddChild(game.transform, "FieldCamera").AddComponent<Camera>();
        game.AddComponent<FieldAssistant>();
        game.AddComponent<ObjectBuffer>();
        game.AddComponent<PoolManager>();
        ColorGroupAssistant colors = game.AddComponent<ColorGroupAssistant>();
        // Colour ids start at 1 and follow this array's order, so red has id 1 and orange id 6.
        // The same numbering appears in AddTargetLayout, where chip type i gets id i + 1, and
        // FieldAssistant subtracts 1 when it turns a drawn colorId into a colour index, so id 1
        // becomes index 0.
        Color[] chipColors = { Color.red, new Color(0f, 1f, 0f), new Color(0f, 0f, 1f), Color.yellow, new Color(1f, 0f, 1f), new Color(1f, 0.5f, 0f) };
        for (int id = 0; id < chipColors.Length; id++)
            colors.colorItems.Add(new ContentColorItem { colorId = id + 1, color = chipColors[id] });
        ScoreAssistant score = game.AddComponent<ScoreAssistant>();
        // This SimpleChip entry is the first of CreateSpecialChipScoreList; AddSpecialChips
        // appends the Ladybird and Paint entries after it, so the list ends with three entries.
        score.CreateSpecialChipScoreList.Add(new ScoreAssistant.ChipScoreData { chipType = "SimpleChip", score = 20 });
        AchievAssistant achievements = game.AddComponent<AchievAssistant>();
        NotificationAssistant notifications = game.AddComponent<NotificationAssistant>();

        // Every page is a direct child of this object, and many helpers reach the assistants again
        // through ui.parent, so UI must stay a direct child of the root for those GetComponent
        // calls to find them.
        Transform ui = AddChild(game.transform, "UI").transform;
        // Unity throws when a tag that the project's tag list lacks is assigned, so BaseUI, like
        // FlyerTarget and BaseUIBack further on, has to be a defined tag.
        ui.tag = "BaseUI";
        session.BaseUI = ui.gameObject;
        HelpShow help = ui.gameObject.AddComponent<HelpShow>();
        help.autoRun = false;
        // HelpMatch uses ShowLaw.once and HelpBoosters untilDeactivated, which is why only the
        // second page gets a DontShowAgain toggle from AddHelpPage; the sequence is started from
        // the settings page's Help button, wired in AddSettingsPage.
        help.helpArr = new[] { AddHelpPage(ui, "HelpMatch", ShowLaw.once), AddHelpPage(ui, "HelpBoosters", ShowLaw.untilDeactivated) };

        // AddWorldMaps comes first among the pages because its LevelList holds MapPrefabs and
        // LevelsPrefabs, which the select-map, map-tutorial, win-award, dressing and collection
        // steps index by world number minus one.
        LevelList levelList = AddWorldMaps(AddPage(ui, "LevelList"));
        AddPage(ui, "Loading").AddComponent<LoadingScreen>();
        AddSelectMapPage(ui, levelList);
        AddMapTutorials(ui, levelList);
        AddGameFinishPage(ui);
        AddAltarPages(ui);
        AddBuyBuildingPage(ui);
        AddAchievementsPage(ui, achievements);
        Transform hud = AddPage(ui, "LevelListUI").transform;
        // The LevelList page lists two panels, the map and its HUD. AddMapPopup registers each
        // popup over the map the same way, with the popup's own panel as a third, and this is the
        // page Load opens last.
        UIAssistant.Page mapPage = new UIAssistant.Page { name = "LevelList" };
        mapPage.panels.AddRange(new[] { "LevelList", "LevelListUI" });
        uiAssistant.pages.Add(mapPage);
        GameObject coins = AddChild(hud, "Coins");
        // A HUD counter is one object in three roles: ItemCounter names the item,
        // CounterIncrementer gets the object's own text as Label, and AddFlyerTarget makes it the
        // place where icons of that flyer type land. The lives counter below repeats the pattern
        // with life.
        coins.AddComponent<ItemCounter>().itemID = "seed";
        coins.AddComponent<CounterIncrementer>().Label = coins.GetComponent<TextMeshProUGUI>();
        AddFlyerTarget(coins, IconFlyer.FlyerType.Gold);
        GameObject lives = AddChild(hud, "Lives");
        lives.AddComponent<ItemCounter>().itemID = "life";
        lives.AddComponent<CounterIncrementer>().Label = lives.GetComponent<TextMeshProUGUI>();
        AddFlyerTarget(lives, IconFlyer.FlyerType.Life);
        // The daily bonus timer's object carries both the changer and the counter of the
        // DailyBonus notification, so the label, its count and its Badge child text all belong to
        // one HUD object.
        TextMeshProUGUI dailyTime = AddChild(hud, "DailyBonusTime").AddComponent<TextMeshProUGUI>();
        dailyTime.gameObject.AddComponent<DailyRewardTimeShower>().TimeLabel = dailyTime;
        dailyTime.gameObject.AddComponent<NotificationCounterChanger>().CounterName = NotificationCounterNames.DailyBonus;
        NotificationCounter dailyBadge = dailyTime.gameObject.AddComponent<NotificationCounter>();
        dailyBadge.CounterNames = new[] { NotificationCounterNames.DailyBonus };
        dailyBadge.Label = AddChild(dailyTime.transform, "Badge").AddComponent<TextMeshProUGUI>();
        AddButton(hud, "BuyCoins").onClick.AddListener(() =>
        {
            // GoldEnoughCounter.Price is static and shared with the YouNeed label of win_BuyCoins;
            // the HUD button sets it to 0 before opening the page, replacing whatever amount an
            // earlier caller stored there.
            GoldEnoughCounter.Price = 0;
            UIAssistant.main.ShowPage("win_BuyCoins", false, true);
        });
        AddButton(hud, "Settings").onClick.AddListener(() => UIAssistant.main.ShowPage("Settings"));
        AddButton(hud, "Worlds").onClick.AddListener(() => UIAssistant.main.ShowPage("SelectMap"));
        AddWorldsDropDown(hud);
        AddTasksPanel(ui);
        // AddWinAwards must run before AddMail: the level popup built from AddMail gives the
        // WinAward and AlchemistWinAward pages their leaderboards, and finds those pages with
        // ui.Find.
        AddWinAwards(ui);
        // AddFieldPages makes the Field page and its Targets, Boosters, Moves and Time children;
        // the lines after it find them by path, so this call cannot move below them.
        AddFieldPages(ui, score);
        // The Targets layout holds only the sugar drops prefab at this point;
        // AddScoreAndObjectTargets relies on that being index 0 and puts the score cell after it.
        AddScoreAndObjectTargets(ui.Find("Field/Targets").GetComponent<TargetLayout>());
        AddDuelTargetPanel(ui.Find("Field"));
        AddFieldDressing(ui.Find("Field"), levelList, game.GetComponent<ContentAssistant>());
        // TrailerGroupsAssistant and TrailerAssistant go on the root here, and each trailer item's
        // flyer and generator prefab goes into the same ContentAssistant as the chips.
        AddTrailers(game, ui.Find("Field"), game.GetComponent<ContentAssistant>());
        AddHive(game.GetComponent<ContentAssistant>());
        // AddSpecialChips must run before AddMail: AddStartLevelBoosters, reached from there, adds
        // a BombSectors child to every TimeBomb prefab already in cItems, and those prefabs are
        // made here.
        AddSpecialChips(game.GetComponent<ContentAssistant>(), session, score, ui);
        // AddLevelTutorial searches Field/Boosters for booster buttons, so it has to follow
        // AddFieldPages; it also adds a CanvasGroup to UI.
        AddLevelTutorial(ui);
        Button play = AddButton(hud, "Play");
        // The HUD's Play button gets its LevelButtonUnited on the button's own object, and the
        // click calls that component's OnClick.
        play.onClick.AddListener(play.gameObject.AddComponent<LevelButtonUnited>().OnClick);
        achievements.newAchievCounter = AddChild(AddChild(hud, "NewAchievements").transform, "Count").AddComponent<TextMeshProUGUI>();
        // AddBadge already wires the button to clear the achievements counters; this second
        // listener opens the Achievements page, so one press does both.
        notifications.StoreCounter = AddBadge(hud, "Achievements", NotificationCounterNames.AchievementsCommon, NotificationCounterNames.AchievementsMap);
        notifications.StoreCounter.GetComponent<Button>().onClick.AddListener(() => UIAssistant.main.ShowPage("Achievements"));
        // The Collections button only gets its badge here; AddCollections later finds it as
        // LevelListUI/Collections and adds the listener that opens the album, so this call must
        // come before that one.
        AddWorldBadge(hud, "Collections", NotificationCounterNames.CollectionsBuildingsPanel, NotificationCounterNames.CollectionsCharactersPanel);

        // The settings page's Help button calls the HelpShow made at the start of Load, so the
        // help pages must exist before this call.
        AddSettingsPage(ui, help);
        AddChangeGameModePage(ui);
        AddBonusPage(ui);
        AddMail(ui);
        AddDailyBonus(ui);
        AddBackButton(AddPage(ui, "Award_AirStation").transform);
        // The vouchers counter lives on its own panel; the LevelListUIVouchers page lists the map
        // and that panel, and leaves out the usual HUD panel.
        GameObject vouchers = AddChild(AddPage(ui, "LevelListUIVouchers").transform, "Vouchers");
        UIAssistant.Page vouchersPage = new UIAssistant.Page { name = "LevelListUIVouchers" };
        vouchersPage.panels.AddRange(new[] { "LevelList", "LevelListUIVouchers" });
        uiAssistant.pages.Add(vouchersPage);
        vouchers.AddComponent<ItemCounter>().itemID = "voucher";
        vouchers.AddComponent<CounterIncrementer>().Label = vouchers.GetComponent<TextMeshProUGUI>();
        AddFlyerTarget(vouchers, IconFlyer.FlyerType.Voucher);
        AddUpgradeMinePage(ui);
        AddCollections(ui, levelList);
        AddBuyCoinsPage(ui);
        AddBanditPages(ui);
        AddTimeBombPopup(ui);
        Transform question = AddPage(ui, "CutSceneTurnOffConfirmation").transform;
        CutSceneTurnOffConfirmation confirmation = question.gameObject.AddComponent<CutSceneTurnOffConfirmation>();
        AddLabel(question, "Question", "tutorial_off_question");
        AddButton(question, "OK").onClick.AddListener(confirmation.OkButtonClicked);
        Button cancel = AddButton(question, "Cancel");
        // The back key presses Cancel on this page, since AndroidBackButton sits on Cancel and not
        // on OK.
        cancel.gameObject.AddComponent<AndroidBackButton>();
        cancel.onClick.AddListener(confirmation.CancelButtonClicked);

        // Activating the root runs Awake on it and its active children; the pages stay inactive
        // because AddPage switched each one off, so their components wait until each page object
        // is itself activated.
        game.SetActive(true);
        // LevelList is the page registered in Load from the map and HUD panels, and it is the
        // first page on screen.
        UIAssistant.main.ShowPage("LevelList");
    }

    /// <summary>
    /// Only the notifications toggle is wired here; the other three toggles and the mode button are
    /// handed to SettingsPopup as fields, and the mode button gets one listener that opens
    /// ChangeGameMode.
    /// </summary>
    static void AddSettingsPage(Transform ui, HelpShow help)
    {
        Transform page = AddPage(ui, "Settings").transform;
        SettingsPopup settings = page.gameObject.AddComponent<SettingsPopup>();
        AddLabel(page, "Title", "settings_title");
        settings.SystemCursorToggle = AddToggle(page, "SystemCursorToggle");
        settings.NotificationsToggle = AddToggle(page, "NotificationsToggle");
        settings.NotificationsToggle.onValueChanged.AddListener(settings.SwitchNotificationToggle);
        settings.RelaxModeToggle = AddToggle(page, "RelaxModeToggle");
        settings.LevelTutorShowToggle = AddToggle(page, "LevelTutorShowToggle");
        settings.ChangeGameplayModeButton = AddButton(page, "ChangeGameplayModeButton");
        settings.ChangeGameplayModeButton.onClick.AddListener(() => UIAssistant.main.ShowPage("ChangeGameMode"));

        Button sound = AddButton(page, "Sound");
        // The sound button flips AudioAssistant's mute flag directly; MuteIcon on its Icon child
        // holds the two sprites for the on and off states, loaded by name from Resources.
        sound.onClick.AddListener(() => AudioAssistant.main.mute = !AudioAssistant.main.mute);
        MuteIcon muteIcon = AddChild(sound.transform, "Icon").AddComponent<MuteIcon>();
        muteIcon.on = Resources.Load<Sprite>("SoundOn");
        muteIcon.off = Resources.Load<Sprite>("SoundOff");

        GameObject languages = AddChild(page, "LanguageDropdown");
        languages.AddComponent<LanguagesDropdownMenu>();
        languages.AddComponent<TMPDropdownSound>();

        // The level-tutorial switch gets a Button on its own object, handed to it as
        // LevTutorButton without any listener here; AddLevelTutorial makes a second switch of the
        // same kind on the cut-scene.
        LevelTutorialShowButton tutorials = AddChild(page, "TurnOffLevelTutorials").AddComponent<LevelTutorialShowButton>();
        tutorials.LevTutorButton = tutorials.gameObject.AddComponent<Button>();
        AddButton(page, "Help").onClick.AddListener(help.StartHelpSequenceShow);
        AddBackButton(page);
    }

    /// <summary>
    /// The HUD's list of worlds: an item a world, its name localized, a locked world greyed.
    /// </summary>
    static void AddWorldsDropDown(Transform hud)
    {
        GameObject worlds = AddChild(hud, "WorldsDropDown");
        TMP_Dropdown dropdown = worlds.AddComponent<TMP_Dropdown>();
        dropdown.captionText = AddChild(worlds.transform, "Caption").AddComponent<TextMeshProUGUI>();
        GameObject item = AddChild(worlds.transform, "Template");
        item.AddComponent<Toggle>();
        item.AddComponent<WorldsDropDownItem>().dropdown = dropdown;
        AddChild(item.transform, "ItemLabel").AddComponent<TextMeshProUGUI>();
        // The Template item starts inactive: it is the pattern TMP_Dropdown copies for each
        // option, and its WorldsDropDownItem is linked back to the dropdown.
        item.SetActive(false);
        dropdown.template = item.AddComponent<RectTransform>();
        worlds.AddComponent<WorldsDropDownMenu>();
        GameObject timer = AddChild(worlds.transform, "Timer");
        timer.AddComponent<Animation>();
        AddChild(timer.transform, "Time").AddComponent<TextMeshProUGUI>();
        // The timer object carries an Animation and names TimerShow as the clip that shows it;
        // Time is the text child under it.
        timer.AddComponent<WorldTravelTimer>().ShowAnimationName = "TimerShow";
    }

    /// <summary>
    /// The level-end rewards of Resources/LevelRewards: the buildings whose items the levels carry
    /// (the item's pictures for the popup and the map), the booster a level gives and the
    /// alchemist's stage multipliers (the alchemist variant is the start's GAME_VARIANT=alchemist);
    /// and their popups over the map.
    /// </summary>
    static void AddWinAwards(Transform ui)
    {
        // Resources.Load gives null when Resources has no text asset named LevelRewards, and
        // reading its text then throws, which stops Load here. Json.NET matches the JSON property
        // names to LevelRewardsData's fields without regard to case.
        LevelRewardsData data = JsonConvert.DeserializeObject<LevelRewardsData>(Resources.Load<TextAsset>("LevelRewards").text);
        LevelList levelList = ui.Find("LevelList").GetComponent<LevelList>();
        foreach (BuildingRewardData reward in data.buildingRewards)
        {
            // world counts from 1, hence the minus one. The building's name is searched among the
            // direct children of that map prefab, where AddBuilding placed it; a name that is
            // absent throws, and an object without OpenLevelBuilding leaves building null so the
            // next line throws.
            OpenLevelBuilding building = levelList.MapPrefabs[reward.world - 1].transform.Find(reward.building).GetComponent<OpenLevelBuilding>();
            building.RewardLevels = reward.levels;
            building.CloudMessage_OneItem.key = "building_one_item";
            building.CloudMessage_Items.key = "building_items";
            // Each rewarded building gets its own three reward prefabs from AddRewardPrefab, all
            // named after the building.
            building.RewardPrefab = AddRewardPrefab(reward.building);
        }

        Transform root = ui.parent;
        SessionAssistant session = root.GetComponent<SessionAssistant>();
        foreach (var level in data.boosters)
        {
            // The booster's icon is the Resources sprite named exactly as its BoosterID, and the
            // entry is stored in SessionAssistant under the level id that keyed it in the JSON.
            level.Value.IconSprite = Resources.Load<Sprite>(level.Value.BoosterID);
            session.BoosterRewards[level.Key] = level.Value;
        }
        GameVariant variant = root.GetComponent<GameVariant>();
        variant.StageMultipliers = data.stageMultipliers;
        // Only the exact text alchemist turns the variant on; an unset variable gives null and any
        // other text compares false.
        variant.AlchemistWinAward = System.Environment.GetEnvironmentVariable("GAME_VARIANT") == "alchemist";
        // Single throws unless cItems holds exactly one item named RewardItemSprites, the one
        // AddContent made. Concat keeps seed and life first and appends goldStage1, goldStage2 and
        // goldStage3, each with the Resources sprite of the same name.
        ItemSprites sprites = root.GetComponent<ContentAssistant>().cItems.Single(x => x.name == "RewardItemSprites").GetComponent<ItemSprites>();
        sprites.Sprites = sprites.Sprites.Concat(new[] { 1, 2, 3 }.Select(x => new ItemSprites.ItemSpriteInfo { ItemID = "goldStage" + x, SpriteRef = Resources.Load<Sprite>("goldStage" + x) })).ToArray();

        AddWinAwardPage(ui, "WinAward").gameObject.AddComponent<WinAwardPopup>();
        Transform alchemist = AddWinAwardPage(ui, "AlchemistWinAward");
        alchemist.gameObject.AddComponent<AlchemistWinAwardPopup>();
        // This path exists because AddWinAwardPage built Items/GoldAndObject/Coins/Count on both
        // win pages; only the alchemist's count also gets a CounterIncrementer.
        GameObject count = alchemist.Find("Items/GoldAndObject/Coins/Count").gameObject;
        count.AddComponent<CounterIncrementer>().Label = count.GetComponent<TextMeshProUGUI>();
        BottleContainer bottles = AddChild(alchemist, "Bottles").AddComponent<BottleContainer>();
        // One bottle per stage multiplier: a file with three multipliers gives Bottle1 to Bottle3,
        // each with a half-second bottle_fly clip and Empty and Full children.
        bottles.Bottles = new GameObject[data.stageMultipliers.Length];
        for (int i = 0; i < bottles.Bottles.Length; i++)
        {
            bottles.Bottles[i] = AddChild(bottles.transform, "Bottle" + (i + 1));
            bottles.Bottles[i].AddComponent<Animation>().clip = new AnimationClip { name = "bottle_fly", length = 0.5f };
            AddChild(bottles.Bottles[i].transform, "Empty");
            AddChild(bottles.Bottles[i].transform, "Full");
        }

        Transform booster = AddMapPopup(ui, "WinAwardBooster").transform;
        WinAwardBoosterPopup boosterPopup = booster.gameObject.AddComponent<WinAwardBoosterPopup>();
        Transform boosterObject = AddChild(AddChild(booster, "AwardItem").transform, "BoosterObject").transform;
        AddChild(boosterObject, "Icon").AddComponent<Image>();
        AddChild(boosterObject, "Text").AddComponent<TextMeshProUGUI>();
        AddChild(booster, "DescriptionText").AddComponent<TextMeshProUGUI>();
        Button ok = AddButton(booster, "OK");
        ok.onClick.AddListener(boosterPopup.OkButtonPressed);
        // OK first runs the popup's own OkButtonPressed and then LevelList.ShowPage(false), in the
        // order the listeners were added.
        ok.onClick.AddListener(() => LevelList.ShowPage(false));
    }

    /// <summary>
    /// The item a building's levels carry: its view in the win popup (flying to the map) and on the
    /// level's button.
    /// </summary>
    static GameObject AddRewardPrefab(string building)
    {
        // For a building called X it creates XReward carrying RewardPrefab, with its two views
        // XRewardUI and XRewardMap; the UI view carries UIToMapFlyer and RewardAnimator, while the
        // map view is kept only as a Transform.
        RewardPrefab prefab = EngineHost.CreatePrefab(building + "Reward").AddComponent<RewardPrefab>();
        prefab.UIPrefab = EngineHost.CreatePrefab(building + "RewardUI").AddComponent<RectTransform>();
        prefab.UIPrefab.gameObject.AddComponent<UIToMapFlyer>();
        prefab.UIPrefab.gameObject.AddComponent<RewardAnimator>();
        prefab.MapPrefab = EngineHost.CreatePrefab(building + "RewardMap").transform;
        return prefab.gameObject;
    }

    /// <summary>
    /// A level-win popup: the coins (with their stage's picture) and the quest item, the resources
    /// a row each, and OK.
    /// </summary>
    static Transform AddWinAwardPage(Transform ui, string name)
    {
        Transform page = AddMapPopup(ui, name).transform;
        Transform items = AddChild(page, "Items").transform;
        Transform goldAndObject = AddChild(items, "GoldAndObject").transform;
        Transform coins = AddChild(goldAndObject, "Coins").transform;
        AddChild(coins, "Image").AddComponent<Image>();
        AddChild(coins, "Count").AddComponent<TextMeshProUGUI>();
        AddChild(AddChild(goldAndObject, "QuestObject").transform, "QuestContainer").AddComponent<RectTransform>();
        Transform resources = AddChild(items, "Resources").transform;
        foreach (string resource in new[] { "Wood", "Mana", "Gem" })
            AddChild(AddChild(resources, resource).transform, "Count").AddComponent<TextMeshProUGUI>();
        // The OK listener fetches WinAwardPopup when clicked rather than now, because the caller
        // adds the popup component only after this method returns.
        AddButton(page, "OK").onClick.AddListener(() => page.GetComponent<WinAwardPopup>().OkButtonPressed());
        return page;
    }

    /// <summary>
    /// Resources/LevelRewards: the buildings' items and the levels that carry them, each level's
    /// booster (by level id), and the alchemist's multiplier of stage 1, 2, ...
    /// </summary>
    class LevelRewardsData
    {
        public BuildingRewardData[] buildingRewards;
        /// <summary>
        /// Keys are level ids; JSON object keys are text, and Json.NET parses each into an int, so
        /// a key that is not a number makes the whole read fail.
        /// </summary>
        public System.Collections.Generic.Dictionary<int, RewardBoosterPrefabInfo> boosters;
        public float[] stageMultipliers;
    }

    class BuildingRewardData
    {
        /// <summary>
        /// Counts from 1, like every world number in Load, and is used as an index after
        /// subtracting one.
        /// </summary>
        public int world;
        public string building;
        public string[] levels;
    }

    /// <summary>
    /// A counter that flying icons of its kind go to.
    /// </summary>
    static void AddFlyerTarget(GameObject counter, IconFlyer.FlyerType type)
    {
        // The counter is both Label and Icon of its FlyerTarget, so flying icons of this type head
        // for the counter object itself.
        counter.tag = "FlyerTarget";
        FlyerTarget target = counter.AddComponent<FlyerTarget>();
        target.flyerType = type;
        target.Label = counter;
        target.Icon = counter;
    }

    /// <summary>
    /// The bonus building's gift popup: the gift, and Claim.
    /// </summary>
    static void AddBonusPage(Transform ui)
    {
        GameObject page = AddPage(ui, "win_Getting_Bonus");
        BonusPresentPopup popup = page.AddComponent<BonusPresentPopup>();
        AddChild(page.transform, "TitleText").AddComponent<TextMeshProUGUI>();
        Transform award = AddChild(page.transform, "AwardItem").transform;
        AddChild(award, "Icon").AddComponent<Image>();
        AddChild(award, "Count").AddComponent<TextMeshProUGUI>();
        // Claim calls the popup's Purchase; it is the only button on this page.
        AddButton(page.transform, "Claim").onClick.AddListener(popup.Purchase);
    }

    /// <summary>
    /// The mailbox on the game's server, which the map's HUD asks for its requests when it shows, its
    /// page, and the page that sends extra moves to the friends picked.
    /// </summary>
    static void AddMail(Transform ui)
    {
        ui.parent.gameObject.AddComponent<MailController>();
        Transform hud = ui.Find("LevelListUI");
        hud.gameObject.AddComponent<LevelListUI>();
        AddButton(hud, "Mail").onClick.AddListener(() => UIAssistant.main.ShowPage("Mail"));

        MailPage mail = AddPage(ui, "Mail").AddComponent<MailPage>();
        // Four request prefabs: GiftLife and WishLife use AddMailRequest's defaults of one life,
        // GiftMove carries one move and GiftSeed a hundred seed.
        mail.MailRequestPrefabs = new[] { AddMailRequest("GiftLife", MailRequestTypes.Gift), AddMailRequest("WishLife", MailRequestTypes.Wish),
            AddMailRequest("GiftMove", MailRequestTypes.Gift, "move", 1), AddMailRequest("GiftSeed", MailRequestTypes.Gift, "seed", 100) };
        ToggleGroup tabs = AddChild(mail.transform, "Tabs").AddComponent<ToggleGroup>();
        // Both tabs share one ToggleGroup; In starts on and Out off, and each tab's init and show
        // events call the MailPage methods for its own direction.
        AddMailTab(mail, tabs, "In", mail.OnInitPageIN, mail.OnShowPageMailIN).Tab.isOn = true;
        AddMailTab(mail, tabs, "Out", mail.OnInitPageOUT, mail.OnShowPageMailOUT).Tab.isOn = false;
        AddBackButton(mail.transform);

        SendGiftPopup sendGift = AddPage(ui, "ExtraMovesGift").AddComponent<SendGiftPopup>();
        // Each gift sent from this page is one move, the same item the GiftMove request carries.
        sendGift.itemInfo = new InventoryItemInfo { ItemID = "move", Count = 1 };
        AddChild(sendGift.transform, "Area");
        ToggledUserCell cell = EngineHost.CreatePrefab("FriendCell").AddComponent<ToggledUserCell>();
        cell.Avatar = AddChild(cell.transform, "Avatar").AddComponent<UserAvatarUI>();
        cell.Title = AddChild(cell.transform, "Title").AddComponent<TextMeshProUGUI>();
        // The friend cell's Picked toggle starts off, so a new cell is not picked until its toggle
        // is turned on.
        AddToggle(cell.transform, "Picked").isOn = false;
        sendGift.UserCellPrefab = cell;
        AddButton(sendGift.transform, "Send").onClick.AddListener(sendGift.Send);

        FacebookWindow facebook = AddPage(ui, "Facebook").AddComponent<FacebookWindow>();
        facebook.nameLabel = AddChild(facebook.transform, "Name").AddComponent<TextMeshProUGUI>();
        facebook.userAvatarUI = AddChild(facebook.transform, "Avatar").AddComponent<UserAvatarUI>();
        facebook.userAvatarUI.currentUser = true;
        AddChild(facebook.userAvatarUI.transform, "Label").AddComponent<TextMeshProUGUI>();
        AddButton(facebook.transform, "Connect").onClick.AddListener(facebook.Connect);
        AddButton(facebook.transform, "Disconnect").onClick.AddListener(facebook.Disconnect);
        AddBackButton(facebook.transform);
        AddButton(hud, "Facebook").onClick.AddListener(() => UIAssistant.main.ShowPage("Facebook"));
        AddLevelSelectedPopUp(ui);
    }

    /// <summary>
    /// The level's pages: the field's HUD (the combo praise, the counters the extra moves and
    /// seconds fly to) and the no-more-moves popup (extra moves on a moves level, extra time on a
    /// time level, or back to lose).
    /// </summary>
    static void AddFieldPages(Transform ui, ScoreAssistant score)
    {
        GameObject field = AddPage(ui, "Field");
        field.AddComponent<FieldUISingleton>();
        GameObject combo = AddChild(field.transform, "ComboFeedback");
        // The combo praise object plays a one-second Combo clip and has a Text child;
        // ScoreAssistant keeps the ComboFeedback component as its ComboFeedback.
        combo.AddComponent<Animation>().clip = new AnimationClip { name = "Combo", length = 1f };
        AddChild(combo.transform, "Text").AddComponent<TextMeshProUGUI>();
        score.ComboFeedback = combo.AddComponent<ComboFeedback>();
        // Two praises go into ProjectParameters: each uses its key as text, the key plus _sound as
        // the audio clip name, white vertex colour and a yellow to red gradient, so combo_great
        // plays combo_great_sound.
        foreach (string praise in new[] { "combo_great", "combo_excellent" })
            ui.parent.GetComponent<ProjectParameters>().feedbacks.Add(new ComboFeedback.Feedback { text = praise, audioClipName = praise + "_sound", vertexColor = Color.white, gradientColor1 = Color.yellow, gradientColor2 = Color.red });
        // Moves and Time are plain objects here; AddSpecialChips later gives each an Icon child,
        // found through the paths Field/Moves and Field/Time.
        AddFlyerTarget(AddChild(field.transform, "Moves"), IconFlyer.FlyerType.Moves);
        AddFlyerTarget(AddChild(field.transform, "Time"), IconFlyer.FlyerType.Time);
        AddFieldHud(field.transform, ui.parent.GetComponent<SessionAssistant>().FieldCamera);

        GameObject popup = AddPage(ui, "NoMoreMoves");
        NoMoreMovesPopup noMoreMoves = popup.AddComponent<NoMoreMovesPopup>();
        AddLabel(popup.transform, "Title", "no_more_moves");
        // The offer of the level's limitation only: its icon (the flyer) and its button.
        foreach (GameLimitationForUI limit in new[] { GameLimitationForUI.Moves, GameLimitationForUI.Time })
        {
            // The loop value names the offer object and its button: Moves gives the offer Moves
            // with ExtraMoves, Time gives Time with ExtraTime, and the icon's FlyerTarget sits on
            // the icon object itself.
            GameObject offer = AddChild(popup.transform, limit.ToString());
            offer.AddComponent<LimitationMask>().visibleMaskSettings = new[] { limit };
            GameObject icon = AddChild(offer.transform, "Icon");
            icon.AddComponent<IconUIFlyer>().flyerType = limit == GameLimitationForUI.Moves ? IconFlyer.FlyerType.Moves : IconFlyer.FlyerType.Time;
            icon.AddComponent<FlyerTarget>();
            AddButton(offer.transform, "Extra" + limit).onClick.AddListener(limit == GameLimitationForUI.Moves ? noMoreMoves.AddExtraMoves : noMoreMoves.AddExtraTime);
        }
        AddBackButton(popup.transform);
        // The booster buttons are built last, so Field/Boosters exists before AddLevelTutorial
        // searches it for BoosterButton components.
        AddBoosterButtons(field.transform, ui.parent.GetComponent<SessionAssistant>());
    }

    /// <summary>
    /// The field's HUD: the area the field fills (its camera fits the field into it), and the limit
    /// counters (the moves or seconds left), each shown only when the level has it.
    /// </summary>
    static void AddFieldHud(Transform field, Camera fieldCamera)
    {
        // GameCamera goes on the field camera made in Load and fits the field into FieldArea. If
        // FieldArea reports this 1080 by 1080 area on a screen 1920 tall, a field 8 slots wide and
        // 9 high gives height max(9, 8 × 1080 / 1080) = 9 and orthographic size 9 / (1080 / 1920)
        // / 2 = 8.
        fieldCamera.gameObject.AddComponent<GameCamera>();
        field = field.gameObject.AddComponent<RectTransform>();
        ((RectTransform)field).sizeDelta = new Vector2(1080, 1920);
        GameObject area = AddChild(field, "FieldArea");
        // The field area is a 1080 by 1080 square inside the 1080 by 1920 Field rectangle.
        area.AddComponent<RectTransform>().sizeDelta = new Vector2(1080, 1080);
        area.AddComponent<FieldArea>();

        foreach (GameLimitationForUI limit in new[] { GameLimitationForUI.Moves, GameLimitationForUI.Time, GameLimitationForUI.Relax })
        {
            GameObject mask = AddChild(field, limit + "Limit");
            mask.AddComponent<LimitationMask>().visibleMaskSettings = new[] { limit };
            AddChild(mask.transform, "Icon");
            // Relax gets an icon and no count; Moves and Time get a Count label that shows the
            // published words MovesLeft and TimeLeft.
            if (limit != GameLimitationForUI.Relax)
                AddTargetCount(mask.transform, limit + "Left");
        }
        AddColorTargetBar(field);
        AddTargetLayout(field);
    }

    /// <summary>
    /// The goal cells: one a chip colour (its count, its tick when done), and the sugar drops' cell
    /// that the layout makes when the level asks for them.
    /// </summary>
    static void AddTargetLayout(Transform field)
    {
        TargetLayout layout = AddChild(field, "Targets").AddComponent<TargetLayout>();
        GameObject sugarDrops = EngineHost.CreatePrefab("SugarDropTarget");
        sugarDrops.AddComponent<ModeMask>().visibleMask = new[] { FieldTarget.SugarDrop };
        AddChild(sugarDrops.transform, "Icon");
        // The layout starts with only the sugar drops cell in targetPrefabs;
        // AddScoreAndObjectTargets later reads index 0 as this cell and puts the score cell after
        // it.
        layout.targetPrefabs = new[] { sugarDrops };
        FieldObjectUIFlyer flyer = EngineHost.CreatePrefab("TargetFlyer").AddComponent<FieldObjectUIFlyer>();
        flyer.isTarget = true;
        flyer.ChangeValue = -1;
        // Setting both ends of each range to 4 leaves no spread in the target flyer's speed; it
        // also gets ChangeValue -1 and isTarget.
        flyer.speedRange = flyer.StartAnimaSpeedRange = new Vector2(4, 4);
        // field.root is the Game object, since Field sits under UI under the root, so the flyer
        // prefab lands in the same ContentAssistant as the chips.
        field.root.GetComponent<ContentAssistant>().cItems.Add(flyer.gameObject);
        layout.targetsOnScena = new Transform[Chip.chipTypes.Length];
        for (int i = 0; i < layout.targetsOnScena.Length; i++)
        {
            // One goal cell per chip type, in Chip.chipTypes order: the child is named after the
            // type, its cell after the type plus Target, and its ColorItem id is the index plus 1,
            // the colour numbering used in Load.
            layout.targetsOnScena[i] = AddChild(layout.transform, Chip.chipTypes[i]).transform;
            GameObject cell = AddChild(layout.targetsOnScena[i], Chip.chipTypes[i] + "Target");
            TargetColorMask mask = cell.AddComponent<TargetColorMask>();
            mask.ColorItem = new ContentColorItem { colorId = i + 1 };
            mask.counter = AddChild(cell.transform, "Count").AddComponent<TextMeshProUGUI>();
            mask.ImageCompleted = AddChild(cell.transform, "Done");
            cell.AddComponent<CounterIncrementer>().Label = mask.counter;
        }
    }

    /// <summary>
    /// The level's tutorial, over the field and outside the interface's raycast group: the hand
    /// that shows the swap, the pointers, the character with its bubble, Continue, Skip and the
    /// button that turns level tutorials off, the fog over the field (the mask camera follows the
    /// field camera; a quad a lit cell) and the interface fog around a pointed object. The free
    /// boosters' plan gives each level the booster its scenario's booster step shows.
    /// </summary>
    static void AddLevelTutorial(Transform ui)
    {
        ui.gameObject.AddComponent<CanvasGroup>();
        Transform root = ui.parent;
        CutScene cutScene = AddChild(root, "CutScene").AddComponent<CutScene>();
        Transform scene = cutScene.transform;
        // The cut-scene takes the same Camera object that the session and GameCamera use for the
        // field.
        cutScene.fieldCamera = root.GetComponent<SessionAssistant>().FieldCamera;
        cutScene.fogMaskCamera = AddChild(scene, "FogMaskCamera").AddComponent<Camera>();
        cutScene.fogMaskCamera.gameObject.AddComponent<MirrorCamera>();
        cutScene.swap = AddChild(scene, "SwapHand").transform;
        Transform pointers = AddChild(scene, "Pointers").transform;
        cutScene.pointerArrow = AddChild(pointers, "Arrow").AddComponent<ZXCutScPointer>().transform;
        cutScene.pointerFinger = AddChild(pointers, "Finger").AddComponent<ZXCutScPointer>().transform;
        cutScene.pointerFingerForLine = AddChild(pointers, "FingerForLine").AddComponent<ZXCutScPointer>().transform;
        // Only the arrow pointer starts active; the finger and finger-for-line pointers are
        // switched off from the start.
        cutScene.pointerFinger.gameObject.SetActive(false);
        cutScene.pointerFingerForLine.gameObject.SetActive(false);
        cutScene.CharactCommonAnim = AddChild(scene, "Characters").AddComponent<Animation>();
        Character girl = AddChild(cutScene.CharactCommonAnim.transform, "Girl").AddComponent<Character>();
        girl.bubble = AddChild(girl.transform, "Bubble");
        girl.bubbleText = AddChild(girl.bubble.transform, "Text").AddComponent<TextMeshProUGUI>();
        // The girl is the only character in the cut-scene's list; her Bubble child holds the Text
        // kept as bubbleText.
        cutScene.characters.Add(girl);
        cutScene.continue_button = AddButton(scene, "Continue");
        // Continue is wired to the cut-scene's Continue and kept as continue_button; Skip calls
        // Skip, and the tutorial switch gets a bare Button as on the settings page.
        cutScene.continue_button.onClick.AddListener(cutScene.Continue);
        AddButton(scene, "Skip").onClick.AddListener(cutScene.Skip);
        LevelTutorialShowButton turnOff = AddChild(scene, "TurnOffLevelTutorials").AddComponent<LevelTutorialShowButton>();
        turnOff.LevTutorButton = turnOff.gameObject.AddComponent<Button>();

        cutScene.fogAlphaQuadPrefab = EngineHost.CreatePrefab("CutSceneFogAlphaQuad");
        cutScene.fogAlphaQuadPrefab.AddComponent<FogOfWarAlphaPositioner>();
        // The fog mask holds the black sprite and the lit quads' setup, and starts inactive like
        // the interface fog below.
        cutScene.fogMask = AddChild(scene, "FogMask");
        cutScene.black = AddChild(cutScene.fogMask.transform, "black");
        cutScene.black.AddComponent<SpriteRenderer>();
        // The scene's list of lit quads starts with a spare one, hidden, that the first clearing drops.
        GameObject spareQuad = AddChild(AddChild(cutScene.fogMask.transform, "FogAlphaSetup").transform, "Quad");
        spareQuad.SetActive(false);
        cutScene.quadItemList.Add(spareQuad);
        cutScene.fogMask.SetActive(false);
        cutScene.mask = AddChild(scene, "Mask");
        cutScene.mask.AddComponent<MirrorTransform>();
        cutScene.UIFog = AddChild(scene, "UIFog");
        cutScene.UIFog.AddComponent<Image>();
        cutScene.UIFog.AddComponent<MirrorTransform>();
        cutScene.UIFog.AddComponent<ZXCutScMirrorScaleUI>();
        cutScene.UIFog.SetActive(false);

        cutScene.FreeBoostersPlan = cutScene.gameObject.AddComponent<FreeBoostersPlan>();
        // The Levels file is read again here, apart from AddWorldMaps. Each scenario step of type
        // ShowBooster in a level's field gives one entry: the level id from path and number, and
        // the booster id from the step's first parameter, so a level with two such steps yields
        // two entries for the same level.
        cutScene.FreeBoostersPlan.FreeBoosterDataArr = JsonConvert.DeserializeObject<LevelData[]>(Resources.Load<TextAsset>("Levels").text)
            .SelectMany(level => level.field.scenario.Where(x => x.actionType == CutScene.ActionType.ShowBooster)
                .Select(x => new FreeBoosterData { levelToFree = Level.GetLevelId(level.path, level.levelNumber), boosterID = x.param[0] })).ToArray();
        // Passing true includes inactive buttons. Every booster button, besides its own OnClick
        // from AddBoosterButton, now also calls the cut-scene's Continue when pressed.
        foreach (BoosterButton booster in ui.Find("Field/Boosters").GetComponentsInChildren<BoosterButton>(true))
            booster.GetComponent<Button>().onClick.AddListener(cutScene.Continue);
    }

    /// <summary>
    /// The colour goals bar: a counter a chip colour, shown while the level asks for that colour.
    /// </summary>
    static void AddColorTargetBar(Transform field)
    {
        GameObject bar = AddChild(field, "ColorTargetBar");
        bar.AddComponent<ModeMask>().visibleMask = new[] { FieldTarget.Color };
        ColorTargetBar colorBar = bar.AddComponent<ColorTargetBar>();
        // items and counters are parallel arrays: index i is chip type i, its object named after
        // the type with a Count text under it.
        colorBar.items = new Transform[Chip.chipTypes.Length];
        colorBar.counters = new TextMeshProUGUI[Chip.chipTypes.Length];
        for (int i = 0; i < colorBar.items.Length; i++)
        {
            colorBar.items[i] = AddChild(bar.transform, Chip.chipTypes[i]).transform;
            colorBar.counters[i] = AddChild(colorBar.items[i], "Count").AddComponent<TextMeshProUGUI>();
        }
    }

    /// <summary>
    /// The score goal's cell (the score asked for, ticked when reached, and the score still
    /// missing) and the sugar drops' count and tick in their cell, both made by the goals' layout.
    /// </summary>
    static void AddScoreAndObjectTargets(TargetLayout layout)
    {
        GameObject score = EngineHost.CreatePrefab("ScoreTarget");
        score.AddComponent<RectTransform>();
        // This assumes AddTargetLayout left the sugar drops cell at index 0; that cell gets its
        // RectTransform here, like the new score cell.
        layout.targetPrefabs[0].AddComponent<RectTransform>();
        score.AddComponent<ModeMask>().visibleMask = new[] { FieldTarget.Score };
        AddChild(score.transform, "Icon");
        AddTargetIndicator<TargetScoreIndicator>(score.transform, "TargetScore");
        // The ScoreLeft count also carries SUTargetScoreIndicator, next to the TargetScore
        // indicator made on the line above.
        AddTargetCount(score.transform, "ScoreLeft").gameObject.AddComponent<SUTargetScoreIndicator>();
        AddTargetIndicator<TargetIndicator>(layout.targetPrefabs[0].transform, "SugarDropsLeft");
        // The array is rebuilt rather than appended to: sugar drops stay first and the score cell
        // is second.
        layout.targetPrefabs = new[] { layout.targetPrefabs[0], score };
    }

    static void AddTargetIndicator<T>(Transform cell, string word) where T : TargetIndicator
    {
        // The Done mark starts hidden, and the Count label sits under the indicator, not under the
        // cell, showing the word passed in.
        T indicator = AddChild(cell, "Indicator").AddComponent<T>();
        indicator.ImageCompleted = AddChild(indicator.transform, "Done");
        indicator.ImageCompleted.SetActive(false);
        AddTargetCount(indicator.transform, word);
    }

    static DinaLabel AddTargetCount(Transform parent, string word)
    {
        // The key {0} is looked up through LocalizationAssistant like any key, and DinaLabel uses
        // the result as the format for the word's value; a word that nothing has put in
        // DinaLabel.words fills the slot with an empty string, and a null lookup gives an empty
        // label.
        DinaLabel count = AddChild(parent, "Count").AddComponent<DinaLabel>();
        count.key = "{0}";
        count.masks.Add(new DinaLabel.Mask { value = word });
        return count;
    }

    /// <summary>
    /// The duel's bar and the two sides' faces, shown on a duel level.
    /// </summary>
    static void AddDuelTargetPanel(Transform field)
    {
        GameObject panel = AddChild(field, "DuelTargetPanel");
        panel.AddComponent<ModeMask>().visibleMask = new[] { FieldTarget.Duel };
        DuelTargetPanel duel = panel.AddComponent<DuelTargetPanel>();
        duel.playerHead = AddChild(panel.transform, "PlayerHead").AddComponent<Image>();
        duel.aiHead = AddChild(panel.transform, "AiHead").AddComponent<Image>();
        duel.progressBar = AddChild(panel.transform, "ProgressBar").AddComponent<Image>();
        // The seven faces are sprites loaded by name from Resources: the player has three moods
        // and the AI a fourth, sad; a name with no sprite leaves its field null.
        duel.playerAngry = Resources.Load<Sprite>("PlayerAngry");
        duel.playerNeutral = Resources.Load<Sprite>("PlayerNeutral");
        duel.playerHappy = Resources.Load<Sprite>("PlayerHappy");
        duel.aiAngry = Resources.Load<Sprite>("AiAngry");
        duel.aiNeutral = Resources.Load<Sprite>("AiNeutral");
        duel.aiHappy = Resources.Load<Sprite>("AiHappy");
        duel.aiSad = Resources.Load<Sprite>("AiSad");
    }

    /// <summary>
    /// The field's dressing: its background (the level's by name in BackgroundPrefabs, else the
    /// map's) and the level's character icon in place of the level icon.
    /// </summary>
    static void AddFieldDressing(Transform field, LevelList levelList, ContentAssistant content)
    {
        AddChild(field, "Background").AddComponent<FieldBackground>();
        ItemPrefabs backgrounds = EngineHost.CreatePrefab("BackgroundPrefabs").AddComponent<ItemPrefabs>();
        // BackgroundPrefabs maps only the id Forest to ForestBackground, and goes into
        // ContentAssistant with the other prefabs.
        backgrounds.Prefabs = new[] { new ItemPrefabs.ItemInfo { ItemID = "Forest", PrefabRef = EngineHost.CreatePrefab("ForestBackground") } };
        content.cItems.Add(backgrounds.gameObject);
        // Each world's map prefab gets its own background prefab, Map1Background for world 1 and
        // so on, set on the LevelMap that AddMap put there.
        for (int world = 1; world <= levelList.MapPrefabs.Length; world++)
            levelList.MapPrefabs[world - 1].GetComponent<LevelMap>().background = EngineHost.CreatePrefab("Map" + world + "Background");
        AddChild(field, "LevelIconMask").AddComponent<FieldLevelIconMask>();
        // The Fox prefab joins ContentAssistant bare, with no components added here.
        content.cItems.Add(EngineHost.CreatePrefab("Fox"));
    }

    /// <summary>
    /// The trailers: the groups (Resources/TrailerGroups), a trailer a group's item (hit, it sends
    /// its items flying to the item's counter on the task panel), and the task panel's counters, shown for the level's group.
    /// </summary>
    static void AddTrailers(GameObject game, Transform field, ContentAssistant content)
    {
        TrailerGroupsAssistant groups = game.AddComponent<TrailerGroupsAssistant>();
        // PopulateObject writes the JSON's values into the component just added instead of making
        // a new object, so the TrailerGroupsAssistant on the root holds the groups.
        JsonConvert.PopulateObject(Resources.Load<TextAsset>("TrailerGroups").text, groups);
        game.AddComponent<TrailerAssistant>();
        GameObject panel = AddChild(field, "TrailerResources");
        panel.AddComponent<TrailerResourcesLayout>();
        Transform items = AddChild(panel.transform, "Items").transform;
        // Distinct leaves one entry per item id: an item listed in two groups still gets a single
        // panel mask, flyer and trailer.
        foreach (string item in groups.TrailerGroupInfoList.SelectMany(x => x.NonEmptyItemsInfo).Select(x => x.ItemId).Distinct())
        {
            AddChild(items, "MaterialTargetItem_" + item).AddComponent<TrailerResourceMask>().ResourceName = item;
            FieldObjectUIFlyer flyer = EngineHost.CreatePrefab(item + "Flyer").AddComponent<FieldObjectUIFlyer>();
            flyer.speedRange = flyer.StartAnimaSpeedRange = new Vector2(4, 4);
            flyer.ChangeValue = 1;
            content.cItems.Add(flyer.gameObject);
            TrailerGenerator generator = EngineHost.CreatePrefab("Trailer_" + item).AddComponent<TrailerGenerator>();
            generator.ItemID = item;
            // Each trailer's generator uses that item's flyer prefab, with CountForGeneration 2
            // and an empty list of start move animations.
            generator.UIContentForGeneration = flyer.gameObject;
            generator.CountForGeneration = 2;
            generator.StartMoveAnimations = new MoveAnimationParameters[0];
            generator.gameObject.AddComponent<Trailer>().hitEvent = new UnityEngine.Events.UnityEvent();
            // The Trailer's hit event is created here and calls the generator's Generate, so a hit
            // on the trailer is what sends the flyers.
            generator.GetComponent<Trailer>().hitEvent.AddListener(generator.Generate);
            content.cItems.Add(generator.gameObject);
        }
    }

    /// <summary>
    /// The hive: a field object from which, every second move, two bees pop out and fly to the
    /// moves counter.
    /// </summary>
    static void AddHive(ContentAssistant content)
    {
        // A one-level block that can hold a chip; AddBlock's default CanBeCrushedByNearSlot is
        // turned off on the next line along with Destroyable.
        Block hive = AddBlock<Block>("Hive", 1, true);
        hive.Destroyable = hive.CanBeCrushedByNearSlot = false;
        GameObject bee = EngineHost.CreatePrefab("Bee");
        // The bee plays a 0.3-second PopOut clip; in FieldObjectAnimation that keeps IsPlaying
        // true for 0.3 seconds at speed 1, or 0.15 seconds at speed 2.
        bee.AddComponent<FieldObjectAnimation>().Clips.Add(new AnimationClip { name = "PopOut", length = 0.3f });
        content.cItems.Add(bee);
        UIObjGenerator generator = hive.gameObject.AddComponent<UIObjGenerator>();
        generator.ContentForGeneration = bee;
        generator.DestinationObjName = "Moves";
        generator.ContentCount = 2;
        generator.StartAnimName = "PopOut";
        generator.StepsForGenerate = 2;
        // AddSwapListener returns the EveryStepEvent, so the generator's OneStepMoved runs on each
        // step.
        AddSwapListener(hive.gameObject).AddListener(generator.OneStepMoved);
        content.cItems.Add(hive.gameObject);
    }

    /// <summary>
    /// The in-level boosters' buttons on the field's HUD, each with its count in the profile and
    /// its logic, a child that the button wakes: the rocket (a tap clears the column), the nuclear
    /// bomb (the time bombs go at once), the freeze (the timer stops for a while) and the sapper
    /// (each time bomb gets more moves; its selector picks every time bomb).
    /// </summary>
    static void AddBoosterButtons(Transform field, SessionAssistant session)
    {
        // The BoosterList sits on Field/Boosters; FreeBoostersPlan waits for a BoosterList to
        // exist and searches its BoosterButtons by item id, so each boosterItemId set here is the
        // id a free booster must use.
        Transform list = AddChild(field, "Boosters").AddComponent<BoosterList>().transform;
        ZXBoosterRocket rocket = AddBoosterButton<ZXBoosterRocket>(list, "rocket");
        rocket.rocket = AddChild(rocket.transform, "Rocket").AddComponent<Animation>();
        rocket.rocket.clip = new AnimationClip { name = "Rocket", length = 1f };
        AddBoosterButton<ZXBoosterNuclearBomb>(list, "nuclearBomb");
        AddBoosterButton<ZXBoosterFreezeTime>(list, "freezeTime").freezeActionPrefab = EngineHost.CreatePrefab("FreezeTimeAction");
        // The sapper's selector sits on its Logic child, the object AddBoosterButton returns; it
        // takes up to 100 targets by the Sapper priorities.
        TargetSelectorBase bombs = AddBoosterButton<ZXBoosterSapper>(list, "sapper").gameObject.AddComponent<TargetSelectorBase>();
        bombs.Key = "Sapper";
        bombs.TargetCount = 100;
        session.TargetPriorities.Add(new TargetPriorityObject { Name = "Sapper" });
        // Last() is the object added on the line above, so the rule of random chips of subtype
        // TimeBomb belongs to Sapper.
        session.TargetPriorities.Last().IncludeDataList.Add(new TargetPriorityData { Priority = 1, PriorityType = TargetPriorityTypes.RandomChip, TargetSubtype = "TimeBomb" });
        AddBoosterButton<ZXBoosterAddLine>(list, "addLine");
        ZXBoosterBroom broom = AddBoosterButton<ZXBoosterBroom>(list, "broom");
        // The broom and the colour whizzbang may each take up to 100 targets, blocks for the broom
        // and random chips for the whizzbang, each under its own key.
        AddBoosterTargets(broom, "Broom", 100, session, TargetPriorityTypes.Block);
        broom.broomLocator = EngineHost.CreatePrefab("Broom").AddComponent<Animation>().gameObject;
        ZXBoosterColorWhizzbang whizzbang = AddBoosterButton<ZXBoosterColorWhizzbang>(list, "colorWhizzbang");
        AddBoosterTargets(whizzbang, "ColorWhizzbang", 100, session, TargetPriorityTypes.RandomChip);
        whizzbang.splintersPrefabs.Add(EngineHost.CreatePrefab("Splinter").AddComponent<ThrowSimulationWhizzbang>().gameObject);
        ZXBoosterDown down = AddBoosterButton<ZXBoosterDown>(list, "down");
        // Down and Exchange get selectors with a count of 0 and priority objects with no include
        // rules, since no kinds are passed.
        AddBoosterTargets(down, "Down", 0, session);
        down.downLocator = EngineHost.CreatePrefab("Down").AddComponent<Animation>().gameObject;
        ZXBoosterExchange exchange = AddBoosterButton<ZXBoosterExchange>(list, "exchange");
        AddBoosterTargets(exchange, "Exchange", 0, session);
        AddChild(exchange.transform, "Shining").SetActive(false);
        ZXBoosterFire fire = AddBoosterButton<ZXBoosterFire>(list, "fire");
        // Fire takes up to 3 blocks and the volcano up to 5 random chips; their fire animation and
        // fireball prefabs are made here too.
        AddBoosterTargets(fire, "Fire", 3, session, TargetPriorityTypes.Block);
        fire.fireLocator = EngineHost.CreatePrefab("Fire").AddComponent<Animation>().gameObject;
        ZXBoosterVolcano volcano = AddBoosterButton<ZXBoosterVolcano>(list, "volcano");
        AddBoosterTargets(volcano, "Volcano", 5, session, TargetPriorityTypes.RandomChip);
        volcano.fireballsPrefabs.Add(EngineHost.CreatePrefab("Fireball").AddComponent<ThrowSimulationVolcanoFireballs>().gameObject);
    }

    /// <summary>
    /// A booster's button with its count label and its logic, which waits, inactive.
    /// </summary>
    static T AddBoosterButton<T>(Transform list, string itemId) where T : IBoosterLogicPrimitive
    {
        // T must be a Component for AddComponent to accept it. The button and its Count label are
        // active, while the Logic child is switched off before T is added, so its Awake waits;
        // BoosterButton keeps a reference to that logic.
        Button button = AddButton(list, itemId);
        BoosterButton booster = button.gameObject.AddComponent<BoosterButton>();
        booster.boosterItemId = itemId;
        button.onClick.AddListener(booster.OnClick);
        GameObject count = AddChild(button.transform, "Count");
        count.AddComponent<TextMeshProUGUI>();
        // The count label reads the same item id as the button, so both refer to one inventory
        // item.
        count.AddComponent<ItemCounter>().itemID = itemId;
        GameObject logic = AddChild(button.transform, "Logic");
        logic.SetActive(false);
        T logicComponent = logic.AddComponent<T>();
        booster.logic = logicComponent;
        return logicComponent;
    }

    /// <summary>
    /// The booster's target selector, with its settings in the session under key: up to count
    /// targets of those kinds.
    /// </summary>
    static void AddBoosterTargets(IBoosterLogic logic, string key, int count, SessionAssistant session, params TargetPriorityTypes[] kinds)
    {
        // Key links two things that must match: the selector's Key and the priority object's Name.
        // Each kind passed becomes one include rule of priority 1, and Last() is the object added
        // just before.
        TargetSelectorBase selector = logic.gameObject.AddComponent<TargetSelectorBase>();
        selector.Key = key;
        selector.TargetCount = count;
        session.TargetPriorities.Add(new TargetPriorityObject { Name = key });
        foreach (TargetPriorityTypes kind in kinds)
            session.TargetPriorities.Last().IncludeDataList.Add(new TargetPriorityData { Priority = 1, PriorityType = kind });
    }

    /// <summary>
    /// The popup of the level picked on the map: the level's leaderboard in its scroll view (a row a
    /// player with a score, the heart that sends a friend a life) and the share button; the won
    /// level's reward pages hold the same board.
    /// </summary>
    static void AddLevelSelectedPopUp(Transform ui)
    {
        Transform page = AddPage(ui, "LevelSelectedPopUp").AddComponent<LevelSelectedPopUp>().transform;
        // The popup's board is made first; its row prefab is assigned once that prefab exists.
        LeaderBoard board = AddLeaderBoard(page);

        LeaderBoardItem item = EngineHost.CreatePrefab("LeaderBoardItem").AddComponent<LeaderBoardItem>();
        item.gameObject.AddComponent<RectTransform>();
        item.placeLabel = AddChild(item.transform, "Place").AddComponent<TextMeshProUGUI>();
        item.nameLabel = AddChild(item.transform, "Name").AddComponent<TextMeshProUGUI>();
        item.scoreLabel = AddChild(item.transform, "Score").AddComponent<TextMeshProUGUI>();
        item.greenBg = AddChild(item.transform, "GreenBg");
        item.arrowUp = AddChild(item.transform, "ArrowUp");
        item.redBg = AddChild(item.transform, "RedBg");
        item.arrowDown = AddChild(item.transform, "ArrowDown");
        item.shining = AddChild(item.transform, "Shining");
        item.avatar = AddChild(item.transform, "Avatar").AddComponent<UserAvatarUI>();
        item.sendLifeButton = AddButton(item.transform, "SendLife");
        item.sendLifeButton.onClick.AddListener(item.SendLifeToFriend);
        AddChild(item.sendLifeButton.transform, "Icons");
        AddChild(item.sendLifeButton.transform, "Arrow");
        board.itemPrefab = item;
        // The same row prefab serves three boards: this popup's and the ones added to WinAward and
        // AlchemistWinAward, made earlier by AddWinAwards; ui.Find returns null if either page is
        // absent, and the call then throws.
        foreach (string won in new[] { "WinAward", "AlchemistWinAward" })
            AddLeaderBoard(ui.Find(won)).itemPrefab = item;

        WinScorePresentationMask best = AddChild(page, "NewBestScore").AddComponent<WinScorePresentationMask>();
        // NewBestScore compares against this popup's board with EqualGreater, and its BestScore
        // text is kept as BestScoreLabel.
        best.mustBe = WinScorePresentationMask.ComparisonOperator.EqualGreater;
        best.leaderBoard = board;
        AddChild(best.transform, "Mark");
        best.BestScoreLabel = AddChild(best.transform, "BestScore").AddComponent<TextMeshProUGUI>();
        Button play = AddButton(page, "Play");
        // Play starts the level through FieldAssistant.StartLevel, which builds the field of
        // LevelProfile.main, starts the session, shows the Field page and shows the start
        // boosters.
        play.onClick.AddListener(() => FieldAssistant.main.StartLevel());
        // The back button keeps AddBackButton's listener that goes to the previous page, and then
        // resets SUBoosterButton.
        AddBackButton(page).GetComponent<Button>().onClick.AddListener(SUBoosterButton.Reset);
        AddStartLevelBoosters(ui, page, play);
    }

    /// <summary>
    /// A level's leaderboard in its scroll view, and the share button beside it. On a won level's
    /// reward page it marks the players the player passed and shows the share button when a friend
    /// was overtaken.
    /// </summary>
    static LeaderBoard AddLeaderBoard(Transform page)
    {
        ScrollRect scroll = AddChild(page, "Scroll").AddComponent<ScrollRect>();
        ScrollRectEnsureVisible snapper = scroll.gameObject.AddComponent<ScrollRectEnsureVisible>();
        LeaderBoard board = AddChild(scroll.transform, "LeaderBoard").AddComponent<LeaderBoard>();
        board.scrollRect = scroll;
        // ScrollRectEnsureVisible works on the board's RectTransform, which is created here and
        // handed to it as content.
        snapper.content = board.gameObject.AddComponent<RectTransform>();
        board.shareButton = AddButton(page, "Share").gameObject.AddComponent<ShareButton>();
        return board;
    }

    /// <summary>
    /// The start-level boosters: in the level popup their icons (a prefab each, its count and its
    /// chosen and free marks; a click picks it) and the booster tutorial of level 4 (the lightning
    /// given free, then Play); over the field the SUBoostersOnStartLevel page, a launcher a booster
    /// that puts it on the field when the level starts.
    /// </summary>
    static void AddStartLevelBoosters(Transform ui, Transform popup, Button play)
    {
        GameObject list = AddChild(popup, "Boosters");
        SUBoosterList boosters = list.AddComponent<SUBoosterList>();
        // SUBoostersOnStartLevel is a page of its own that lists Field together with the
        // launchers' panel.
        GameObject page = AddPage(ui, "SUBoostersOnStartLevel");
        UIAssistant.Page launchPage = new UIAssistant.Page { name = page.name };
        launchPage.panels.AddRange(new[] { "Field", page.name });
        ui.parent.GetComponent<UIAssistant>().pages.Add(launchPage);
        (string kind, string id, SUBoosterBase booster)[] kinds =
        {
            ("NuclearBomb", "suNuclearBomb", EngineHost.CreatePrefab("SUBoosterNuclearBomb").AddComponent<ZXSUBoosterNuclearBomb>()),
            ("FreezeTime", "suFreezeTime", EngineHost.CreatePrefab("SUBoosterFreezeTime").AddComponent<ZXSUBoosterFreezeTime>()),
            ("Lightning", "suLightning", EngineHost.CreatePrefab("SUBoosterLightning").AddComponent<SUBoosterLightning>()),
            ("Ladybird", "suLadybird", EngineHost.CreatePrefab("SUBoosterLadybird").AddComponent<SUBoosterLadybird>()),
            ("Bombs", "suBombs", EngineHost.CreatePrefab("SUBoosterBombs").AddComponent<SUBoosterBombs>())
        };
        // Each entry gives three parts: kind X names the icon prefab BoosterX and the launcher
        // XLauncher, id names the item counted and the Resources sprite, and the third is the
        // booster prefab the launcher gets; Lightning gives BoosterLightning, suLightning and
        // SUBoosterLightning.
        boosters.boosterPrefabsList = kinds.Select(x =>
        {
            GameObject icon = EngineHost.CreatePrefab("Booster" + x.kind);
            icon.AddComponent<RectTransform>();
            // The Button is taken from the icon's own object after ButtonSound is added, as in
            // AddButton; GetComponent returns null when no Button is there.
            Button button = icon.AddComponent<ButtonSound>().GetComponent<Button>();
            SUBoosterButton booster = icon.AddComponent<SUBoosterButton>();
            booster.boosterItemId = x.id;
            booster.visualPartIcon = Resources.Load<Sprite>(x.id);
            button.onClick.AddListener(booster.OnClick);
            AddChild(icon.transform, "Count").AddComponent<TextMeshProUGUI>();
            AddChild(icon.transform, "Chosen");
            AddChild(icon.transform, "Free");
            SUBoosterLauncher launcher = AddChild(page.transform, x.kind + "Launcher").AddComponent<SUBoosterLauncher>();
            launcher.BoosterId = x.id;
            launcher.boosterPrefab = x.booster;
            return icon;
        }).ToArray();

        SessionAssistant session = ui.parent.GetComponent<SessionAssistant>();
        // kinds[0] is the nuclear bomb; its selector takes up to 100 time bombs, the same rule as
        // the in-level sapper but under the key NuclearBomb.
        TargetSelectorBase timeBombs = kinds[0].booster.gameObject.AddComponent<TargetSelectorBase>();
        timeBombs.Key = "NuclearBomb";
        timeBombs.TargetCount = 100;
        session.TargetPriorities.Add(new TargetPriorityObject { Name = "NuclearBomb" });
        session.TargetPriorities.Last().IncludeDataList.Add(new TargetPriorityData { Priority = 1, PriorityType = TargetPriorityTypes.RandomChip, TargetSubtype = "TimeBomb" });
        ContentAssistant content = ui.parent.GetComponent<ContentAssistant>();
        // Every TimeBomb prefab already in cItems gets a BombSectors child, which is why
        // AddSpecialChips has to run first.
        foreach (GameObject bomb in content.cItems.Where(x => x.GetComponent<TimeBomb>()))
            AddChild(bomb.transform, "BombSectors");
        content.cItems.Add(EngineHost.CreatePrefab("NuclearBombUI"));
        ZXSUBoosterFreezeTime freeze = (ZXSUBoosterFreezeTime)kinds[1].booster;
        freeze.flyerUIPrefab = EngineHost.CreatePrefab("FreezeTimeUI");
        content.cItems.Add(freeze.flyerUIPrefab);
        // Indices follow the kinds array: 2 is Lightning with one horizontal and one vertical line
        // bomb, 3 is Ladybird with two ladybirds, 4 is Bombs with one plasma.
        kinds[2].booster.powerups = new[] { "HLineBomb", "VLineBomb" };
        kinds[3].booster.powerups = new[] { "Ladybird", "Ladybird" };
        kinds[4].booster.powerups = new[] { "Plasma" };
        // Only the last three booster prefabs go into ContentAssistant; the nuclear bomb and
        // freeze prefabs are not added, though NuclearBombUI and the freeze flyer prefab are.
        content.cItems.AddRange(kinds.Skip(2).Select(x => x.booster.gameObject));

        // Passing true finds the MapCutScene even when inactive; it is the one AddMapTutorials
        // made under the root, and the window is its tutorial window.
        MapCutScene cutScene = ui.parent.GetComponentInChildren<MapCutScene>(true);
        Transform window = ui.Find("MapTutorial/TutorialWindow");
        // Enum.Parse throws unless each step name is a MapTutorialType value. Both steps use the
        // tutorial window with its Pointer drawn to the target and the UI camera type; the targets
        // are named BoosterLightning and Play.
        foreach (var step in new[] { ("Tut_LevSelPopUp_Lightning", "BoosterLightning"), ("Tut_LevSelPopUp_Play", "Play") })
            cutScene.mapTutorDataList.Add(new MapCutScene.MapScenarioData
            {
                tutorName = (MapCutScene.MapTutorialType)System.Enum.Parse(typeof(MapCutScene.MapTutorialType), step.Item1),
                stringTutorName = step.Item1,
                tutorTargetObjName = step.Item2,
                tutorWind = window,
                tutObjectsMagnetizedToTarget = { window.Find("Pointer") },
                tutorCameraType = MapCutScene.MapTutCameraType.UI
            });
        // The list's CallMapTutorial holds two steps: the lightning step waits for a click on its
        // element, and the play step targets the popup's Play button and waits for a click on it.
        list.AddComponent<CallMapTutorial>().tutorialArray = new[]
        {
            new CallMapTutorial.CallMapTutorialSet { tutorialType = MapCutScene.MapTutorialType.Tut_LevSelPopUp_Lightning, tutTypeInfo = new TutorialTypeInfo { TutorialTypeId = "Tut_LevSelPopUp_Lightning" },
                waitClickType = WaitForClickType.WaitForElementClick, WinText = new LocalizedField { key = "tutorial_start_booster" } },
            new CallMapTutorial.CallMapTutorialSet { tutorialType = MapCutScene.MapTutorialType.Tut_LevSelPopUp_Play, tutTypeInfo = new TutorialTypeInfo { TutorialTypeId = "Tut_LevSelPopUp_Play" },
                targetObject = play.transform, waitClickType = WaitForClickType.WaitForElementClick, WinText = new LocalizedField { key = "tutorial_level_play" } }
        };
        boosters.LevSelPopupPlayTutor = new TutorialTypeInfo { TutorialTypeId = "Tut_LevSelPopUp_Play" };
        // The tutorial string is built from parts: the list object is named Boosters, so the value
        // is Tut_LevSelPopUp_Lightning1Boosters0.
        boosters.tutorials = new System.Collections.Generic.List<SUTutorData> { new SUTutorData { boosterID = "suLightning", tutorLevel = 4, tutorTypeAndParams = "Tut_LevSelPopUp_Lightning1" + list.name + "0" } };
    }

    /// <summary>
    /// The special chips' prefabs (paint, plasma, ladybird, +moves/+time, time bomb, line bombs,
    /// sugar; the coloured ones a prefab a colour, named kind + colour), the paint's drop and the
    /// ladybird's feathers, the selectors' target settings, the mix scores, and the icons on the
    /// field's moves and time where a +moves/+time chip flies.
    /// </summary>
    static void AddSpecialChips(ContentAssistant content, SessionAssistant session, ScoreAssistant score, Transform ui)
    {
        GameObject drop = EngineHost.CreatePrefab("PaintDrop");
        drop.AddComponent<ThrowSimulation>();
        AddChild(drop.transform, "Shadow").AddComponent<SpriteRenderer>();
        AddChild(drop.transform, "Drop").AddComponent<SpriteRenderer>();
        GameObject feather = EngineHost.CreatePrefab("Feather");
        feather.AddComponent<ZXParticleColorSetter>();
        content.cItems.AddRange(new[] { drop, feather });
        // Every coloured kind gets one prefab per entry of Chip.chipTypes.
        // FieldAssistant.GetNewBomb finds them by kind plus colour: Paint in colour 0 looks for
        // Paint plus chipTypes[0], made here, while Plasma has no coloured prefab and is made
        // colourless with id -1.
        foreach (string color in Chip.chipTypes)
        {
            // These coloured SimpleChip prefabs sit beside the colourless SimpleChip of
            // AddContent; GetNewSimpleChip asks for SimpleChip with no colour suffix and so takes
            // that colourless one.
            AddChipPrefab(content, "SimpleChip", color).AddComponent<SimpleChip>().ChipType = "SimpleChip";
            AddChipPrefab(content, "VLineBomb", color).AddComponent<LineBomb>().ChipType = "VLineBomb";
            AddChipPrefab(content, "HLineBomb", color).AddComponent<LineBomb>().ChipType = "HLineBomb";
            AddChipPrefab(content, "TimeBomb", color).AddComponent<TimeBomb>().ChipType = "TimeBomb";
            ReduceLimitChip reduceLimit = AddChipPrefab(content, "ReduceLimitChip", color, "Destroying").AddComponent<ReduceLimitChip>();
            reduceLimit.ChipType = "ReduceLimitChip";
            reduceLimit.QToAdd = 5;
            // Paint's clips are its four eating directions and two destroy clips, each 0.3 seconds
            // long from AddChipPrefab.
            GameObject paint = AddChipPrefab(content, "Paint", color, "Eat_Right", "Eat_Left", "Eat_Up", "Eat_Down", "PaintEatDestroy", "Destroying");
            paint.AddComponent<TargetSelectorBase>().Key = "Paint";
            PaintChip paintChip = paint.AddComponent<PaintChip>();
            paintChip.ChipType = "Paint";
            paintChip.DropPrefab = drop;
            GameObject bird = AddChipPrefab(content, "Ladybird", color, "Flying", "Destroying");
            bird.AddComponent<TargetSelectorBase>().Key = "Ladybird";
            bird.AddComponent<ZXColorGetter>();
            Ladybird ladybird = bird.AddComponent<Ladybird>();
            ladybird.ChipType = "Ladybird";
            // One feather prefab serves as both the start and the finish feather of each ladybird.
            ladybird.featherStartPrefab = ladybird.featherFinishPrefab = feather;
        }
        GameObject plasma = AddChipPrefab(content, "Plasma", null, "Move", "Hide");
        plasma.AddComponent<Animation>();
        plasma.AddComponent<TargetSelectorBase>().Key = "Plasma";
        PlasmaChip plasmaChip = plasma.AddComponent<PlasmaChip>();
        plasmaChip.ChipType = "Plasma";
        // Plasma is made once, without colour, and lists Paint and Ladybird as swapAndBornSame.
        plasmaChip.swapAndBornSame = new[] { "Paint", "Ladybird" };
        GameObject sugar = AddChipPrefab(content, "SugarChip", null);
        // The sugar chip is marked not destroyable on Chip, and its ChipType is Sugar while its
        // prefab name is SugarChip; the global ignore uses Sugar.
        sugar.GetComponent<Chip>().destroyable = false;
        sugar.AddComponent<SugarChip>().ChipType = "Sugar";
        session.TargetGlobalIgnores.Add(new TargetGlobalIgnore { ObjectName = "Sugar", IgnoreType = TargetIgnoreType.None });

        // Paint, Plasma and Ladybird each get one priority object, named as the selectors' Keys
        // set above.
        foreach (string selector in new[] { "Paint", "Plasma", "Ladybird" })
            session.TargetPriorities.Add(new TargetPriorityObject { Name = selector });
        session.TargetPriorities.Last().IncludeDataList.AddRange(new[] {
            new TargetPriorityData { Priority = 3, PriorityType = TargetPriorityTypes.SugarDrop, IsTarget = true, TargetType = FieldTarget.SugarDrop, Potential = 20 },
            new TargetPriorityData { Priority = 2, PriorityType = TargetPriorityTypes.RandomChip, IsTarget = true, TargetType = FieldTarget.Color, Potential = 10 },
            new TargetPriorityData { Priority = 1, PriorityType = TargetPriorityTypes.Scores, Potential = 1 } });
        string[] special = { "Paint", "Plasma", "Ladybird" };
        // Each of the three special kinds is paired with eight partners, the three specials and
        // five others, giving 24 mix entries of 200; Paint with Plasma and Plasma with Paint are
        // separate entries.
        foreach (string a in special)
            foreach (string b in special.Concat(new[] { "SimpleChip", "TimeBomb", "VLineBomb", "HLineBomb", "ReduceLimitChip" }))
                score.ChipMixScoreList.Add(new ScoreAssistant.MixScoreData { a = a, b = b, score = 200 });
        score.CreateSpecialChipScoreList.Add(new ScoreAssistant.ChipScoreData { chipType = "Ladybird", score = 60 });
        score.CreateSpecialChipScoreList.Add(new ScoreAssistant.ChipScoreData { chipType = "Paint", score = 100 });
        // Simple chips and the two line bombs score 20 when a bomb explosion destroys them, one
        // score level each.
        foreach (string chipType in new[] { "SimpleChip", "VLineBomb", "HLineBomb" })
            score.FieldObjectScoreList.Add(new ScoreAssistant.FieldObjectScoreData { ObjectName = chipType, scores = { new ScoreAssistant.FieldObjectDetailScoreData {
                ByWho = DestroyByWho.BombExplotion, levels = { new ScoreAssistant.ScoreData { score = 20 } } } } });
        // Field/Moves and Field/Time exist from AddFieldPages; each gets an Icon child here.
        foreach (string counter in new[] { "Moves", "Time" })
            AddChild(ui.Find("Field/" + counter), "Icon");
    }

    /// <summary>
    /// A chip's prefab named kind + colour, with its animation clips.
    /// </summary>
    static GameObject AddChipPrefab(ContentAssistant content, string type, string color, params string[] clips)
    {
        // A null colour adds nothing to the name, so Plasma stays Plasma. Each clip is 0.3
        // seconds, so in FieldObjectAnimation a clip queued behind another starts from the first
        // clip's end, 0.3 seconds after it began at speed 1.
        GameObject chip = EngineHost.CreatePrefab(type + color);
        chip.AddComponent<Chip>();
        chip.AddComponent<FieldObjectAnimation>().Clips = clips.Select(x => new AnimationClip { name = x, length = 0.3f }).ToList();
        chip.AddComponent<BoxCollider2D>();
        content.cItems.Add(chip);
        return chip;
    }

    /// <summary>
    /// A tab of the mailbox: its toggle, the area its requests fill and the no-mail label.
    /// </summary>
    static TabPage AddMailTab(MailPage mail, ToggleGroup tabs, string name, UnityEngine.Events.UnityAction<TabPage> init, UnityEngine.Events.UnityAction<TabPage> show)
    {
        TabPage tab = AddChild(mail.transform, name).AddComponent<TabPage>();
        tab.Tab = AddToggle(tabs.transform, name + "Tab");
        tab.Tab.group = tabs;
        // OnInit and OnShow get the MailPage methods passed in, and the tab's toggle joins the
        // shared group.
        tab.OnInit.AddListener(init);
        tab.OnShow.AddListener(show);
        AddChild(tab.transform, "Area");
        // The empty-mail label object is named Mail=0 and shows the text of mail_empty.
        AddLabel(tab.transform, "Mail=0", "mail_empty");
        return tab;
    }

    /// <summary>
    /// A request in the mailbox (a life or another item given, or a life wished for): the friend's
    /// avatar and name, and OK.
    /// </summary>
    static MailRequest AddMailRequest(string name, MailRequestTypes type, string item = "life", int count = 1)
    {
        MailRequest request = EngineHost.CreatePrefab(name).AddComponent<MailRequest>();
        request.RequestType = type;
        // The defaults give one life, used by GiftLife and WishLife; only the item and count
        // change for the other gifts.
        request.ItemId = new InventoryItemInfo { ItemID = item, Count = count };
        request.Avatar = AddChild(request.transform, "Avatar").AddComponent<UserAvatarUI>();
        request.Title = AddChild(request.transform, "Title").AddComponent<TextMeshProUGUI>();
        AddButton(request.transform, "Ok").onClick.AddListener(request.OkButtonPressed);
        return request;
    }

    /// <summary>
    /// The gift rules and daily chests of Resources/DailyBonus, and the daily bonus page: the row of
    /// small chests (today's marked), the day, the big chest that opens, the rolled awards and OK.
    /// </summary>
    static void AddDailyBonus(Transform ui)
    {
        DailyBonusData data = JsonConvert.DeserializeObject<DailyBonusData>(Resources.Load<TextAsset>("DailyBonus").text);
        GiftAssistant gifts = ui.parent.gameObject.AddComponent<GiftAssistant>();
        gifts.DailyScale = data.scale;
        // The scale, the gift limits and the chest list go to the GiftAssistant on the root as the
        // file gives them.
        gifts.TransmittedGiftList = data.gifts;
        gifts.DailyChestList = data.chests;
        for (int i = 0; i < data.chests.Count; i++)
        {
            // Chests are named by position from 1: the first entry gets Chest1, with the sprites
            // Chest1 and Chest1Open, and the prefab is then stored on that same entry.
            GameObject chest = EngineHost.CreatePrefab("Chest" + (i + 1));
            chest.AddComponent<Animation>();
            AddChild(chest.transform, "Image").AddComponent<Image>().sprite = Resources.Load<Sprite>(chest.name);
            AddChild(chest.transform, "ChestOpen").AddComponent<Image>().sprite = Resources.Load<Sprite>(chest.name + "Open");
            data.chests[i].ChestPrefab = chest;
        }

        GameObject page = AddPage(ui, "win_DailyBonus");
        DailyBonusPopup popup = page.AddComponent<DailyBonusPopup>();
        // Each container field of the popup is an array holding one object.
        popup.SmallChestsContainers = new[] { AddChild(page.transform, "SmallChests").transform };
        Transform bigChest = AddChild(page.transform, "BigChest").transform;
        bigChest.gameObject.AddComponent<Animator>();
        AddChild(bigChest, "RedCheast").AddComponent<Image>();
        AddChild(bigChest, "RedCheastOpen").AddComponent<Image>();
        popup.BigChestContainers = new[] { bigChest };
        popup.calendarLabels = new[] { AddChild(page.transform, "Day").AddComponent<TextMeshProUGUI>() };
        ItemUIContainer awards = AddChild(AddChild(page.transform, "AwardContainer").transform, "Awards").AddComponent<ItemUIContainer>();
        awards.Key = "awards";
        // The awards container is keyed awards and holds at most 3 items, like the award
        // containers of the game finish, collection and altar gift pages.
        awards.ItemsMax = 3;
        popup.AwardContainers = new[] { awards.transform.parent };

        GameObject place = EngineHost.CreatePrefab("DailyChestPlace");
        DailyBonusSmallChest smallChest = place.AddComponent<DailyBonusSmallChest>();
        smallChest.DayText = AddChild(place.transform, "Days").AddComponent<TextMeshProUGUI>();
        smallChest.ChestContainer = AddChild(place.transform, "Chest");
        // Each small chest place names the animations ChestToday and ChestIdle and holds a Days
        // text and a Chest child.
        smallChest.TodayAnimation = "ChestToday";
        smallChest.IdleAnimation = "ChestIdle";
        popup.ChestPlacePrefab = place;
        AddButton(page.transform, "OK").onClick.AddListener(popup.OKButtonPressed);
    }

    /// <summary>
    /// Resources/DailyBonus: the period the daily bonus counts in, its chests, and the limits on
    /// gifts sent to friends.
    /// </summary>
    class DailyBonusData
    {
        /// <summary>
        /// Json.NET reads an enum from its name or its number, so scale may be written as Day or as
        /// 0.
        /// </summary>
        public DailyScaleTypes scale;
        public System.Collections.Generic.List<DailyBonusChestData> chests;
        public System.Collections.Generic.List<TransmittedGiftLimitation> gifts;
    }

    /// <summary>
    /// A mine's upgrade popup: the mine's picture for its level, the counts before and after, the
    /// price, and Upgrade.
    /// </summary>
    static void AddUpgradeMinePage(Transform ui)
    {
        GameObject page = AddPage(ui, "UpgradeMine");
        UpgradeMinePopup popup = page.AddComponent<UpgradeMinePopup>();
        // One group per BuildingResourceType value, named Upgrade plus the value, with a Building
        // child holding Level1 to Level3 pictures; a value added to the enum gets its group from
        // this loop.
        foreach (BuildingResourceType resource in System.Enum.GetValues(typeof(BuildingResourceType)))
        {
            Transform pictures = AddChild(AddChild(page.transform, "Upgrade" + resource).transform, "Building").transform;
            for (int level = 1; level <= 3; level++)
                AddChild(pictures, "Level" + level);
        }
        foreach (string label in new[] { "CountFromLabel", "CountToLabel", "PriceLabel" })
            AddChild(page.transform, label).AddComponent<TextMeshProUGUI>();
        // Upgrade calls the popup's UpgradeMine; the three labels are plain texts with fixed
        // names.
        AddButton(page.transform, "Upgrade").onClick.AddListener(popup.UpgradeMine);
        AddBackButton(page.transform);
    }

    /// <summary>
    /// The collections: the album (a tab a kind of collectable, a card each), the chest page (a panel
    /// a set with its cards and chest), a card's popup and the popup of a claimed set's rewards. The
    /// sets of each world, and which of the map's buildings are collectables, come from
    /// Resources/Collections. The HUD's Collections button opens the album.
    /// </summary>
    static void AddCollections(Transform ui, LevelList levelList)
    {
        CollectionSetData[] sets = JsonConvert.DeserializeObject<CollectionSetData[]>(Resources.Load<TextAsset>("Collections").text);
        // Sets are split by world number; a world with no sets still gets a CollectionChestMap
        // with an empty group list.
        for (int world = 1; world <= levelList.MapPrefabs.Length; world++)
            AddCollectionSets(levelList.MapPrefabs[world - 1], sets.Where(x => x.world == world).ToArray());
        // One card prefab serves both the album and the chest page.
        GameObject card = AddCollectionCard();

        GameObject album = AddPage(ui, "Collections");
        CollectionsPageController controller = album.AddComponent<CollectionsPageController>();
        controller.CollectionsCommonParamsObject = album;
        album.AddComponent<CollectionsCommonParams>();
        controller.ItemPrefab = card;
        ToggleGroup tabs = AddChild(album.transform, "Tabs").AddComponent<ToggleGroup>();
        controller.buttonsParent = tabs.gameObject;
        // Each tab pairs a toggle with its badge and a TabPage whose prepare and show events call
        // the controller's methods for that kind; Characters starts on.
        AddCollectionTab(album.transform, AddTab(tabs, "CharactersTab", NotificationCounterNames.CollectionsCharactersPanel, true), "Characters", controller.CharactersOnPrepare, controller.CharactersOnShow);
        AddCollectionTab(album.transform, AddTab(tabs, "BuildingsTab", NotificationCounterNames.CollectionsBuildingsPanel, false), "Buildings", controller.BuildingsOnPrepare, controller.BuildingsOnShow);
        AddCollectionTab(album.transform, AddTab(tabs, "ObstaclesTab", NotificationCounterNames.CollectionsObstaclesPanel, false), "Obstacles", controller.ObstaclesOnPrepare, controller.ObstaclesOnShow);
        AddWorldBadge(album.transform, "Chests", NotificationCounterNames.CollectionsChest);
        // Chests gets its badge from AddWorldBadge and then a second listener that opens
        // CollectionChest.
        album.transform.Find("Chests").GetComponent<Button>().onClick.AddListener(() => UIAssistant.main.ShowPage("CollectionChest"));
        AddBackButton(album.transform);

        GameObject chests = AddPage(ui, "CollectionChest");
        CollectionChestController chestController = chests.AddComponent<CollectionChestController>();
        chestController.ParentForGroups = AddChild(chests.transform, "Sets").transform;
        chestController.CardPrefab = card;
        chestController.GroupItemPrefab = AddCollectionSetPanel();
        AddBackButton(chests.transform);

        GameObject itemPage = AddPage(ui, "win_CollectionItem");
        WinCollectionItemPopup itemPopup = itemPage.AddComponent<WinCollectionItemPopup>();
        itemPopup.Title = AddChild(itemPage.transform, "Title").AddComponent<TextMeshProUGUI>();
        itemPopup.Description = AddChild(itemPage.transform, "Description").AddComponent<TextMeshProUGUI>();
        itemPopup.ImageContainer = AddChild(itemPage.transform, "Image").transform;
        AddBackButton(itemPage.transform);

        GameObject awardPage = AddPage(ui, "win_MixAwardCollection");
        awardPage.AddComponent<MixAwardPopupCollection>();
        ItemUIContainer awards = AddChild(AddChild(awardPage.transform, "AwardContainer").transform, "Awards").AddComponent<ItemUIContainer>();
        awards.Key = "awards";
        awards.ItemsMax = 3;
        AddBackButton(awardPage.transform);

        // Finds the HUD button made by AddWorldBadge in Load, so AddCollections must run after it.
        ui.Find("LevelListUI/Collections").GetComponent<Button>().onClick.AddListener(() => UIAssistant.main.ShowPage("Collections"));
    }

    /// <summary>
    /// A world's sets on its map (CollectionChestMap), and on each building of a set its collection
    /// attributes (its album key and kind, its set) and the changers of the album's and the chests'
    /// badges.
    /// </summary>
    static void AddCollectionSets(GameObject map, CollectionSetData[] sets)
    {
        // Each set becomes a group with its name, rewards and a white back colour.
        map.AddComponent<CollectionChestMap>().groups = sets.Select(x => new CollectionChestGroupInfo { GroupName = x.name, RewardItems = x.rewards, BackColor = Color.white }).ToArray();
        foreach (CollectionSetData set in sets)
            foreach (CollectionBuildingData data in set.buildings)
            {
                Building building = map.transform.Find(data.name).GetComponent<Building>();
                // A building gets two attributes: under the album's key its own name and type,
                // under the chest's key its set's name and type. It must already be a direct child
                // of the map, placed there by AddBuilding.
                building.AdditionalAttributeses = new[]
                {
                    new BuildingAttributes(CollectionsPageController.CollectionKey, data.name, data.type),
                    new BuildingAttributes(CollectionChestController.CollectionKey, set.name, data.type)
                };
                building.PopupDescription.key = data.description;
                // Obstacles and characters feed their own album badges and every other type feeds
                // the buildings badge; the chest badge changer is added whatever the type.
                building.gameObject.AddComponent<WorldNotifCountChangerCollect>().CounterName = data.type == BuildingType.Obstacle ? NotificationCounterNames.CollectionsObstaclesPanel
                    : data.type == BuildingType.Character ? NotificationCounterNames.CollectionsCharactersPanel : NotificationCounterNames.CollectionsBuildingsPanel;
                building.gameObject.AddComponent<WorldNotificationCounterChanger>().CounterName = NotificationCounterNames.CollectionsChest;
            }
    }

    /// <summary>
    /// A collection card: its title, picture and lock (with the hint the lock shows); pressing the
    /// card opens its popup, pressing the lock shows the hint.
    /// </summary>
    static GameObject AddCollectionCard()
    {
        GameObject prefab = EngineHost.CreatePrefab("CollectionCard");
        prefab.AddComponent<RectTransform>();
        prefab.AddComponent<Animation>();
        Button button = prefab.AddComponent<Button>();
        CollectionOnPageItem card = prefab.AddComponent<CollectionOnPageItem>();
        // Pressing the card calls OnClick and pressing its Locked child calls OnLockClick; the
        // unlock and locked-click clips are given names only.
        button.onClick.AddListener(card.OnClick);
        card.UnlockingAnim = new AnimationClip { name = "CardUnlock" };
        card.LockedClickAnim = new AnimationClip { name = "CardLockedClick" };
        AddChild(prefab.transform, "Title").AddComponent<TextMeshProUGUI>();
        card.imageContainer = AddChild(prefab.transform, "Image").AddComponent<RectTransform>();
        Button locked = AddButton(prefab.transform, "Locked");
        locked.onClick.AddListener(card.OnLockClick);
        GameObject lockText = AddChild(locked.transform, "LockText");
        lockText.AddComponent<TextMeshProUGUI>();
        card.LockText = lockText.AddComponent<DinaLabel>();
        // The lock text is a DinaLabel keyed collection_locked with no masks, so no words are
        // filled into it.
        card.LockText.key = "collection_locked";
        return prefab;
    }

    static void AddCollectionTab(Transform album, Toggle tab, string name, UnityEngine.Events.UnityAction<TabPage> onPrepare, UnityEngine.Events.UnityAction<TabPage> onShow)
    {
        TabPage page = AddChild(album, name).AddComponent<TabPage>();
        // The page's notification name is read from the WorldNotificationCounter that AddTab put
        // on the toggle, its first and only counter.
        page.NotificationName = tab.GetComponent<WorldNotificationCounter>().CounterNames[0];
        page.Tab = tab;
        page.OnPrepare.AddListener(onPrepare);
        page.OnShow.AddListener(onShow);
        AddChild(page.transform, "Cards").AddComponent<GridLayoutGroup>();
    }

    /// <summary>
    /// A set's panel on the chest page: its cards, its background, its chest closed, opened or
    /// completed, and Claim.
    /// </summary>
    static GameObject AddCollectionSetPanel()
    {
        GameObject prefab = EngineHost.CreatePrefab("CollectionSet");
        CollectionChestGroup group = prefab.AddComponent<CollectionChestGroup>();
        group.ColorizedBack = AddChild(prefab.transform, "Back").AddComponent<Image>();
        group.ParentForCards = AddChild(prefab.transform, "Cards").transform;
        group.ChestClosed = AddChild(prefab.transform, "ChestClosed");
        group.ChestOpened = AddChild(prefab.transform, "ChestOpened");
        group.ChestCompleted = AddChild(prefab.transform, "ChestCompleted");
        Button claim = AddButton(prefab.transform, "Claim");
        claim.onClick.AddListener(group.ClaimBtnPressed);
        group.ClaimButton = claim.gameObject;
        return prefab;
    }

    /// <summary>
    /// Resources/Collections: a set of a world, its rewards and its buildings, each with its kind in
    /// the album and the key of its description.
    /// </summary>
    class CollectionSetData
    {
        public int world;
        public string name;
        public InventoryPrefabItemInfo[] rewards;
        public CollectionBuildingData[] buildings;
    }

    class CollectionBuildingData
    {
        public string name;
        public BuildingType type;
        public string description;
    }

    static void AddChangeGameModePage(Transform ui)
    {
        // The ToggleGroup sits on the page itself, so the three mode toggles exclude each other;
        // each toggle knows its mode and gets the popup through SetPopup.
        ToggleGroup group = AddPage(ui, "ChangeGameMode").AddComponent<ToggleGroup>();
        Transform page = group.transform;
        ChangeGamemodePopup popup = page.gameObject.AddComponent<ChangeGamemodePopup>();
        AddLabel(page, "Title", "change_mode_title");
        foreach (GameLimitationForUI mode in new[] { GameLimitationForUI.Relax, GameLimitationForUI.Moves, GameLimitationForUI.Time })
        {
            Toggle toggle = AddToggle(page, mode.ToString());
            toggle.group = group;
            GameModeToggle modeToggle = toggle.gameObject.AddComponent<GameModeToggle>();
            modeToggle.GameplayType = mode;
            modeToggle.SetPopup(popup);
        }
        AddBackButton(page);
    }

    static void AddBuyCoinsPage(Transform ui)
    {
        Transform page = AddPage(ui, "win_BuyCoins").transform;
        winBuyCoins buyCoins = page.gameObject.AddComponent<winBuyCoins>();
        AddLabel(page, "Title", "buy_coins_title");
        AddChild(page, "YouNeed").AddComponent<GoldEnoughCounter>();
        buyCoins.goldCards = new winBuyCoins.GoldCardItem[goldPacks.Length];
        // One card per gold pack, in goldPacks order: the button named after the product id, an
        // IAPButton with that id, and a Coins text with the coin count, for example 300 on
        // gold_300.
        for (int i = 0; i < goldPacks.Length; i++)
        {
            Button card = AddButton(page, goldPacks[i].productId);
            card.gameObject.AddComponent<IAPButton>().productId = goldPacks[i].productId;
            GameObject coins = AddChild(card.transform, "Coins");
            coins.AddComponent<TextMeshProUGUI>().text = goldPacks[i].coins.ToString();
            buyCoins.goldCards[i] = new winBuyCoins.GoldCardItem { card = card.gameObject, coinsInCard = coins };
        }
        AddBackButton(page);
    }

    /// <summary>
    /// The bandit, opened from the field's HUD over the field: its machine (spin, buy a spin), the
    /// coins its gold flies to, and the reward flyers (the life's first, as WinLife and WinMoves
    /// take the first; the gold's 100 coins; the boosters' drop); the lives page a won life flies
    /// to. The bandit drops the start-level boosters' power-ups (AddStartLevelBoosters) onto the field.
    /// </summary>
    static void AddBanditPages(Transform ui)
    {
        UIAssistant uiAssistant = ui.parent.GetComponent<UIAssistant>();
        Transform page = AddPage(ui, "Bandit").transform;
        GameObject coins = AddChild(page, "Coins");
        coins.AddComponent<ItemCounter>().itemID = "seed";
        coins.AddComponent<CounterIncrementer>().Label = coins.GetComponent<TextMeshProUGUI>();
        AddFlyerTarget(coins, IconFlyer.FlyerType.Gold);
        GameObject lives = AddChild(AddPage(ui, "LifesIconUI").transform, "Lives");
        lives.AddComponent<ItemCounter>().itemID = "life";
        AddFlyerTarget(lives, IconFlyer.FlyerType.Life);
        // Two pages are registered from these arrays, the first name being the page and the rest
        // its panels: Bandit lists Field and Bandit, and LifesIconUI lists Field, Bandit and
        // LifesIconUI.
        foreach (string[] panels in new[] { new[] { "Bandit", "Field", "Bandit" }, new[] { "LifesIconUI", "Field", "Bandit", "LifesIconUI" } })
        {
            uiAssistant.pages.Add(new UIAssistant.Page { name = panels[0] });
            uiAssistant.pages.Last().panels.AddRange(panels.Skip(1));
        }

        GameObject machine = AddChild(page, "Machine");
        machine.AddComponent<Animator>();
        BanditPopup bandit = machine.AddComponent<BanditPopup>();
        AddChild(AddChild(machine.transform, "Body").transform, "Text");
        AddButton(machine.transform, "Spin").onClick.AddListener(bandit.StartGame);
        AddButton(machine.transform, "Buy").onClick.AddListener(bandit.Purchase);
        // The life flyer heads for the lives counter of LifesIconUI, and the gold flyer for the
        // bandit's own coins counter, carrying 100 seed.
        IconUIFlyer life = AddChild(machine.transform, "LifeFlyer").AddComponent<IconUIFlyer>();
        life.flyerType = IconFlyer.FlyerType.Life;
        life.flyerTarget = lives.GetComponent<FlyerTarget>();
        IconUIFlyer gold = AddChild(machine.transform, "GoldFlyer").AddComponent<IconUIFlyer>();
        gold.flyerType = IconFlyer.FlyerType.Gold;
        gold.flyerTarget = coins.GetComponent<FlyerTarget>();
        gold.inventoryName = "seed";
        gold.inventoryValue = 100;
        AddChild(machine.transform, "BoosterFlyer").AddComponent<BanditBonusFlyer>();
        // The back button is renamed Close; its listener still goes to the previous page.
        AddBackButton(page).name = "Close";
        // The field HUD gets a Bandit button that opens the Bandit page over the field.
        AddButton(ui.Find("Field"), "Bandit").onClick.AddListener(() => UIAssistant.main.ShowPage("Bandit"));

    }

    /// <summary>
    /// The popup of the game's end after a time bomb went off: the sapper (its count; it adds the
    /// time bombs' sectors and the level goes on) or back (the level is lost).
    /// </summary>
    static void AddTimeBombPopup(Transform ui)
    {
        Transform page = AddPage(ui, "TimeBombPopup").transform;
        Button button = AddButton(page, "Sapper");
        // A second sapper logic lives on this button, with its own selector under the same key
        // Sapper as the in-level booster and up to 100 targets.
        TargetSelectorBase bombs = button.gameObject.AddComponent<TargetSelectorBase>();
        bombs.Key = "Sapper";
        bombs.TargetCount = 100;
        // The listeners are added in this order: the sapper's BoosterActivateInGameEnd first, then
        // the switch to the Field page.
        button.onClick.AddListener(button.gameObject.AddComponent<ZXBoosterSapper>().BoosterActivateInGameEnd);
        button.onClick.AddListener(() => UIAssistant.main.ShowPage("Field"));
        GameObject count = AddChild(button.transform, "Count");
        count.AddComponent<TextMeshProUGUI>();
        // The count shows the sapper item, the same id as the in-level sapper button.
        count.AddComponent<ItemCounter>().itemID = "sapper";
        AddBackButton(page);
    }

    static HelpItem AddHelpPage(Transform ui, string name, ShowLaw showLaw)
    {
        Transform page = AddPage(ui, name).transform;
        AddLabel(page, "Title", "help_title");
        // Only pages shown until deactivated get a DontShowAgain toggle, starting off; every help
        // page gets the help_title label and a back button renamed Close.
        if (showLaw == ShowLaw.untilDeactivated)
            AddToggle(page, "DontShowAgain").isOn = false;
        AddBackButton(page).name = "Close";
        return new HelpItem { helpObj = page.gameObject, showLaw = showLaw };
    }

    /// <summary>
    /// A button with a badge that counts the named profile counters; pressing it clears them.
    /// </summary>
    static NotificationCounter AddBadge(Transform hud, string name, params NotificationCounterNames[] counters)
    {
        Button button = AddButton(hud, name);
        NotificationCounter badge = button.gameObject.AddComponent<NotificationCounter>();
        badge.CounterNames = counters;
        badge.Label = AddChild(button.transform, "Badge").AddComponent<TextMeshProUGUI>();
        // Only the first counter gets a changer, and counters[0] throws when no name is passed;
        // pressing the button clears the badge through ClearCounter.
        button.gameObject.AddComponent<NotificationCounterChanger>().CounterName = counters[0];
        button.onClick.AddListener(badge.ClearCounter);
        return badge;
    }

    static void AddWorldBadge(Transform hud, string name, params NotificationCounterNames[] counters)
    {
        Button button = AddButton(hud, name);
        WorldNotificationCounter badge = button.gameObject.AddComponent<WorldNotificationCounter>();
        badge.CounterNames = counters;
        badge.Label = AddChild(button.transform, "Badge").AddComponent<TextMeshProUGUI>();
        // The same shape as AddBadge, with the world-scoped counter and changer classes.
        button.gameObject.AddComponent<WorldNotificationCounterChanger>().CounterName = counters[0];
        button.onClick.AddListener(badge.ClearCounter);
    }

    static GameObject AddChild(Transform parent, string name)
    {
        GameObject child = new GameObject(name);
        // SetParent with false keeps the child's local position, rotation and scale, so a new
        // child sits at its parent's origin.
        child.transform.SetParent(parent, false);
        return child;
    }

    static GameObject AddPage(Transform ui, string name)
    {
        GameObject page = AddChild(ui, name);
        page.AddComponent<CPanel>();
        // Pages start inactive; with the root also inactive during Load, nothing under a page
        // wakes until the page itself is switched on.
        page.SetActive(false);
        return page;
    }

    static void AddLabel(Transform parent, string name, string key)
    {
        AddChild(parent, name).AddComponent<LocalizedText>().key = key;
    }

    static Button AddButton(Transform parent, string name)
    {
        GameObject button = AddChild(parent, name);
        button.AddComponent<ButtonSound>();
        // GetComponent returns null when adding ButtonSound has not put a Button on the object,
        // and every caller that wires onClick would then throw.
        return button.GetComponent<Button>();
    }

    static Toggle AddToggle(Transform parent, string name)
    {
        GameObject toggle = AddChild(parent, name);
        toggle.AddComponent<ToggleSound>();
        // The same pattern as AddButton, with ToggleSound and Toggle.
        return toggle.GetComponent<Toggle>();
    }

    /// <summary>
    /// The page's back button: the back key presses it too.
    /// </summary>
    static GameObject AddBackButton(Transform page)
    {
        Button back = AddButton(page, "Back");
        back.gameObject.AddComponent<AndroidBackButton>();
        // The lambda reads UIAssistant.main when pressed, not when built, so it holds even though
        // main is set only in Awake after Load activates the root.
        back.onClick.AddListener(() => UIAssistant.main.ShowPreviousPage());
        return back.gameObject;
    }

    /// <summary>
    /// The world map page: LevelList loads the map and the levels of the current world from the
    /// views registered here (Map1, Map2 and Levels1, Levels2), built from Resources/Levels.
    /// </summary>
    static LevelList AddWorldMaps(GameObject page)
    {
        LevelList levelList = page.AddComponent<LevelList>();
        LevelData[] levels = JsonConvert.DeserializeObject<LevelData[]>(Resources.Load<TextAsset>("Levels").text);
        // The number of worlds is the highest world number in the file, not the count of distinct
        // worlds: worlds 1 and 3 alone still give arrays of three.
        int worlds = levels.Max(x => x.world);
        levelList.MapPrefabs = new GameObject[worlds];
        levelList.LevelsPrefabs = new GameObject[worlds];
        for (int world = 1; world <= worlds; world++)
        {
            LevelData[] worldLevels = levels.Where(x => x.world == world).ToArray();
            // A world's levels prefab is made before its map, and both arrays use index world
            // minus one.
            levelList.LevelsPrefabs[world - 1] = AddLevels(world, worldLevels);
            levelList.MapPrefabs[world - 1] = AddMap(world, worldLevels);
        }
        return levelList;
    }

    /// <summary>
    /// The prefabs that ContentAssistant hands out: the items' icons and an award's view.
    /// </summary>
    static void AddContent(ContentAssistant content)
    {
        ItemSprites sprites = EngineHost.CreatePrefab("RewardItemSprites").AddComponent<ItemSprites>();
        // The reward sprites start with seed and life; AddWinAwards later appends the three gold
        // stage sprites to this same object.
        sprites.Sprites = new[] { "seed", "life" }.Select(x => new ItemSprites.ItemSpriteInfo { ItemID = x, SpriteRef = Resources.Load<Sprite>(x) }).ToArray();
        content.cItems.Add(sprites.gameObject);
        // UIAwardItem is the content name that building rewards and map finish awards give their
        // reward items.
        GameObject award = EngineHost.CreatePrefab("UIAwardItem");
        AddChild(award.transform, "Icon").AddComponent<Image>();
        AddChild(award.transform, "Count").AddComponent<TextMeshProUGUI>();
        content.cItems.Add(award);

        // FlayerNames is grouped by prefab name, so keys sharing one name make a single
        // IconUIFlyer prefab, whose type comes from the first key of its group.
        foreach (var flyer in IconFlyer.FlayerNames.GroupBy(x => x.Value))
        {
            IconUIFlyer icon = EngineHost.CreatePrefab(flyer.Key).AddComponent<IconUIFlyer>();
            icon.flyerType = IconFlyer.GetFlyerType(flyer.First().Key);
            content.cItems.Add(icon.gameObject);
        }

        GameObject chip = EngineHost.CreatePrefab("SimpleChip");
        chip.AddComponent<Chip>();
        chip.AddComponent<SimpleChip>().ChipType = "SimpleChip";
        // The colourless SimpleChip, the one GetNewSimpleChip takes, has an idle clip and three
        // mouse-over clips with their own lengths, plus FieldObjectMouseOver.
        chip.AddComponent<FieldObjectAnimation>().Clips = new[] { ("Idle", 1f), ("MouseOver1", 0.2f), ("MouseOver2", 0.5f), ("MouseOver3", 0.2f) }
            .Select(x => new AnimationClip { name = x.Item1, length = x.Item2 }).ToList();
        chip.AddComponent<BoxCollider2D>();
        chip.AddComponent<FieldObjectMouseOver>();
        content.cItems.Add(chip);

        Animator sign = EngineHost.CreatePrefab("Sign").AddComponent<Animator>();
        // The sign holds a green success sprite and a red warning sprite loaded from Resources,
        // and draws through its SignImage child.
        SignSprite signSprite = sign.gameObject.AddComponent<SignSprite>();
        signSprite.SuccessSprite = Resources.Load<Sprite>("SignGreen");
        signSprite.WarningSprite = Resources.Load<Sprite>("SignRed");
        AddChild(sign.transform, "SignImage").AddComponent<SpriteRenderer>();
        content.cItems.Add(sign.gameObject);

        // One cloud prefab per DialogCloudDirection value, named DialogCloud plus the value, the
        // name DialogCloudAssistant.GetDialog asks ContentAssistant for; all four share the same
        // show and hide animation names.
        foreach (DialogCloudDirection direction in System.Enum.GetValues(typeof(DialogCloudDirection)))
        {
            GameObject cloud = EngineHost.CreatePrefab("DialogCloud" + direction);
            cloud.AddComponent<Animation>();
            DialogCloud dialog = cloud.AddComponent<DialogCloud>();
            dialog.DescriptionLabel = AddChild(cloud.transform, "Text").AddComponent<TextMeshProUGUI>();
            dialog.ShowWindowAnimationName = "ShowWindow";
            dialog.HideWindowAnimationName = "HideWindow";
            dialog.ShowPageAnimationName = "ShowPage";
            dialog.HidePageAnimationName = "HidePage";
            content.cItems.Add(cloud);
        }
    }

    /// <summary>
    /// The field's objects: the teleport animator, the no-moves notice, and the prefabs of blocks,
    /// branches, teleports, the generator and the self-destructing block and chip, with the debug
    /// badges.
    /// </summary>
    static void AddFieldObjects(GameObject game)
    {
        ContentAssistant content = game.GetComponent<ContentAssistant>();
        game.AddComponent<AnimationAssistant>();
        GameObject notice = AddChild(game.transform, "ShuffleText");
        // The shuffle notice lives under the root with a one-second NoMoves clip.
        notice.AddComponent<Animation>().clip = new AnimationClip { name = "NoMoves", length = 1f };
        notice.AddComponent<ShuffleText>();
        foreach (string badge in new[] { "DebugDestroying", "DebugDestroyable" })
            content.cItems.Add(EngineHost.CreatePrefab(badge));
        foreach (string portal in new[] { "TeleportIn", "TeleportOut" })
        {
            GameObject sprite = EngineHost.CreatePrefab(portal);
            // Both teleport sprites play a 0.3-second TeleportActivateSimple clip and fade over
            // 0.2 seconds.
            sprite.AddComponent<Animation>().clip = new AnimationClip { name = "TeleportActivateSimple", length = 0.3f };
            sprite.AddComponent<TeleportSubObject>().FadeDuration = 0.2f;
            content.cItems.Add(sprite);
        }

        // Block has two levels and Branch one; both can hold a chip.
        content.cItems.Add(AddBlock<Block>("Block", 2, true).gameObject);
        content.cItems.Add(AddBlock<Branch>("Branch", 1, true).gameObject);
        // List.Find returns the first prefab with that name, the ones just added, and each gets
        // the achievement parameter for destroyed slot content.
        foreach (string slotContent in new[] { "Block", "Branch" })
            content.cItems.Find(x => x.name == slotContent).AddComponent<AchievParamDestroySlotContent>();
        // The generator is made with CanItContainChip false, the flag
        // FieldAssistant.CreateFieldObjects checks on an IBlock before hiding the chip of the slot
        // it is placed on; it is neither destroyable nor crushed by a neighbouring slot.
        Block generatorBlock = AddBlock<Block>("Generator", 1, false);
        generatorBlock.Destroyable = generatorBlock.CanBeCrushedByNearSlot = false;
        TargetSelectorBase selector = generatorBlock.gameObject.AddComponent<TargetSelectorBase>();
        selector.Key = "Generator";
        ObjectGenerator generator = generatorBlock.gameObject.AddComponent<ObjectGenerator>();
        generator.ContentForGeneration = "SelfDestructChip";
        // It makes SelfDestructChip with StepsForGenerate 3 and GenerateIfZeroChilds set, and its
        // finish event is created empty.
        generator.StepsForGenerate = 3;
        generator.GenerateIfZeroChilds = true;
        generator.FinishGenerationEvent = new UnityEngine.Events.UnityEvent();
        AddSwapListener(generatorBlock.gameObject).AddListener(generator.OneStepMoved);
        content.cItems.Add(generatorBlock.gameObject);

        Block selfDestructBlock = AddBlock<Block>("SelfDestructBlock", 1, true);
        // The block's self-destructor is driven by the swap listener's step event, with the 2
        // steps to destruction that AddSelfDestructor sets.
        AddSwapListener(selfDestructBlock.gameObject).AddListener(AddSelfDestructor<BlockSelfDestructor>(selfDestructBlock.gameObject).HandleSwap);
        content.cItems.Add(selfDestructBlock.gameObject);
        GameObject chip = EngineHost.CreatePrefab("SelfDestructChip");
        // The self-destruct chip sets its chip type both on Chip and on SimpleChip.
        chip.AddComponent<Chip>().chipType = "SelfDestructChip";
        chip.AddComponent<SimpleChip>().ChipType = "SelfDestructChip";
        AddSwapListener(chip).AddListener(AddSelfDestructor<ChipSelfDestructor>(chip).HandleSwap);
        content.cItems.Add(chip);

        // The in-slot generator: after its third swap its destruction starts, it fires two
        // ladybirds, takes its destroy state and is hit a second later.
        GameObject launcher = AddChipPrefab(content, "LaunchGenerator", null, "Launch");
        launcher.GetComponent<Chip>().chipType = "LaunchGenerator";
        // id -1 is the colourless value, as GetNewBomb gives a kind with no coloured prefab.
        launcher.GetComponent<Chip>().id = -1;
        launcher.AddComponent<SimpleChip>().ChipType = "LaunchGenerator";
        ChipStateBase launched = launcher.AddComponent<ChipStateBase>();
        launched.AnimationName = "Launch";
        // The Launch state is both the animation played and the chip's destroy state.
        launcher.AddComponent<ChipStateController>().DestroyState = launched;
        ObjGeneratorInThisSlotToLaunch launch = launcher.AddComponent<ObjGeneratorInThisSlotToLaunch>();
        launch.ContentForGeneration = "Ladybird";
        launch.GenQuantity = 2;
        launch.FinishGenerationEvent = new UnityEngine.Events.UnityEvent();
        ChipSelfDestructor fuse = AddSelfDestructor<ChipSelfDestructor>(launcher);
        // 3 replaces the default of 2 that AddSelfDestructor set.
        fuse.StepsToDestruction = 3;
        AddSwapListener(launcher).AddListener(fuse.HandleSwap);
        // A persistent listener calls GenerateAndLaunch with false when the fuse's
        // StartDestructionEvent fires.
        UnityEditor.Events.UnityEventTools.AddBoolPersistentListener(fuse.StartDestructionEvent, launch.GenerateAndLaunch, false);
    }

    static T AddBlock<T>(string name, int levels, bool canContainChip) where T : BlockBase
    {
        T block = EngineHost.CreatePrefab(name).AddComponent<T>();
        block.Levels = levels;
        block.CanItContainChip = canContainChip;
        // Every block starts crushable by a neighbouring slot; Hive and Generator turn it off
        // afterwards.
        block.CanBeCrushedByNearSlot = true;
        return block;
    }

    static UnityEngine.Events.UnityEvent AddSwapListener(GameObject item)
    {
        SwapListener listener = item.AddComponent<SwapListener>();
        listener.PauseEndedEvent = new UnityEngine.Events.UnityEvent();
        // PauseEndedEvent is created empty; the returned EveryStepEvent is where callers add their
        // per-step method.
        return listener.EveryStepEvent = new UnityEngine.Events.UnityEvent();
    }

    static T AddSelfDestructor<T>(GameObject item) where T : SelfDestructor
    {
        T destructor = item.AddComponent<T>();
        // Two steps by default, and all three events are new and empty.
        destructor.StepsToDestruction = 2;
        destructor.StartDestructionEvent = new UnityEngine.Events.UnityEvent();
        destructor.FinishDestructionEvent = new UnityEngine.Events.UnityEvent();
        destructor.FailDestructionEvent = new UnityEngine.Events.UnityEvent();
        return destructor;
    }

    /// <summary>
    /// The target selectors' settings: a generator takes simple chips, never its own objects, and
    /// no selector takes a generator or the in-slot generator.
    /// </summary>
    static void AddTargetPriorities(SessionAssistant session)
    {
        TargetPriorityObject generator = new TargetPriorityObject { Name = "Generator" };
        // A generator picks random simple chips at priority 1 and goal-colour chips at priority 2,
        // and skips its own SelfDestructChip.
        generator.IncludeDataList.Add(new TargetPriorityData { Priority = 1, PriorityType = TargetPriorityTypes.RandomChip, TargetSubtype = "SimpleChip" });
        generator.IncludeDataList.Add(new TargetPriorityData { Priority = 2, PriorityType = TargetPriorityTypes.TargetColor, IsTarget = true, TargetType = FieldTarget.Color });
        generator.IgnoreList.Add("SelfDestructChip");
        session.TargetPriorities.Add(generator);
        session.TargetGlobalIgnores.Add(new TargetGlobalIgnore { ObjectName = "Generator", IgnoreType = TargetIgnoreType.None });
        session.TargetGlobalIgnores.Add(new TargetGlobalIgnore { ObjectName = "LaunchGenerator", IgnoreType = TargetIgnoreType.None });
    }

    /// <summary>
    /// The page where a building is bought: its title, price and Buy.
    /// </summary>
    static void AddBuyBuildingPage(Transform ui)
    {
        GameObject page = AddPage(ui, "BuyBuilding");
        BuildingPurchaser purchaser = AddChild(page.transform, "BuyBuildings").AddComponent<BuildingPurchaser>();
        AddChild(purchaser.transform, "TitleText").AddComponent<TextMeshProUGUI>();
        // The price count sits at PriceContainer/Seed/Count under the purchaser.
        AddChild(AddChild(AddChild(purchaser.transform, "PriceContainer").transform, "Seed").transform, "Count").AddComponent<TextMeshProUGUI>();
        AddButton(purchaser.transform, "Buy").onClick.AddListener(purchaser.Purchase);
        AddBackButton(page.transform);
    }

    /// <summary>
    /// The achievements: the requirements and cup rewards of Resources/Achievements, and the page
    /// with its common tab (the Local achievements) and its world tab (the shown world's ones).
    /// Claimed coins fly to the page's coin counter.
    /// </summary>
    static void AddAchievementsPage(Transform ui, AchievAssistant achievements)
    {
        AchievementsData data = JsonConvert.DeserializeObject<AchievementsData>(Resources.Load<TextAsset>("Achievements").text);
        // Each requirement builds its string id before the list goes to AchievAssistant.
        foreach (AchievBase.AchieveRequirements requirement in data.requirements)
            requirement.CreateStringId();
        achievements.achivRequirements = data.requirements;
        achievements.localRewards = data.localRewards;

        GameObject page = AddPage(ui, "Achievements");
        AchievPageController controller = page.AddComponent<AchievPageController>();
        controller.AchievCommonParamsObject = page;
        page.AddComponent<AchievPageCommonParams>();
        ToggleGroup tabs = AddChild(page.transform, "Tabs").AddComponent<ToggleGroup>();
        controller.buttonsParent = tabs.gameObject;
        // Each tab's toggle change calls the controller's matching method, and the common tab
        // starts on.
        AddTab(tabs, "CommonTab", NotificationCounterNames.AchievementsCommon, true).onValueChanged.AddListener(controller.AchievCommonButtonPressed);
        AddTab(tabs, "WorldTab", NotificationCounterNames.AchievementsMap, false).onValueChanged.AddListener(controller.AchievMapButtonPressed);

        AchievCommonTypeLogic common = AddTabPage(page.transform, "Common").AddComponent<AchievCommonTypeLogic>();
        // Find works because AddTabPage created MaskHelper and Cells under each tab page.
        common.MaskHelper = common.transform.Find("MaskHelper").gameObject;
        common.CellParent = common.transform.Find("Cells");
        common.AchivCellPrefab = AddCommonCell();
        AchievMapTypeLogic world = AddTabPage(page.transform, "World").AddComponent<AchievMapTypeLogic>();
        world.MaskHelper = world.transform.Find("MaskHelper").gameObject;
        world.cellParent = world.transform.Find("Cells");
        // The world cell prefab gets the world cup's coin reward from the file.
        world.SubAchivCellPrefab = AddWorldCell(data.worldReward);

        GameObject coins = AddChild(page.transform, "Coins");
        // These lines do what AddFlyerTarget does, for the page's own coin counter.
        coins.tag = "FlyerTarget";
        coins.AddComponent<ItemCounter>().itemID = "seed";
        coins.AddComponent<CounterIncrementer>().Label = coins.GetComponent<TextMeshProUGUI>();
        FlyerTarget target = coins.AddComponent<FlyerTarget>();
        target.flyerType = IconFlyer.FlyerType.Gold;
        target.Label = coins;
        target.Icon = coins;
        // The page's back button is also kept by AchievAssistant as popUpCloseBtnLocal.
        achievements.popUpCloseBtnLocal = AddBackButton(page.transform).GetComponent<Button>();

    }

    /// <summary>
    /// The tasks of Resources/Tasks (a logic view a kind of task, with its title and picture), the
    /// highlight that marks a task's target on the map, the Tasks button with its badge of new tasks,
    /// and the tasks panel over the map: its list of task cells, and its empty area that hides the
    /// panel and hands the tap to the map.
    /// </summary>
    static void AddTasksPanel(Transform ui)
    {
        TasksAssistant tasks = ui.parent.gameObject.AddComponent<TasksAssistant>();
        // Tasks come from Resources/Tasks, and each task's logic prefab is made from its TaskType.
        tasks.mTasks = JsonConvert.DeserializeObject<System.Collections.Generic.List<TaskParameters>>(Resources.Load<TextAsset>("Tasks").text);
        foreach (TaskParameters task in tasks.mTasks)
            task.LogicPrefab = AddTaskLogic(task.TaskType);
        tasks.taskEffectPrefab = EngineHost.CreatePrefab("TaskEffect").AddComponent<TaskEffect>();
        tasks.taskEffectPrefab.gameObject.AddComponent<SpriteAlpha>();
        tasks.taskEffectPrefab.gameObject.AddComponent<Animation>();

        Button open = AddButton(ui.Find("LevelListUI"), "TasksButton");
        open.onClick.AddListener(() => UIAssistant.main.ShowPage("TaskList"));
        // The badge count text sits at Badge/Count on the Tasks button and is handed to
        // TasksAssistant.
        tasks.CounterLabel = AddChild(AddChild(open.transform, "Badge").transform, "Count").AddComponent<TextMeshProUGUI>();

        GameObject page = AddMapPopup(ui, "TaskList");
        TaskList list = page.AddComponent<TaskList>();
        // The background takes half the screen's width and its full height as they are when Load
        // runs; a later resize does not change them here.
        AddChild(page.transform, "Bg").AddComponent<RectTransform>().sizeDelta = new Vector2(Screen.width / 2f, Screen.height);
        list.ScrollArea = AddChild(page.transform, "Cells").transform;
        GameObject cell = EngineHost.CreatePrefab("TaskCell");
        cell.AddComponent<RectTransform>();
        cell.AddComponent<Button>();
        cell.AddComponent<Animation>();
        AddChild(cell.transform, "ImageContainer");
        AddChild(cell.transform, "Title").AddComponent<TextMeshProUGUI>();
        AddChild(cell.transform, "LevelCounter").AddComponent<TextMeshProUGUI>();
        // The progress bar is 100 by 10 in the cell prefab.
        AddChild(cell.transform, "Progress").AddComponent<RectTransform>().sizeDelta = new Vector2(100f, 10f);
        list.TaskCellPrefab = cell;
        TaskPanelHider hider = AddChild(page.transform, "EmptyArea").AddComponent<TaskPanelHider>();
        hider.OnPointerDownEvent = new UnityEngine.Events.UnityEvent();
        hider.OnPointerDownEvent.AddListener(() =>
        {
            tasks.HidePanel();
            UIAssistant.main.ShowPage("LevelList");
        });
    }

    /// <summary>
    /// A kind of task's logic view: its TaskLogic class, the title of its cell and its picture.
    /// </summary>
    static GameObject AddTaskLogic(TaskTypes type)
    {
        GameObject prefab = EngineHost.CreatePrefab("Task" + type);
        // For a task type X the logic class is TaskLogicX, found by name with Type.GetType, which
        // gives null when the name does not resolve, and then no logic component is added. The
        // title key is task_ plus the lower-cased type, and the prefab, image prefab and sprite
        // are TaskX, TaskXImage and TaskX.
        TaskLogicBase logic = (TaskLogicBase)prefab.AddComponent(System.Type.GetType("TaskLogic" + type));
        logic.TaskType = type;
        logic.Title = new LocalizedField { key = "task_" + type.ToString().ToLower() };
        logic.ImagePrefab = EngineHost.CreatePrefab("Task" + type + "Image");
        logic.ImagePrefab.AddComponent<RectTransform>();
        logic.ImagePrefab.AddComponent<Image>();
        logic.Image = Resources.Load<Sprite>("Task" + type);
        return prefab;
    }

    static Toggle AddTab(ToggleGroup tabs, string name, NotificationCounterNames counter, bool on)
    {
        Toggle tab = AddToggle(tabs.transform, name);
        tab.isOn = on;
        tab.group = tabs;
        // Each tab carries its own world badge and changer for the one counter named.
        WorldNotificationCounter badge = tab.gameObject.AddComponent<WorldNotificationCounter>();
        badge.CounterNames = new[] { counter };
        badge.Label = AddChild(tab.transform, "Badge").AddComponent<TextMeshProUGUI>();
        tab.gameObject.AddComponent<WorldNotificationCounterChanger>().CounterName = counter;
        return tab;
    }

    static GameObject AddTabPage(Transform page, string name)
    {
        GameObject tabPage = AddChild(page, name);
        tabPage.AddComponent<Animator>();
        // MaskHelper and Cells are the names AddAchievementsPage finds afterwards.
        AddChild(tabPage.transform, "MaskHelper").AddComponent<SpriteAlphaMaskHelper>();
        AddChild(tabPage.transform, "Cells").AddComponent<GridLayoutGroup>();
        return tabPage;
    }

    /// <summary>
    /// A common achievement's cell: its cups (none, 1, 2, 3; the one to show is on), texts,
    /// progress and the Claim button.
    /// </summary>
    static GameObject AddCommonCell()
    {
        GameObject prefab = EngineHost.CreatePrefab("AchievementCell");
        prefab.AddComponent<RectTransform>();
        AchieveCommonTypeCell cell = prefab.AddComponent<AchieveCommonTypeCell>();
        cell.cupContainer = AddChild(prefab.transform, "Cups").transform;
        // Four cups, Cup0 to Cup3.
        for (int cup = 0; cup <= 3; cup++)
            AddChild(cell.cupContainer, "Cup" + cup);
        cell.titleLabel = AddChild(prefab.transform, "Title").AddComponent<TextMeshProUGUI>();
        cell.descriptionLabel = AddChild(prefab.transform, "Description").AddComponent<TextMeshProUGUI>();
        cell.stem = AddChild(prefab.transform, "Progress").AddComponent<Image>().transform;
        cell.stemText = AddChild(cell.stem, "Text").AddComponent<TextMeshProUGUI>();
        cell.rewardIcon = AddChild(prefab.transform, "RewardIcon");
        cell.rewardCountLabel = AddChild(prefab.transform, "Reward");
        cell.rewardCountLabel.AddComponent<TextMeshProUGUI>();
        cell.takeRewardBtn = AddButton(prefab.transform, "Claim");
        cell.completeImage = AddChild(prefab.transform, "Completed");
        return prefab;
    }

    /// <summary>
    /// A world achievement's cell: pressing it claims its reached cup, worth reward coins.
    /// </summary>
    static GameObject AddWorldCell(int reward)
    {
        GameObject prefab = EngineHost.CreatePrefab("WorldAchievementCell");
        prefab.AddComponent<Button>();
        AchievMapTypeCell cell = prefab.AddComponent<AchievMapTypeCell>();
        // RewardValue is the world reward read from Resources/Achievements.
        cell.RewardValue = reward;
        cell.stem = AddChild(prefab.transform, "Progress").AddComponent<Image>().transform;
        cell.stemText = AddChild(cell.stem, "Text").AddComponent<TextMeshProUGUI>();
        return prefab;
    }

    /// <summary>
    /// Resources/Achievements: the requirement list, the coins of the common cups 1-3 and of a
    /// world cup.
    /// </summary>
    class AchievementsData
    {
        public System.Collections.Generic.List<AchievBase.AchieveRequirements> requirements;
        public int[] localRewards;
        public int worldReward;
    }

    /// <summary>
    /// The world picker: a card a world; pressing an open world's card travels there, a locked
    /// one's opens the vouchers page.
    /// </summary>
    static void AddSelectMapPage(Transform ui, LevelList levelList)
    {
        GameObject page = AddPage(ui, "SelectMap");
        page.AddComponent<ScrollRectEnsureVisible>();
        SelectMap selectMap = page.AddComponent<SelectMap>();
        selectMap.MapContainer = AddChild(page.transform, "Maps").transform;
        // One card per map prefab, named Map1, Map2 and so on, each with a child per MapCardState
        // value and a localized name key such as Map1_MapName.
        for (int world = 1; world <= levelList.MapPrefabs.Length; world++)
        {
            Button card = AddButton(selectMap.MapContainer, "Map" + world);
            card.onClick.AddListener(card.gameObject.AddComponent<SelectMapCard>().OnClick);
            foreach (MapCardState state in System.Enum.GetValues(typeof(MapCardState)))
                AddChild(card.transform, state.ToString());
            AddLabel(card.transform, "Name", "Map" + world + "_MapName");
        }
        AddBackButton(page.transform);

        UseVouchersPopup vouchers = AddPage(ui, "UseVouchers").AddComponent<UseVouchersPopup>();
        Button free = AddButton(vouchers.transform, "FreeTravel");
        // ObjectActiveValue is true on the free button and false on the pay button.
        free.gameObject.AddComponent<ObjectActiveValue>().ActiveValue = true;
        free.onClick.AddListener(vouchers.FreeTraveling);
        // SelectMapCard.chosen is read when the button is pressed, so both buttons act on the card
        // chosen at that moment; free travel calls FreeTraveling and then travels with true,
        // paying travels with false.
        free.onClick.AddListener(() => SelectMapCard.chosen.TravelTemporarily(true));
        Button pay = AddButton(vouchers.transform, "PayVouchers");
        pay.gameObject.AddComponent<ObjectActiveValue>().ActiveValue = false;
        pay.onClick.AddListener(() => SelectMapCard.chosen.TravelTemporarily(false));
        AddBackButton(vouchers.transform);
    }

    /// <summary>
    /// The map tutorials: MapCutScene with the fog over the map, and over the UI the tutorial window
    /// (its text and the pointer that follows the target), the interface fog and Continue. The
    /// tutorials' base data and the CallMapTutorial on the map objects that carry tutorials come from
    /// Resources/MapTutorials.
    /// </summary>
    static void AddMapTutorials(Transform ui, LevelList levelList)
    {
        MapTutorialsData data = JsonConvert.DeserializeObject<MapTutorialsData>(Resources.Load<TextAsset>("MapTutorials").text);
        Transform tutorialUI = AddChild(ui, "MapTutorial").transform;
        GameObject back = AddChild(tutorialUI, "UIBack");
        back.tag = "BaseUIBack";
        // The back plate takes the screen size at the time Load runs.
        back.AddComponent<RectTransform>().sizeDelta = new Vector2(Screen.width, Screen.height);
        GameObject uiFog = AddChild(tutorialUI, "UIFog");
        uiFog.AddComponent<Image>();
        uiFog.AddComponent<MirrorTransform>();
        uiFog.AddComponent<MirrorUIToUIScale>();
        uiFog.SetActive(false);
        Transform window = AddChild(tutorialUI, "TutorialWindow").transform;
        AddChild(window, "Text").AddComponent<TextMeshProUGUI>();
        Transform pointer = AddChild(window, "Pointer").transform;
        // The tutorial window and its pointer start hidden; the pointer is the object every map
        // tutorial step draws to its target.
        window.gameObject.SetActive(false);

        Transform root = ui.parent;
        // MapCutScene sits under the root beside UI, with the same field camera as the session.
        MapCutScene cutScene = AddChild(root, "MapCutScene").AddComponent<MapCutScene>();
        cutScene.fieldCamera = root.GetComponent<SessionAssistant>().FieldCamera;
        cutScene.UIFog = uiFog;
        cutScene.continueButton = AddButton(tutorialUI, "Continue");
        cutScene.continueButton.onClick.AddListener(cutScene.Continue);
        cutScene.fogMask = AddChild(cutScene.transform, "FogMask");
        cutScene.BlackObject = AddChild(cutScene.fogMask.transform, "black");
        cutScene.BlackObject.AddComponent<SpriteRenderer>();
        AddChild(cutScene.fogMask.transform, "FogAlphaSetup");
        cutScene.fogMask.SetActive(false);
        cutScene.mask = AddChild(cutScene.transform, "Mask");
        cutScene.mask.AddComponent<MirrorTransform>();
        cutScene.fogMaskCamera = AddChild(cutScene.transform, "FogMaskCamera").AddComponent<Camera>();
        cutScene.fogMaskCamera.gameObject.AddComponent<MirrorCamera>();
        cutScene.fogAlphaQuadPrefab = EngineHost.CreatePrefab("FogAlphaQuad");
        cutScene.fogAlphaQuadPrefab.AddComponent<FogOfWarAlphaPositioner>();
        // Each scenario id must name a MapTutorialType value or Enum.Parse throws; tutWinText
        // starts as an empty LocalizedField.
        foreach (MapTutorialScenarioData scenario in data.scenarios)
            cutScene.mapTutorDataList.Add(new MapCutScene.MapScenarioData
            {
                tutorName = (MapCutScene.MapTutorialType)System.Enum.Parse(typeof(MapCutScene.MapTutorialType), scenario.id),
                stringTutorName = scenario.id,
                tutorWind = window,
                tutObjectsMagnetizedToTarget = { pointer },
                tutorCameraType = scenario.camera,
                tutWinText = new LocalizedField()
            });

        foreach (MapTutorialCallData call in data.calls)
        {
            // The holder is found by path in the map prefab of its world, counted from 1; every
            // tutorial on it targets the holder itself and waits as the file says.
            Transform holder = levelList.MapPrefabs[call.world - 1].transform.Find(call.path);
            holder.gameObject.AddComponent<CallMapTutorial>().tutorialArray = call.tutorials.Select(x => new CallMapTutorial.CallMapTutorialSet
            {
                tutorialType = (MapCutScene.MapTutorialType)System.Enum.Parse(typeof(MapCutScene.MapTutorialType), x.id),
                tutTypeInfo = new TutorialTypeInfo { TutorialTypeId = x.id },
                tutTypeInfoParams = x.tags,
                targetObject = holder,
                waitClickType = x.wait,
                WinText = new LocalizedField { key = x.text }
            }).ToArray();
        }
    }

    /// <summary>
    /// Resources/MapTutorials: each tutorial's base data, and the map objects that carry tutorials (a
    /// world and the object's path in its map) with what each tutorial waits for, its text and the
    /// tags that pick it.
    /// </summary>
    class MapTutorialsData
    {
        public MapTutorialScenarioData[] scenarios;
        public MapTutorialCallData[] calls;
    }

    class MapTutorialScenarioData
    {
        public string id;
        public MapCutScene.MapTutCameraType camera;
    }

    class MapTutorialCallData
    {
        public int world;
        public string path;
        public MapTutorialData[] tutorials;
    }

    class MapTutorialData
    {
        public string id;
        /// <summary>
        /// tags go to tutTypeInfoParams, and text is the localization key of the window's text.
        /// </summary>
        public string[] tags;
        public WaitForClickType wait;
        public string text;
    }

    /// <summary>
    /// The popup for a finished game: the awards of the map's GameFinishAwards, and Purchase to
    /// claim them.
    /// </summary>
    static void AddGameFinishPage(Transform ui)
    {
        GameObject page = AddPage(ui, "GameFinish");
        page.AddComponent<GameFinishPopup>();
        ItemUIContainer awards = AddChild(AddChild(page.transform, "AwardContainer").transform, "Awards").AddComponent<ItemUIContainer>();
        awards.Key = "awards";
        awards.ItemsMax = 3;
        // GetComponent finds the GameFinishPopup added a few lines up, so Claim is wired to that
        // popup's Purchase.
        AddButton(page.transform, "Claim").onClick.AddListener(page.GetComponent<GameFinishPopup>().Purchase);
    }

    /// <summary>
    /// The altar characters' popups (trading, gift, quest, chest, their level) and the page for no
    /// lives left. Each popup sits in a child of its page, named as AltarBuilding finds it.
    /// </summary>
    static void AddAltarPages(Transform ui)
    {
        Transform trading = AddChild(AddMapPopup(ui, "AltarTrading").transform, "CharactersConverted").transform;
        AltarTradingPopup trader = trading.gameObject.AddComponent<AltarTradingPopup>();
        AddPopupTexts(trading);
        Transform awards = AddChild(trading, "AwardContainer").transform;
        Transform prices = AddChild(trading, "PriceContainer").transform;
        // Trading has award and price slots for Seed, Life and Voucher, each a flyer target.
        foreach (string item in new[] { "Seed", "Life", "Voucher" })
        {
            AddFlyerSlot(awards, item);
            AddFlyerSlot(prices, item);
        }
        AddButton(trading, "Buy").onClick.AddListener(trader.Purchase);
        // The NotEnoughResources button calls the same Purchase as Buy.
        AddButton(trading, "NotEnoughResources").onClick.AddListener(trader.Purchase);
        AddChild(trading, "TraiderAnchor");
        GameObject hint = AddChild(trading, "Hint");
        trader.hintText = hint.AddComponent<DinaLabel>();
        trader.hintText.key = "altar_not_enough";
        // The hint is a DinaLabel keyed altar_not_enough and starts hidden.
        hint.SetActive(false);
        AddCloseButton(trading, trader.ClosePopup);

        Transform present = AddChild(AddMapPopup(ui, "AltarPresent").transform, "CharactersPresents").transform;
        AltarPresentPopup gift = present.gameObject.AddComponent<AltarPresentPopup>();
        AddPopupTexts(present);
        ItemUIContainer giftAwards = AddChild(AddChild(present, "AwardContainer").transform, "Awards").AddComponent<ItemUIContainer>();
        giftAwards.Key = "awards";
        giftAwards.ItemsMax = 3;
        AddButton(present, "Claim").onClick.AddListener(gift.Purchase);
        AddCloseButton(present, gift.ClosePopup);

        Transform questPage = AddChild(AddMapPopup(ui, "AltarQuest").transform, "CharactersQuest").transform;
        AltarQuestPopup quest = questPage.gameObject.AddComponent<AltarQuestPopup>();
        AddPopupTexts(questPage);
        Transform priceItem = AddChild(questPage, "PriceItem").transform;
        AddChild(priceItem, "Icon").AddComponent<Image>();
        AddChild(priceItem, "Count").AddComponent<TextMeshProUGUI>();
        AddButton(questPage, "Accept").onClick.AddListener(quest.Purchase);
        AddCloseButton(questPage, quest.ClosePopup);

        Transform chestPage = AddChild(AddMapPopup(ui, "AltarChest").transform, "CharactersChest").transform;
        AltarChestPopup chest = chestPage.gameObject.AddComponent<AltarChestPopup>();
        // The chest popup's item prefab holds an Icon and a Count.
        chest.ItemPrefab = EngineHost.CreatePrefab("ChestItem");
        AddChild(chest.ItemPrefab.transform, "Icon").AddComponent<Image>();
        AddChild(chest.ItemPrefab.transform, "Count").AddComponent<TextMeshProUGUI>();
        AddChild(chestPage, "Chest").AddComponent<Animator>();
        GameObject chestAwards = AddChild(chestPage, "Awards");
        chestAwards.AddComponent<GridLayoutGroup>();
        chestAwards.AddComponent<ItemUIContainer>().Key = "awards";
        AddChild(chestPage, "PriceText").AddComponent<TextMeshProUGUI>();
        AddButton(chestPage, "Buy").onClick.AddListener(chest.Purchase);
        AddButton(chestPage, "OK").onClick.AddListener(chest.OKButtonPressed);
        AddCloseButton(chestPage, chest.ClosePopup);

        Transform levelPage = AddChild(AddMapPopup(ui, "AltarPlayLevel").transform, "CharactersLevels").transform;
        AltarPlayLevelPopup level = levelPage.gameObject.AddComponent<AltarPlayLevelPopup>();
        AddPopupTexts(levelPage);
        Transform award = AddChild(levelPage, "Award").transform;
        AddChild(award, "AwardRedChest");
        AddChild(AddChild(award, "AwardQuest").transform, "PrefabContainer");
        // The play-level popup gets an award and a price container, each with a Title child and a
        // seed and a life slot.
        foreach (string container in new[] { "AwardContainer", "PriceContainer" })
        {
            Transform slots = AddChild(levelPage, container).transform;
            AddChild(slots, "Title");
            foreach (string item in new[] { "seed", "life" })
            {
                GameObject slot = AddChild(slots, item);
                slot.AddComponent<ItemInfoSetter>().ItemInfo.ItemID = item;
                AddChild(slot.transform, "Count").AddComponent<TextMeshProUGUI>();
            }
        }
        AddButton(levelPage, "Start").onClick.AddListener(level.StartLevel);
        AddCloseButton(levelPage, level.ClosePage);

        Transform noLives = AddPage(ui, "NotEnoughLifes").transform;
        // The no-lives page is a plain page, not a map popup, with a title and a back button.
        AddLabel(noLives, "Title", "not_enough_lives");
        AddBackButton(noLives);
    }

    /// <summary>
    /// A page shown over the map and its HUD.
    /// </summary>
    static GameObject AddMapPopup(Transform ui, string name)
    {
        UIAssistant.Page page = new UIAssistant.Page { name = name };
        // The page is registered with three panels, the map, its HUD and the popup, before its own
        // panel object is created.
        page.panels.AddRange(new[] { "LevelList", "LevelListUI", name });
        ui.parent.GetComponent<UIAssistant>().pages.Add(page);
        return AddPage(ui, name);
    }

    static void AddPopupTexts(Transform popup)
    {
        AddChild(popup, "TitleText").AddComponent<TextMeshProUGUI>();
        AddChild(popup, "DescriptionText").AddComponent<TextMeshProUGUI>();
        AddChild(popup, "ImageParent");
    }

    /// <summary>
    /// A popup's slot for an item: shown when the building gives or asks for the item; the item's
    /// icons fly from or to it.
    /// </summary>
    static void AddFlyerSlot(Transform container, string item)
    {
        GameObject slot = AddChild(container, item);
        FlyerTarget target = slot.AddComponent<FlyerTarget>();
        // Life is mapped by hand; other names are lower-cased for GetFlyerType, so Seed asks for
        // seed and Voucher for voucher.
        target.flyerType = item == "Life" ? IconFlyer.FlyerType.Life : IconFlyer.GetFlyerType(item.ToLower());
        target.Label = AddChild(slot.transform, "Count");
        target.Label.AddComponent<TextMeshProUGUI>();
        target.Icon = slot;
    }

    /// <summary>
    /// A popup's back button that closes it through the popup (the back key presses it too).
    /// </summary>
    static void AddCloseButton(Transform popup, UnityEngine.Events.UnityAction close)
    {
        Button back = AddButton(popup, "Back");
        back.gameObject.AddComponent<AndroidBackButton>();
        // Unlike AddBackButton, this button does not go to the previous page; it calls only the
        // popup's close method.
        back.onClick.AddListener(close);
    }

    /// <summary>
    /// An altar character of Resources/Buildings: its class, levels, chest, the popups its scene
    /// events open, its clouds, and a teleport's stages (inactive until their stone arrives), the
    /// points its stones fly to and the stones on the map.
    /// </summary>
    static AltarBuilding AddAltar(GameObject altarObject, BuildingData data)
    {
        AltarBuilding altar;
        // Collector gets two sets of reward levels and its own reward prefab; Teleport and the
        // plain altar get only the common fields below.
        if (data.altar == "Collector")
        {
            AltarCollector collector = altarObject.AddComponent<AltarCollector>();
            // A list the file leaves out reads as null and becomes an empty array.
            collector.RewardLevels1 = data.rewardLevels ?? new string[0];
            collector.RewardLevels2 = data.rewardLevels2 ?? new string[0];
            collector.RewardPrefab = AddRewardPrefab(data.name);
            altar = collector;
        }
        else if (data.altar == "Teleport")
            altar = altarObject.AddComponent<AltarTeleport>();
        else
            altar = altarObject.AddComponent<AltarBuilding>();
        altar.RewardLevels = data.rewardLevels ?? new string[0];
        altar.OpenLevelsTo = data.openLevelsTo;
        altar.LevelToDeactivate = new LevelNumberInfo();
        altar.PlayLevelNumber = new LevelNumberInfo { Number = data.playLevel };
        // Each scene event is built from a method name in the file; a null name leaves it with no
        // listener.
        altar.VisibleModeEvent = AltarEvent(altar, data.visibleEvent);
        altar.UnlockModeEvent = AltarEvent(altar, data.unlockEvent);
        altar.GetAwardEvent = AltarEvent(altar, data.awardEvent);
        // The teleport's one-level cloud uses teleport_stone, and every other altar uses
        // altar_one_level.
        altar.CloudMessage_OneLevel.key = data.altar == "Teleport" ? "teleport_stone" : "altar_one_level";
        altar.CloudMessage_Levels.key = "altar_levels";
        altar.CloudMessage_OneItem.key = "altar_one_item";
        altar.CloudMessage_Items.key = "altar_items";
        // With a chest, the altar gets a chest prefab with an Animator and the character
        // transitions plus a quest reward prefab; without one, LeaveEmpty is told the two field
        // names.
        if (data.chest)
        {
            altar.ChestPrefab = EngineHost.CreatePrefab(data.name + "Chest");
            altar.ChestPrefab.AddComponent<Animator>();
            AddCharacterTransitions(altar.ChestPrefab);
            altar.QuestRewardForPopup = EngineHost.CreatePrefab(data.name + "QuestReward");
            altar.QuestRewardForPopup.AddComponent<RectTransform>();
        }
        else
            EngineHost.LeaveEmpty(altar, "ChestPrefab", "QuestRewardForPopup");
        if (data.stones != null)
        {
            Transform targets = AddChild(altarObject.transform, "Targets").transform;
            // Each stone makes three objects with the stone's name: an inactive child of the
            // altar, a point under its Targets, and a TeleportStone in the map at the stone's x
            // and y.
            foreach (StoneData stone in data.stones)
            {
                AddChild(altarObject.transform, stone.name).SetActive(false);
                AddChild(targets, stone.name);
                GameObject stoneObject = AddChild(altarObject.transform.parent, stone.name);
                stoneObject.transform.localPosition = new Vector3(stone.x, stone.y, 0f);
                stoneObject.AddComponent<TeleportStone>();
            }
        }
        return altar;
    }

    /// <summary>
    /// A scene event of an altar wired to the AltarBuilding method named.
    /// </summary>
    static UnityEngine.Events.UnityEvent AltarEvent(AltarBuilding altar, string method)
    {
        UnityEngine.Events.UnityEvent altarEvent = new UnityEngine.Events.UnityEvent();
        // CreateDelegate binds the named instance method of the altar; it throws when the altar's
        // type has no method of that name matching UnityAction, that is, with no parameters and no
        // return value.
        if (method != null)
            altarEvent.AddListener((UnityEngine.Events.UnityAction)System.Delegate.CreateDelegate(typeof(UnityEngine.Events.UnityAction), altar, method));
        return altarEvent;
    }

    /// <summary>
    /// A character's animator controller: it appears into its idle (Active) state and hides into
    /// its Done state.
    /// </summary>
    static void AddCharacterTransitions(GameObject visual)
    {
        AnimatorTransitions transitions = visual.AddComponent<AnimatorTransitions>();
        transitions.Triggers = new[] { BuildingStateNames.Show, BuildingStateNames.Hide };
        transitions.States = new[] { BuildingStateTags.Active, BuildingStateTags.Done };
    }

    static GameObject AddLevels(int world, LevelData[] levels)
    {
        GameObject prefab = EngineHost.CreatePrefab("Levels" + world);
        foreach (LevelData data in levels)
        {
            Level level = AddChild(prefab.transform, LevelName(data)).AddComponent<Level>();
            // One LevelProfile per stage, from field.GetClone, numbered from 0: a level with 3
            // stages gets stages 0, 1 and 2, each stamped with its level id, world, path and
            // number.
            for (int stage = 0; stage < data.stages; stage++)
            {
                LevelProfile profile = data.field.GetClone();
                profile.level = Level.GetLevelId(data.path, data.levelNumber);
                profile.world = world;
                profile.path = data.path;
                profile.levelNumber = data.levelNumber;
                profile.stageNumber = stage;
                level.stages.Add(profile);
            }
        }
        return prefab;
    }

    static GameObject AddMap(int world, LevelData[] levels)
    {
        GameObject prefab = EngineHost.CreatePrefab("Map" + world);
        prefab.AddComponent<LevelMap>();
        // The finish award is 500 seed times the world number: world 2 gives 1000.
        prefab.AddComponent<GameFinishAwards>().awards = new[] { new InventoryPrefabItemInfo { ItemID = "seed", Count = 500 * world, ContentName = "UIAwardItem" } };
        // Resources/Buildings is read and parsed once per map, and buildings are added in file
        // order, which matters for quest buildings that look up their altar.
        foreach (BuildingData data in JsonConvert.DeserializeObject<BuildingData[]>(Resources.Load<TextAsset>("Buildings").text).Where(x => x.world == world))
            AddBuilding(prefab.transform, data);
        // The first visit's camera tour: to the world's last level on the main road, then back to its first.
        Transform mover = AddChild(prefab.transform, "CameraMover").AddComponent<CameraMover>().transform;
        // Last and First throw when the world has no level on path 0.
        foreach (LevelData data in new[] { levels.Last(x => x.path == 0), levels.First(x => x.path == 0) })
            AddChild(mover, LevelName(data)).transform.localPosition = new Vector3(data.x, data.y, 0f);
        foreach (LevelData data in levels)
        {
            GameObject buttonObject = AddChild(prefab.transform, LevelName(data));
            buttonObject.transform.localPosition = new Vector3(data.x, data.y, 0f);
            // Each level button has a collider, its Animation, and the level id from path and
            // number, the same id AddLevels stamps on the stage profiles.
            buttonObject.AddComponent<BoxCollider2D>();
            LevelButton button = buttonObject.AddComponent<LevelButton>();
            button.anim = buttonObject.AddComponent<Animation>();
            button.level = Level.GetLevelId(data.path, data.levelNumber);
            button.path = data.path;
            button.levelNumber = data.levelNumber;
            AddChild(buttonObject.transform, "BG");
            button.background = AddChild(buttonObject.transform, "Background");
            Transform background = button.background.transform;
            // Four state objects, in the order Locked, Unlocked, Passed, PassedFull, under
            // Background.
            button.sprites = new[] { "Locked", "Unlocked", "Passed", "PassedFull" }.Select(x => AddChild(background, x)).ToArray();
            button.levelNumberLabel = AddChild(background, "Number").AddComponent<TextMesh>();
            button.stars = AddChild(background, "Stars").AddComponent<ScoreStarFromMemory>();
            button.StagesObject = AddChild(background, "Stages");
            // Three star objects and three stage objects per button.
            for (int stage = 1; stage <= 3; stage++)
            {
                AddChild(button.stars.transform, "Star" + stage);
                AddChild(button.StagesObject.transform, "Stage" + stage);
            }
            button.Reward = AddChild(buttonObject.transform, "Reward");
            button.avatar = AddChild(buttonObject.transform, "Avatar").AddComponent<UserAvatarMap>();
            AddChild(button.avatar.transform, "Name").AddComponent<TextMeshProUGUI>();
        }
        return prefab;
    }

    /// <summary>
    /// A building as Resources/Buildings gives it: one that opens levels (or the air station), a
    /// quest, a bonus gift or a mine.
    /// </summary>
    static void AddBuilding(Transform map, BuildingData data)
    {
        GameObject buildingObject = AddChild(map, data.name);
        buildingObject.transform.localPosition = new Vector3(data.x, data.y, 0f);
        buildingObject.AddComponent<BoxCollider2D>();
        Building building;
        // Kinds are matched exactly; any other kind, or none, makes an OpenLevelBuilding, and
        // AirStation makes the air station form of it.
        if (data.kind == "Bonus")
        {
            BonusBuilding bonus = buildingObject.AddComponent<BonusBuilding>();
            bonus.itemID = data.reward;
            bonus.itemCount = data.rewardCount;
            building = bonus;
        }
        else if (data.kind == "Quest")
        {
            QuestBuilding quest = buildingObject.AddComponent<QuestBuilding>();
            quest.OpenLevelsTo = data.openLevelsTo;
            quest.RewardLevels = new string[0];
            // map.Find only sees buildings already added by earlier entries of the loop in AddMap.
            quest.QuestCharacter = map.Find(data.questCharacter).GetComponent<AltarBuilding>();
            quest.RewardPrefab = AddRewardPrefab(data.name);
            building = quest;
        }
        else if (data.kind == "Altar")
        {
            building = AddAltar(buildingObject, data);
        }
        else if (data.kind == "Mine")
        {
            MineBuilding mine = buildingObject.AddComponent<MineBuilding>();
            mine.Prices = data.prices;
            mine.ItemCounts = data.itemCounts;
            building = mine;
        }
        else
        {
            OpenLevelBuilding openLevels = data.kind == "AirStation" ? buildingObject.AddComponent<AirStation>() : buildingObject.AddComponent<OpenLevelBuilding>();
            openLevels.OpenLevelsTo = data.openLevelsTo;
            openLevels.RewardLevels = new string[0];
            openLevels.RequirementBuildings = new string[0];
            openLevels.TurnOffColliderWhenState = new string[0];
            openLevels.CloudMessage_OneLevel.key = "building_one_level";
            openLevels.CloudMessage_Levels.key = "building_levels";
            building = openLevels;
        }
        building.LevelToVisible.Number = data.visible;
        building.LevelToActivate.Number = data.activate;
        // A price over 0 adds one price item, seed unless priceItem names another.
        if (data.price > 0)
            building.PriceItems = new[] { new InventoryPrefabItemInfo { ItemID = data.priceItem ?? "seed", Count = data.price } };
        // A reward item uses UIAwardItem as its view, the prefab AddContent made.
        if (data.reward != null)
            building.RewardItems = new[] { new InventoryPrefabItemInfo { ItemID = data.reward, Count = data.rewardCount, ContentName = "UIAwardItem" } };
        building.PopupTitle.key = data.title;
        building.CloudMessage_Unavailable.key = "building_unavailable";
        // Every building gets a visual prefab named its name plus Visual with an Animator; altars
        // also get the Show and Hide transitions.
        building.BuildingPrefab = EngineHost.CreatePrefab(data.name + "Visual");
        building.BuildingPrefab.AddComponent<Animator>();
        if (building is AltarBuilding)
            AddCharacterTransitions(building.BuildingPrefab);
    }

    class BuildingData
    {
        public int world;
        public string kind;
        public string name;
        public string reward;
        public int rewardCount;
        /// <summary>
        /// A mine's prices and item counts, handed to MineBuilding as they are.
        /// </summary>
        public int[] prices;
        public int[] itemCounts;
        public float x;
        public float y;
        /// <summary>
        /// Level numbers written into LevelToVisible and LevelToActivate.
        /// </summary>
        public int visible;
        public int activate;
        public int openLevelsTo;
        public int price;
        public string title;
        public string priceItem;
        /// <summary>
        /// The character a quest building's quest is for (an altar of the same map, listed before it).
        /// </summary>
        public string questCharacter;
        /// <summary>
        /// An altar's class ("Collector", "Teleport"; none for a plain one), its reward levels (the
        /// collector's two sets), its level to play, its chest, the AltarBuilding methods its scene
        /// events call, and a teleport's stones.
        /// </summary>
        public string altar;
        public string[] rewardLevels;
        public string[] rewardLevels2;
        public int playLevel;
        public bool chest;
        public string visibleEvent;
        public string unlockEvent;
        public string awardEvent;
        public StoneData[] stones;
    }

    class StoneData
    {
        public string name;
        /// <summary>
        /// A stone's place in the map, relative to the altar's parent.
        /// </summary>
        public float x;
        public float y;
    }

    /// <summary>
    /// "Level3" on the main road, "Level3-1" on the branch that leaves main level 3.
    /// </summary>
    static string LevelName(LevelData data)
    {
        // The same name labels a level's Level object in its world's Levels prefab, its button on
        // the map and the camera tour's points.
        return data.path == 0 ? "Level" + data.levelNumber : "Level" + data.path + "-" + data.levelNumber;
    }

    /// <summary>
    /// A level of Resources/Levels: its world, path and number, its stages and its place on the map.
    /// </summary>
    class LevelData
    {
        public int world;
        /// <summary>
        /// 0 is the main road; with levelNumber it makes the level id through Level.GetLevelId.
        /// </summary>
        public int path;
        public int levelNumber;
        /// <summary>
        /// The count of stage profiles AddLevels makes for the level.
        /// </summary>
        public int stages;
        /// <summary>
        /// The level button's local place in its map, with y.
        /// </summary>
        public float x;
        public float y;
        /// <summary>
        /// The field of each stage: its size and slots, colours, limits and goals.
        /// </summary>
        public LevelProfile field;
    }
}
