/*
 * Drives one button on the level map from a user profile. It sets the label, the visual state, the
 * avatar, the reward icon and the click behaviour. GetState ranks the button against the profile's
 * per-path current and last-open indices and fills mStage, and ChangeState then shows that state
 * through Close, Lock or Unlock. Because mState and mStage are shared, GetState has to run before
 * ChangeState, Unlock or the animation check in Initialize. The static ShowNextLevel helper and
 * its coroutine animate progress from the previous path-0 button to the current one, moving the
 * avatar across.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class LevelButton : MonoBehaviour 
{
	public int level;
	public int levelNumber;
	public int path;
    public ScoreStarFromMemory stars;
    public TextMesh levelNumberLabel;
    public UserAvatarMap avatar;
    public GameObject background;
    public FieldTarget[] targets;
    public Sprite locked_sprite;
    public GameObject[] sprites;
    public enum LevelState
    {
        Locked,
        Unlocked,
        Passed_1_2,
        PassedFull,
        Closed
    }
    public GameObject Reward;
    public GameObject StagesObject;

    LevelState mState;
    int mStage;
    public static bool ShowCurrentLevelWithAnimation = false;
    /// <summary>
    /// A non-zero path reports the path itself, not the level. For example, path 3 with levelNumber
    /// 2 gives 3, and path 0 with levelNumber 7 gives 7.
    /// </summary>
    public int RealLevelNumber
    {
        get
        {
            return path == 0 ? this.levelNumber : this.path;
        }
    }

    public Animation anim;

    void Awake()
    {
        this.anim = GetComponent<Animation>();
    }

    public void Initialize(UserProfile userProfile=null)
    {
        userProfile = userProfile ?? ProfileAssistant.main.local_profile;
        this.stars.level = this.level;

        if (path > 0)
        {
            this.levelNumberLabel.gameObject.SetActive(true);
            // Path buttons show a "path-level" label, such as "2-5" for path 2 and level 5, and
            // never show stage pips.
            var path_level = string.Format("{0}-{1}", path, levelNumber);
            this.levelNumberLabel.text = path_level;
            StagesObject.SetActive(false);
        }
        else
        {
            this.levelNumberLabel.gameObject.SetActive(true);
            this.levelNumberLabel.text = levelNumber.ToString();
            StagesObject.SetActive(true);
        }

        // The label shrinks for longer text. "7" and "12" keep size 1 (2/1 is capped to 1), while
        // "2-5" or "123" get 2/3.
        levelNumberLabel.characterSize = Mathf.Min(1, 2f / levelNumberLabel.text.Length);
        transform.Find("BG").localScale = Vector3.one;

        // mState must be set before ChangeState, which switches on it. GetState also refreshes
        // mStage, which Unlock and the check below read.
        this.mState = GetState(userProfile);
        ChangeState(userProfile);

        // Equality here means GetState took its first branch, so mStage is fresh. The idle
        // animation plays only on the current level while no stage is passed.
        if (userProfile.CurrentLevelIndexer[path] == this.levelNumber && this.mStage == 0)
        {
            anim.Play();
            
        }
        else
        {
            anim.Stop();
            
        }

    }

    /// <summary>
    /// Levels at or below the current index are graded by stage. For example, stage 3 or more gives
    /// PassedFull, 1–2 gives Passed_1_2 and 0 gives Unlocked. With current 5 and last-open 7, level
    /// 6 is Locked and level 8 is Closed.
    /// </summary>
    LevelState GetState(UserProfile userProfile=null)
    {
        userProfile = userProfile ?? ProfileAssistant.main.local_profile;
        if (levelNumber <= userProfile.CurrentLevelIndexer[path])
        {
            // The stage is read from the local profile's level entry, whichever profile was passed
            // in.
            this.mStage = ProfileAssistant.main.local_profile.levels[level].Stage;
            if (this.mStage > 2)
            {
                return LevelState.PassedFull;    
            }
            
            if (this.mStage > 0)
            {
                return LevelState.Passed_1_2;
            }

            return LevelState.Unlocked;
        }
        
        if (levelNumber <= userProfile.LastOpenLevelIndexer[path])
        {
            return LevelState.Locked;    
        }

        return LevelState.Closed;
    }

    public void ChangeState(UserProfile userProfile)
    {
        switch(mState)
        {
            case LevelState.Closed:
                Close();
                break;
            case LevelState.Locked:
                ShowPlayerAvatar();
                TryShowRewardImage(userProfile);
                Lock();
                break;
            case LevelState.Unlocked:
            case LevelState.Passed_1_2:
            case LevelState.PassedFull:
                ShowPlayerAvatar();
                TryShowRewardImage(userProfile);
                Unlock();
                break;
        }
    }

    /// <summary>
    /// sprites is indexed by the enum value, so Unlocked uses 1, Passed_1_2 uses 2 and PassedFull
    /// uses 3. The array needs at least four entries.
    /// </summary>
    void Unlock()
    {
        this.EnableCollider(true);
        this.background.gameObject.SetActive(true);
        foreach (var obj in sprites)
            obj.SetActive(false);
        sprites[(int)mState].SetActive(true);

        StagesObject.SetActive(true);
        if (mState == LevelState.PassedFull || path > 0)
        {
            StagesObject.SetActive(false);
        }
        else
        {
            StagesObject.SetActive(true);
            // The first three children of StagesObject are pips. Child i is hidden when i <
            // mStage, so stage 1 hides child 0 and keeps children 1 and 2.
            for (int i = 0; i < 3; ++i)
            {
                var child = StagesObject.transform.GetChild(i);
                if (i < this.mStage)
                {
                    child.gameObject.SetActive(false);    
                }
                else
                {
                    child.gameObject.SetActive(true);
                }
            }
        }
    }

    void Lock()
    {
        StagesObject.SetActive(false);
        this.background.gameObject.SetActive(true);
        foreach (var obj in sprites)
            obj.SetActive(false);
        // Index 0 matches LevelState.Locked in the same sprite table that Unlock uses.
        sprites[0].SetActive(true);
        this.stars.gameObject.SetActive(false);
        this.EnableCollider(false);
    }

    /// <summary>
    /// A closed button hides its background, avatar and reward and takes no clicks. Its sprites and
    /// stars are left as they were.
    /// </summary>
    void Close()
    {
        this.background.gameObject.SetActive(false);
        this.avatar.gameObject.SetActive(false);
        Reward.SetActive(false);
        this.EnableCollider(false);
    }

    void EnableCollider(bool en)
    {
        var colider = GetComponent<BoxCollider2D>();
        colider.enabled = en;
    }

    public void OnClick()
    {
        AudioAssistant.Shot("LevelButton");

        // The state is recomputed against the local profile at click time. Closed and Locked
        // buttons only play the sound.
        if (this.GetState() != LevelState.Closed && this.GetState() != LevelState.Locked)
        {
            if (ControlAssistant.main.ShiftPressed)
            {
                Debug.Log("Shift KeyCode");
                PassLevelHack();
            }
            else
            {
                if (!GameVariant.main.UnitedPlayButtonOnMap)
                {
                    LevelMap.main.ZoomToValue(LevelMap.main.ZoomMiddle);
                    // The level loads only after the camera reaches the button. Position and type
                    // are recorded only when LoadLevel reports success.
                    LevelMap.main.GoToTarget(
                                transform,
                                callback: target => { if (Level.LoadLevel(level)) { LevelProfile.main.LevelButtonPosition = this.transform.position; LevelProfile.main.LevelType = LevelMapType.LevelButton; } } 
                            );
                }
                else
                {
                    if(Level.LoadLevel(level))
                    {
                        LevelProfile.main.LevelButtonPosition = this.transform.position;
                        LevelProfile.main.LevelType = LevelMapType.LevelButton;
                    }
                }
            }
        } 
    }

    /// <summary>
    /// The level is loaded and won at once, then this button and every map building are
    /// re-initialized so the map shows the new progress.
    /// </summary>
    void PassLevelHack()
    {
        if(LevelProfile.main != null)
        {
            SessionAssistant.Reset();
        }        
        Level.LoadLevel(this.level, false);
        LevelProfile.main.LevelButtonPosition = this.transform.position;
        LevelProfile.main.LevelType = LevelMapType.LevelButton;
        SessionAssistant.main.YouWinHack();
        this.Initialize();

        foreach(var building in LevelMap.main.mapBuildings)
        {
            building.Initialize(false);
        }
    }

    void ShowPlayerAvatar(bool withAnimation=false)
    {
        this.avatar.gameObject.SetActive(false);

        // The local player's marker is shown only on the path-0 button for their current level.
        if (ProfileAssistant.main.local_profile.current_level == this.levelNumber && path == 0)
        {
            this.avatar.currentUser = true;
            this.avatar.gameObject.SetActive(true);
            this.avatar.Refresh();
            if (withAnimation)
            {
                avatar.GetComponentInParent<Animation>().Play("AvatarShow");
            }
            return;
        }

        // Other players are skipped on the real current level, so they never overlap the local
        // avatar there. The first player whose lastLevelId matches wins.
        int realCurrentLevel = Level.GetLevelId(0, ProfileAssistant.main.RealLocalProfile.current_level);
        foreach (User user in Online.main.players)
        {
            if (user is UserProfile) continue;
            var id = user.lastLevelId;
            if (id == level && level != realCurrentLevel)
            {
                DebugHelper.LogFormat(DebugName.Facebook, "Show other user avatar. LevelNumber {0}, path {1}, player {2}", this.levelNumber, this.path, user.name);
                this.avatar.currentUser = false;
                this.avatar.gameObject.SetActive(true);
                this.avatar.facebookUserID = user.facebookID;
                this.avatar.Refresh();
                if (withAnimation)
                {
                    avatar.GetComponentInParent<Animation>().Play("AvatarShow");
                }
                return;
            }
        }
    }

    public void TryShowRewardImage(UserProfile userProfile=null)
    {
        userProfile = userProfile ?? ProfileAssistant.main.local_profile;        
        // Levels past the last-open index leave Reward untouched.
        if (levelNumber > userProfile.LastOpenLevelIndexer[path])
            return;
        this.Reward.SetActive(false);            
        var levelProfile = Level.all[this.level];
        if (levelProfile && levelProfile.RewardPrefab != null)
        {
            this.Reward.SetActive(true);
            // Earlier reward copies are destroyed before the new one is instantiated, so repeated
            // Initialize calls don't stack icons.
            var children = Reward.GetComponentsInChildren<ObjectFlyer>();
            foreach(var child in children)
            {
                Destroy(child.gameObject);
            }
            var prefab = levelProfile.RewardPrefab.Prefab.GetComponent<RewardPrefab>().MapPrefab;
            var reward = Instantiate(prefab, Reward.transform);
            reward.localPosition = Vector3.zero;
        }
    }

    /// <summary>
    /// Returns null when no button has this path and number.
    /// </summary>
    public static LevelButton FindLevelButton(int path, int number)
    {
        var levelButtons = LevelMap.main.levelButtons;
        var target = levelButtons.Find(x => x.path == path && x.levelNumber == number);
        return target;
    }


    IEnumerator TryShowTutorialsBeforeLevel()
    {
        yield return new WaitForEndOfFrame();
        // The tutorial check runs only for path-0 levels other than the first.
        if (path == 0 && levelNumber != 1)
        {
            LevelMap.main.TryShowBeforeLevelTutorial(transform);
        }
    }

    public static void ShowNextLevel()
    {
        var levelButtons = LevelMap.main.levelButtons;
        var currButton = levelButtons.Find(x => x.path == 0 && x.levelNumber == ProfileAssistant.main.local_profile.current_level);
        // prevButton can be null, for example when there is no path-0 button for the level before;
        // the coroutine checks for that.
        var prevButton = levelButtons.Find(x => x.path == 0 && x.levelNumber == ProfileAssistant.main.local_profile.current_level - 1);
        currButton.ShowNextLevel(prevButton);
        
    }

    public void ShowNextLevel(LevelButton prevButton)
    {
        StartCoroutine(ShowNextLevelCoroutine(prevButton));
        StartCoroutine(this.TryShowTutorialsBeforeLevel());
    }

    IEnumerator ShowNextLevelCoroutine(LevelButton prevButton)
    {
        LevelState newState = GetState();
        // If progress did not change this button's state, nothing animates.
        if (newState == mState)
        {
            yield break;
        }

        mState = newState;
        Unlock();

        anim.Play("LevelAppear");
        anim.PlayQueued("CurrentLevel");

        var currAvatarAnim = avatar.GetComponentInParent<Animation>();
        // The avatar must finish hiding before it is re-shown at this button.
        if (avatar.gameObject.activeInHierarchy)
        {
            currAvatarAnim.Play("AvatarHide");
            while (currAvatarAnim.isPlaying)
            {
                yield return 0;
            }
        }
        if (prevButton)
        {
            prevButton.avatar.gameObject.SetActive(false);
        }
        this.ShowPlayerAvatar();

        if (prevButton)
        {
            // Animate Avatar Movement
            var time = 0.5f;
            var timer = 0f;            
            var startPos = prevButton.avatar.transform.position;
            var dest = avatar.transform.position;
            // timer grows by deltaTime/0.5, so the move takes about half a second (about 30 frames
            // at 60 fps). Lerp clamps the final overshoot onto dest.
            while (timer <= 1)
            {
                timer += Time.deltaTime / time;
                avatar.transform.position = Vector3.Lerp(startPos, dest, timer);
                yield return null;
            }

            // The previous button re-evaluates its avatar, which may now show another player
            // there.
            prevButton.ShowPlayerAvatar(true);
        }
    }

    public void CompletePlay()
    {
        StartCoroutine(CompleteRoutine(this.anim.clip.name));
    }

    IEnumerator CompleteRoutine(string clip_name)
    {
        // Waits until the looping clip is within 0.1 s of a cycle start. For example, time 2.05
        // with length 1.0 gives 0.05, so it stops on a loop boundary instead of mid-cycle.
        while (anim[clip_name].time % anim[clip_name].length > 0.1f)
        {
            yield return 0;
        }

        anim[clip_name].time = 0;

        yield return 0;

        anim.Stop(clip_name);
    }
}
