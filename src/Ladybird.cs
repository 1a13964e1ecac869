/*
 * Drives a ladybird powerup that flies from its slot to a chosen board target, crushes it and then
 * removes itself. When it starts flying, the bird joins the static BirdsInAir list. FindSnagTarget
 * and ChooseFieldObject score candidate slots through GetTargetByPotencial, and the TargetReal
 * setter records the winner in the shared static TargetStack so that other birds skip it.
 * FlyOutRoutine steers along curved legs and re-targets every frame until the target holds.
 * TargetPartOfDestroing and DestroyBirdRoutine then crush the slot, optionally drop a carried
 * "seed" powerup there, and destroy the bird. Mixing two specials spawns three or six seeded or
 * plain birds, and an eight-second timer destroys any bird that stays without a target.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Berry.Utils;
using MEC;
using UnityEngine;

/// <summary>
/// A ladybird chip component: the attribute makes Unity add a Chip alongside it, which the code
/// reaches through the inherited chip member.
/// </summary>
[RequireComponent(typeof(Chip))]
public class Ladybird : IBird, IAnimateChip
{
    public GameObject featherStartPrefab;

    public GameObject featherFinishPrefab;

    public bool doubleSpeed;

    /// <summary>
    /// When false, neither TargetPartOfDestroing nor DestroyBirdRoutine crushes the target slot or
    /// places the seed powerup; the bird only plays its destruction.
    /// </summary>
    public bool needCrushSeed = true;

    public Transform directionSprite;

    /// <summary>
    /// The session eventCount at Awake; StartFlyingCoroutine refuses to fly while eventCount still
    /// equals this value.
    /// </summary>
    private int mBirth;

    private int mBranchCount;

    private static readonly string LadybirdFlyTag = "LadybirdFly";

    private Transform mTargetTransform;

    /// <summary>
    /// Backing field of TargetReal; the fly-time limiter reads it directly to decide whether the
    /// bird currently has something to aim at.
    /// </summary>
    private TargetObjectData mTargetObjectData;

    /// <summary>
    /// Set only for birds spawned by a mix with a non-ladybird chip; such birds target plain
    /// SimpleChip slots and freeze the target slot's gravity while flying.
    /// </summary>
    private bool mSimpleTarget;

    /// <summary>
    /// Chip type of the powerup carried by the bird; string.Empty means the bird carries nothing.
    /// </summary>
    private string mSeed = string.Empty;

    /// <summary>
    /// Color id of the seed, used as an index into Chip.chipTypes when building content keys.
    /// </summary>
    private int mSeedColor;

    /// <summary>
    /// Shared across all birds: an entry is added when a bird starts flying and removed in
    /// DestroyBirdRoutine, OnDestroy or DestroyBirdsInAir.
    /// </summary>
    public static List<Ladybird> BirdsInAir = new List<Ladybird>();

    /// <summary>
    /// Targets currently claimed by any bird; FilterSlots uses it so two birds don't pick the same
    /// slot and to avoid slots another target's effect already covers.
    /// </summary>
    public static List<TargetObjectData> TargetStack = new List<TargetObjectData>();

    /// <summary>
    /// Visual copy of the seed that rides under the bird during flight; it is destroyed immediately
    /// when the bird crashes.
    /// </summary>
    private GameObject mSeedForFlyObj;

    /// <summary>
    /// Row and column markers: a whole row is stored as (-1, y) and a whole column as (x, -1); the
    /// list is cleared once all line-bomb birds of a mix are gone.
    /// </summary>
    private static List<int2> mIgnoredCoords = new List<int2>();

    /// <summary>
    /// Handle of the running fly-time limiter, kept so a restart can kill the previous one first.
    /// </summary>
    private CoroutineHandle? mFlyTimeCoroutineHandle;

    /// <summary>
    /// Assigning releases the previous target and then claims the new one. The release re-enables
    /// the slot gravity a simple-target bird had frozen and removes the entry from TargetStack. The
    /// claim freezes the new slot's gravity for simple targets with a field object and adds the
    /// entry to TargetStack. Assigning null therefore only releases.
    /// </summary>
    private TargetObjectData TargetReal
    {
        get
        {
            return this.mTargetObjectData;
        }
        set
        {
            if (this.mTargetObjectData != null)
            {
                if (this.mSimpleTarget)
                {
                    this.mTargetObjectData.EnableGravity();
                }
                TargetStack.Remove(this.mTargetObjectData);
            }
            if (this.mSimpleTarget && value != null && value.fieldObj)
            {
                value.DisableGravity();
            }
            this.mTargetObjectData = value;
            if (this.mTargetObjectData != null)
            {
                TargetStack.Add(this.mTargetObjectData);
            }
        }
    }

    /// <summary>
    /// Unity calls this when the GameObject is destroyed; it removes the bird and its claimed
    /// target from the shared lists so a bird killed by other means leaves no stale entries.
    /// </summary>
    private void OnDestroy()
    {
        if (Ladybird.BirdsInAir.Contains(this))
        {
            DebugHelper.LogFormat(DebugName.Ladybird, "Ladybird OnDestroy >> BirdsInAir.Remove ladyID = ", new object[] { base.ChipObjectCounter });

            Ladybird.BirdsInAir.Remove(this);
        }
        if (this.mTargetObjectData != null && Ladybird.TargetStack.Contains(this.mTargetObjectData))
        {
            Ladybird.TargetStack.Remove(this.mTargetObjectData);
        }
        this.CheckBirdsTargetsExists();
    }

    /// <summary>
    /// Logs the leftover count when no bird is flying but targets are still claimed.
    /// </summary>
    private void CheckBirdsTargetsExists()
    {
        if (Ladybird.BirdsInAir.Count == 0 && Ladybird.TargetStack.Count > 0)
        {
            DebugHelper.LogFormat(DebugName.Ladybird, "Ladybird TargetStack Count = {0}", new object[]
            {
                Ladybird.TargetStack.Count
            });
        }
    }

    /// <summary>
    /// Records the event count at creation before anything can fly, then registers sounds and the
    /// target selector.
    /// </summary>
    private void Awake()
    {
        this.mBirth = SessionAssistant.main.eventCount;

        this.InitSounds();
        this.InitTargetSelector();
    }

    private void InitSounds()
    {
        chip.AddSounds(new Dictionary<string, string>
        {
            {
                "Show",
                "LadybirdCreate"
            }
        });
    }

    private void DestroyWithDelay(float delay)
    {
        Timing.RunCoroutine(this.DestroyWithDelayCoroutine(delay));
    }

    /// <summary>
    /// Re-enables destroyability, which LadybirdsMix turns off on spawned birds, after the delay
    /// and then destroys the chip to start the flight.
    /// </summary>
    private IEnumerator<float> DestroyWithDelayCoroutine(float delay)
    {
        yield return Timing.WaitForSeconds(delay);
        chip.destroyable = true;
        chip.jamType = chip.jamType;
        chip.DestroyChip();
        yield break;
    }

    /// <summary>
    /// Destruction of a ladybird chip is its whole flight: the call waits on StartFlyingCoroutine
    /// and is cancelled if the GameObject goes away.
    /// </summary>
    public override IEnumerator<float> Destroying()
    {
        SessionAssistant.main.StopHintFlashing();
        yield return Timing.WaitUntilDone(this.StartFlyingCoroutine().CancelWith(base.gameObject));
        yield break;
    }

    private IEnumerator<float> HideFeather(GameObject feather)
    {
        yield return Timing.WaitForSeconds(1.5f);
        UnityEngine.Object.Destroy(feather);
        yield break;
    }

    /// <summary>
    /// The content key is the seed type followed by the color name, and the object is named
    /// "type_color" and placed at the bird's position.
    /// </summary>
    private GameObject CreateSeedForFly()
    {
        GameObject seed = ContentAssistant.main.GetItem(this.mSeed + Chip.chipTypes[this.mSeedColor]);
        seed.transform.position = base.transform.position;
        seed.name = this.mSeed + "_" + this.mSeedColor;
        return seed;
    }

    private void DestroySeedImmediate()
    {
        if (this.mSeedForFlyObj)
        {
            DebugHelper.LogFormat(DebugName.ChipDestroying, "Ladybird DestroySeedImmediate seed {0} ", new object[]
            {
                this.mSeedForFlyObj
            });
            DebugHelper.LogFormat(DebugName.Ladybird, "Ladybird DestroySeedImmediate seed {0} ", new object[]
            {
                this.mSeedForFlyObj
            });
            UnityEngine.Object.DestroyImmediate(this.mSeedForFlyObj);
        }
    }

    /// <summary>
    /// Keeps the current target while it is still valid. A field object counts only while it still
    /// sits in a slot; otherwise a slot target (jelly) is used. If neither holds, a new search runs
    /// through FindSnagTarget, which may reassign TargetReal.
    /// </summary>
    private Transform FindRealTarget()
    {
        if (this.TargetReal != null && this.TargetReal.fieldObj && this.TargetReal.fieldObj.GetSlot())
        {
            return this.TargetReal.fieldObj.transform;
        }
        if (this.TargetReal != null && this.TargetReal.slot)
        {
            return this.TargetReal.slot.transform;
        }
        return this.FindSnagTarget();
    }

    /// <summary>
    /// Returns the slot's top object if this bird may target it, or null. A chip qualifies when it
    /// is destroyable, not already being destroyed and not in the selector's ignore list (checked
    /// only when allowIgnores is true). It must also not share a non-zero uniqueSolutionId with
    /// this bird and must pass CanSelectObject. A qualifying block is checked afterwards and
    /// replaces any chip result.
    /// </summary>
    private FieldObject GetAvailableTargetInSlot(Slot s, bool allowIgnores = true)
    {
        FieldObject result = null;
        List<string> ignoreList = this.mTargetSelector.SearchSettings.IgnoreList;
        FieldObject topFieldObject = s.GetTopFieldObject();
        if (topFieldObject)
        {
            AChipBase achipBase = topFieldObject as AChipBase;
            if (achipBase && achipBase.Destroyable && !achipBase.destroying && (!allowIgnores || !ignoreList.Contains(achipBase.ChipType)) && (achipBase.chip.uniqueSolutionId == 0 || this.chip.uniqueSolutionId != achipBase.chip.uniqueSolutionId))
            {
                if (TargetSelectorBase.CanSelectObject(this.chip.chipType, achipBase, true))
                {
                    result = achipBase;
                }
            }
            IBlock block = topFieldObject as IBlock;
            if (block && block.Destroyable && (!allowIgnores || !ignoreList.Contains(block.ObjectName)) && !block.destroying && TargetSelectorBase.CanSelectObject(this.chip.chipType, block, true))
            {
                result = topFieldObject;
            }
        }
        return result;
    }

    /// <summary>
    /// Builds the candidate slot list for ChooseFieldObject.
    /// </summary>
    private List<Slot> FilterSlots(bool excludeDangered)
    {
        // Union of every claimed target's dangered slots; with excludeDangered these slots are
        // skipped so a new bird does not aim inside an area another bird already covers.
        List<Slot> dangeredSlots = new List<Slot>();
        foreach (Ladybird.TargetObjectData targetObjectData in Ladybird.TargetStack)
        {
            if (targetObjectData.dangeredSlots != null)
            {
                dangeredSlots = targetObjectData.dangeredSlots.Union(dangeredSlots).ToList<Slot>();
            }
        }
        List<Slot> slots = (from x in Slot.all.Values

                            where x.GetTopFieldObject() != null

                            select x).ToList<Slot>();

        // Simple-target birds only consider plain "SimpleChip" chips with no block on top.
        if (this.mSimpleTarget)
        {
            slots = (from x in slots
                     where x.chip && !x.block && x.chip.chipType == "SimpleChip"
                     select x).ToList<Slot>();
        }
        // A slot is dropped if any TargetStack entry already points at it, either through its
        // field object's current slot or through its slot field; this includes the current bird's
        // own target.
        List<Slot> result = (from s in slots
                             where (!excludeDangered || !dangeredSlots.Contains(s))

                             && !Ladybird.TargetStack.Exists(delegate (Ladybird.TargetObjectData f)
                             {
                                 return (f.fieldObj && f.fieldObj.GetSlot() && f.fieldObj.GetSlot() == s) ||
                                 (f.slot && f.slot == s);
                             })

                             select s).ToList<Slot>();
        return result;
    }

    /// <summary>
    /// Walks the priority tiers from the settings until a target worth more than the base score is
    /// found. Each pass scores the current tier with ChooseFieldObject; a result with potential
    /// above 1 wins at once. The first result with potential exactly 1 is kept as a fallback. The
    /// bound then moves to the Priority of the tier's top entry and the next tier is requested,
    /// until the settings return an empty list.
    /// </summary>
    private Transform FindSnagTarget()
    {
        Ladybird.TargetObjectData fallbackTarget = null;
        Ladybird.TargetObjectData bestTarget = null;
        int potential = 0;
        int priorityBound = int.MaxValue;
        List<TargetPriorityData> priorities = this.mTargetSelector.SearchSettings.GetMaxPriorites(priorityBound);
        while (priorities.Count > 0)
        {
            // Orders by Potential, highest first; the comparer never returns 0, so equal entries
            // keep no fixed order.
            priorities.Sort((TargetPriorityData a, TargetPriorityData b) => (a.Potential <= b.Potential) ? 1 : -1);
            Ladybird.TargetObjectData candidate = null;
            if (priorities.Count > 0)
            {
                // The out potential is -1 when no slot produced a candidate.
                candidate = this.ChooseFieldObject(priorities, out potential);
            }
            if (fallbackTarget == null && potential == 1)
            {
                fallbackTarget = candidate;
            }
            if (candidate != null && potential > 1)
            {
                bestTarget = candidate;
                break;
            }
            priorityBound = priorities[0].Priority;
            priorities = this.mTargetSelector.SearchSettings.GetMaxPriorites(priorityBound);
        }
        if (bestTarget == null)
        {
            bestTarget = fallbackTarget;
        }
        // A winning target becomes TargetReal, which claims it in TargetStack; a field object is
        // preferred over a slot for the transform to fly to.
        if (bestTarget != null && bestTarget.fieldObj)
        {
            this.TargetReal = bestTarget;

            DebugHelper.LogFormat(DebugName.Ladybird, "Lady FindSnag res is fieldObj={0} slot={1} ", new object[]
            {
                bestTarget.fieldObj,
                bestTarget.slot != null ? bestTarget.slot.coord.ToString() : "null"
            });

            return this.TargetReal.fieldObj.transform;
        }

        if (bestTarget != null && bestTarget.slot)
        {
            this.TargetReal = bestTarget;

            DebugHelper.LogFormat(DebugName.Ladybird, "Lady FindSnag res is slot={0} ", new object[]
            {
                bestTarget.slot != null ? bestTarget.slot.coord.ToString() : "null"
            });

            return this.TargetReal.slot.transform;
        }

        // Null makes FlyOutRoutine pick a random slot to fly towards and search again.
        return null;
    }

    /// <summary>
    /// Scores every candidate slot and returns a random one among those tied for the highest
    /// potential, or null. The first pass skips slots inside other birds' dangered areas; only if
    /// it finds nothing does a second pass allow them. Example: slot scores 3, 5, 5 → potential
    /// becomes 5 and one of the two 5-slots is picked at random.
    /// </summary>
    private TargetObjectData ChooseFieldObject(List<TargetPriorityData> crushPriorityDatas, out int potential)
    {
        TargetObjectData resultData = null;
        FieldObject targetObject = null;
        potential = -1;
        int slotPotential = 0;
        List<TargetObjectData> bestTargets = new List<TargetObjectData>();
        List<Slot> slots = this.FilterSlots(true);
        foreach (Slot slot in slots)
        {
            // While the bird carries a seed, the seed's own dangered area is what gets scored, not
            // the target's.
            FieldObject seedObject = (this.mSeedForFlyObj != null) ? this.mSeedForFlyObj.GetComponent<FieldObject>() : null;
            TargetObjectData targetByPotencial = this.GetTargetByPotencial(slot, this.GetAvailableTargetInSlot(slot, true), seedObject, crushPriorityDatas);
            // A result counts only if it resolved to an object or, for jelly, to a slot.
            if (targetByPotencial.fieldObj || targetByPotencial.slot)
            {
                slotPotential = targetByPotencial.potencial;
                if (potential < slotPotential)
                {
                    bestTargets.Clear();
                    potential = slotPotential;
                }
                if (potential == slotPotential)
                {
                    bestTargets.Add(targetByPotencial);
                }
            }
        }
        if (bestTargets.Count == 0)
        {
            slots = this.FilterSlots(false);
            foreach (Slot slot in slots)
            {
                FieldObject seedObject = (this.mSeedForFlyObj != null) ? this.mSeedForFlyObj.GetComponent<FieldObject>() : null;

                TargetObjectData targetByPotencial = this.GetTargetByPotencial(slot, this.GetAvailableTargetInSlot(slot, true), seedObject, crushPriorityDatas);
                if (targetByPotencial.fieldObj || targetByPotencial.slot)
                {
                    slotPotential = targetByPotencial.potencial;
                    if (potential < slotPotential)
                    {
                        bestTargets.Clear();
                        potential = slotPotential;
                    }
                    if (potential == slotPotential)
                    {
                        bestTargets.Add(targetByPotencial);
                    }
                }
            }
        }
        // A bird with a jam type prefers targets whose slot has a different jam type, falling back
        // to the full tie list if every target already has its jam.
        if (this.chip.jamType != string.Empty)
        {
            List<TargetObjectData> otherJamTargets = bestTargets.FindAll((TargetObjectData x) => (x.fieldObj && Jam.GetType(x.fieldObj.GetSlot()) != this.chip.jamType) || (x.slot && Jam.GetType(x.slot) != this.chip.jamType));
            if (otherJamTargets.Count > 0)
            {
                bestTargets = otherJamTargets;
            }
        }
        if (bestTargets.Count > 0)
        {
            resultData = bestTargets[UnityEngine.Random.Range(0, bestTargets.Count)];
        }
        if (resultData != null)
        {
            DebugHelper.LogFormat(DebugName.Ladybird, "Ladybird ChooseFieldObject resultData.fieldObj={0} slot.coord{1}", new object[]
            {
                resultData.fieldObj,
                resultData.slot != null ? resultData.slot.coord.ToString() : "null"
            });
        }
        else
        {
            DebugHelper.LogFormat(DebugName.Ladybird, "Ladybird ChooseFieldObject resultData == NULL", new object[0]);
        }
        return resultData;
    }

    /// <summary>
    /// Scores one slot as a target, starting from 1 and adding for each priority entry in turn. The
    /// dangered slots come from dangerObject (the seed, else the target object); with neither, only
    /// the target slot counts. For simple targets with no object, an empty result with potential 0
    /// is returned.
    /// </summary>
    public TargetObjectData GetTargetByPotencial(Slot targetSlot, FieldObject targetObject, FieldObject dangerObject, List<TargetPriorityData> priorityDataList)
    {
        TargetObjectData targetObjectData = new TargetObjectData();
        targetObjectData.fieldObj = targetObject;
        if (this.mSimpleTarget && !targetObject)
        {
            return targetObjectData;
        }
        List<Slot> dangeredSlots = null;
        if (!dangerObject)
        {
            dangerObject = targetObject;
        }
        if (dangerObject)
        {
            targetObjectData.dangeredSlots = (dangeredSlots = dangerObject.GetDangeredSlots(new List<Slot>(), targetSlot));
        }
        else
        {
            targetObjectData.dangeredSlots = (dangeredSlots = new List<Slot>
            {
                targetSlot
            });
        }

        // Objects already scored by one of Block, BlockCanContainsChip, RandomChip, Scores or
        // Trailer; a later entry among these skips a target object that was already counted, so it
        // scores only through the first matching one of them.
        List<FieldObject> countedObjects = new List<FieldObject>();
        int potential = 1;
        foreach (TargetPriorityData targetPriorityData in priorityDataList)
        {
            switch (targetPriorityData.PriorityType)
            {
                // Each jellied dangered slot adds Potential + 1; with no object only the target
                // slot's own jelly counts, adding Potential. Example: Potential 3 and two jellied
                // slots → 1 + 4 + 4 = 9.
                case TargetPriorityTypes.Jelly:
                    if (dangerObject)
                    {
                        foreach (Slot dangeredSlot in dangeredSlots)
                        {
                            if (dangeredSlot.jelly)
                            {
                                potential += targetPriorityData.Potential + 1;
                            }
                        }
                    }
                    else if (targetSlot && targetSlot.jelly)
                    {
                        potential += targetPriorityData.Potential;
                    }
                    // Once the running score exceeds 1 (including earlier entries) a non-simple
                    // bird aims at the slot itself rather than its object, so jelly under it is
                    // reached.
                    if (potential > 1 && !this.mSimpleTarget)
                    {
                        targetObjectData.fieldObj = null;
                        targetObjectData.slot = targetSlot;
                    }
                    break;
                // Adds Potential per dangered slot whose block matches. The block must be a level
                // target when IsTarget is set, and must equal TargetSubtype when a subtype is
                // given.
                case TargetPriorityTypes.Block:
                    if (!(targetObject && countedObjects.Contains(targetObject)))
                    {
                        foreach (Slot dangeredSlot in dangeredSlots)
                        {
                            if (dangeredSlot.block && (!targetPriorityData.IsTarget || SessionAssistant.main.IsItTarget(dangeredSlot.block.ObjectName, false, -1)) && (string.IsNullOrEmpty(targetPriorityData.TargetSubtype) || dangeredSlot.block.ObjectName == targetPriorityData.TargetSubtype))
                            {
                                potential += targetPriorityData.Potential;
                                if (targetObject && !countedObjects.Contains(targetObject))
                                {
                                    countedObjects.Add(targetObject);
                                }
                            }
                        }
                    }
                    break;
                // Same as Block but only for blocks that can hold a chip.
                case TargetPriorityTypes.BlockCanContainsChip:
                    if (!(targetObject && countedObjects.Contains(targetObject)))
                    {
                        foreach (Slot dangeredSlot in dangeredSlots)
                        {
                            if (dangeredSlot.block && dangeredSlot.block.CanItContainChip && (!targetPriorityData.IsTarget || SessionAssistant.main.IsItTarget(dangeredSlot.block.ObjectName, false, -1)) && (string.IsNullOrEmpty(targetPriorityData.TargetSubtype) || dangeredSlot.block.ObjectName == targetPriorityData.TargetSubtype))
                            {
                                potential += targetPriorityData.Potential;
                                if (targetObject && !countedObjects.Contains(targetObject))
                                {
                                    countedObjects.Add(targetObject);
                                }
                            }
                        }
                    }
                    break;
                // Counts dangered slots holding a chip with no block over it, filtered by the
                // target rule and subtype on chip type.
                case TargetPriorityTypes.RandomChip:
                    if (!(targetObject && countedObjects.Contains(targetObject)))
                    {
                        foreach (Slot dangeredSlot in dangeredSlots)
                        {
                            if (!dangeredSlot.block && dangeredSlot.chip && (!targetPriorityData.IsTarget || SessionAssistant.main.IsItTarget(dangeredSlot.chip.chipType, dangeredSlot.chip.IsColored(), dangeredSlot.chip.id)) && (string.IsNullOrEmpty(targetPriorityData.TargetSubtype) || dangeredSlot.chip.chipType == targetPriorityData.TargetSubtype))
                            {
                                potential += targetPriorityData.Potential;
                                if (targetObject && !countedObjects.Contains(targetObject))
                                {
                                    countedObjects.Add(targetObject);
                                }
                            }
                        }
                    }
                    break;
                case TargetPriorityTypes.TargetColor:break;
                // Every non-empty dangered slot adds Potential.
                case TargetPriorityTypes.Scores:
                    if (!(targetObject && countedObjects.Contains(targetObject)))
                    {
                        foreach (Slot dangeredSlot in dangeredSlots)
                        {
                            if (dangeredSlot.GetTopFieldObject() != null)
                            {
                                potential += targetPriorityData.Potential;
                                if (targetObject && !countedObjects.Contains(targetObject))
                                {
                                    countedObjects.Add(targetObject);
                                }
                            }
                        }
                    }
                    break;
                // Rewards clearing the way for Sugar chips. For each dangered slot that isn't
                // Sugar itself, the loop counts Sugar chips along the falling direction and adds
                // 10 per chip. If walking along gravity from that slot reaches a sugar-drop slot,
                // Potential is added as well. Example: two Sugars found and a drop slot below →
                // +20 + Potential.
                case TargetPriorityTypes.SugarDrop:
                    foreach (Slot dangeredSlot in dangeredSlots)
                    {
                        Slot slot = dangeredSlot;
                        if (dangeredSlot.chip && dangeredSlot.chip.chipType == "Sugar")
                        {
                            continue;
                        }
                        int found = 0;
                        for (; ; )
                        {
                            // The walk continues until the neighbor lookup yields no slot, so
                            // every Sugar in that line is counted, not just adjacent ones.
                            slot = slot[slot.slotGravity.fallingDirection];
                            if (!slot)
                            {
                                break;
                            }
                            if (slot.chip && slot.chip.chipType == "Sugar")
                            {
                                found++;
                            }
                        }
                        if (found <= 0)
                        {
                            continue;
                        }
                        potential += found * 10;
                        found = 0;
                        slot = dangeredSlot;
                        while (slot)
                        {
                            if (slot.sugarDropSlot)
                            {
                                found = 1;
                                break;
                            }
                            slot = slot[slot.slotGravity.gravityDirection];
                        }
                        if (found == 1)
                        {
                            potential += targetPriorityData.Potential;
                        }
                    }
                    break;
                // Looks at the first child under a dangered object's TrailerAnchor and scores it
                // by the TrailerGenerator's ItemID with the usual target and subtype filters.
                case TargetPriorityTypes.Trailer:
                    if (!(targetObject && countedObjects.Contains(targetObject)))
                    {
                        foreach (Slot dangeredSlot in dangeredSlots)
                        {
                            FieldObject topFieldObject = dangeredSlot.GetTopFieldObject();
                            if (topFieldObject && topFieldObject.TrailerAnchor && topFieldObject.TrailerAnchor.childCount != 0)
                            {
                                TrailerGenerator trailer = topFieldObject.TrailerAnchor.GetChild(0).GetComponent<TrailerGenerator>();
                                if (trailer && (!targetPriorityData.IsTarget || SessionAssistant.main.IsItTarget(trailer.ItemID, false, -1)) && (string.IsNullOrEmpty(targetPriorityData.TargetSubtype) || trailer.ItemID == targetPriorityData.TargetSubtype))
                                {
                                    potential += targetPriorityData.Potential;
                                    if (targetObject && !countedObjects.Contains(targetObject))
                                    {
                                        countedObjects.Add(targetObject);
                                    }
                                }
                            }
                        }
                    }
                    break;
            }
        }

        targetObjectData.potencial = potential;
        return targetObjectData;
    }

    /// <summary>
    /// Crushes the target slot. Jelly is crushed in every case. Unless the bird is a simple-target
    /// bird, it then stops when the slot has no targetable object, with the ignore list bypassed
    /// for that check. A block is crushed in place of the chip under it. A chip shows its score,
    /// spreads this bird's jam to the slot, takes the jam type, is released from busy and
    /// destroyed.
    /// </summary>
    private void Crush(Slot s)
    {
        if (!s)
        {
            return;
        }
        FieldAssistant.main.JellyCrush(s.coord);
        if (!(this.mSimpleTarget || this.GetAvailableTargetInSlot(s, false)))
        {
            return;
        }
        if (s.block)
        {
            FieldAssistant.main.BlockCrush(s.coord, false, DestroyByWho.BombExplotion, false);
            return;
        }
        if (s.chip)
        {
            s.chip.logic.SetScoreForShow(DestroyByWho.BombExplotion, 1);
            s.chip.logic.ShowScore();
            Jam.JamIt(s, this.chip.jamType);
            s.chip.jamType = this.chip.jamType;
            s.chip.busy = false;

            if (s.chip.chipType == "UltraColorBomb")
            {
                DebugHelper.Log(DebugName.Ladybird, "Ladybird - destroying UltraColorBomb - птица уничтожила молнию");
                DebugHelper.Log(DebugName.ChipDestroying, "Ladybird - destroying UltraColorBomb - птица уничтожила молнию");
            }

            s.chip.DestroyChip();
        }
    }

    /// <summary>
    /// Adds the bird's own chip once; a chip already in the stack returns it unchanged, so
    /// recursive danger collection doesn't loop.
    /// </summary>
    public override List<Chip> GetDangeredChips(List<Chip> stack)
    {
        if (stack.Contains(this.chip))
        {
            return stack;
        }
        stack.Add(this.chip);
        return stack;
    }

    public void LadybirdsMix(MixMessage message)
    {
        this.StartCoroutine(this.LadybirdsMixRoutine(message));
    }

    /// <summary>
    /// Resolves a swap of this ladybird with another chip. After moving the swapped chip onto this
    /// slot it spawns 3 birds, or 6 when both chips are ladybirds. Birds mixed with another chip
    /// carry that chip's type and color as a seed and aim at simple chips. Every bird is then
    /// destroyed after 0.05 s, which makes it fly, and the original chip is hidden.
    /// </summary>
    private IEnumerator LadybirdsMixRoutine(MixMessage message)
    {
        Chip secondary = message.Secondary;

        this.chip.busy = true;

        FieldAssistant.main.CrushBlockAndJelly(this.chip.slot.coord, false, DestroyByWho.Unknown, false);

        // Keeps the mixed chip from being destroyed while the move animation runs; the spawned
        // birds are likewise held non-destroyable until DestroyWithDelay.
        this.chip.destroyable = false;
        Chip swapedChip = (this.chip == message.ChipTo) ? this.chip : secondary;

        yield return Timing.WaitUntilDone(MixEffect.MoveToSwapTargetPositionRoutine(swapedChip.transform, this.chip.slot.transform, 5f).CancelWith(base.gameObject, swapedChip.gameObject));

        ScoreAssistant.main.SetScoreForMix(this.chip, secondary);
        List<Ladybird> ladies = new List<Ladybird>();
        int count = 3;

        if (secondary.chipType == "Ladybird" )
        {
             count = 6;
        }

        // Birds inherit the jam of the mix slot so they spread it to their targets.
        if (this.chip.slot.jam)
        {
            this.chip.jamType = this.chip.slot.jam.type;
        }

        List<Ladybird> birdsWithLineBombs = new List<Ladybird>();
        for (int i = 0; i < count; i++)
        {
            Ladybird item = ContentAssistant.main.GetItem<Ladybird>("Ladybird" + Chip.chipTypes[this.chip.id]);

            item.Initialize();
            item.chip.destroyable = false;
            item.transform.position = this.chip.slot.transform.position;
            item.transform.SetParent(Slot.folder);
            item.transform.localScale = Vector3.one;
            item.chip.jamType = this.chip.jamType;
            if (secondary.chipType != "Ladybird")
            {
                item.mSeed = secondary.chipType;
                item.mSeedColor = secondary.id;
                item.mSimpleTarget = true;
                if (item.mSeed.Contains("LineBomb") )
                {
                    birdsWithLineBombs.Add(item);
                }
            }
            ladies.Add(item);
        }

        if (birdsWithLineBombs.Count > 0 )
        { 
            Timing.RunCoroutine(Ladybird.MixLineBombsRoutine(birdsWithLineBombs));
        }
        // Runs after the spawn loop so that the session event count can differ from the birds'
        // mBirth values, which StartFlyingCoroutine compares before letting them fly.
        SessionAssistant.main.EventCounter();
        foreach (Ladybird ladybird in ladies)
        {
            if (ladybird == null)
            {
                continue;
            }
            ladybird.DestroyWithDelay(0.05f);
        }
        this.chip.busy = false;
        this.PlayMixEffect(message.EffectKey);
        this.chip.HideChip(true);
    }

    /// <summary>
    /// Polls every 0.2 s until every line-bomb bird has been destroyed (Unity null), then clears
    /// the shared row and column markers.
    /// </summary>
    private static IEnumerator<float> MixLineBombsRoutine(List<Ladybird> lineBombBirds)
    {
        List<Ladybird> birds = new List<Ladybird>(lineBombBirds);
        Ladybird bird = birds.Find((Ladybird x) => x != null);

        while (bird)
        {
             yield return Timing.WaitForSeconds(0.2f);

            bird = birds.Find((Ladybird x) => x != null);
        }

         mIgnoredCoords.Clear();
        yield break;
    }

    /// <summary>
    /// A horizontal line bomb marks the row y as (-1, y); a vertical one marks the column x as (x,
    /// -1); other seed types add nothing.
    /// </summary>
    private static void TryAddToIgnoredLines(string seedType, int2 coord)
    {
        if (seedType == "HLineBomb")
        {
            int2 item = new int2(-1, coord.y);
            Ladybird.mIgnoredCoords.Add(item);
        }
        if (seedType == "VLineBomb")
        {
            int2 item2 = new int2(coord.x, -1);
            Ladybird.mIgnoredCoords.Add(item2);
        }
    }

    /// <summary>
    /// Removes the marker TryAddToIgnoredLines would add for the same seed and coordinate.
    /// </summary>
    private static void RemoveFromIgnoredLines(string seedType, int2 coord)
    {
        if (seedType == "HLineBomb")
        {
            int2 item = new int2(-1, coord.y);
            Ladybird.mIgnoredCoords.Remove(item);
        }
        if (seedType == "VLineBomb")
        {
            int2 item2 = new int2(coord.x, -1);
            Ladybird.mIgnoredCoords.Remove(item2);
        }
    }

    private static List<Slot> GetIgnoredSlots()
    {
        List<Slot> ignoredSlots = new List<Slot>();
        foreach (Ladybird.TargetObjectData targetObjectData in Ladybird.TargetStack)
        {
            if (targetObjectData.dangeredSlots != null)
            {
                ignoredSlots.AddRange(targetObjectData.dangeredSlots);
            }
        }
        return ignoredSlots;
    }

    public string[] GetClipNames()
    {
        return new string[]
        {
            "Destroying",
            "Flying",
            "Chip2Eat_Right",
            "Chip2Eat_Left",
            "Chip2Eat_Up",
            "Chip2Eat_Down"
        };
    }

    /// <summary>
    /// Fixed score this powerup reports to the base class.
    /// </summary>
    public override int GetPotencial()
    {
        return 15;
    }

    public void FlyOut()
    {
        base.StartCoroutine(this.StartFlyingCoroutine().CancelWith(base.gameObject));
    }

    /// <summary>
    /// Sets the bird up for flight and hands control to FlyOutRoutine. A bird whose creation event
    /// is still current does not fly: its destroying flag is cleared so it stays a normal chip.
    /// Otherwise it joins BirdsInAir, attaches the seed visual, waits for the "Awake" animation and
    /// crushes what lies under its start slot. It then leaves the slot one frame later, starts the
    /// fly-time limiter and runs the flight under the instance tag that DestroyBird kills.
    /// </summary>
    private IEnumerator<float> StartFlyingCoroutine()
    {
        if (this.mBirth == SessionAssistant.main.eventCount)
        {
            this.chip.destroying = false;
            yield break;
        }

        this.chip.activePhysics = false;
        DebugHelper.LogFormat(DebugName.Ladybird, "Ladybird StartFlyingCoroutine >> BirdsInAir.Add ladyID = ", new object[] { base.ChipObjectCounter });

        Ladybird.BirdsInAir.Add(this);

        if (mSeed != string.Empty)
        {
            // The seed copy is flagged as destroying and its inner "Chip" child is hidden; it is
            // shrunk to 0.6 and parented below the bird, shifted down 0.4 and 1 unit along -z.
            this.mSeedForFlyObj = this.CreateSeedForFly();

            this.mSeedForFlyObj.GetComponent<Chip>().destroying = true;
            Transform seedChip = this.mSeedForFlyObj.transform.Find("Chip");

            if (seedChip)
            {
                seedChip.gameObject.SetActive(false);
            }

            this.mSeedForFlyObj.transform.localScale = new Vector3(0.6f, 0.6f, 0.6f);

            this.mSeedForFlyObj.transform.parent = base.transform;

            this.mSeedForFlyObj.transform.localPosition = new Vector3(0f, -0.4f, -1f);
        }
        while (this.chip.IsPlaying("Awake"))
        {
            yield return 0f;
        }

        this.chip.Play("Flying");
        this.ShowScore();
        AudioAssistant.Shot("LadybirdCreate");
        SpriteSortOrderChanger sortOrderChanger = base.GetComponent<SpriteSortOrderChanger>();
        if (sortOrderChanger)
        {
            sortOrderChanger.IncreaseOrder();
        }
        if (this.chip.slot)
        {
            FieldAssistant.main.CrushBlockAndJelly(this.chip.slot.coord, false, DestroyByWho.BombExplotion, false);
        }
        this.chip.busy = false;
        this.chip.destroying = true;

        // The one-frame wait comes before RemoveFromSlot, after destroying was set; only then is
        // the slot vacated and the event counted.
        yield return Timing.WaitForOneFrame;

        this.chip.RemoveFromSlot();
        SessionAssistant.main.EventCounter();
        this.StartFlyTimeLimiter();
        yield return Timing.WaitUntilDone(this.FlyOutRoutine().CancelWith(base.gameObject), base.GetInstanceID(), LadybirdFlyTag);
        yield break;
    }

    /// <summary>
    /// Flies in legs until a leg finishes with a valid target. Each leg runs from the current
    /// position to the target along a curve bent sideways by a sine. Every frame the target is
    /// re-resolved; a vanished or changed target ends the leg early and a new leg starts from where
    /// the bird is. With no target at all, the bird flies toward a random slot and keeps searching.
    /// </summary>
    private IEnumerator<float> FlyOutRoutine()
    {
        Vector3 startPosition = base.transform.position;
        Vector3 lastPosition = startPosition;
        Transform currentTargetTransform = this.FindRealTarget();
        DebugHelper.LogFormat(DebugName.Ladybird, "Ladybird FlyOutRoutine -before while- FindRealTarget res {0}", new object[]
        {
            currentTargetTransform != null ? currentTargetTransform.name : "null"
        });
        for (;;)
        {
            if (currentTargetTransform == null)
            {
                currentTargetTransform = Slot.all.Values.ElementAt(UnityEngine.Random.Range(0, Slot.all.Count)).transform;
            }
            Transform lastTargetReal = currentTargetTransform;
            startPosition = base.transform.position;
            // Progress runs 0→1 at speed per second, so a leg lasts distance / random(2..3)
            // seconds: 4 units at 2.5 gives 1.6 s.
            float speed = UnityEngine.Random.Range(2f, 3f) / Vector2.Distance(startPosition, currentTargetTransform.position);
            // Sideways offset: perpendicular to the leg in the XY plane, 20–40% of the leg length,
            // and on a random side.
            Vector3 arcOffset = (currentTargetTransform.position - startPosition).normalized;
            arcOffset = new Vector3(-arcOffset.y, arcOffset.x, 0f);
            arcOffset *= Vector3.Distance(currentTargetTransform.position, startPosition) * UnityEngine.Random.Range(0.2f, 0.4f);
            if (UnityEngine.Random.value > 0.5f)
            {
                arcOffset *= -1f;
            }
            Vector3 startScale = base.transform.localScale;
            bool needContinue = false;
            float time = 0f;
            float angle = 0f;
            while (time < 1f)
            {
                // Sin(π·t) is 0 at both ends and 1 at mid-flight, so the curve starts and ends
                // exactly on the line to the target.
                Vector3 pathPosition = currentTargetTransform.position + arcOffset * Mathf.Sin(Mathf.PI * time);
                base.transform.position = Vector3.Lerp(startPosition, pathPosition, EasingFunctions.easeInOutQuad(time));
                angle = Vector3.Angle(this.directionSprite.up, base.transform.position - lastPosition);
                if (Vector3.Angle(-this.directionSprite.right, base.transform.position - lastPosition) > 90f)
                {
                    angle *= -1f;
                }
                // The sprite's x scale is negated when moving right and kept positive when moving
                // left.
                int facing = (lastPosition.x < pathPosition.x) ? -1 : 1;
                base.transform.localScale = new Vector3(Math.Abs(base.transform.localScale.x) * facing, base.transform.localScale.y, base.transform.localScale.z);
                lastPosition = base.transform.position;
                time += Time.deltaTime * speed;
                yield return 0f;
                Transform newRealTarget = this.FindRealTarget();
                if (!currentTargetTransform || (newRealTarget != null && lastTargetReal != newRealTarget))
                {
                    needContinue = true;
                    break;
                }
            }
            // Stops only after a full leg whose target is still claimed and valid: an object that
            // is not being destroyed and still sits in a slot, or a slot target.
            if (!needContinue && this.TargetReal != null && ((this.TargetReal.fieldObj && !this.TargetReal.fieldObj.destroying && this.TargetReal.fieldObj.GetSlot()) || this.TargetReal.slot))
            {
                break;
            }
            currentTargetTransform = this.FindRealTarget();
            startPosition = lastPosition;
        }
        yield return Timing.WaitUntilDone(this.TargetPartOfDestroing().CancelWith(base.gameObject));
        yield break;
    }

    /// <summary>
    /// Resolves the slot to hit from the target object's current slot or the slot target. A bird
    /// with a seed restores the frozen gravity, crushes the slot and places a powerup of the seed's
    /// type and color there. It then releases the target before the crash.
    /// </summary>
    private IEnumerator<float> TargetPartOfDestroing()
    {
        Slot targetSlot = null;
        if (this.TargetReal.fieldObj)
        {
            targetSlot = this.TargetReal.fieldObj.GetSlot();
        }
        else if (this.TargetReal.slot)
        {
            targetSlot = this.TargetReal.slot;
        }
        if (this.needCrushSeed && !string.IsNullOrEmpty(this.mSeed))
        {
            this.TargetReal.EnableGravity();
            this.Crush(targetSlot);
            Chip chip = FieldAssistant.main.AddColorPowerup(targetSlot.coord, this.mSeed, this.mSeedColor);
            DebugHelper.LogFormat(DebugName.Ladybird, "Ladybird AddColorPowerup type={0} color={1} coord = {2}", new object[]
            {
                this.mSeed,
                this.mSeedColor,
                targetSlot.coord
            });
            targetSlot.chip = chip;
        }
        DebugHelper.LogFormat(DebugName.Ladybird, "Ladybird TargetReal.fieldObj ={0} coord = {1}", new object[]
        {
            (this.TargetReal.fieldObj != null) ? this.TargetReal.fieldObj.ObjectName : "null",
            (targetSlot != null) ? targetSlot.coord.ToString() : "null"
        });
        // The setter would also remove the entry; removing first and then assigning null leaves
        // the stack clean either way.
        Ladybird.TargetStack.Remove(this.TargetReal);
        this.TargetReal = null;
        yield return Timing.WaitUntilDone(this.DestroyBirdRoutine(targetSlot).CancelWith(base.gameObject));
        yield break;
    }

    /// <summary>
    /// Stops the bird from outside the flight: the flight coroutines tagged for this instance are
    /// killed, the target is released and the crash runs. A null slot crushes nothing, because
    /// Crush returns at once.
    /// </summary>
    public void DestroyBird(Slot targetSlot)
    {
        Timing.KillCoroutines(base.GetInstanceID(), LadybirdFlyTag);
        this.TargetReal = null;

        Timing.RunCoroutine(this.DestroyBirdRoutine(targetSlot).CancelWith(base.gameObject));
    }

    /// <summary>
    /// Reuses a pooled effect by prefab name or instantiates one under the bird's parent, then
    /// tints its particles with the bird's start and finish colors.
    /// </summary>
    private void CreateCrashEffect(GameObject effect)
    {
        if (effect)
        {
            GameObject crashEffect = PoolManager.main.GetObject(effect.name);
            if (crashEffect == null)
            {
                crashEffect = UnityEngine.Object.Instantiate(effect, base.transform.parent);
            }
            crashEffect.transform.position = base.transform.position;
            ZXParticleColorSetter particleColorSetter = crashEffect.GetComponentInChildren<ZXParticleColorSetter>();
            ZXColorGetter colorGetter = base.GetComponent<ZXColorGetter>();
            particleColorSetter.SetColor(colorGetter.StartColor, colorGetter.FinishColor);
        }
    }

    /// <summary>
    /// Leaves BirdsInAir first so waiting logic sees the bird gone, then plays the crash and
    /// destroys the seed visual. When needCrushSeed is set it crushes the slot again; for a seeded
    /// simple-target bird the chip there is the powerup TargetPartOfDestroing just placed. The
    /// GameObject is destroyed one second after the "Destroying" animation ends, which triggers
    /// OnDestroy's cleanup.
    /// </summary>
    private IEnumerator<float> DestroyBirdRoutine(Slot targetSlot)
    {
        DebugHelper.LogFormat(DebugName.Ladybird, "Ladybird DestroyBirdRoutine >> BirdsInAir.Remove ladyID = ", new object[] { base.ChipObjectCounter });

        BirdsInAir.Remove(this);
        AudioAssistant.Shot("LadybirdCrush");
        SessionAssistant.main.EventCounter();
        this.CreateCrashEffect(this.featherFinishPrefab);
        this.chip.Play("Destroying");
        this.DestroySeedImmediate();
        if (this.needCrushSeed)
        {
            this.Crush(targetSlot);
            if (targetSlot)
            {
                DebugHelper.LogFormat(DebugName.ChipDestroying,
                "Ladybird destroy seed {0} coord = {1} targ slot.GetTopFO ={2}", new object[] { 
                    string.IsNullOrEmpty(this.mSeed) ? "seed=null" : this.mSeed,
                    targetSlot.coord,
                    targetSlot.GetTopFieldObject() != null ? targetSlot.GetTopFieldObject().ObjectName : "null"
                });
                RemoveFromIgnoredLines(this.mSeed, targetSlot.coord);
            }
        }

        while (this.chip.IsPlaying("Destroying"))
        {
            yield return 0f;
        }

        yield return Timing.WaitForSeconds(1f);
        UnityEngine.Object.Destroy(base.gameObject);

        yield break;
    }

    /// <summary>
    /// Destroys the bird after 8 s of continuous flight without a target; the timer resets to 0 on
    /// every frame that has a target, so only an unbroken targetless span counts.
    /// </summary>
    private IEnumerator<float> FlyTimeLimitierRoutine()
    {
        float timeMax = 8f;
        float time = 0f;
        while (time < timeMax)
        {
            if (this.mTargetObjectData != null && (this.mTargetObjectData.fieldObj != null || this.mTargetObjectData.slot != null))
            {
                time = 0f;
            }

            time += Time.deltaTime;
            yield return 0f;
        }
        Timing.KillCoroutines(base.GetInstanceID(), LadybirdFlyTag);
        this.DestroyBird(null);
        yield break;
    }

    /// <summary>
    /// Kills any earlier limiter so a bird never runs two of them, and ties the new one to the
    /// GameObject's lifetime.
    /// </summary>
    private void StartFlyTimeLimiter()
    {
        if (this.mFlyTimeCoroutineHandle != null)
        {
            Timing.KillCoroutines(this.mFlyTimeCoroutineHandle.Value);
        }
        this.mFlyTimeCoroutineHandle = new CoroutineHandle?(Timing.RunCoroutine(this.FlyTimeLimitierRoutine().CancelWith(base.gameObject)));
    }

    /// <summary>
    /// Crashes every flying bird without crushing anything. The explicit Remove shrinks the list on
    /// each pass whenever DestroyBirdRoutine's own removal takes effect, so the loop ends.
    /// </summary>
    public static void DestroyBirdsInAir()
    {
        DebugHelper.LogFormat(DebugName.Ladybird, "Ladybird DestroyBirdsInAir >> Start", new object[0]);
        while (Ladybird.BirdsInAir.Count > 0)
        {
            Ladybird ladybird = Ladybird.BirdsInAir[0];
            ladybird.DestroyBird(null);
            Ladybird.BirdsInAir.Remove(ladybird);
        }
        Ladybird.BirdsInAir.Clear();
    }

    /// <summary>
    /// True when any bird has claimed this object as its target.
    /// </summary>
    public static bool TargetExists(FieldObject obj)
    {
        return Ladybird.TargetStack.Exists((TargetObjectData x) => x.fieldObj && x.fieldObj == obj);
    }


    /// <summary>
    /// One claimed target: either a field object or, for jelly, a slot, with its score and the
    /// slots its effect reaches.
    /// </summary>
    public class TargetObjectData
    {
        public int potencial;

        public FieldObject fieldObj;

        public Slot slot;

        /// <summary>
        /// Holds the gravity component this entry disabled, so only the entry that froze the slot
        /// restores it.
        /// </summary>
        public SlotGravity slotGravity;

        public List<Slot> dangeredSlots = new List<Slot>();

        /// <summary>
        /// Re-enables the stored gravity once and forgets it, so repeated calls do nothing.
        /// </summary>
        public void EnableGravity()
        {
            if (this.slotGravity)
            {
                this.slotGravity.enabled = true;
                this.slotGravity = null;
            }
        }

        /// <summary>
        /// Freezes the object's slot gravity only if it is currently enabled; gravity already
        /// frozen elsewhere is not recorded and so is not restored by this entry.
        /// </summary>
        public void DisableGravity()
        {
            if (this.fieldObj && this.fieldObj.GetSlot().slotGravity.enabled)
            {
                this.slotGravity = this.fieldObj.GetSlot().slotGravity;
                this.slotGravity.enabled = false;
            }
        }
    }
}
