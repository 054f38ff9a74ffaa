/*
 * Three outcomes a behaviour tree node can report: SUCCESS, FAILURE, RUNNING.
 */
using UnityEngine;

namespace Common.BehaviourTrees
{
    public enum Status
    {
        SUCCESS, FAILURE, RUNNING
    }
}
