/*
 * Flies a stone to the child of the scene's AltarTeleport that has the same name. It uses one
 * iTween timeline: rise and scale up over one second, and rotate for three seconds, at the end of
 * which StartFly steers the camera. It then flies and shrinks back to normal scale, drops onto the
 * target and calls Finish, and finally shrinks to zero and calls CleanUp. IsFinished becomes true
 * only when the teleport's cloud callback runs.
 */
using UnityEngine;


public class TeleportStone : MonoBehaviour
{

    AltarTeleport mTeleport;
    public bool IsFinished = false;

    float mDistFactor;
    float mFlyTime;

    public string FinishSound;

    public void Launch()
    {
        mTeleport = FindObjectOfType<AltarTeleport>();
        Transform target = mTeleport.transform.FindDeepChild(name);
        // Without a matching child no tweens start, the stone stays where it is and IsFinished
        // remains false.
        if (!target)
        {
            return;
        }
        var distance = (transform.position - target.position).magnitude;
        Debug.Log("Distance = " + distance);
        // A distance of 35 gives a factor of 3.5 and a flight time of 7 seconds. Anything at or
        // under 10 units gives factor 1 and 2 seconds.
        mDistFactor = Mathf.Max(1, distance / 10f);

        float raiseHeight = 1;
        float riseTime = 1f;
        mFlyTime = 2 * mDistFactor;
        float rotationTime = 3f;

        Vector3 posCorr = new Vector3(0, 0.5f, 0);

        float dissTime = 1f;

        iTween.MoveBy(gameObject, iTween.Hash("y", raiseHeight, "time", riseTime, "easeType", iTween.EaseType.linear));
        iTween.RotateTo(gameObject, iTween.Hash("x", 0, "time", rotationTime, "easeType", iTween.EaseType.linear, "onComplete", "StartFly"));
        iTween.ScaleTo(gameObject, iTween.Hash("scale", new Vector3(1.5f, 1.5f, 1f), "time", riseTime, "easeType", iTween.EaseType.linear));

        iTween.MoveTo(gameObject, iTween.Hash("position", target.position + posCorr, "delay", rotationTime, "time", mFlyTime,
                                              "easeType", iTween.EaseType.easeInOutCubic));
        iTween.ScaleTo(gameObject, iTween.Hash("scale", Vector3.one, "delay", rotationTime, "time", mFlyTime, "easeType", iTween.EaseType.linear));


        // With the 7-second flight, the drop starts at 3 + 7 + 0.5 = 10.5 seconds. The final
        // shrink starts at 11.5 seconds, lasts 0.3 seconds and then destroys the stone.
        float fallStart = rotationTime + mFlyTime + 0.5f;
        iTween.MoveTo(gameObject, iTween.Hash("position", target.position, "delay", fallStart, "time", dissTime, "easeType", iTween.EaseType.linear,
                                              "onComplete", "Finish"));
        iTween.ScaleTo(gameObject, iTween.Hash("scale", Vector3.zero, "delay", fallStart+dissTime, "time", 0.3f, "onComplete", "CleanUp"));
    }

    void StartFly()
    {
        // The camera zooms to half the distance factor over the first half of the flight, returns
        // to ZoomMiddle over the second half, and follows the stone throughout.
        LevelMap.main.ZoomToValue(0.5f * mDistFactor, () =>
        {
            LevelMap.main.ZoomToValue(LevelMap.main.ZoomMiddle, null, mFlyTime * 0.5f);

        }, mFlyTime * 0.5f);

        LevelMap.main.GoToTarget(transform, -1, null, true, 0, 0);
    }

    void CameToTarget()
    {
        // Lowers the sorting order of every child sprite by 50.
        SpriteRenderer[] sprts = GetComponentsInChildren<SpriteRenderer>();
        foreach (SpriteRenderer sprt in sprts)
            sprt.sortingOrder -= 50;
    }

    void Finish()
    {
        if(!string.IsNullOrEmpty(FinishSound))
            AudioAssistant.Shot(FinishSound);

        // Tells the teleport which stage arrived, using the stone's name.
        mTeleport.SetStage(name);
        mTeleport.ShowCloud(()=>{
            IsFinished = true;
        });
    }

    void CleanUp()
    {
        Destroy(gameObject);
    }
}
