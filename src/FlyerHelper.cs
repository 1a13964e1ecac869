/*
 * Launches a fan of UI icon flyers and waits for them to land. LaunchHangingFromTemplate splits an
 * item count across at most 20 IconUIFlyer icons on an arc around the start point. It also
 * attaches a FlyerHelper under the BaseUI object, whose Update fires the finish callback and
 * destroys the helper once the static IconFlyer.FlyerCount is zero. The FindTarget overloads
 * locate FlyerTarget components by tag.
 */
using System;
using System.Linq;
using UnityEngine;

public class FlyerHelper : MonoBehaviour
{
    public Action FinishCallback;

    void Start()
    {
    }

    void Update()
    {
        // FlyerCount is global, so this waits for every flyer in flight, not only the ones this
        // helper launched.
        if (IconFlyer.FlyerCount == 0)
        {
            if (FinishCallback != null)
            {
                FinishCallback();
            }

            Destroy(gameObject);
        }
    }

	public static FlyerTarget FindTarget(IconFlyer.FlyerType flyerType)
	{
		return GameObject.FindGameObjectsWithTag("FlyerTarget").Select(x => x.GetComponent<FlyerTarget>()).FirstOrDefault(x => x.flyerType == flyerType);
	}
	
	public static FlyerTarget FindTarget(string flyerName)
	{
		// The enum name is lowercased but flyerName is not, so the caller must pass it in
		// lowercase.
		return GameObject.FindGameObjectsWithTag("FlyerTarget").Select(x => x.GetComponent<FlyerTarget>()).FirstOrDefault(x => x.flyerType.ToString().ToLower() == flyerName);
	}

    public static Vector3 PointOnCircle(Vector3 center, float radius, float angle)
    {
        // The angle is in degrees, measured from +y toward +x: center (0,0), radius 10 and angle
        // 90 give (10,0).
        return new Vector3(center.x + radius * Mathf.Sin(angle * Mathf.Deg2Rad),
            center.y + radius * Mathf.Cos(angle * Mathf.Deg2Rad), center.z);
    }

    public static void LaunchHangingFromTemplate(IconFlyerData flyerParams, FlyerTarget flyerTarget = null, FlyerTarget flyerSource = null, Action finishCallback = null)
    {
        if (flyerParams.itemCount == 0)
        {
            if (finishCallback != null)
            {
                finishCallback();
            }

            return;
        }

        var uiContainer = GameObject.FindGameObjectWithTag("BaseUI");
        var container = new GameObject("FlyerHelper");
        container.transform.SetParent(uiContainer.transform);
        container.transform.localScale = Vector3.one;
        var helper = container.AddComponent<FlyerHelper>();

        // Example: itemCount 47 with multiplier 1 gives 20 icons, step 2 and last 2+7=9, so 19*2+9
        // = 47.
        var maxCount = Mathf.Clamp(flyerParams.itemCount / flyerParams.itemMultiplyer, 1, 20);
        var step = flyerParams.itemCount / maxCount;
        var last = step + flyerParams.itemCount % maxCount;
        var iconCount = maxCount;

        // The icons share 180 degrees, with each gap clamped to 9..40: three icons get 40 each and
        // start at correctAngle minus 60.
        var angle = Mathf.Clamp(180f / iconCount, 9f, 40f);
        var startAngle = flyerParams.correctAngle - angle * iconCount * 0.5f;

        for (var i = 0; i < iconCount; i++)
        {
            var icon = ContentAssistant.main.GetItem<IconUIFlyer>(IconFlyer.FlayerNames[flyerParams.key]);
            icon.transform.position = flyerParams.startPos;
            icon.inventoryName = flyerParams.inventoryName;
            icon.inventoryValue = i < maxCount - 1 ? step : last;
            icon.mediateDelay = flyerParams.hangDelay;
            icon.flyerTarget = flyerTarget;
            icon.flyerSource = flyerSource;
            icon.transform.SetParent(container.transform);
            icon.gameObject.SetLayerRecursively(LayerMask.NameToLayer("UI"));
            icon.ScaleInApproaching = flyerParams.scaleToZero;

            // The radius scales with the larger screen side: 1920 px gives 3.2, so the default
            // 20..30 becomes 64..96.
            var screenScaleFactor = Mathf.Max(Screen.width, Screen.height) / 600f;
            var launchPos = PointOnCircle(flyerParams.startPos,
                UnityEngine.Random.Range(flyerParams.radiusMin, flyerParams.radiusMax) * screenScaleFactor, startAngle + i * angle);

            icon.transform.localScale = Vector2.zero;
            icon.LaunchWithHanging3(launchPos);
        }

        helper.FinishCallback = finishCallback;
    }
}
