/// <summary>
/// Three progress states a node can hold: available, current or completed.
/// </summary>
public enum NodeState
{
    Available,
    Current,
    Completed
}
