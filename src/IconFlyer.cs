/*
 * Animates one icon from a source to a FlyerTarget in screen space and credits the profile
 * inventory when it lands. LaunchStraight waits a delay and lerps straight to the target.
 * LaunchWithHanging3 first pops the icon out to a hang point, waits mediateDelay, then flies while
 * following the target. Both paths end in Finish, which adds inventoryValue to the profile, bumps
 * and pulses the target label, runs the callback and destroys the object. The static FlyerCount
 * rises on each launch and falls in CleanUp, and FlyerHelper waits for it to reach zero.
 */
using System.Collections.Generic;
using System.Linq;
using MEC;
using UnityEngine;

public partial class IconFlyer : MonoBehaviour
{
    public FlyerType flyerType;

    [HideInInspector]
    public string inventoryName;

    [HideInInspector]
    public int inventoryValue;

    public GameObject core;

    public FlyerTarget flyerTarget;

    public FlyerTarget flyerSource;

    public float flyTime1 = 0.1f;

    public float flyTime2 = 0.3f;

    /// <summary>
    /// Seconds the icon hangs after popping out; FlyerHelper and the static Launch overwrite it
    /// with their hangDelay.
    /// </summary>
    public float mediateDelay = 0.5f;

    /// <summary>
    /// Divisor in the alpha fade of the straight flight, so larger values start the fade farther
    /// out.
    /// </summary>
    public float distanceForHiding = 2.0f;

    public bool ScaleInApproaching = true;

    protected Vector3 mTargetPosition;

    protected Vector3 mStartPosition;

    protected RectTransform mFlyerSourceUITransform;

    protected Vector3 mHangPosDelta;

    System.Action mFinishCallback;

    CanvasGroup mCanvasGroup;

    /// <summary>
    /// Names missing from FlayerTypes, including "gold", yield FlyerType.Unknown.
    /// </summary>
    public static FlyerType GetFlyerType(string flyerName)
    {
        var flyerType = FlyerType.Unknown;
        if (FlayerTypes.ContainsKey(flyerName))
        {
            flyerType = FlayerTypes[flyerName];
        }

        return flyerType;
    }

    public static int FlyerCount = 0;

	/// <summary>
	/// Maps an item key to the prefab name passed to ContentAssistant.main.GetItem; "seed" and
	/// "gold" share one prefab.
	/// </summary>
	public static Dictionary<string, string> FlayerNames = new Dictionary<string, string>
	{
		{ "seed", "CoinsFlyer" },
		{ "gold", "CoinsFlyer" },
		{ "wood", "WoodFlyer" },
		{ "mana", "ManaFlyer" },
		{ "gem", "GemFlyer" },
		{ "voucher", "VoucherFlyer" }
	};

    static Dictionary<string, FlyerType> FlayerTypes = new Dictionary<string, FlyerType>
    {
        {"seed", FlyerType.Gold},
        {"wood", FlyerType.Wood},
        {"mana", FlyerType.Mana},
        {"gem", FlyerType.Gem},
        {"voucher", FlyerType.Voucher}
    };

    void Awake()
    {
    }

    void Start()
    {
    }

    /// <summary>
    /// Reverse lookup: Gold returns "seed", and a type with no entry returns null from the default
    /// pair.
    /// </summary>
    public string GetInventoryName()
    {
        return FlayerTypes.FirstOrDefault(pair => pair.Value == flyerType).Key;
    }

    public void SetFlyerType(string itemID)
    {
        if (FlayerTypes.ContainsKey(itemID))
        {
            flyerType = FlayerTypes[itemID];
        }
    }

    /// <summary>
    /// 1 - найти цель
    /// </summary>
    void FindTarget()
    {
        // A flyerTarget that is already assigned is kept. When the tag search finds none,
        // mTargetPosition keeps its previous value.
        if (!flyerTarget)
        {
            var target = FlyerHelper.FindTarget(flyerType);
            if (!target)
            {
                return;
            }

            flyerTarget = target;
        }

        SetTargetPosition();
    }

    /// <summary>
    /// 2 - вычислить позицию цели
    /// </summary>
    protected virtual void SetTargetPosition()
    {
        var targetTransform = flyerTarget.Icon != null ? flyerTarget.Icon.transform : flyerTarget.transform;
        // The target's pivot goes through the map camera to screen pixels, with z forced to 0.
        var position = LevelMap.main.mapCamera.WorldToScreenPoint(targetTransform.TransformPoint(Vector3.zero));
        mTargetPosition = position;
        mTargetPosition.z = 0f;
    }

    /// <summary>
    /// 3 - вычислить позицию источника ресурса
    /// </summary>
    void SetStartPosition()
    {
        // здесь позиции только в мировых единицах (в отличие от целей, которые смотрят на UI)
        mStartPosition = transform.position;

        // если введен специальный источник (UI объект), то нужно пересчитать его позицию
        if (flyerSource != null)
        {
            mFlyerSourceUITransform = flyerSource.GetComponent<RectTransform>();
        }
    }

    public virtual Vector3 GetStartPosition()
    {
        var startPosition = mStartPosition;
        if (mFlyerSourceUITransform)
        {
            // The RectTransform position is passed through the map camera's ScreenToWorldPoint.
            startPosition = LevelMap.main.mapCamera.ScreenToWorldPoint(mFlyerSourceUITransform.position);
        }
        else if (flyerSource)
        {
            startPosition = flyerSource.transform.position;
        }

        return startPosition;
    }

    /// <summary>
    /// 4 - вычислить смещение точки постояного зависания относительно источника
    /// </summary>
    protected virtual void SetHangPosition(Vector3 hangPos)
    {
        // Kept as an offset from mStartPosition rather than as an absolute point.
        mHangPosDelta = hangPos - mStartPosition;
    }

    void CleanUp()
    {
        // Pairs with the increment in LaunchCoroutine or LaunchWithHanging3; Finish calls it after
        // the callback.
        FlyerCount--;
        Destroy(gameObject);
    }

    public void LaunchStraight(float delay, System.Action finishCallback = null)
    {
        mFinishCallback = finishCallback;

        StartCoroutine(LaunchCoroutine(delay, Simulate1));
    }

    System.Collections.IEnumerator LaunchCoroutine(float delay, System.Action act)
    {
        // Counted before the delay so a FlyerHelper does not see zero while this flyer is still
        // waiting.
        FlyerCount++;
        yield return new WaitForSeconds(delay);

        FindTarget();
        if (act != null)
        {
            act();
        }
    }

    void Simulate1()
    {
        StartCoroutine(Simulate1Coroutine());
    }

    System.Collections.IEnumerator Simulate1Coroutine()
    {
        // The source label drops as soon as the icon leaves, matching the increment on the target
        // in Finish.
        DecrementSourceLabel();

        // получаем позицию цели
        var dest = mTargetPosition;
        // вычисляем расстояние до цели
        var dist = (dest - transform.position).magnitude;
        // вычисляем время
        var time = Mathf.Clamp(dist * 0.2f, 0, 0.7f);
        // таймер
        var timer = 0f;
        // запоминаем текущую позицию
        var startPos = transform.position;
        var scaleOnFinish = flyerSource != null ? flyerSource.ScaleOnFinish : 1f;
        var startScale = transform.localScale;
        var endScale = startScale * scaleOnFinish;

        // The flight takes 0.2 s per unit of distance, capped at 0.7 s: 2 units take 0.4 s and 10
        // units take 0.7 s. A zero distance gives time 0, so the first step pushes timer to
        // infinity and Lerp, which clamps, lands on dest.
        while (timer <= 1f)
        {
            dest = mTargetPosition;
            timer += Time.deltaTime / time;
            transform.position = Vector3.Lerp(startPos, dest, timer);
            dist = (dest - transform.position).magnitude;
            
            // With distanceForHiding 2, alpha falls below 1 inside 80 units and is 0.5 at 40
            // units.
            ChangeAlpha(Mathf.Clamp(dist * 0.025f / distanceForHiding, 0, 1));

            if (ScaleInApproaching)
            {
                // The icon shrinks inside 100 units, reaching half scale at 50. Otherwise its
                // scale eases toward startScale times the source's ScaleOnFinish.
                transform.localScale = startScale * Mathf.Min(1f, dist * 0.01f);
            }
            else
            {
                transform.localScale = Vector3.Lerp(startScale, endScale, timer);
            }

            yield return null;
        }

        Finish();
    }

    public void LaunchWithHanging3(Vector3 hangPos)
    {
        // The target and start are resolved before the hang offset, because the offset is measured
        // from mStartPosition.
        FlyerCount++;
        FindTarget();
        SetStartPosition();
        SetHangPosition(hangPos);
        StartLaunchWithHanging(hangPos);
    }
    
    void StartLaunchWithHanging(Vector3 hangPos)
    {
        Timing.RunCoroutine(StartLaunchWithHangingRoutine(hangPos).CancelWith(() => this != null));
    }

    protected virtual IEnumerator<float> StartLaunchWithHangingRoutine(Vector3 hangPos)
    {
        DecrementSourceLabel();
        transform.localScale = Vector3.zero;
        // A random 0–0.5 s pause staggers icons launched in the same frame.
        yield return Timing.WaitForSeconds(Random.Range(0f, 0.5f));

        var anim = core.GetComponent<Animation>();
        
        if (anim)
        {
            anim.Play("flyer_present");
        }

        var time = flyTime1;
        var timer = 0f;
        var startPos = transform.position;
        var dest = hangPos;

        while (timer <= 1f)
        {
            timer += Time.deltaTime / time;
            // LerpUnclamped lets easeBackOut overshoot the hang point before settling, while the
            // icon grows from zero over flyTime1 seconds.
            transform.position = Vector3.LerpUnclamped(startPos, dest, Berry.Utils.EasingFunctions.easeBackOut(timer));
            transform.localScale = Vector3.LerpUnclamped(Vector3.zero, Vector3.one,
                Berry.Utils.EasingFunctions.easeOutCubic(timer));
            yield return 0f;
        }

        var waitDelay = mediateDelay;
        if (waitDelay > 0)
        {
            yield return Timing.WaitForSeconds(waitDelay);
        }

        // Without a target the icon finishes where it hangs, so the inventory is still credited.
        if (!flyerTarget)
        {
            Finish();
            yield break;
        }

        var sr = core.GetComponent<SpriteRenderer>();
        SetTargetPosition();
        dest = mTargetPosition;
        var dist = (dest - transform.position).magnitude;
        // Uses the same 0.2 s per unit and 0.7 s cap as the straight flight; the target position
        // is refreshed every frame below.
        time = Mathf.Clamp(dist * 0.2f, 0, 0.7f);
        timer = 0f;
        startPos = transform.position;
        var startScale = transform.localScale;
        var targetRectTransfom = flyerTarget.GetComponent<RectTransform>();
        var thisRectTransform = GetComponent<RectTransform>();
        var endScale = Vector3.zero;
        
        if (targetRectTransfom && thisRectTransform)
        {
            endScale = startScale * Mathf.Min(targetRectTransfom.sizeDelta.x / thisRectTransform.sizeDelta.x, targetRectTransfom.sizeDelta.y / thisRectTransform.sizeDelta.y);
        }

        while (timer <= 1f)
        {
            SetTargetPosition();
            dest = mTargetPosition;
            timer += Time.deltaTime / time;
            transform.position = Vector3.Lerp(startPos, dest, timer);

            if (sr)
            {
                // The sprite stays opaque until it is within about 0.67 units of the target, then
                // fades linearly.
                dist = Mathf.Clamp((dest - transform.position).magnitude * 1.5f, 0, 1);
                sr.color = new Color(sr.color.r, sr.color.g, sr.color.b, dist);
            }

            yield return 0f;
        }

        Finish();
    }

    protected void Finish()
    {
        if (!string.IsNullOrEmpty(inventoryName))
        {
            // The inventory is credited only on arrival, under inventoryName, by this flyer's
            // share.
            ProfileAssistant.main.RealLocalProfile[inventoryName] += inventoryValue;
        }

        if (flyerTarget != null)
        {
            var iconObj = flyerTarget.Icon != null ? flyerTarget.Icon : flyerTarget.gameObject;

            // The pulse grows to the scale factor over 0.2 s, then a second tween starting after
            // 0.2 s returns it to one.
            if (flyerTarget.Icon != null && flyerTarget.IconScaleFactor > 1f)
            {
                iTween.ScaleTo(iconObj, iTween.Hash("x", flyerTarget.IconScaleFactor, "y",
                    flyerTarget.IconScaleFactor, "time", 0.2f, "easeType", iTween.EaseType.linear));
                iTween.ScaleTo(iconObj,
                    iTween.Hash("scale", Vector3.one, "delay", 0.2f, "time", 0.2f, "easeType", iTween.EaseType.linear));
            }

            if (flyerTarget.Label)
            {
                var counterIncrementer = flyerTarget.Label.GetComponent<CounterIncrementer>();
                if (counterIncrementer)
                {
                    // Adds this flyer's share to the target counter, the counterpart of
                    // DecrementSourceLabel's negative step on the source.
                    counterIncrementer.Increment(inventoryValue);
                }

                if (flyerTarget.LabelScaleFactor > 1f)
                {
                    iTween.ScaleTo(flyerTarget.Label, iTween.Hash("x", flyerTarget.LabelScaleFactor, "y",
                        flyerTarget.LabelScaleFactor, "time", 0.2f, "easeType", iTween.EaseType.linear));
                    iTween.ScaleTo(flyerTarget.Label,
                        iTween.Hash("scale", Vector3.one, "delay", 0.2f, "time", 0.2f, "easeType",
                            iTween.EaseType.linear));
                }
            }
        }

        if (mFinishCallback != null)
        {
            mFinishCallback();
        }

        // Cleared before CleanUp so the callback can run at most once.
        mFinishCallback = null;
        CleanUp();
    }

    IEnumerator<float> DisableUbdateInDinaLabelRoutine(DinaLabel lbl, float duration)
    {
        lbl.update = false;
        yield return Timing.WaitForSeconds(duration);
    }

    protected void DecrementSourceLabel()
    {
        if(flyerSource && flyerSource.Label)
        {
            var counterIncrementer = flyerSource.Label.GetComponent<CounterIncrementer>();

            if (counterIncrementer)
            {
                counterIncrementer.Increment(-inventoryValue);
            }
        }
    }

    protected virtual void ChangeAlpha(float alpha)
    {
        if (!mCanvasGroup)
        {
            // The CanvasGroup is added on first use and then cached.
            mCanvasGroup = gameObject.AddComponent<CanvasGroup>();
        }

        mCanvasGroup.alpha = alpha;
    }

    Vector3 RandomCircle(Vector3 center, float radius)
    {
        var ang = Random.value * 360;
        return new Vector3(center.x + radius * Mathf.Sin(ang * Mathf.Deg2Rad),
            center.y + radius * Mathf.Cos(ang * Mathf.Deg2Rad), center.z);
    }

    static Vector3 PointOnCircle(Vector3 center, float radius, float angle)
    {
        return new Vector3(center.x + radius * Mathf.Sin(angle * Mathf.Deg2Rad),
            center.y + radius * Mathf.Cos(angle * Mathf.Deg2Rad), center.z);
    }

    // пуск веера
    public static void Launch(string key, Vector3 startPos, int itemCount, int iconMultyplyer = 1, float hangDelay = 0.5f)
    {
        // Uses the same split as FlyerHelper: itemCount 5 with multiplier 2 gives 2 icons,
        // carrying 2 and 3.
        var maxCount = Mathf.Clamp(itemCount / iconMultyplyer, 1, 20);
        var step = itemCount / maxCount;
        var last = step + itemCount % maxCount;
        var iconCount = maxCount;

        Debug.Log(string.Format("Icon Launch: itemCount {0}, maxCount {1}, step {2}, last {3}, iconCount {4}", itemCount, maxCount, step, last, iconCount));

        for (var i = 0; i < iconCount; i++)
        {
            var icon = ContentAssistant.main.GetItem<IconFlyer>(FlayerNames[key]);
            icon.transform.position = startPos;
            icon.inventoryName = key;
            icon.inventoryValue = i < maxCount - 1 ? step : last;
            icon.mediateDelay = hangDelay;

            // Random.Range with ints excludes the max, so angles are whole degrees from -70 to 69,
            // and the radius is 1–1.5 units.
            var launchPos = PointOnCircle(startPos, Random.Range(1f, 1.5f), Random.Range(-70, 70));
            icon.LaunchWithHanging3(launchPos);
        }
    }
}
