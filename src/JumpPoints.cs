/*
 * Holds the level's jump and move key points and the Bezier curves linking them, and picks random
 * routes between points. After instance setup, screen-clamped points are pulled inside the visible
 * width. Each curve is then matched by its end key frames to the nearest points, its ends are
 * snapped onto them, and the links are stored in two symmetric index-by-index tables.
 * Out-of-screen points are gathered into lists for spawn choices. The Get methods read these
 * tables together with each point's blockedCount, which ClearPoints and OnDisable reset to zero.
 */
using UnityEngine;
using System.Collections.Generic;

public class JumpPoints : Singleton<JumpPoints>
{
	public bool useNeghbors = true;
	[SerializeField]
	private JumpKeyPoint[] jumpPoints;
	[SerializeField]
	private JumpKeyPoint[] movePoints;
	[SerializeField]
	private BezierCurve[] curves;
	[SerializeField]
	private BezierCurve[] moveCurves;

	/// <summary>
	/// Indexed [from][to] by point index; both orders hold the same curve, and a pair with no curve
	/// stays null.
	/// </summary>
	private BezierCurve[][] jumpCurveRelate;
	private BezierCurve[][] moveCurveRelate;

	public enum AllowedDirection
	{
		ANY,
		LEFT_ONLY,
		RIGHT_ONLY
	}

	List<JumpKeyPoint> outOfScreenJumpKeys = new List<JumpKeyPoint>();
	List<JumpKeyPoint> outOfScreenMoveKeys = new List<JumpKeyPoint>();

	public override void AfterInitInstance()
	{
		// The plane position under the screen's top-right corner gives the visible half-width. Its
		// x is widened by 1.4, and points are clamped to the symmetric range from minus to plus
		// that width.
		Vector3 screenSize = Singleton<TapController>.Instance.GetTappedPlanePos(new Vector3(Screen.width, Screen.height, 0));
		screenSize.x += 1.4f;
		Debug.Log("screenSize="+screenSize);

		// Clamping runs before curve matching, so curves snap to the clamped positions rather than
		// the authored ones.
		foreach (JumpKeyPoint movePoint in movePoints)
		{
			if(movePoint.isScreenClamped)
			{
				Vector3 pos = movePoint.transform.position;
				pos.x = Mathf.Clamp(pos.x, -screenSize.x, screenSize.x);
				movePoint.transform.position = pos;
			}
		}

		foreach (JumpKeyPoint jumpPoint in jumpPoints)
		{
			if(jumpPoint.isScreenClamped)
			{
				Vector3 pos = jumpPoint.transform.position;
				pos.x = Mathf.Clamp(pos.x, -screenSize.x, screenSize.x);
				jumpPoint.transform.position = pos;
			}
		}

		int n = jumpPoints.Length;
		jumpCurveRelate = new BezierCurve[n][];
		for (int i = 0; i < jumpCurveRelate.Length; i++)
		{
			jumpCurveRelate[i] = new BezierCurve[n];
		}

		foreach (BezierCurve curve in curves)
		{
			// Finds the point nearest the curve's first key frame by squared distance;
			// int.MaxValue serves as a large starting distance.
			Vector3 point = curve.GetKeyFrameInScreenCoord(0);
			float distance = int.MaxValue;
			Vector2 index = new Vector2();
			for (int i = 0; i < jumpPoints.Length; i++)
			{
				float newDist = (jumpPoints[i].transform.position - point).sqrMagnitude;
				if (newDist < distance)
				{
					distance = newDist;
					index.x = i;
				}
			}

			point = curve.GetKeyFrameInScreenCoord(curve.points.Length-1);
			distance = int.MaxValue;
			for (int i = 0; i < jumpPoints.Length; i++)
			{
				float newDist = (jumpPoints[i].transform.position - point).sqrMagnitude;
				if (newDist < distance)
				{
					distance = newDist;
					index.y = i;
				}
			}

			// If both ends pick the same point, the curve lands on the diagonal, which
			// GetChainedRndJumpCurveID never offers as a candidate. A later curve linking the same
			// pair replaces an earlier one.
			jumpCurveRelate[(int)index.x][(int)index.y] = curve;
			jumpCurveRelate[(int)index.y][(int)index.x] = curve;

			// Moves the curve's end key frames onto the matched points' positions.
			curve.SetKeyFrameFromScreenCoord(0, jumpPoints[(int)index.x].transform.position);
			curve.SetKeyFrameFromScreenCoord(curve.points.Length - 1, jumpPoints[(int)index.y].transform.position);
		}

		// Collected once here, so later changes to IsOutOfScreen do not update these lists.
		foreach (JumpKeyPoint point in jumpPoints)
		{
			if(point.IsOutOfScreen)
				outOfScreenJumpKeys.Add(point);
		}

		n = movePoints.Length;
		moveCurveRelate = new BezierCurve[n][];
		for (int i = 0; i < moveCurveRelate.Length; i++)
		{
			moveCurveRelate[i] = new BezierCurve[n];
		}
		
		// Same matching as for jump curves, against movePoints and moveCurveRelate.
		foreach (BezierCurve curve in moveCurves)
		{
			Vector3 point = curve.GetKeyFrameInScreenCoord(0);
			float distance = int.MaxValue;
			Vector2 index = new Vector2();
			for (int i = 0; i < movePoints.Length; i++)
			{
				float newDist = (movePoints[i].transform.position - point).sqrMagnitude;
				if (newDist < distance)
				{
					distance = newDist;
					index.x = i;
				}
			}

			point = curve.GetKeyFrameInScreenCoord(curve.points.Length-1);
			distance = int.MaxValue;
			for (int i = 0; i < movePoints.Length; i++)
			{
				float newDist = (movePoints[i].transform.position - point).sqrMagnitude;
				if (newDist < distance)
				{
					distance = newDist;
					index.y = i;
				}
			}

			moveCurveRelate[(int)index.x][(int)index.y] = curve;
			moveCurveRelate[(int)index.y][(int)index.x] = curve;
			
			curve.SetKeyFrameFromScreenCoord(0, movePoints[(int)index.x].transform.position);
			curve.SetKeyFrameFromScreenCoord(curve.points.Length - 1, movePoints[(int)index.y].transform.position);
		}

		foreach (JumpKeyPoint point in movePoints)
		{
			if(point.IsOutOfScreen)
				outOfScreenMoveKeys.Add(point);
		}
	}

	void Awake()
	{
		InitInstance();
	}

	void OnDisable()
	{
		foreach (JumpKeyPoint jumpPoint in jumpPoints)
		{
			jumpPoint.blockedCount = 0;
		}

		foreach (JumpKeyPoint movePoint in movePoints)
		{
			movePoint.blockedCount = 0;
		}
	}

	/// <summary>
	/// Lists every unblocked point j other than i that shares a curve with i, adding both (i, j)
	/// and (j, i), and returns one of them at random; with no candidate it returns (i, i). For
	/// example, with point 2 at x 1 linked to point 5 at x -1 and LEFT_ONLY, the list is (2,5) and
	/// (5,2).
	/// </summary>
	public Vector2 GetChainedRndJumpCurveID(int i, int prev_j, AllowedDirection allowedDirection)
	{
		List<Vector2> curves = new List<Vector2>(5);

		switch (allowedDirection)
		{
			case AllowedDirection.ANY:
				for (int j = 0; j < jumpCurveRelate.Length; j++)
				{
					if (i == j)
						continue;

					JumpKeyPoint point = jumpPoints[j];
					if (point.blockedCount > 0)
						continue;

					if (jumpCurveRelate[i][j] != null)
					{
						curves.Add(new Vector2(i, j));
					}
					if (jumpCurveRelate[j][i] != null)
					{
						curves.Add(new Vector2(j, i));
					}
				}	
				break;
			case AllowedDirection.LEFT_ONLY:
				JumpKeyPoint curentPoint = jumpPoints[i];
				for (int j = 0; j < jumpCurveRelate.Length; j++)
				{
					if (i == j)
						continue;

					JumpKeyPoint point = jumpPoints[j];
					if (point.blockedCount > 0)
						continue;

					if (jumpCurveRelate[i][j] != null)
					{
						// Equal x counts as left here and as right in RIGHT_ONLY.
						if (curentPoint.transform.position.x >= point.transform.position.x)
						{
							curves.Add(new Vector2(i, j));
						}
					}
					if (jumpCurveRelate[j][i] != null)
					{
						if (curentPoint.transform.position.x >= point.transform.position.x)
						{
							curves.Add(new Vector2(j, i));
						}
					}
				}	
				break;
			case AllowedDirection.RIGHT_ONLY:
				JumpKeyPoint currentPointB = jumpPoints[i];
				for (int j = 0; j < jumpCurveRelate.Length; j++)
				{
					if (i == j)
						continue;

					JumpKeyPoint point = jumpPoints[j];
					if (point.blockedCount > 0)
						continue;

					if (jumpCurveRelate[i][j] != null)
					{
						if (currentPointB.transform.position.x <= point.transform.position.x)
						{
							curves.Add(new Vector2(i, j));
						}
					}
					if (jumpCurveRelate[j][i] != null)
					{
						if (currentPointB.transform.position.x <= point.transform.position.x)
						{
							curves.Add(new Vector2(j, i));
						}
					}
				}	
				break;
			default:
				break;
		}

		// Random.Range with int bounds excludes the upper bound, so any entry can be chosen.
		if (curves.Count > 0)
			return curves[UnityEngine.Random.Range(0, curves.Count)];
		else
			return new Vector2(i, i);
	}
	
	/// <summary>
	/// Same selection as the ANY case of GetChainedRndJumpCurveID, over move points.
	/// </summary>
	public Vector2 GetChainedRndMoveCurveID(int i, int prev_j, AllowedDirection allowedDirection)
	{
		List<Vector2> curves = new List<Vector2>(5);
		for (int j = 0; j < moveCurveRelate.Length; j++)
		{
			if (i == j)
				continue;

			JumpKeyPoint point = movePoints[j];
			if(point.blockedCount > 0)
				continue;

			if (moveCurveRelate[i][j] != null)
			{
				curves.Add(new Vector2(i, j));
			}
			if (moveCurveRelate[j][i] != null)
			{
				curves.Add(new Vector2(j, i));
			}
		}	
		
		if (curves.Count > 0)
			return curves[UnityEngine.Random.Range(0, curves.Count)];
		else
			return new Vector2(i, i);
	}

	public void ClearPoints()
	{
		foreach (JumpKeyPoint jumpPoint in jumpPoints)
		{
			jumpPoint.blockedCount = 0;
		}
		
		foreach (JumpKeyPoint movePoint in movePoints)
		{
			movePoint.blockedCount = 0;
		}
	}

	/// <summary>
	/// Starts at a random index and walks forward with wrap-around to the first point that is
	/// unblocked and out of screen. If none qualifies, the counter stops the walk after one full
	/// lap, and the returned index then need not meet the test.
	/// </summary>
	public int GetRndCloseJumpPoint()
	{
		int i = UnityEngine.Random.Range(0, jumpPoints.Length);
		int j = 0;
		while (jumpPoints[i].blockedCount > 0 || !jumpPoints[i].IsOutOfScreen)
		{
			if (++i >= jumpPoints.Length)
				i = 0;
			if (++j > jumpPoints.Length)
			{
				break;
			}
		}
		return i;
	}

	public int GetRndCloseMovePoint()
	{
		int i = UnityEngine.Random.Range(0, movePoints.Length);
		int j = 0;
		while (movePoints[i].blockedCount > 0 || !movePoints[i].IsOutOfScreen)
		{
			if (++i >= movePoints.Length)
				i = 0;
			if (++j > movePoints.Length)
			{
				break;
			}
		}
		return i;
	}

	public JumpKeyPoint GetjumpPoint(int i)
	{
		return jumpPoints[i];
	}
	
	public JumpKeyPoint GetmovePoint(int i)
	{
		return movePoints[i];
	}

	public BezierCurve GetJumpCurve(Vector2 index)
	{
		return jumpCurveRelate[(int)index.x][(int)index.y];
	}
	
	public BezierCurve GetMoveCurve(Vector2 index)
	{
		return moveCurveRelate[(int)index.x][(int)index.y];
	}

	/// <summary>
	/// Returns a random out-of-screen key; if the draw hits the given point, it steps to the next
	/// one, wrapping to 0. A point not in the list gives index -1 and is never matched. With one
	/// entry, the given point itself comes back, and an empty list leaves no valid index.
	/// </summary>
	public JumpKeyPoint GetRndOtherOutOfScreenJumpKey(JumpKeyPoint point)
	{
		int j = outOfScreenJumpKeys.FindIndex(0, (x) => x == point);
		int i = UnityEngine.Random.Range(0, outOfScreenJumpKeys.Count);
		if (i == j)
		{
			if (++i >= outOfScreenJumpKeys.Count)
				i = 0;
		}
		return outOfScreenJumpKeys[i];
	}

	public JumpKeyPoint GetRndOtherOutOfScreenMoveKey(JumpKeyPoint point)
	{
		int j = outOfScreenMoveKeys.FindIndex(0, (x) => x == point);
		int i = UnityEngine.Random.Range(0, outOfScreenMoveKeys.Count);
		if (i == j)
		{
			if (++i >= outOfScreenMoveKeys.Count)
				i = 0;
		}
		return outOfScreenMoveKeys[i];
	}
	
	/// <summary>
	/// Linear search by reference; returns -1 when the point is not in jumpPoints.
	/// </summary>
	public int GetJumpPointIndex(JumpKeyPoint point)
	{
		for (int i = 0; i < jumpPoints.Length; i++)
		{
			if (jumpPoints[i] == point)
			{
				return i;
			}
		}
		return -1;
	}

	public int GetMovePointIndex(JumpKeyPoint point)
	{
		for (int i = 0; i < movePoints.Length; i++)
		{
			if (movePoints[i] == point)
			{
				return i;
			}
		}
		return -1;
	}
}
