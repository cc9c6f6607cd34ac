/*
 * Declares an integer priority that implementers expose through a getter and a setter.
 */
using UnityEngine;

public interface IPriority  
{
    int GetPriority();
    void SetPriority(int priority);

}
