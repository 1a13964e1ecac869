/*
 * One step of a level's tutorial scenario: what CutScene.Run does and the arguments it reads.
 */
[System.Serializable]
public class ScenarioAction
{
    public CutScene.ActionType actionType;
    public string[] param = new string[0];
}
