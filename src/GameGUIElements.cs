/*
 * The namespace Game.GUIElements: the collection chest files import it; nothing of it is used yet.
 */
namespace Game.GUIElements
{
}
