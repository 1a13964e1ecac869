/*
 * On swap countdown end, hooks the destroy events and hits the owning field object unforced.
 */
using UnityEngine;


public class BlockSelfDestructor : SelfDestructor
{
	void Awake()
	{
		Initialize();
	}


	void Start()
	{

	}


	protected override void Destruction()
	{
		base.Destruction();
        mObject.Hit(false);
    }
}
