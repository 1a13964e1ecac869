/*
 * A building on the world map. Its state number is kept in the profile under the building's
 * name; each kind of building says what its states mean and when they change. The base holds what
 * every kind shares: the levels that show and activate it, its price and rewards, the levels that
 * carry its reward, its animator and visual, its sign and cloud, and its collection attributes.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class Building : MonoBehaviour
{
    protected int mState = -1;
    protected Animator mAnimator;

    public LevelNumberInfo LevelToVisible = new LevelNumberInfo();
    public LevelNumberInfo LevelToActivate = new LevelNumberInfo();
    /// <summary>
    /// The building shows once its activating level is reached rather than its visible one.
    /// </summary>
    public bool VisibleAfterActivate;

    public InventoryPrefabItemInfo[] PriceItems = new InventoryPrefabItemInfo[0];
    public InventoryPrefabItemInfo[] RewardItems = new InventoryPrefabItemInfo[0];
    /// <summary>
    /// What the levels that carry the building's reward show on the map.
    /// </summary>
    public GameObject RewardPrefab;
    public GameObject BuildingPrefab;
    public GameObject PopupImage;
    public Transform CameraAnchor;

    public LocalizedField PopupTitle = new LocalizedField();
    public LocalizedField PopupDescription = new LocalizedField();
    public LocalizedField CloudMessage_Unavailable = new LocalizedField();
    public LocalizedField CloudMessage_Unlocked = new LocalizedField();
    public LocalizedField CloudMessage_OneLevel = new LocalizedField();
    public LocalizedField CloudMessage_Levels = new LocalizedField();
    public LocalizedField CloudMessage_OneItem = new LocalizedField();
    public LocalizedField CloudMessage_Items = new LocalizedField();

    public BuildingAttributes[] AdditionalAttributeses = new BuildingAttributes[0];

    /// <summary>
    /// The levels that carry the building's reward, and those of them already passed.
    /// </summary>
    public List<LevelNumberInfo> levelsRewards = new List<LevelNumberInfo>();
    public List<LevelNumberInfo> collectedRewardsOnLevels = new List<LevelNumberInfo>();

    public int State
    {
        get
        {
            return mState;
        }
        set
        {
            mState = value;
        }
    }

    /// <summary>
    /// Reads the building's state from the profile and makes its visual.
    /// </summary>
    public virtual void Initialize(bool needCreateObject = true)
    {
        mState = ProfileAssistant.main.local_profile.buildings[gameObject.name].State;
        CreateVisualObject(needCreateObject);
        mAnimator = GetComponentInChildren<Animator>();
    }

    /// <summary>
    /// Moves the building on when the current or last opened level has changed.
    /// </summary>
    public virtual void CheckState(int currentLevel, int lastOpenedLevel)
    {
    }

    public void CheckState()
    {
        CheckState(ProfileAssistant.main.local_profile.current_level, ProfileAssistant.main.local_profile.last_open_level);
    }

    public virtual void OnClick()
    {
        ShowDialogCloud();
    }

    public virtual bool CanPurchase
    {
        get
        {
            return IsEnoughResources;
        }
    }

    /// <summary>
    /// The player has every price item.
    /// </summary>
    public bool IsEnoughResources
    {
        get
        {
            return PriceItems.All(x => ResourceExists(x.ItemID, x.Count));
        }
    }

    public static bool ResourceExists(string itemId, int count)
    {
        return ProfileAssistant.main.local_profile[itemId] >= count;
    }

    /// <summary>
    /// Pays the price.
    /// </summary>
    public virtual void Purchase()
    {
        foreach (InventoryPrefabItemInfo price in PriceItems)
            ProfileAssistant.main.local_profile[price.ItemID] -= price.Count;
        ProfileAssistant.main.SaveUserInventory();
        ItemCounter.RefreshAll();
    }

    /// <summary>
    /// Gives the reward items to the player; the counters show them as their icons land.
    /// </summary>
    public virtual bool TryGiveReward()
    {
        foreach (InventoryPrefabItemInfo reward in RewardItems)
            ProfileAssistant.main.local_profile[reward.ItemID] += reward.Count;
        ProfileAssistant.main.SaveUserInventory();
        return true;
    }

    public virtual bool TryShowTutorial(CMTHardParams hardParameters = null)
    {
        return false;
    }

    /// <summary>
    /// Whether the building has done all it has to do on the map; a kind with nothing it must do
    /// (a gift, a mine) is done.
    /// </summary>
    public virtual bool IsBuildingScenarioDone()
    {
        return true;
    }

    public virtual DialogCloudInfo GetMessageForCloud()
    {
        return new DialogCloudInfo { Message = CloudMessage_Unavailable.GetText() };
    }

    public virtual void AddEvent_ShowRewardDialogCloud()
    {
        MapEventAssistant.main.AddEvent(MapEventNames.ShowDialogCloud, ShowDialogCloud);
    }

    /// <summary>
    /// Shows the building's message in a dialog cloud over it; DialogCloudWasHidden follows when the
    /// cloud closes.
    /// </summary>
    public void ShowDialogCloud()
    {
        DialogCloudInfo info = GetMessageForCloud();
        if (string.IsNullOrEmpty(info.Message))
        {
            MapEventAssistant.main.RemoveEvent(MapEventNames.ShowDialogCloud);
            return;
        }
        DialogCloud cloud = DialogCloudAssistant.main.GetDialog(DialogCloudDirection.SmallRight, new List<DialogCloudInfo> { info });
        cloud.OnFinishEvent += DialogCloudWasHidden;
        cloud.ShowDialog();
        cloud.transform.position = transform.position;
    }

    protected virtual void DialogCloudWasHidden(DialogCloud dialog)
    {
        dialog.OnFinishEvent -= DialogCloudWasHidden;
        MapEventAssistant.main.RemoveEvent(MapEventNames.ShowDialogCloud);
    }

    /// <summary>
    /// Marks the building's levels: each "level" or "path-level" in rewardLevels carries the
    /// building's reward until it is passed.
    /// </summary>
    protected virtual void ParseRewards(string[] rewardLevels)
    {
        levelsRewards.Clear();
        collectedRewardsOnLevels.Clear();
        foreach (string rewardLevel in rewardLevels ?? new string[0])
        {
            string[] pathAndLevel = rewardLevel.Split('-');
            LevelNumberInfo level = pathAndLevel.Length == 2
                ? new LevelNumberInfo { Path = int.Parse(pathAndLevel[0]), Number = int.Parse(pathAndLevel[1]) }
                : new LevelNumberInfo { Number = int.Parse(pathAndLevel[0]) };
            levelsRewards.Add(level);
            if (ProfileAssistant.main.local_profile.levels[level.GetLevel()].Stage > 0)
                collectedRewardsOnLevels.Add(level);
            else if (RewardPrefab && Level.all.ContainsKey(level.GetLevel()))
                Level.all[level.GetLevel()].SetRewardPrefab(gameObject.name, RewardPrefab);
        }
    }

    protected virtual void CreateVisualObject(bool needCreate)
    {
        if (needCreate && BuildingPrefab && !GetComponentInChildren<Animator>())
            InstantiateVisualObject(BuildingPrefab);
    }

    protected void InstantiateVisualObject(GameObject prefab)
    {
        GameObject visual = Instantiate(prefab, transform);
        visual.transform.localPosition = Vector3.zero;
        mAnimator = visual.GetComponentInChildren<Animator>();
    }

    protected void SetAnimationTrigger(string trigger)
    {
        if (!mAnimator)
            mAnimator = GetComponentInChildren<Animator>();
        if (mAnimator)
            mAnimator.SetTrigger(trigger);
    }

    /// <summary>
    /// The map camera follows the building.
    /// </summary>
    protected void MakeFolowingCamera()
    {
        LevelMap.main.GoToTarget(CameraAnchor ? CameraAnchor : transform);
    }

    protected virtual void EnableColliders(int state)
    {
        EnableColliders(true);
    }

    protected void EnableColliders(bool enable)
    {
        foreach (Collider2D collider in GetComponentsInChildren<Collider2D>(true))
            collider.enabled = enable;
    }

    /// <summary>
    /// Raises the notification counters that this building changes (collections and the like).
    /// </summary>
    protected void ActivateCounter()
    {
        foreach (WorldNotificationCounterChanger changer in GetComponents<WorldNotificationCounterChanger>())
            changer.ActivateCounter();
    }

    BuildingSign Sign
    {
        get
        {
            BuildingSign sign = GetComponentInChildren<BuildingSign>();
            return sign ? sign : gameObject.AddComponent<BuildingSign>();
        }
    }

    protected void ShowSign(BuildingSign.SignType type)
    {
        Sign.Show(type);
    }

    protected void HideSign()
    {
        Sign.Hide(BuildingSign.SignType.None);
    }

    protected void ChangeSign(BuildingSign.SignType type)
    {
        Sign.ChangeSign(type);
    }

    public BuildingAttributes GetBuildingAttributes(string forWhomId)
    {
        return AdditionalAttributeses.FirstOrDefault(x => x.ForWhom_Id == forWhomId);
    }

    public string GetAttributeName(string forWhomId)
    {
        return GetBuildingAttributes(forWhomId).buildKey;
    }

    public BuildingType GetBuildTypeByKey(string forWhomId)
    {
        return GetBuildingAttributes(forWhomId).buildType;
    }

    /// <summary>
    /// The map's buildings whose attributes for forWhomId are of that type.
    /// </summary>
    public static List<Building> GetBuildingListByAttributeType(string forWhomId, BuildingType type)
    {
        return LevelMap.main.mapBuildings.Where(x => x.GetBuildingAttributes(forWhomId) != null && x.GetBuildingAttributes(forWhomId).buildType == type).ToList();
    }

    /// <summary>
    /// The map's buildings whose attributes for forWhomId carry that key.
    /// </summary>
    public static List<Building> GetBuildingListByAttributeName(string forWhomId, string buildKey)
    {
        return LevelMap.main.mapBuildings.Where(x => x.GetBuildingAttributes(forWhomId) != null && x.GetBuildingAttributes(forWhomId).buildKey == buildKey).ToList();
    }

    public static void CheckAllBuildingStates(int currentLevel, int lastOpenedLevel)
    {
        foreach (Building building in LevelMap.main.mapBuildings)
            building.CheckState(currentLevel, lastOpenedLevel);
    }
}
