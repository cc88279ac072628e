/*
 * The result a behaviour tree node reports after each evaluation.
 */
namespace BehaviorTree
{
    public enum NodeState
    {
        RUNNING,
        SUCCESS,
        FAILURE
    }
}
