/*
 * Declares a collectable bonus that reports a value and type, and can be collected and restored.
 */
using UnityEngine;


public interface ICollectableBonus
{
    float GetCollectableValue();
    int GetCollectableType();
    void Collect();
    void Restore();
  
}
