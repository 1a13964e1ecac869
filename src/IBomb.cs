using UnityEngine;

using Random = UnityEngine.Random;
using Berry.Utils;
using MEC;

/// <summary>
/// Родительский класс бомб, таких как: пули, земляника, репчатый лук
/// </summary>
public abstract class IBomb : AChipBase
{
}

/// <summary>
/// Родительский класс бомб, таких как: шоколадные бомбы, пульки, бомба леденца
/// </summary>
public abstract class IRealBomb : IBomb
{
    // Время перед началом относительного гравитационного сдвига
    public float PauseGravityDelay;
}

/// <summary>
/// Родительский класс бомб, таких как: пёстрые и куриные, медовые
/// </summary>
public abstract class IBird : IBomb
{
}
