using UnityEngine;

public class FieldColorBlocker : MonoBehaviour
{
    public ContentColorItem ColorItem;


    // Use this for initialization
    void Awake ()
    {
	  
	}
	
}
