/*
 * The namespace Engine.UI: the collection chest files import it; nothing of it is used yet.
 */
namespace Engine.UI
{
}
