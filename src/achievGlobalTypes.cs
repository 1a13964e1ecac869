/*
 * Where an achievement belongs: Local ones are the common tab's; WorldPrimary and WorldSecondary
 * ones belong to one world (their requirement's map), and the world tab shows the WorldSecondary
 * ones.
 */
public enum achievGlobalTypes
{
	Local,
	WorldPrimary,
	WorldSecondary,
}
