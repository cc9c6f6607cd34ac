/*
 * Declares a single boolean query that reports an implementer's progress condition.
 */
using UnityEngine;

public interface IProgressCondition
{
    bool GetProgressCondition();
}
