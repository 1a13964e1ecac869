/*
 * Renders one collection card for a building: its title, a fitted preview image and a lock overlay
 * that follows the player's saved collection state. Create must run first; it stores the building,
 * its expected card state and the Animation component that later calls rely on. CheckCardState
 * compares that expected state with the profile record and shows the card as locked, shows it as
 * unlocked, or plays the unlock animation and saves the profile. Clicks either open the item popup
 * or, on a locked card, show a dialog cloud while global interaction stays off.
 */
using System;
using System.Collections.Generic;
using TMPro;
using MEC;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public partial class CollectionOnPageItem : MonoBehaviour
{
    /// <summary>
    /// Parent, prefab and array for corner markers; GetWorldRect spawns markers only when called
    /// with showDebug set.
    /// </summary>
    public Transform DebugPointsParent;
    public GameObject DebugPointPrefab;
    public Image[] DebugPoints;

    /// <summary>
    /// Label whose text becomes the message of the dialog cloud that OnLockClick shows.
    /// </summary>
    public DinaLabel LockText;
    public Transform imageContainer;

    /// <summary>
    /// Card state passed to Create, derived from the building's scenario progress; CheckCardState
    /// compares it with the saved profile state.
    /// </summary>
    private CollectionItemCardState mState;

    public AnimationClip UnlockingAnim;
    public AnimationClip LockedClickAnim;

    private Animation mAnim;

    private Building mBaseObj;
    private CollectionItemData mData;
    private List<RectTransform> mRectList = new List<RectTransform>();

    private string mName;
    private GameObject mLockObj;
    private string mCollectionName;

    /// <summary>
    /// Set for one second by BrakingClick so that OnClick ignores repeated taps.
    /// </summary>
    private bool clickInProcess;
    /// <summary>
    /// Must run before any other member, since it fills mBaseObj, mState, mAnim and mLockObj; the
    /// lock overlay is looked up as a direct child named "Locked" and may stay null, which is only
    /// logged.
    /// </summary>
    public void Create(string collectionID, Building baseObj, CollectionItemCardState state)
    {
        mBaseObj = baseObj;
        mState = state;
        mAnim = GetComponent<Animation>();

        mName = baseObj.name;
        mCollectionName = baseObj.GetAttributeName(collectionID);

        var lockTransform = transform.Find("Locked");
        mLockObj = lockTransform != null ? lockTransform.gameObject : null;
        if(mLockObj == null)
        {
            var mask = GetComponentInParent<ScreenOrientationMask>();
            Debug.LogFormat("Attantion ! mLockedObj is null! {0}, gameObject  {1}", mask, gameObject.name);
        }

        var title = transform.FindDeepChild("Title", true).gameObject;
        title.GetComponent<TextMeshProUGUI>().text = baseObj.PopupTitle.GetText();

        if (baseObj.PopupImage != null)
        {
            // The preview is scaled while still at the container, then hidden until SetPosAndShow
            // has moved it and shows it again.
            var image = Instantiate(baseObj.PopupImage, Vector3.zero, Quaternion.identity, imageContainer.transform);
            SetItemRightScale(image);
            image.SetActive(false);
            SetPosAndShow(image);
        }
        else
        {
            Debug.LogFormat("WARNING!!! У объекта {0} нет PopupImage", baseObj.name);
        }

        gameObject.SetActive(true);

    }

    public void CheckCardState(string collectionKey)
    {
        Timing.RunCoroutine(CheckStateCoroutine(mState, collectionKey));
    }

    /// <summary>
    /// Finishes all its work in its first step and then yields once; an unknown key leaves mData as
    /// it was. Example: expected Unlocked but saved Locked plays the unlock; expected Locked but
    /// saved Unlocked changes nothing.
    /// </summary>
    IEnumerator<float> CheckStateCoroutine(CollectionItemCardState state, string collectionKey)
    {
        if (collectionKey != null)
        {
            switch (collectionKey)
            {
                case "CollectionCommon":
                    mData = ProfileAssistant.main.local_profile.collections[mCollectionName];
                    break;
                case "CollectionChest":
                    mData = ProfileAssistant.main.local_profile.collectionsChest[mBaseObj.name];
                    break;
            }
        }
        if (mData.State == state && mData.State == CollectionItemCardState.Locked)
        {
            ShowLockedItemRoutine();
        }


        if (mData.State == state && mData.State == CollectionItemCardState.Unlocked)
        {
            ShowUnlockedItemRoutine();
        }


        if (mData.State != state && state == CollectionItemCardState.Unlocked && mData.State == CollectionItemCardState.Locked)
        {
            // CancelWith ties the unlock coroutine to this card's GameObject, so MEC stops it
            // along with the card; if it stops early, the Unlocked state is not saved and a later
            // check plays the unlock again.
            Timing.RunCoroutine(UnlockItemRoutine().CancelWith(gameObject));
            Debug.LogFormat("UNLOCK У объекта {0} ", mBaseObj.name);
        }

        yield return 0;
    }

    /// <summary>
    /// Moves the image by the offset from moveVector to the container's position, so that a point
    /// lying at moveVector ends up on the container's position; the object is shown only after the
    /// move.
    /// </summary>
    private void SetPosAndShow(GameObject newItem)
    {
        var innerContainerSIze = GetRealSizeAfterScale(out Vector2 moveVector);
        var outerContainerRect = GetWorldRect(imageContainer.GetComponent<RectTransform>());
        Vector3 moveVector3 = moveVector;
        var directionVector = imageContainer.transform.position - moveVector3;
        newItem.transform.position = newItem.transform.position + directionVector;
        newItem.SetActive(true);
    }

    /// <summary>
    /// Scales uniformly so the image fits inside the container, comparing the height/width ratios.
    /// Example: for a 200x100 container (ratio 0.5), a 400x100 image (0.25) gets 200/400 = 0.5 and
    /// becomes 200x50, while a 100x100 image (1.0) gets 100/100 = 1. A zero width or height skips
    /// scaling, which avoids dividing by zero.
    /// </summary>
    private void SetItemRightScale(GameObject go)
    {
        var innerRect = GetRealSize(go.transform, out Vector2 leftBottomCorner);
        if (innerRect.x != 0 && innerRect.y != 0)
        {
            var outerContainerRect = GetWorldRect(imageContainer.GetComponent<RectTransform>());
            float cellSizeKoef = outerContainerRect.height / outerContainerRect.width;
            float imageKoef = innerRect.y / innerRect.x;
            float scaleKoef = imageKoef < cellSizeKoef ? outerContainerRect.width / innerRect.x : outerContainerRect.height / innerRect.y;
            go.transform.localScale = new Vector2(go.transform.localScale.x * scaleKoef, go.transform.localScale.y * scaleKoef);
        }
    }

    /// <summary>
    /// Grows a min/max bounding box to include rect; mins can only fall and maxes can only rise, so
    /// callers must seed the mins high and the maxes low.
    /// </summary>
    private void CalcMaxCorners(Rect rect, ref float calcMaxX, ref float calcMinX, ref float calcMaxY, ref float calcMinY)
    {
        calcMinX = Mathf.Min(calcMinX, rect.xMin);
        calcMinY = Mathf.Min(calcMinY, rect.yMin);

        calcMaxX = Mathf.Max(calcMaxX, rect.xMax);
        calcMaxY = Mathf.Max(calcMaxY, rect.yMax);
    }

    /// <summary>
    /// Unity returns the world corners in the order bottom-left, top-left, top-right, bottom-right,
    /// so width comes from corners 1 to 2 and height from corners 0 to 1. The rect starts at the
    /// bottom-left corner, drops z and assumes the transform is not rotated.
    /// </summary>
    private Rect GetWorldRect(RectTransform rectTransf, bool showDebug = false)
    {
        var fourCorners = new Vector3[4];
        rectTransf.GetWorldCorners(fourCorners);
        var selfRect = new Rect(fourCorners[0], new Vector2(Math.Abs(fourCorners[2].x - fourCorners[1].x), Math.Abs(fourCorners[1].y - fourCorners[0].y)));

        if (showDebug)
        {
            for (int ind = 0; ind < 4; ++ind)
            {
                var debugObj = Instantiate(DebugPointPrefab, DebugPointsParent);
                debugObj.transform.position = fourCorners[ind];
                debugObj.name = rectTransf.name + ind;
            }
        }

        return selfRect;
    }

    /// <summary>
    /// Centre as max minus half the size. Example: x=10 and width=20 give xMax 30, and 30-10 = 20.
    /// </summary>
    private Vector2 GetCenter(Rect rect)
    {
        return new Vector2(rect.xMax - rect.width * 0.5f, rect.yMax - rect.height * 0.5f);
    }


    /// <summary>
    /// Both Show routines write the state into the profile record and toggle the lock overlay found
    /// in Create.
    /// </summary>
    private void ShowLockedItemRoutine()
    {
        mData.State = CollectionItemCardState.Locked;
        mLockObj.SetActive(true);
    }

    private void ShowUnlockedItemRoutine()
    {
        mData.State = CollectionItemCardState.Unlocked;
        mLockObj.SetActive(false);
    }

    /// <summary>
    /// Keeps the overlay visible for one second, then plays the unlock clip and polls once per
    /// frame until it ends; only after that does it mark the record Unlocked, hide the overlay and
    /// write the collections to the device.
    /// </summary>
    IEnumerator<float> UnlockItemRoutine()
    {
        mLockObj.SetActive(true);
        yield return Timing.WaitForSeconds(1f);
        mAnim.Play(UnlockingAnim.name);
        while (mAnim.isPlaying)
        {
            yield return 0;
        }

		mData.State = CollectionItemCardState.Unlocked;
        mLockObj.SetActive(false);
        UserProfileUtils.WriteProfileCollectionsOnDevice(true);
    }


    public void ShowItemPopup()
    {
        // GameObject.Find only finds active objects, so the popup page must already be active once
        // ShowPage returns.
        UIAssistant.main.ShowPage("win_CollectionItem", false, true);
        var winCollectionItem = GameObject.Find("win_CollectionItem");
        if (winCollectionItem)
        {
            var collectionItemComponent = winCollectionItem.GetComponent<WinCollectionItemPopup>();
            if (collectionItemComponent)
            {
                collectionItemComponent.SetCollectionItem(mBaseObj);
            }
        }
    }

    public void OnClick()
    {
        if (clickInProcess)
        {
            return;
        }
        Timing.RunCoroutine(BrakingClick());
        ShowItemPopup();
    }

    /// <summary>
    /// Turns global interaction off for one second and clears the debounce flag at the same moment
    /// it turns interaction back on.
    /// </summary>
    IEnumerator<float> BrakingClick()
    {
        clickInProcess = true;
        ZXInteraction.SetGlobalInteraction(false, false);
        yield return Timing.WaitForSeconds(1f);
        clickInProcess = false;
        ZXInteraction.SetGlobalInteraction(true, false);
    }

    /// <summary>
    /// Interaction stays off until the dialog finishes; DialogCloudWasHidden turns it back on. The
    /// cloud is placed at the "Anchor" child when there is one, otherwise at the card itself.
    /// </summary>
    public void OnLockClick()
    {
        ZXInteraction.SetGlobalInteraction(false, false);
        mAnim.Play(LockedClickAnim.name);

        List<DialogCloudInfo> infoList = new List<DialogCloudInfo>();

        DialogCloudInfo info = new DialogCloudInfo()
        {
            Message = LockText.GetText()
        };

        infoList.Add(info);
        var newDialog = DialogCloudAssistant.main.GetDialog(DefineDirectionAndOffset(), infoList);
        newDialog.OnFinishEvent += DialogCloudWasHidden;
        newDialog.ShowDialog();
        var anchor = transform.FindDeepChild("Anchor", false);
        newDialog.transform.position = anchor ? anchor.position : transform.position;
    }

    protected void DialogCloudWasHidden(DialogCloud dialog)
    {
        ZXInteraction.SetGlobalInteraction(true, false);
        // Unsubscribing means each dialog restores interaction only once.
        dialog.OnFinishEvent -= DialogCloudWasHidden;
    }

    /// <summary>
    /// With a null camera the world position is taken as a screen position, which fits an overlay
    /// canvas. In both orientations a card right of centre gets SmallLeft and one left of centre
    /// gets SmallRight, so the cloud opens toward the middle; only a card exactly at the centre
    /// differs, getting SmallRight in landscape and SmallLeft in portrait.
    /// </summary>
    private DialogCloudDirection DefineDirectionAndOffset()
    {
        var point = RectTransformUtility.WorldToScreenPoint(null, transform.position);
        var screenHalfHeight = Screen.height * 0.5f;
        var screenHalfWidth = Screen.width * 0.5f;
        var isHorisontal = Screen.width > Screen.height;
        if (isHorisontal)
        {
            if (point.x > screenHalfWidth)
            {
                return DialogCloudDirection.SmallLeft;
            }
            else
            {
                return DialogCloudDirection.SmallRight;
            }
        }
        else
        {
            if (point.x < screenHalfWidth)
            {
                return DialogCloudDirection.SmallRight;
            }
            else
            {
                return DialogCloudDirection.SmallLeft;
            }
        }
    }
}
