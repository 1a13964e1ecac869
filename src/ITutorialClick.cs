/*
 * An element whose click a map tutorial holds back until the tutorial's end says whether the held
 * click may still go through.
 */
public interface ITutorialClick
{
	bool CanClickInTutorial();
}
