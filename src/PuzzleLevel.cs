/*
 * Picks a puzzle-piece prefab whose edge shapes fit its neighbours, clones it and textures it for
 * a level. The AfterInitInstance override builds a lookup that groups the prefabs by their left
 * and bottom side codes. GetPuzzle then takes the group for the requested left and bottom sides
 * and filters it by the up and right sides, where 9 marks a side that is left open.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class PuzzleLevel : Singleton<PuzzleLevel> {
		
	public PuzzlePart[] puzzlePartPrefabs;
	public GameObject[] puzzleMeshes;
	public Shader puzzleShader,puzzleBlowUpShader,puzzleUncoverShader;
	public Vector2 defaultGridSize = new Vector3(3,3);
	/// <summary>
	/// Each key is a (left, bottom) pair of side codes, and its list holds every prefab with that
	/// pair, in array order.
	/// </summary>
	[SerializeField] Dictionary<Vector2,List<PuzzlePart>> leftBottPuzzleSorted = new Dictionary<Vector2, List<PuzzlePart>>();

	public override void AfterInitInstance () {
		BuildPuzzlePreSide ();
	}

	void Awake () {
		InitInstance();
	}

	void BuildPuzzlePreSide () {
		// The count check means the lookup is built once, so a repeated call adds no duplicate
		// entries.
		if (leftBottPuzzleSorted.Count == 0) {
			foreach (var puzzle in puzzlePartPrefabs) {
				List<PuzzlePart> listPuzzle;
				var key = new Vector2 (puzzle.puzzleSides.left,puzzle.puzzleSides.bottom);
				if (!leftBottPuzzleSorted.TryGetValue (key, out listPuzzle)) {
					listPuzzle = new List<PuzzlePart>();
					leftBottPuzzleSorted.Add (key, listPuzzle);
				}
				listPuzzle.Add(puzzle);
			}
		}
	}
	
	public PuzzlePart GetPuzzle (ref PuzzlePart.PuzzleSides allowedSides,int puzzleLevelID) {
		PuzzlePart puzzlePart = null;
		var leftBott = new Vector2(allowedSides.left,allowedSides.bottom);
		// The dictionary indexer throws KeyNotFoundException if no prefab has this left and bottom
		// pair.
		var listPuzzleLvL = leftBottPuzzleSorted[leftBott];

		// With both sides fixed, the first exact match in list order wins; if there is none,
		// puzzlePart stays null.
		if (allowedSides.up != 9 && allowedSides.right != 9) { // Both side Known
			foreach (var item in listPuzzleLvL) {
				if (item.puzzleSides.up == allowedSides.up && item.puzzleSides.right == allowedSides.right) {
					puzzlePart = item;
					break;
				}
			}		
		}
		else if (allowedSides.up != 9 ) { // Just Up Side Known
			foreach (var item in listPuzzleLvL) {
				if (item.puzzleSides.up == allowedSides.up && item.puzzleSides.right != (int)PuzzleSideType.Flat) {
					puzzlePart = item;
					break;
				}
			}
		} 
		else if(allowedSides.right != 9) { // Just Right Side Known
			foreach (var item in listPuzzleLvL) {
				if (item.puzzleSides.right == allowedSides.right && item.puzzleSides.up != (int)PuzzleSideType.Flat) {
					puzzlePart = item;
					break;
				}
			}
		}
		else { // No Side Known
			// This starts at a random index and scans forward with wraparound. For example, with 4
			// parts and a start of 3, it checks 3, 0, 1, 2 and 3, then logs the error and keeps
			// part 3.
			var randIndex = UnityEngine.Random.Range(0,listPuzzleLvL.Count);
			puzzlePart = listPuzzleLvL[randIndex];
			int maxTries = 0;
			while (puzzlePart.puzzleSides.up == (int)PuzzleSideType.Flat || puzzlePart.puzzleSides.right == (int)PuzzleSideType.Flat) { // Find UP-RIGHT
				if (++maxTries > listPuzzleLvL.Count) {
					Debug.LogError("Not Flat UpRight part found! Plz add it to LB_list : " + leftBott);
					break;
				}
				if (++randIndex >= listPuzzleLvL.Count) 
					randIndex = 0;

				puzzlePart = listPuzzleLvL[randIndex];
			}
		}
		
		// The prefab is cloned so that setting the texture changes only this copy, because
		// Renderer.material returns a per-renderer material.
		puzzlePart = Instantiate(puzzlePart);
		puzzlePart.GetComponent<Renderer>().material.mainTexture = GameController.Instance.GetAnimalImage(puzzleLevelID);
		return puzzlePart;
	}
}
