/*
 * Builds a ranked list of players for the current level each time the object is enabled, and
 * destroys that list when it is disabled. A coroutine filters and sorts the players, creates one
 * item per player, and, when the user has moved up since the last showing, marks the user's row
 * and the row just after it and may show a share button. The coroutine then parents the items
 * under this transform one at a time and can scroll to the user's row. The static MyPlace keeps
 * the user's last position between showings and is what decides whether the user moved up.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class LeaderBoard : MonoBehaviour
{
	/// <summary>
	/// Holds the user's 1-based position from the last build; int.MaxValue means no earlier
	/// position to compare with.
	/// </summary>
	public static int MyPlace = 0;

	public LeaderBoardItem itemPrefab;
	public ShareButton shareButton;

	public ScrollRect scrollRect;

	public bool ShowWinnerAndLoserMarks = true;
	public bool NeedSnapToMe = true;

	private ScrollRectEnsureVisible mScrollSnaper;
	
	/// <summary>
	/// Looks up the ScrollRectEnsureVisible on scrollRect on first use and caches it.
	/// </summary>
	protected ScrollRectEnsureVisible ScrollSnaper
	{
		get
		{
			mScrollSnaper = mScrollSnaper ?? scrollRect.GetComponent<ScrollRectEnsureVisible>();
			return mScrollSnaper;
		}
	}

	protected RectTransform contentPanel;

	public List<LeaderBoardItem> realLeaderObjItems = new List<LeaderBoardItem>();
	public List<WinScorePresentationMask>objectsToRefresh = new List<WinScorePresentationMask>();   

	private bool higherPositionReached = false;
  
    /// <summary>
    /// Stops any build still running before starting a new one, so two coroutines never add items
    /// at once.
    /// </summary>
    void OnEnable()
	{
		StopAllCoroutines();
		StartCoroutine(CreateLeaderItems());
	}

    private IEnumerator CreateLeaderItems()
	{
        bool isLevelSelectedPopup = GetComponentInParent<LevelSelectedPopUp>() != null;
		var position = 0;

		var loserPos = -1;
		var level = LevelProfile.main.level;
        // Only players with a positive score on this level are ranked, highest score first.
        var players = Online.main.players.Where(x => x.GetScore(level) > 0).ToList();
        players.Sort((x, y) => y.GetScore(level).CompareTo(x.GetScore(level)));

		if (isLevelSelectedPopup)
		{
		  // The level-select popup resets the stored place, so the next leaderboard has no earlier
		  // position and shows no marks.
		  MyPlace = int.MaxValue;
		}
		else if (shareButton)
		{
		  shareButton.gameObject.SetActive(false);
		}

		for (var i = 0; i < players.Count; i++)
		{
			position++;
            var leader = players[i];
			
			// Items are created without a parent and attached later, one per step of the reveal.
			var leaderItem = Instantiate(itemPrefab.gameObject).GetComponent<LeaderBoardItem>();
            realLeaderObjItems.Add(leaderItem);
			leaderItem.Set(players[i], i);
			
			if (leader is UserProfile)
            {
				if(!isLevelSelectedPopup) {
					// Moved up only if a real earlier place exists and it was worse: stored 5, now
					// 3 gives true; MaxValue gives false.
					this.higherPositionReached = (MyPlace > position) && (MyPlace != int.MaxValue);

					DebugHelper.LogFormat (DebugName.Leaderboard, "LeaderBoard 0: higherPositionReached = {0}, MyPlace={1} >? position={2} && realLeaderObjItems.Count{3} >? position={4}",
						higherPositionReached,MyPlace,position,realLeaderObjItems.Count,position);
				}
				MyPlace = position;
            }
			
			if (ShowWinnerAndLoserMarks && this.higherPositionReached && leader is UserProfile)
			{				
                if (position == 1)
				{					
					DebugHelper.LogFormat (DebugName.Leaderboard, "LeaderBoard 1 Me: field.leader.name = {0}, position++ == 1",leader.name);
                    leaderItem.SetWinnerOrLoserMark(true, true);
                }
				else
				{					
					DebugHelper.LogFormat (DebugName.Leaderboard, "LeaderBoard 2 Me: field.leader.name = {0}, position++ != 1",leader.name);
                    leaderItem.SetWinnerOrLoserMark(true, false);
                }

                loserPos = position;
            }         
        }

        if (ShowWinnerAndLoserMarks && this.higherPositionReached && loserPos != -1)
		{		
			DebugHelper.LogFormat (DebugName.Leaderboard, "CreateLeaderItem: realLeaderObjItems.count={0}; loserPos={1}",realLeaderObjItems.Count,loserPos);
            // loserPos is 1-based while the list is 0-based, so this picks the entry just after
            // the user's, the player the user passed.
            var itemPred = realLeaderObjItems[loserPos];
			
			DebugHelper.LogFormat (DebugName.Leaderboard, "LeaderBoard 3 Loser: username = {0} , loserPos != -1, itemPred pos=",itemPred.nameLabel,itemPred.placeLabel);
            if (itemPred == null)
			{				
				DebugHelper.LogFormat (DebugName.Leaderboard, "CreateLeaderItem: itemPred == null");
			}

            if (itemPred.greenBg == null)
			{				
				DebugHelper.LogFormat (DebugName.Leaderboard, "CreateLeaderItem: greenBg == null");
			}
		  
			itemPred.SetWinnerOrLoserMark (false, false);
			
			// Entries flagged as friends whose Place is greater than the user's new place.
			List<LeaderBoardItem> friends = realLeaderObjItems.FindAll(x => (x.IsFBFriend && x.Place > MyPlace));
			if(friends.Count > 0)
			{
				DebugHelper.Log(DebugName.Leaderboard, "Мы обошли друга, активируем кнопку шаринга");
				if(shareButton)
				{
					shareButton.HideOnSuccess = true;
					shareButton.gameObject.SetActive(true);
				}
			}
		}
        // Waits until the end of the frame before refreshing the masks and showing the items.
        yield return new WaitForEndOfFrame();
        foreach (var objectToRefresh in objectsToRefresh)
        {
            objectToRefresh.Refresh();
        }

        foreach (var item in realLeaderObjItems)
        {
            // Attaching one item every 0.1 s reveals the rows top to bottom in score order.
            item.transform.SetParent (transform);
            item.transform.localPosition = Vector3.one;
            item.transform.localScale = Vector3.one;
            item.transform.localEulerAngles = Vector3.zero;

            yield return new WaitForSeconds(0.1f);
        }

        // Runs only after every item is parented, because SnapToMe searches this object's
        // children.
        if (NeedSnapToMe)
        {
            SnapToMe();
        }
    }

    /// <summary>
    /// Destroys every item from the last build, so the next OnEnable starts from an empty list.
    /// </summary>
    private void OnDisable()
    {
       foreach (var leaderBoardItem in this.realLeaderObjItems)
        {
            Destroy (leaderBoardItem.gameObject);		
        }        
        realLeaderObjItems.Clear ();
	}

    private void SnapTo(RectTransform target)
    {
        if (ScrollSnaper)
        {
            // Once the row is centred, it grows by 1.2 over 0.1 s and then returns to its original
            // scale.
            ScrollSnaper.CenterOnItem(target, () =>
            {
                var originalScale = target.transform.localScale;

                iTween.ScaleBy(target.gameObject, iTween.Hash("x", 1.2, "y", 1.2, "time", 0.1, "easeType", iTween.EaseType.linear));
                iTween.ScaleTo(target.gameObject, iTween.Hash("scale", originalScale, "delay", 0.1, "time", 0.1, "easeType", iTween.EaseType.linear));
         });
        }
    }

    public void SnapToMe()
    {
		// Picks the first child item whose avatar is marked as the current user; nothing happens
		// if none is found.
		var myLeaderItem = this.GetComponentsInChildren<LeaderBoardItem>().FirstOrDefault(x => x.avatar.currentUser);

		if (myLeaderItem)
		{
			RectTransform itemRect = myLeaderItem.GetComponent<RectTransform>();
			SnapTo(itemRect);
		}
    }
    
    public void SnapToTop()
    {
        if (transform.childCount > 0)
        {
			// The first item in the hierarchy is the highest score, since items are parented in
			// sorted order.
			var myLeaderItem = transform.GetComponentInChildren<LeaderBoardItem>();

			if (myLeaderItem)
			{
				SnapTo(myLeaderItem.GetComponent<RectTransform>());
			}
        }
    }

    void SnapFinished()
    {
    }
}
