/*
 * A start-level booster that drops its power-ups (the bombs) onto the field.
 */
public class SUBoosterBombs : SUBoosterBase
{
}
