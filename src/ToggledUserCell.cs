/*
 * A single friend row with an avatar, a name and a Toggle, which is looked up in Awake. IsSelected
 * reads that Toggle directly, so it needs a Toggle among the children.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class ToggledUserCell : MonoBehaviour
{
    public UserAvatarUI Avatar;
    public TextMeshProUGUI Title;

    private FriendUser mData;
    private Toggle mToggle;

    public bool IsSelected
    {
        get { return mToggle.isOn; }
    }

    void Awake()
    {
        mToggle = GetComponentInChildren<Toggle>();
    }

    public void Init(FriendUser data)
    {
        mData = data;

        Avatar.facebookUserID = data.facebookID;
        Avatar.Refresh();

        Title.text = data.name;
    }
}
