/*
 * Declares a single query reporting whether an implementing object has been initialized.
 */
using UnityEngine;

public interface IExtendBehaviour
{
    bool IsInitialized();
}
