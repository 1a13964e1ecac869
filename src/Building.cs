/*
 * A building on the world map. Its state number is kept in the profile under the building's
 * name; each kind of building says what its states mean and when they change.
 */
using UnityEngine;

public class Building : MonoBehaviour
{
    protected int mState = -1;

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
    /// Reads the building's state from the profile.
    /// </summary>
    public virtual void Initialize(bool needCreateObject = true)
    {
        mState = ProfileAssistant.main.local_profile.buildings[gameObject.name].State;
    }

    /// <summary>
    /// Moves the building on when the current or last opened level has changed.
    /// </summary>
    public virtual void CheckState(int currentLevel, int lastOpenedLevel)
    {
    }

    public virtual void OnClick()
    {
    }

    public static void CheckAllBuildingStates(int currentLevel, int lastOpenedLevel)
    {
        foreach (Building building in LevelMap.main.mapBuildings)
            building.CheckState(currentLevel, lastOpenedLevel);
    }
}
