/*
 * The page the game returns to on the next start.
 */
public enum PagesEnum
{
    MainMenu,
    LevelList,
}
