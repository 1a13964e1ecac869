/*
 * Reward logic variant that keeps the base Launch and adds no behaviour in its Start or Update
 * callbacks.
 */
using UnityEngine;

public class RewardLogicBuilding : RewardLogicBase
{
    //*** Field ***////
	 
	//*** Properties ***//
	//*** Methods ***//
    // Use this for initialization
    void Start () {
		
    }
	
    // Update is called once per frame
    void Update () {
		
    }
    
    //*** Buildings methods ***//
}
