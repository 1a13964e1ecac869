/*
 * A start-level booster that drops its power-ups (the ladybirds) onto the field.
 */
public class SUBoosterLadybird : SUBoosterBase
{
}
