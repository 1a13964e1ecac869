/*
 * Flies a pooled field object to a named UI target and applies its effect on arrival. GoOn or a
 * Launch overload sets how the target is resolved. LaunchRoutine then resolves it through
 * FindTarget, polling every 0.2 s while it is missing or inactive, optionally plays a start
 * animation, and hands the object to an arc or straight mover. On arrival TargetHandle changes a
 * goal counter or adds to the building inventory, and the object goes back to its pool.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class FieldObjectUIFlyer : MonoBehaviour
{
    /// <summary>
    /// When true, the target counts as a level goal: FindTarget switches to its Icon child and
    /// TargetHandle updates the TargetMaskBase counter. When false, arrival adds to the building
    /// inventory.
    /// </summary>
    public bool isTarget;

    /// <summary>
    /// A random divisor is picked between x and y for the mover's flight time, so larger values fly
    /// faster.
    /// </summary>
    public Vector2 speedRange;

    public Vector2 StartAnimaSpeedRange;

    [Tooltip("такое значение изменится в таргете (-1 - забирает одно), а в ресурсах увеличивает на эту величину")]
    public int ChangeValue;

    public FieldTarget TargetType;

    public string TargetName;

    public bool LookAtTarget;

    [System.Obsolete("This type has been deprecated. Use StartAnimNames array instead")]
    public string StartAnimName;

    [System.Obsolete("This type has been deprecated. Use FinishAnimNames array instead")]
    public string FinishAnimName;

    [Tooltip("Список стартовых анимаций. Берется по передаваемому индексу")]
    public string[] StartAnimNames;
    public string[] FinishAnimNames;

    [HideInInspector]
    public MoveAnimationParameters[] StartMoveAnimations;

    FieldObjectAnimation mMovingAnim;
    Transform mTargetParent;
    Transform mTarget;
    /// <summary>
    /// Explicit destination set by GoOn. While it is set, FindTarget uses it instead of any name
    /// lookup, and both Launch overloads clear it.
    /// </summary>
    Transform mDestination;
    /// <summary>
    /// Read from the resolved target before that target is swapped for its Icon child, so the
    /// counter component comes from the outer object.
    /// </summary>
    TargetMaskBase mTargetMask;

    public bool NeedArcMoving = true;

    /// <summary>
    /// Starts the flight straight to the given transform; TargetName and mTargetParent are not
    /// consulted while mDestination is set.
    /// </summary>
    public void GoOn(Transform destinationObject)
    {
        mDestination = destinationObject;
        MEC.Timing.RunCoroutine(LaunchRoutine());
    }

    public void Launch(string targetName, Transform targetParent = null)
    {
        TargetName = targetName;
        mTargetParent = targetParent;
        mDestination = null;

        if (string.IsNullOrEmpty(TargetName))
        {
            Debug.LogError("TargetName не должен быть пустым");
        }

        MEC.Timing.RunCoroutine(LaunchRoutine().CancelWith(() => this != null));
    }

    public void Launch(Transform targetParent = null)
    {
        if (string.IsNullOrEmpty(TargetName))
        {
            Debug.LogError("TargetName не должен быть пустым");
        }

        mTargetParent = targetParent;
        mDestination = null;

        MEC.Timing.RunCoroutine(LaunchRoutine().CancelWith(() => this != null));
    }

    /// <summary>
    /// Lookup order is the explicit destination, then a deep child named TargetName under
    /// mTargetParent, then a scene-wide GameObject.Find. The result is cached in mTarget and
    /// returned, and it is null if nothing matched.
    /// </summary>
    Transform FindTarget()
    {
        mTarget = null;
        if (mDestination)
        {
            mTarget = mDestination;
        }
        else if (mTargetParent)
        {
            mTarget = mTargetParent.FindDeepChild(TargetName);
        }
        else
        {
            var tempGameObj = GameObject.Find(TargetName);
            if (tempGameObj)
            {
                mTarget = tempGameObj.transform;
            }
        }

        if (mTarget)
        {
            mTargetMask = mTarget.GetComponent<TargetMaskBase>();

            if (isTarget)
            {
                var iconTransform = mTarget.Find("Icon");
                if (iconTransform)
                {
                    mTarget = iconTransform;
                }
            }
        }

        return mTarget;
    }

    IEnumerator<float> FindTargetRoutine()
    {
        mTarget = null;
        while (!mTarget)
        {
            FindTarget();
            yield return MEC.Timing.WaitForSeconds(0.2f);
        }
    }

    IEnumerator<float> LaunchRoutine()
    {
        FindTarget();

        if (!mTarget || !mTarget.gameObject.activeInHierarchy)
        {
            yield return MEC.Timing.WaitUntilDone(FindTargetRoutine().CancelWith(() => this != null));
        }

        var startAnimTime = 0f;
        // The arc helper gives a base time, which is divided by the random speed: a 1.2 s base
        // with speed 2 gives 0.6 s.
        var flyTime = ObjectMoverArc.GetMovingTime(mTarget, transform);

        var speed = Random.Range(speedRange.x, speedRange.y);
        flyTime /= speed;

        if (!string.IsNullOrEmpty(StartAnimName))
        {
            var rnd = Random.Range(StartAnimaSpeedRange.x, StartAnimaSpeedRange.y);
            startAnimTime = rnd;
            mMovingAnim = transform.GetComponent<FieldObjectAnimation>();

            mMovingAnim.Play(StartAnimName);
            mMovingAnim.ChangeAnimationSpeed(StartAnimName, startAnimTime);
            // Converts the speed into seconds: a 0.5 s clip at speed 2 lasts 0.25 s, and the
            // particles add that to the flight time.
            startAnimTime = mMovingAnim.GetAnimationLength(StartAnimName) / startAnimTime;
            var particles = GetComponentsInChildren<FlyParticleBase>().ToList();
            particles.ForEach(x => x.Launch(flyTime + startAnimTime));

            while (mMovingAnim.IsPlaying())
            {
                yield return 0;
            }
        }

        // The target is checked again because it may have vanished or been deactivated while the
        // start animation played.
        if (!mTarget || !mTarget.gameObject.activeInHierarchy)
        {
            yield return MEC.Timing.WaitUntilDone(FindTargetRoutine().CancelWith(() => this != null));
        }

        MoveToDestination(flyTime);
    }

    void MoveToDestination(float flyTime)
    {
        if (NeedArcMoving)
        {
            // The finish clip and the counter increment happen before the move. The arrival
            // callback lowers the counter, so each flight holds one count until it lands.
            PlayFinishAnimation(gameObject, flyTime);
            SessionAssistant.main.CanStopGameCounter++;
            // The mover gets a delegate that reruns FindTarget rather than a fixed transform. On
            // arrival the effect is applied before the object returns to its pool.
            ObjectMoverArc.MoveToGameObj(gameObject, () => FindTarget(), newObject =>
            {
                TargetHandle();
                var poolObj = gameObject.GetComponent<PoolObject>();
                SessionAssistant.main.CanStopGameCounter--;
                poolObj.ReturnToPool();
            }, LookAtTarget, Vector3.one, -1, flyTime, StartMoveAnimations);
        }
        else
        {
            PlayFinishAnimation(gameObject, flyTime);
            SessionAssistant.main.CanStopGameCounter++;
            ObjectMoverStraight.MoveToGameObj(gameObject, FindTarget, newObject =>
            {
                TargetHandle();
                var poolObj = gameObject.GetComponent<PoolObject>();
                SessionAssistant.main.CanStopGameCounter--;
                poolObj.ReturnToPool();
            }, LookAtTarget, flyTime);
        }
    }

    void PlayFinishAnimation(GameObject obj, float time)
    {
        if (mMovingAnim == null)
        {
            mMovingAnim = obj.GetComponent<FieldObjectAnimation>();
        }

        if (mMovingAnim && mMovingAnim.ContainsClip(FinishAnimName))
        {
            // Playback speed is the inverse of the flight time: a 0.5 s flight plays the clip at
            // speed 2.
            var speed = 1f / time;
            mMovingAnim.ChangeAnimationSpeed(FinishAnimName, speed);
            mMovingAnim.Play(FinishAnimName);
        }
    }

    void TargetHandle()
    {
        DebugHelper.Log(DebugName.LevelTargets, "1 FlyerObjUIFlyer TargetHandle");
        if (isTarget)
        {
            if (mTargetMask != null && ChangeValue != 0)
            {
                mTargetMask.ChangeOrUpdateCounter(ChangeValue);
                DebugHelper.Log(DebugName.LevelTargets, "2 FlyerObjUIFlyer TargetHandle");
            }

            var anim = mTarget.GetComponent<Animation>();
            if (anim)
            {
                anim.Play();
            }
        }
        else if (mTarget.GetComponent<TrailerResourceMask>())
        {
            // A resource landed on the task panel: the session has collected it.
            SessionAssistant.main.buildingInventory[mTarget.GetComponent<TrailerResourceMask>().ResourceName] += ChangeValue;
        }
    }

    public void ChangeValueWhenTargetAppears(string targetName, Transform targetParent = null)
    {
        transform.position = new Vector3(100000f, 0, transform.position.z);

        TargetName = targetName;
        mTargetParent = targetParent;
        mDestination = null;

        if (string.IsNullOrEmpty(TargetName))
        {
            Debug.LogError("TargetName не должен быть пустым");
        }

        MEC.Timing.RunCoroutine(ChangeValueWhenTargetAppearsRoutine().CancelWith(() => this != null));
    }

    /// <summary>
    /// Resolves the target the same way LaunchRoutine does, then applies TargetHandle in place;
    /// this routine does not return the object to its pool.
    /// </summary>
    IEnumerator<float> ChangeValueWhenTargetAppearsRoutine()
    {
        FindTarget();

        if (!mTarget || !mTarget.gameObject.activeInHierarchy)
        {
            yield return MEC.Timing.WaitUntilDone(FindTargetRoutine().CancelWith(() => this != null));
        }

        TargetHandle();
    }
}
