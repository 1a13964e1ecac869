/*
 * Fills a list with one cell per Local achievement and destroys those cells when the list is
 * disabled. The sprite mask is switched off while cells are built or removed.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class AchievCommonTypeLogic : AchievBaseTypeLogic
{
	public Transform CellParent;
	public GameObject AchivCellPrefab;

	private void Awake()
	{
	}

	private void OnEnable()
	{
	}

	private void OnDisable()
	{
		// Only children carrying AchieveCommonTypeCell are destroyed, so other children of
		// CellParent remain.
		foreach( Transform objCell in CellParent )
		{
			if( objCell.GetComponent<AchieveCommonTypeCell>( ) != null )
			{
				Destroy( objCell.gameObject );
			}
		}

		MaskHelper.GetComponent<SpriteAlphaMaskHelper>( ).enabled = false;
	}

	public void CreateItems()
	{
		MaskHelper.GetComponent<SpriteAlphaMaskHelper>().enabled = false;

		Dictionary<AchieveCommonTypeCell, AchievBase> cellAchiev = new Dictionary<AchieveCommonTypeCell, AchievBase>();

		var locals = AchievAssistant.main.achievementDict.Where( x => x.Value.requirement.globalType == achievGlobalTypes.Local );

		// All cells are created inactive first and are bound and activated only afterward, with
		// the mask re-enabled after the last one.
		foreach( KeyValuePair<string, AchievBase> item in locals )
		{
			GameObject objCell	= Instantiate( AchivCellPrefab, Vector3.zero, Quaternion.identity, CellParent );
			RectTransform tran = objCell.GetComponent<RectTransform>( );
			objCell.transform.localRotation = Quaternion.identity;
			tran.localScale = Vector3.one;

			AchieveCommonTypeCell cell =  objCell.GetComponent<AchieveCommonTypeCell>( );
			cellAchiev.Add( cell, item.Value );
			objCell.SetActive( false );
		}

		foreach( KeyValuePair<AchieveCommonTypeCell, AchievBase> cella in cellAchiev )
		{
			cella.Key.gameObject.SetActive( true );
			cella.Key.SetAchievItem( cella.Value );
		}

		MaskHelper.GetComponent<SpriteAlphaMaskHelper>().enabled = true;
	}

	/// <summary>
	/// Points the world page at the profile's current map before showing it.
	/// </summary>
	public void CallMapAchievsWin()
	{
		AchievAssistant.main.worldToShow = ProfileAssistant.main.local_profile.CurrentMap;
		UIAssistant.main.ShowPage( "WorldPrimaryAchievements" );
	}
}
