/*
 * The volcano's fireball: thrown in an arc from where it appears onto its target slot.
 */
public class ThrowSimulationVolcanoFireballs : ThrowSimulation
{
}
