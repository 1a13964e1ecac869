/*
 * The field of the level being played: made from LevelProfile.main when the level starts (its
 * slots under Slot.folder, their gravity, the generators on each column's top slot and the first
 * chips, with no line ready-made), and the chips that come in.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class FieldAssistant : MonoBehaviour
{
    public static FieldAssistant main;

    /// <summary>
    /// True while the field is being made.
    /// </summary>
    public bool FieldCreation;
    public Field field;

    void Awake()
    {
        main = this;
        ClearField();
    }

    /// <summary>
    /// Starts LevelProfile.main: the level's new field is built, the session begins and the
    /// field page opens on it, where the start-level boosters picked fly.
    /// </summary>
    public void StartLevel()
    {
        CreateField();
        SessionAssistant.main.StartSession();
        UIAssistant.main.ShowPage("Field");
        SUBoosterList.Show();
    }

    void CreateField()
    {
        ClearField();
        FieldCreation = true;
        LevelProfile level = LevelProfile.main;
        field = new Field(level);
        Slot.folder = new GameObject("Slots").transform;
        Slot.folder.SetParent(transform, false);
        for (int y = level.height - 1; y >= 0; y--)
            for (int x = 0; x < level.width; x++)
                if (LayoutAt(level, x, y) != '.')
                {
                    Slot slot = new GameObject("Slot_" + x + "_" + y).AddComponent<Slot>();
                    slot.coord = new int2(x, y);
                    slot.transform.SetParent(Slot.folder, false);
                    slot.transform.localPosition = new Vector3(x, y, 0f);
                    slot.gameObject.AddComponent<SlotGravity>();
                    Slot.all[slot.coord] = slot;
                }
        foreach (Slot slot in Slot.all.Values)
            if (!slot[Side.Top])
                slot.gameObject.AddComponent<SlotGenerator>();
        foreach (Slot slot in Slot.all.Values.OrderBy(s => s.coord.y).ThenBy(s => s.coord.x))
        {
            char cell = LayoutAt(level, slot.coord.x, slot.coord.y);
            int colorIdx = cell >= '1' && cell <= '9' ? cell - '1' : FreeColor(slot);
            GetNewSimpleChip(slot.coord, slot.transform.position, colorIdx);
        }
        CreateFieldObjects(level);
        AddLevelPowerups(level);
        foreach (string[] jam in level.jams.Select(x => x.Split(new[] { ' ' }, 3)))
            Jam.JamIt(Slot.GetSlot(new int2(int.Parse(jam[0]), int.Parse(jam[1]))), jam[2]);
        SlotGravity.Reshading();
        FieldCreation = false;
    }

    static char LayoutAt(LevelProfile level, int x, int y)
    {
        int row = level.height - 1 - y;
        if (row >= level.layout.Length || x >= level.layout[row].Length)
            return '0';
        return level.layout[row][x];
    }

    /// <summary>
    /// A colour drawn for a new chip of the field that makes no line with the two below or the two
    /// to its left.
    /// </summary>
    int FreeColor(Slot slot)
    {
        List<int> banned = new List<int>();
        foreach (Side side in new[] { Side.Left, Side.Bottom })
        {
            Slot first = slot[side];
            Slot second = first ? first[side] : null;
            if (first && second && first.chip && second.chip && first.chip.id == second.chip.id)
                banned.Add(first.chip.id);
        }
        for (int attempt = 0; attempt < 100; attempt++)
        {
            int colorIdx = field.GetRandomSimpleChipColorId() - 1;
            if (!banned.Contains(colorIdx))
                return colorIdx;
        }
        return field.colorItems.Select(x => x.colorId - 1).First(x => !banned.Contains(x));
    }

    /// <summary>
    /// Takes the field away: its slots and chips.
    /// </summary>
    public void ClearField()
    {
        if (Slot.folder)
        {
            Slot.folder.gameObject.SetActive(false);
            Destroy(Slot.folder.gameObject);
        }
        Slot.all.Clear();
        Chip.busyList.Clear();
    }

    /// <summary>
    /// A simple chip of that colour (a random one for -1) put into the slot at coord, starting
    /// from position.
    /// </summary>
    public Chip GetNewSimpleChip(int2 coord, Vector3 position, int colorIdx = -1)
    {
        if (colorIdx < 0)
            colorIdx = field.GetRandomSimpleChipColorId() - 1;
        Chip chip = GetNOTSimpleChip("SimpleChip", null, 1, coord, position, colorIdx);
        chip.name = "SimpleChip" + Chip.chipTypes[colorIdx];
        return chip;
    }

    /// <summary>
    /// A chip of that kind (a prefab of ContentAssistant), level and colour put into the slot at
    /// coord, starting from position; its chip type is the one its logic declares.
    /// </summary>
    public Chip GetNOTSimpleChip(string type, string secondName, int level, int2 coord, Vector3 position, int colorIdx)
    {
        GameObject item = ContentAssistant.main.GetItem(type + secondName);
        Chip chip = item.GetComponent<Chip>();
        chip.id = colorIdx;
        chip.chipType = chip.logic.ChipType;
        chip.logic.Level = level;
        Slot.GetSlot(coord).chip = chip;
        chip.transform.position = position;
        chip.logic.Initialize();
        return chip;
    }

    public Chip GetSugarChip(int2 coord, Vector3 position)
    {
        return GetNOTSimpleChip("SugarChip", null, 1, coord, position, -1);
    }

    /// <summary>
    /// Puts the level's objects and teleports on the field being made. A block that holds no chip
    /// takes its slot's chip away; a teleport's exit generates no chips.
    /// </summary>
    void CreateFieldObjects(LevelProfile level)
    {
        foreach (LevelProfile.SlotObjectInfo info in level.objects)
        {
            Slot slot = Slot.GetSlot(new int2(info.x, info.y));
            FieldObject obj = ContentAssistant.main.GetItem<FieldObject>(info.type);
            obj.transform.SetParent(slot.transform, false);
            obj.Level = info.level;
            obj.Initialize();
            if (obj is IBlock && !((IBlock)obj).CanItContainChip && slot.chip)
                slot.chip.HideChip(true);
            slot.OccupyByObject(obj, true);
        }
        foreach (LevelProfile.TeleportInfo info in level.teleports)
        {
            Slot slot = Slot.GetSlot(new int2(info.x, info.y));
            SlotTeleport teleport = slot.gameObject.AddComponent<SlotTeleport>();
            teleport.targets_postions = info.targets;
            teleport.slot = slot;
            slot.slotTeleport = teleport;
            foreach (int2 coord in info.targets)
                if (Slot.GetSlot(coord) && Slot.GetSlot(coord).GetComponent<SlotGenerator>())
                {
                    Destroy(Slot.GetSlot(coord).GetComponent<SlotGenerator>());
                    Slot.GetSlot(coord).generator = false;
                }
            teleport.Initialize();
        }
    }

    /// <summary>
    /// A power-up of that kind (and colour, -1 for any) flies from position into a slot that holds
    /// a simple chip (the target, or one drawn at random), which it replaces.
    /// </summary>
    public Chip AddPowerupFromPosition(string powerup, Vector3 position, Slot target = null, int colorIdx = -1)
    {
        List<Slot> free = Slot.all.Values.Where(x => x.chip && x.chip.chipType == "SimpleChip" && x.chip.FreeForCatch && !x.block).ToList();
        if (!target)
            target = free[Random.Range(0, free.Count)];
        if (colorIdx < 0)
            colorIdx = field.GetRandomSimpleChipColorId() - 1;
        target.chip.HideChip(true);
        Chip chip = GetNewBomb(target.coord, powerup, position, colorIdx);
        chip.name = powerup;
        return chip;
    }

    public Chip AddFreeBirdFromPosition(Vector3 position, int colorIdx = -1)
    {
        return AddPowerupFromPosition("Ladybird", position, null, colorIdx);
    }

    /// <summary>
    /// A hit on the jelly of the slot at coord.
    /// </summary>
    public void JellyCrush(int2 coord)
    {
        Slot slot = Slot.GetSlot(coord);
        if (slot && slot.jelly)
            slot.jelly.Hit(false);
    }

    /// <summary>
    /// A hit on the block of the slot at coord, scored as byWho's.
    /// </summary>
    public void BlockCrush(int2 coord, bool radius, DestroyByWho byWho, bool force = false)
    {
        Slot slot = Slot.GetSlot(coord);
        if (!slot || !slot.block)
            return;
        slot.block.SetScoreForShow(byWho);
        slot.block.Hit(force);
    }

    /// <summary>
    /// A hit on the jelly of the slot at coord and, with crushBlock, on its block.
    /// </summary>
    public void CrushBlockAndJelly(int2 coord, bool crushBlock, DestroyByWho byWho, bool force = false)
    {
        JellyCrush(coord);
        if (crushBlock)
            BlockCrush(coord, false, byWho, force);
    }

    /// <summary>
    /// The special chip of that kind put in the slot at coord in place of its chip, in the chip's
    /// colour (a random one when it has none).
    /// </summary>
    public Chip AddPowerup(int2 coord, string type)
    {
        Slot slot = Slot.GetSlot(coord);
        if (!slot || slot.block)
            return null;
        int colorIdx = slot.chip && slot.chip.IsColored() ? slot.chip.id : field.GetRandomSimpleChipColorId() - 1;
        return AddColorPowerup(coord, type, colorIdx);
    }

    /// <summary>
    /// The chip of that kind and colour put in the slot at coord; the chip it replaces goes
    /// without being counted.
    /// </summary>
    public Chip AddColorPowerup(int2 coord, string type, int colorIdx)
    {
        Slot slot = Slot.GetSlot(coord);
        if (slot.chip)
            slot.chip.HideChip(true);
        return GetNewBomb(coord, type, slot.transform.position, colorIdx);
    }

    /// <summary>
    /// A new chip of that kind put into the slot at coord, starting from position: of that colour
    /// when the kind has coloured prefabs ("Paint" + "Red"), else colourless.
    /// </summary>
    public Chip GetNewBomb(int2 coord, string type, Vector3 position, int colorIdx)
    {
        bool colored = colorIdx >= 0 && ContentAssistant.main.cItems.Exists(x => x.name == type + Chip.chipTypes[colorIdx]);
        Chip chip = GetNOTSimpleChip(type, colored ? Chip.chipTypes[colorIdx] : null, 1, coord, position, colored ? colorIdx : -1);
        SessionAssistant.main.EventCounter();
        return chip;
    }

    /// <summary>
    /// Puts the level's special chips (LevelProfile.powerups: "x y kind") in their slots, and marks
    /// the bottom slots where sugar drops leave.
    /// </summary>
    void AddLevelPowerups(LevelProfile level)
    {
        foreach (string[] powerup in level.powerups.Select(x => x.Split(' ')))
            AddPowerup(new int2(int.Parse(powerup[0]), int.Parse(powerup[1])), powerup[2]);
        foreach (Slot slot in Slot.all.Values)
            slot.sugarDropSlot = !slot[slot.slotGravity.gravityDirection];
    }

    /// <summary>
    /// A hit jolts the field's view for a frame.
    /// </summary>
    public void ShakeField()
    {
        StartCoroutine(Shaking(SessionAssistant.main.FieldCamera.transform));
    }

    System.Collections.IEnumerator Shaking(Transform view)
    {
        view.position -= Vector3.up * 0.1f;
        yield return null;
        view.position += Vector3.up * 0.1f;
    }

    /// <summary>
    /// The level's field is built and shown.
    /// </summary>
    public bool FieldAppeared
    {
        get { return Slot.folder && Slot.folder.gameObject.activeSelf; }
    }
}
