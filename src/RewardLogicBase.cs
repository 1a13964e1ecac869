/*
 * Base component for reward logic; Launch is a virtual method with no body for subclasses to
 * override.
 */
using UnityEngine;

public class RewardLogicBase : MonoBehaviour
{
    //*** Field ***////
	 
	//*** Properties ***//
	//*** Methods ***//
    public virtual void Launch() {}
	
	//*** Buildings methods ***//
}
