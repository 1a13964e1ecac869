/*
 * A flying icon that lives in the UI, next to the counters it flies to: it takes its target's
 * position as it is instead of converting it through the map camera, so it also flies where no
 * map is loaded. Launched with no arguments it sets off at once.
 */
using UnityEngine;

public class IconUIFlyer : IconFlyer
{
    public void LaunchStraight()
    {
        LaunchStraight(0f);
    }

    protected override void SetTargetPosition()
    {
        var targetTransform = flyerTarget.Icon != null ? flyerTarget.Icon.transform : flyerTarget.transform;
        mTargetPosition = targetTransform.position;
        mTargetPosition.z = transform.position.z;
    }
}
