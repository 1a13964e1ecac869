/*
 * The colour whizzbang's splinter: thrown in an arc from the tapped chip onto a chip of its colour.
 */
public class ThrowSimulationWhizzbang : ThrowSimulation
{
}
