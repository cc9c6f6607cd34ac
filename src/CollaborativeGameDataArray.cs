/*
 * Holds collaborative game records under a single array field, the shape that URLTest parses with
 * JsonUtility.
 */
using UnityEngine;
using System;

[System.Serializable]
public class CollaborativeGameDataArray
{
	public CollaborativeGameData[] collaborativeGames;
}
