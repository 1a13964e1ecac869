/*
 * Persisted state of one task, serialized to JSON by TasksAssistant.
 */
using UnityEngine;

public class TaskSaveData
{
    public int Id { get; set; }
    public int State { get; set; }
}
