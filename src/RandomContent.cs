/*
 * Holds Inspector-configured lists of tip, mini-game, stretching and exercise objects, number
 * lists per exercise category, an event order and three rating counters; its Start is empty, so
 * the component does nothing at runtime by itself.
 */
using UnityEngine;
using System.Collections.Generic;

public class RandomContent : MonoBehaviour {

	public int firstChoice;
	public List<char> choiceOrder;

	public List<GameObject> tips;
	public List<GameObject> miniGames;
	public List<GameObject> stretching;
	public List<GameObject> Exercises;

	public List<int> warmUps;
	public List<int> exerciseNumberInsideIndividual;
	public List<int> exerciseNumberInsideDual;
	public List<int> exerciseNumberOutsideIndividual;
	public List<int> exerciseNumberOutsideDual;
	public List<int> strechings;
	public List<int> tipNums;
	public List<int> miniGameNums;

	public ExerciseImageSet_scrObj exercisesImageSet;

	public List<GameObject> eventOrder;


	public int numExcelent;
	public int numGood;
	public int numTired;


	void Start ()
	{
		
	}
}
