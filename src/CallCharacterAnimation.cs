/*
 * Spawns a copy of the character prefab under the given parent at Start and keeps the
 * Interfaz_manager component found on that copy.
 */
using UnityEngine;

public class CallCharacterAnimation : MonoBehaviour
{
    public GameObject characterPrefab;
    public Transform parentCharacterContext;
    Interfaz_manager charControllerContx;

    void Start()
    {
        charControllerContx = CreateCharacter(characterPrefab, parentCharacterContext);
    }

    void Update()
    {

    }

    Interfaz_manager CreateCharacter(GameObject original, Transform parenCharacter)
    {
        var clone = Instantiate(original);
        clone.transform.SetParent(parenCharacter);
        // Set after parenting, so zero means the parent's origin rather than the world origin.
        clone.transform.localPosition = Vector3.zero;
        clone.name = "CharacterContext";
        return clone.GetComponent<Interfaz_manager>();
    }
}
