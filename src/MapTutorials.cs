/*
 * Indexes of the steps in the tutorial list of the popup's CallMapTutorial.
 */
public enum MapTutorials
{
	VouchersNotTraveling = 0,
}
