using UnityEngine;

/// <summary>
/// Implementation to rename an localization field in the editor inspector
/// </summary>
public class RenameAttribute : PropertyAttribute
{
    public string newName;
    public RenameAttribute(string newName)
    {
        // The label text is kept exactly as given.
        this.newName = newName;
    }
}
