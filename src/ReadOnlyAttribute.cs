using UnityEngine;

/// <summary>
/// Marks a field the inspector shows without letting it be edited; the values are written by the
/// scripts at run time.
/// </summary>
public class ReadOnlyAttribute : PropertyAttribute
{
}
