/*
 * A start-level booster that drops its power-ups (the lightning: line bombs) onto the field.
 */
public class SUBoosterLightning : SUBoosterBase
{
}
