/*
 * A player's estimate of a level, as the analytics report shows it: the labels chosen and a
 * description.
 */
public class ServerLevelEstimateData
{
    public EstimateLabelData Liked = new EstimateLabelData();
    public EstimateLabelData Unliked = new EstimateLabelData();
    public EstimateLabelData Great = new EstimateLabelData();
    public EstimateLabelData Fine = new EstimateLabelData();
    public EstimateLabelData Normal = new EstimateLabelData();
    public EstimateLabelData Boring = new EstimateLabelData();
    public EstimateLabelData Hard = new EstimateLabelData();
    public EstimateLabelData Long = new EstimateLabelData();
    public EstimateLabelData Easy = new EstimateLabelData();
    public EstimateLabelData Ugly = new EstimateLabelData();
    public string Description;
}
