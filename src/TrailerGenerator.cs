/*
 * Sends visual trailers from a field object either to the task panel or onto other field objects.
 * Generate launches CountForGeneration UI copies toward a panel counter named after ItemID. It
 * fans their start angles across the first start animation's range and hides this object's
 * sprites. GenerateAndLaunchToObjects instantiates the field prefab for each selected slot's top
 * object and flies it to that object's TrailerAnchor child. The chip's gravity is suspended until
 * the trailer lands.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class TrailerGenerator : MonoBehaviour
{
    [Tooltip("Префаб объекта для генерации на поле (из буфера)")]
    public GameObject FieldContentForGeneration;

    [Tooltip("Префаб UI объекта для перелетов к интерфейсу (из буфера)")]
    public GameObject UIContentForGeneration;

    [Tooltip("Количество генерируемых объектов")]
    public int CountForGeneration;

    [Tooltip("ID предмета инвентаря. Используется как часть имени Таргет счетчика в таргет панели (постфикс) Напр. Target_wood")]
    public string ItemID;

    [Tooltip("Стартовые анимации вылета. Не больше 1го элемента")]
    public MoveAnimationParameters[] StartMoveAnimations;
    public TargetSelectorBase TargetSelector;

    FieldObject mFieldObject;
    
    private void Awake()
    {
        if (!TargetSelector)
        {
            TargetSelector = GetComponent<TargetSelectorBase>();
        }

        mFieldObject = GetComponent<FieldObject>();
        if (!mFieldObject)
        {
            mFieldObject = GetComponentInParent<FieldObject>();
        }
    }

    public void Generate()
    {
        // Angles fan out evenly across AngleRange, centred on StartAngle. With StartAngle 0,
        // AngleRange 90 and three objects, the step is 30 and the start is -45, so the objects get
        // -30, 0 and 30. Without start animations both values stay zero, and with a zero count the
        // loop does not run.
        float angleStartStep = 0.0f;
        float angleStart = 0.0f;
        if (StartMoveAnimations.Length > 0)
        {
            MoveAnimationParameters mp = StartMoveAnimations[0];
            angleStartStep = mp.AngleRange/CountForGeneration;
            angleStart = mp.StartAngle - mp.AngleRange * 0.5f;
        }
    
        for (int i = 0; i < CountForGeneration; ++i)
        {
            List<MoveAnimationParameters> moveAnimParamsList = new List<MoveAnimationParameters>();
            
            foreach (MoveAnimationParameters mpOrig in StartMoveAnimations)
            {
                // Each launch works on clones, so setting Angle leaves the shared parameters
                // untouched; every entry in the array gets the same angle for object i.
                MoveAnimationParameters mp = mpOrig.Clone();
                mp.Angle = angleStart + angleStartStep * 0.5f + i * angleStartStep;
                moveAnimParamsList.Add(mp);
            }

            // Current targets fly to the counter named Target_ plus ItemID, others to
            // MaterialTargetItem_ plus ItemID; both paths hide this object's SpriteRenderers.
            bool isItTarget = SessionAssistant.main.IsItTarget(ItemID);
            if (isItTarget)
            {
                ObjectMoverArc.LaunchToTaskPanel(UIContentForGeneration.name,
                    "Target_" + ItemID,
                    transform.position,
                    GetComponent<ImageToSpriteSizeFitter>(),
                    moveAnimParamsList.ToArray());
                
                this.EnableRenderers<SpriteRenderer>(false, true);
            }
            else
            {
                ObjectMoverArc.LaunchToTaskPanel(UIContentForGeneration.name,
                    "MaterialTargetItem_" + ItemID,
                    transform.position,
                    GetComponent<ImageToSpriteSizeFitter>(),
                    moveAnimParamsList.ToArray());
                
                this.EnableRenderers<SpriteRenderer>(false, true);
            }
        }
    }

    public void GenerateAndLaunchToObjects()
    {
        if (SessionAssistant.main.LevelIsOver())
        {
            return;
        }
        List<Slot> targetSlots = GetTargetSlots();
        if (targetSlots.Count == 0)
        {
            return;
        }
        var fieldObjects = targetSlots.Select(x => x.GetTopFieldObject());
        foreach (FieldObject fObj in fieldObjects)
        {
            AChipBase chipBase = fObj as AChipBase;
            // Gravity is switched off on the destination chip during the flight. The completion
            // callback restores it, parents the trailer to the anchor and clears Freezed.
            if (chipBase && chipBase.Gravity)
            {
                chipBase.chip.gravity = false;
            }
            GameObject trailer = Instantiate(FieldContentForGeneration, Slot.folder);

            trailer.transform.position = transform.position;
            Transform desTransform = fObj.transform.FindDeepChild("TrailerAnchor", false);
            ObjectMoverArc.MoveObjToObj(trailer.transform, desTransform, 1.0f, () =>
            {
                trailer.transform.SetParent(desTransform);
                fObj.Freezed = false;
                if (chipBase && chipBase.Gravity)
                {
                    chipBase.chip.gravity = true;
                }
            });
        }
    }

    /// <summary>
    /// Uses the selector overload without a content name; with no selector, the empty list makes
    /// GenerateAndLaunchToObjects return early.
    /// </summary>
    private List<Slot> GetTargetSlots()
    {
        if (TargetSelector)
        {
            List<Slot> targetSlots = TargetSelector.FindSlots(mFieldObject.GetSlot());
            return targetSlots;
        }
        return new List<Slot>();
    }
}
