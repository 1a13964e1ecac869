/*
 * Keeps one registry of live achievement objects for the scene, keyed by a string id built from
 * global type, achievement type, parameter and map. It saves their progress and claimed-cup flags
 * to PlayerPrefs as JSON. On Awake it loads the saved state; one frame later it merges the
 * requirement lists, builds an AchievBase subclass per requirement, restores each one's saved
 * state and recounts the cups ready to claim. ChangeAchievState feeds progress to one achievement
 * and TakeReward claims its next cup; both recount, refresh the badge counter and save. Per-world
 * secondary requirements are generated on demand from objects found on the current map location.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class AchievAssistant : MonoBehaviour
{
	/// <summary>
	/// Set to the last instance that ran Awake; AchievBase reads localRewards through it.
	/// </summary>
	public static AchievAssistant main;



	/// <summary>
	/// Keyed by requirement.stringID. ComposeData adds an id only once, so a requirement rebuilt
	/// with the same id keeps the first object.
	/// </summary>
	public Dictionary<String, AchievBase>   achievementDict   = new Dictionary<String, AchievBase>();

	/// <summary>
	/// Seed reward per cup tier for Local achievements, indexed by NeedTakeCup - 1 in
	/// AchievBase.TakeReward. Other global types use the value passed to TakeReward instead.
	/// </summary>
	public int[]                            localRewards      = new int[3];

	public TextMeshProUGUI                  newAchievCounter;
	public GameObject                       newAchievJumpingCup;

	/// <summary>
	/// Set by UpdateCounter: true only while cups are waiting and jumpingCupShowed is false.
	/// </summary>
	[HideInInspector]
	public bool                             jumpingCupNeedToShow;
	/// <summary>
	/// Persisted as 0 or 1 under JumpingCupShowedOnMap and read back in LoadFromDevice.
	/// </summary>
	public bool                             jumpingCupShowed;

	public GameObject                       moneyPrefab;
	public Button                           popUpCloseBtnLocal;

	public List<AchievBase.AchieveRequirements> achivRequirements       = new List<AchievBase.AchieveRequirements>();
	/// <summary>
	/// Combined requirement list from which achievements are built. AchieveRequirements does not
	/// override Equals, so Contains filters duplicates by reference, not by id.
	/// </summary>
	public List<AchievBase.AchieveRequirements> achievReqMainStorage    = new List<AchievBase.AchieveRequirements>();
	/// <summary>
	/// Saved state per achievement, matched by Id and written whole under the SavedAchiev key.
	/// </summary>
	private List<AchievSaveData>                mSavedAchiev            = new List<AchievSaveData>();
	/// <summary>
	/// Requirements read from the AchievRequirementsFromServer key. CreateRealAchievements clears
	/// this list after the items have been merged into the main list.
	/// </summary>
	private List<AchievBase.AchieveRequirements> mAchievReqFromServer   = new List<AchievBase.AchieveRequirements>();

	[Serializable]
	public class AchievTypeActivity
	{
		public achievTypes  achievType;
		public bool         isActive;

		public AchievTypeActivity( achievTypes achievType, bool isActive )
		{
			this.achievType = achievType;
			this.isActive = isActive;
		}
	}

	/// <summary>
	/// Switches for the per-world secondary achievements. CreateRequirementsForWorld emits a type
	/// only when exactly one active entry for it exists here.
	/// </summary>
	public List<AchievTypeActivity> FullWorldAchievementsSet = new List<AchievTypeActivity>()
	{
		new AchievTypeActivity( achievTypes.SecAllLevels1Time, true ),
		new AchievTypeActivity( achievTypes.SecAllLevels2Time, true ),
		new AchievTypeActivity( achievTypes.SecAllLevels3Time, true ),
		new AchievTypeActivity( achievTypes.SecHelpAllCharacters, true ),
		new AchievTypeActivity( achievTypes.SecBuildAllMines, true ),
		new AchievTypeActivity( achievTypes.SecModernAllMines, true ),
		new AchievTypeActivity( achievTypes.SecBuildAllBuildings, true ),
	};

	/// <summary>
	/// Also set by AchievCommonTypeLogic.CallMapAchievsWin.
	/// </summary>
	public int worldToShow;
	/// <summary>
	/// True when the last recount found a WorldSecondary achievement on that map with a cup to
	/// claim.
	/// </summary>
	public bool isNewWorldAchievs;
	public int newAchievementsQ;

	public void TestAchievement()
	{
	}

	private void Awake()
	{
		main = this;

		// Saved state must be loaded before achievements are built, because ComposeData restores
		// each one from mSavedAchiev.
		this.LoadFromDevice();
		this.StartCoroutine( this.HandleLoadedInfoRoutine() );
	}

	private IEnumerator HandleLoadedInfoRoutine()
	{
		yield return new WaitForEndOfFrame();

		this.CreateRealAchievements();
		String mapId = ProfileAssistant.main.local_profile.CurrentMap.ToString();
		this.CheckAllAchievWithDelay( mapId );
	}

	/// <summary>
	/// Builds a fresh object for every requirement in the main list. Calling it again creates new
	/// objects, but ComposeData keeps the dictionary entries that already exist.
	/// </summary>
	public void CreateRealAchievements()
	{
		foreach( AchievBase.AchieveRequirements req in this.achivRequirements )
		{
			if( !this.achievReqMainStorage.Contains( req ) )
			{
				this.achievReqMainStorage.Add( req );
			}
		}

		mAchievReqFromServer.Clear();

		foreach( AchievBase.AchieveRequirements req in this.achievReqMainStorage )
		{
			this.CreateAchievementDetailedObj( req );
		}
	}

	/// <summary>
	/// Only the first generated id is checked: if it is registered, the whole world set is assumed
	/// registered. The method needs CreateRequirementsForWorld to return at least one item, since
	/// reqs[0] is read.
	/// </summary>
	public void CreateAndCheckAchievsForWorldById( int mapId )
	{
		worldToShow = mapId;

		List<AchievBase.AchieveRequirements> reqs = CreateRequirementsForWorld( mapId.ToString() );
		if( !achievementDict.ContainsKey( reqs[ 0 ].stringID ) )
		{
			foreach( AchievBase.AchieveRequirements req in reqs )
			{
				this.CreateAchievementDetailedObj( req );
			}
		}

		CheckAllAchievWithDelay( mapId.ToString() );
	}

	/// <summary>
	/// A matching saved entry supplies the claimed flags and the state. Without one, an empty entry
	/// is added and PlayerPrefs is written at once, so every first-time achievement triggers a
	/// save.
	/// </summary>
	private void ComposeData( AchievBase.AchieveRequirements requirement, AchievBase realAchiev )
	{
		realAchiev.requirement = requirement;
		AchievSaveData achiev_data = mSavedAchiev.Find( data => data.Id == requirement.stringID );
		if( achiev_data != null )
		{
			realAchiev.isRewardToken = achiev_data.IsRewardToken;
			realAchiev.initFromJsonObj( achiev_data.CurrState );
		}
		else
		{
			AchievSaveData data = new AchievSaveData();
			data.Id = requirement.stringID;
			data.CurrState = null;

			mSavedAchiev.Add( data );

			SaveToDevice();
		}

		if( !achievementDict.ContainsKey( requirement.stringID ) )
		{
			achievementDict.Add( requirement.stringID, realAchiev );
		}
	}

	/// <summary>
	/// The three SecAllLevels types share SecPassAllLevelsNTime, with a pass count of 1, 2 or 3. An
	/// unmatched type only logs, so no dictionary entry or saved entry is made for it.
	/// </summary>
	public void CreateAchievementDetailedObj( AchievBase.AchieveRequirements requirement )
	{
		AchievBase achiev = null;
		switch( requirement.type )
		{
			case achievTypes.UseBandit:
				achiev = new AchievBandit();
				break;
			case achievTypes.CollectResources:
				achiev = new AchievCollectResources();
				break;
			case achievTypes.DestroySlotContent:
				achiev = new AchievDestroySlotContent();
				break;
			case achievTypes.GetMineResources:
				achiev = new AchievGetMineResources();
				break;
			case achievTypes.PassDifferentLevels:
				achiev = new AchievPassDiffLevels();
				break;
			case achievTypes.PassMap:
				achiev = new AchievPassMap();
				break;
			case achievTypes.PassOneLevel:
				achiev = new AchievPassOneLevel();
				break;
			case achievTypes.UseBooster:
				achiev = new AchievUseBooster();
				break;
			case achievTypes.UseLightning:
				achiev = new AchievUseLightning();
				break;

			case achievTypes.SecAllLevels1Time:
				achiev = new SecPassAllLevelsNTime( 1 );
				break;
			case achievTypes.SecAllLevels2Time:
				achiev = new SecPassAllLevelsNTime( 2 );
				break;
			case achievTypes.SecAllLevels3Time:
				achiev = new SecPassAllLevelsNTime( 3 );
				break;
			case achievTypes.SecHelpAllCharacters:
				achiev = new SecHelpAllCharacters();
				break;
			case achievTypes.SecBuildAllMines:
				achiev = new SecBuildAllMines();
				break;
			case achievTypes.SecModernAllMines:
				achiev = new SecModernAllMines();
				break;
			case achievTypes.SecBuildAllBuildings:
				achiev = new SecBuildAllBuildings();
				break;

			default:
				break;
		}

		if( achiev == null )
		{
			Debug.Log( "***" );
			return;
		}

		this.ComposeData( requirement, achiev );
	}

	/// <summary>
	/// The recount runs at end of frame, and its count is discarded.
	/// </summary>
	public void CheckAllAchievWithDelay( String map )
	{
		this.StartCoroutine( this.CheckAchievRoutine( map ) );
	}

	/// <summary>
	/// Counts WorldPrimary achievements on mapID plus Local ones on any map whose Check() is
	/// positive; WorldSecondary ones on mapID only set isNewWorldAchievs. Check() runs on every
	/// achievement in both passes, before the type filter.
	/// </summary>
	private int CheckAllAchiev( String mapID )
	{
		int newCups = achievementDict.Values.Count( x =>
			x.Check() > 0 &&
				(
				( x.requirement.globalType == achievGlobalTypes.WorldPrimary && x.requirement.map == mapID ) ||
				( x.requirement.globalType == achievGlobalTypes.Local )
				)
		);

		int newSecondaryCups = achievementDict.Values.Count( x =>
			x.Check() > 0 &&
				x.requirement.globalType == achievGlobalTypes.WorldSecondary && x.requirement.map == mapID );

		isNewWorldAchievs = newSecondaryCups > 0;

		UpdateCounter( newCups );

		return newCups;
	}

	private IEnumerator CheckAchievRoutine( String map )
	{
		yield return new WaitForEndOfFrame();

		this.CheckAllAchiev( map );
	}

	/// <summary>
	/// A missing entry is added to the list but is not written to PlayerPrefs until the next
	/// SaveToDevice.
	/// </summary>
	public AchievSaveData GetTaskData( String achievId )
	{
		AchievSaveData data = this.mSavedAchiev.Find( x => x.Id == achievId );
		if( data == null )
		{
			data = new AchievSaveData() { Id = achievId };
			this.mSavedAchiev.Add( data );
		}

		return data;
	}

	/// <summary>
	/// True only when every flag in the saved IsRewardToken array is set; an empty array yields
	/// true.
	/// </summary>
	public Boolean IsAchievCompleted( String achievId )
	{
		AchievSaveData data = this.GetTaskData( achievId );
		foreach( Boolean item in data.IsRewardToken )
		{
			if( item == false )
			{
				return false;
			}
		}

		return true;
	}

	/// <summary>
	/// Must match the format of AchieveRequirements.CreateStringId so lookups hit registered ids.
	/// For example, Local, UseBooster, "3" and an empty map give "Local_UseBooster_3_".
	/// </summary>
	private String GetStringIdByTypes( achievGlobalTypes globaltype, achievTypes type, String typeParam, String map )
	{
		return String.Format( "{0}_{1}_{2}_{3}", globaltype.ToString(), type.ToString(), typeParam, map );
	}

	/// <summary>
	/// A missing id only logs; the recount for map and the save still run.
	/// </summary>
	public void TakeReward( achievGlobalTypes globaltype, achievTypes type, String type_addition, String map, GameObject rewardIcon, int globalRewardValue = 0 )
	{
		String achievIndentify = GetStringIdByTypes( globaltype, type, type_addition, map );

		AchievBase ab;
		if( achievementDict.TryGetValue( achievIndentify, out ab ) )
		{
			ab.TakeReward( rewardIcon, this.popUpCloseBtnLocal, globalRewardValue );
		}
		else
		{
			Debug.Log( "TakeReward. achievementDict haven't key" );
		}

		int newCups = this.CheckAllAchiev( map );
		this.UpdateCounter( newCups );

		SaveToDevice();
	}

	/// <summary>
	/// Stores the count even when newAchievCounter is unassigned, but then only logs an error and
	/// leaves the UI unchanged.
	/// </summary>
	public void UpdateCounter( int newCups )
	{
		this.newAchievementsQ = newCups;

		if( newAchievCounter != null )
		{
			if( newCups == 0 )
			{
				newAchievCounter.transform.parent.gameObject.SetActive( false );
				this.jumpingCupNeedToShow = false;
			}
			else
			{
				if( !this.jumpingCupShowed )
				{
					this.jumpingCupNeedToShow = true;
				}
				else
				{
					this.jumpingCupNeedToShow = false;
				}

				newAchievCounter.transform.parent.gameObject.SetActive( true );
				newAchievCounter.text = newCups.ToString();
			}
		}
		else
		{
			Debug.LogError( "Achievement Counter object was not set in Berry Panel AchievAssistant" );
		}
	}

	public void ChangeAchievState( achievGlobalTypes globaltype, achievTypes type, String type_addition, String map, object parameter )
	{
		// In one-map games CreateRequirementsForWorld registers secondary achievements as Local,
		// so the id is rewritten here to match.
		if( GameVariant.main.OneMapGame && globaltype == achievGlobalTypes.WorldSecondary )
		{
			globaltype = achievGlobalTypes.Local;
		}

		if( globaltype == achievGlobalTypes.Local && !String.IsNullOrEmpty( map ) )
		{
			DebugHelper.Log( DebugName.Achievements, "!!!!!!!! ***---*** ChangeAchievState - map = \"\" " );
		}

		String id = GetStringIdByTypes( globaltype, type, type_addition, map );

		DebugHelper.Log( DebugName.Achievements, "ChangeAchievState  " + id );

		AchievBase achiev;
		// An unknown id is ignored: no state change, recount or save.
		if( achievementDict.TryGetValue( id, out achiev ) )
		{
			achiev.SetNewData( parameter );

			AchievSaveData achievData = mSavedAchiev.Find( data => data.Id == id );
			if( achievData == null )
			{
				achievData = new AchievSaveData() { Id = id };
				mSavedAchiev.Add( achievData );
			}
			// The live state is copied into the saved entry before SaveToDevice serializes the
			// list.
			achievData.CurrState = achiev.currState;

			// Counts by the stored NeedTakeCup instead of calling Check(), so no achievement is
			// re-evaluated here.
			int newCups = GetAllNewCups( map );

			UpdateCounter( newCups );

			SaveToDevice();
		}
	}

	private int GetAllNewCups( String mapID )
	{
		int newCups = achievementDict.Values.Count( x =>
			x.NeedTakeCup > 0 &&
				(
				( x.requirement.globalType == achievGlobalTypes.WorldPrimary && x.requirement.map == mapID ) ||
				( x.requirement.globalType == achievGlobalTypes.Local )
				)
		);

		int newSecondaryCups = achievementDict.Values.Count( x =>
			x.NeedTakeCup > 0 &&
				x.requirement.globalType == achievGlobalTypes.WorldSecondary && x.requirement.map == mapID );

		isNewWorldAchievs = newSecondaryCups > 0;

		UpdateCounter( newCups );

		return newCups;
	}

	/// <summary>
	/// Refreshes the saved entry of each registered achievement from its live state and flags. It
	/// then writes the whole list as one JSON string, including entries whose ids are not
	/// registered.
	/// </summary>
	public void SaveToDevice()
	{
		foreach( KeyValuePair<String, AchievBase> ach in achievementDict )
		{
			AchievSaveData data = mSavedAchiev.Find( temp => temp.Id == ach.Value.requirement.stringID);
			if( data == null )
			{
				data = new AchievSaveData();
				data.Id = ach.Value.requirement.stringID;
				mSavedAchiev.Add( data );
			}
			data.CurrState = ach.Value.currState;
			data.IsRewardToken = ach.Value.isRewardToken;
		}

		String json = JsonConvert.SerializeObject( this.mSavedAchiev );

		PlayerPrefs.SetString( "SavedAchiev", json );
		PlayerPrefs.SetInt("JumpingCupShowedOnMap",Convert.ToInt32(jumpingCupShowed));
	}
	
	public void LoadFromDevice()
	{
		String json = PlayerPrefs.GetString( "SavedAchiev" );
		// With no saved JSON the current list is kept; the jumping-cup flag defaults to false.
		if( !String.IsNullOrEmpty( json ) )
		{
			this.mSavedAchiev = JsonConvert.DeserializeObject<List<AchievSaveData>>( json );
		}
		jumpingCupShowed  = Convert.ToBoolean(PlayerPrefs.GetInt("JumpingCupShowedOnMap",0));
	}
	
	/// <summary>
	/// Merges the stored requirements into the main list, then rebuilds all achievements and
	/// recounts one frame later, the same way Awake does.
	/// </summary>
	public void LoadFromDeviceAfterServerResponce()
	{
		String json = PlayerPrefs.GetString( "AchievRequirementsFromServer" );
		if( !String.IsNullOrEmpty( json ) )
		{
			this.mAchievReqFromServer = JsonConvert.DeserializeObject<List<AchievBase.AchieveRequirements>>( json );
		}

		foreach( AchievBase.AchieveRequirements item in this.mAchievReqFromServer )
		{
			if( !this.achievReqMainStorage.Contains( item ) )
			{
				this.achievReqMainStorage.Add( item );
			}
		}

		StartCoroutine( HandleLoadedInfoRoutine() );
	}

	/// <summary>
	/// Emits one requirement per active secondary type for mapID. Object-counting types use the
	/// number of AltarBuilding, MineBuilding or OpenLevelBuilding children of
	/// LevelMap.main.CurrentLocation for all three tiers, and are skipped when that number is zero.
	/// For example, 4 mines give aimArray {4, 4, 4} to both mine achievements. The objects are
	/// counted on the current location, whatever mapID is.
	/// </summary>
	public List<AchievBase.AchieveRequirements> CreateRequirementsForWorld( String mapID )
	{
		achievGlobalTypes globalType = achievGlobalTypes.WorldSecondary;
		if( GameVariant.main.OneMapGame )
		{
			globalType = achievGlobalTypes.Local;
		}


		List<AchievBase.AchieveRequirements> res = new List<AchievBase.AchieveRequirements>();

		// A duplicate active entry makes the count 2 and drops the type.
		int active_val = FullWorldAchievementsSet.Count( x => x.achievType == achievTypes.SecAllLevels1Time && x.isActive );
		if( active_val == 1 )
		{
			// The level-pass types keep the default aimArray of three zeros.
			AchievBase.AchieveRequirements item = new AchievBase.AchieveRequirements()
			{
				globalType = globalType,
				type = achievTypes.SecAllLevels1Time,
				typeParam = string.Empty,
				map = mapID,
				description = "win_Achievements_WorldPrimary_PassAllLevels1Time"
			};
			item.CreateStringId();
			res.Add( item );
		}

		active_val = FullWorldAchievementsSet.Count( x => x.achievType == achievTypes.SecAllLevels2Time && x.isActive );
		if( active_val == 1 )
		{
			AchievBase.AchieveRequirements item = new AchievBase.AchieveRequirements()
			{
				globalType = globalType,
				type = achievTypes.SecAllLevels2Time,
				typeParam = string.Empty,
				map = mapID,
				description = "win_Achievements_WorldPrimary_PassAllLevels2Time"
			};
			item.CreateStringId();
			res.Add( item );
		}

		active_val = FullWorldAchievementsSet.Count( x => x.achievType == achievTypes.SecAllLevels3Time && x.isActive );
		if( active_val == 1 )
		{
			AchievBase.AchieveRequirements item = new AchievBase.AchieveRequirements()
			{
				globalType = globalType,
				type = achievTypes.SecAllLevels3Time,
				typeParam = string.Empty,
				map = mapID,
				description = "win_Achievements_WorldSecondary0_PassAllLevels3Time"
			};
			item.CreateStringId();
			res.Add( item );
		}


		int altars = LevelMap.main.CurrentLocation.GetComponentsInChildren<AltarBuilding>().Count();
		active_val = FullWorldAchievementsSet.Count( x => x.achievType == achievTypes.SecHelpAllCharacters && x.isActive );
		if( active_val == 1 && altars > 0 )
		{
			AchievBase.AchieveRequirements item = new AchievBase.AchieveRequirements()
			{
				globalType = globalType,
				type = achievTypes.SecHelpAllCharacters,
				typeParam = string.Empty,
				map = mapID,
				description = "win_Achievements_WorldSecondary0_HelpAllCharacters",
				aimArray = new int[] { altars, altars, altars }
			};
			item.CreateStringId();
			res.Add( item );
		}

		int mines = LevelMap.main.CurrentLocation.GetComponentsInChildren<MineBuilding>().Count();

		active_val = FullWorldAchievementsSet.Count( x => x.achievType == achievTypes.SecBuildAllMines && x.isActive );
		if( active_val == 1 && mines > 0 )
		{
			AchievBase.AchieveRequirements item = new AchievBase.AchieveRequirements()
			{
				globalType = globalType,
				type = achievTypes.SecBuildAllMines,
				typeParam = string.Empty,
				map = mapID,
				description = "win_Achievements_WorldSecondary0_BuildAllMines",
				aimArray = new int[] { mines, mines, mines }
			};
			item.CreateStringId();
			res.Add( item );
		}

		active_val = FullWorldAchievementsSet.Count( x => x.achievType == achievTypes.SecModernAllMines && x.isActive );
		if( active_val == 1 && mines > 0 )
		{
			AchievBase.AchieveRequirements item = new AchievBase.AchieveRequirements()
			{
				globalType = globalType,
				type = achievTypes.SecModernAllMines,
				typeParam = string.Empty,
				map = mapID,
				description = "win_Achievements_WorldSecondary0_ModernAllMines",
				aimArray = new int[] { mines, mines, mines }
			};
			item.CreateStringId();
			res.Add( item );
		}


		int buildings = LevelMap.main.CurrentLocation.GetComponentsInChildren<OpenLevelBuilding>().Count();

		active_val = FullWorldAchievementsSet.Count( x => x.achievType == achievTypes.SecBuildAllBuildings && x.isActive );
		if( active_val == 1 && buildings > 0 )
		{
			AchievBase.AchieveRequirements item = new AchievBase.AchieveRequirements()
			{
				globalType = globalType,
				type = achievTypes.SecBuildAllBuildings,
				typeParam = string.Empty,
				map = mapID,
				description = "win_Achievements_WorldSecondary0_BuildAllBuildings",
				aimArray = new int[] { buildings, buildings, buildings }
			};
			item.CreateStringId();
			res.Add( item );
		}


		return res;
	}
}
