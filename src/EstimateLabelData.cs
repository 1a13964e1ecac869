/*
 * One label of a level's estimate: whether it is chosen, its name and the colour the report
 * writes it in.
 */
public class EstimateLabelData
{
    public bool IsOn;
    public string Name;
    public string FontColor;
}
