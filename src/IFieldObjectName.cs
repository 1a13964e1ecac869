/*
 * A field object's name, by which scores, goals and target selectors know it.
 */
public interface IFieldObjectName
{
    string ObjectName { get; }
}
