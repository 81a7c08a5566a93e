// Stand-in for the spline library's BranchingSpline (the library is not on these machines): splines
// joined where one ends and others start. Advancing past an end goes on along one of the splines that
// start there (moving back, that end there), the controller choosing; with none, it stops at the end.
using System.Collections.Generic;
using UnityEngine;

public delegate BranchingSplinePath BranchingController(BranchingSplineParameter currentParameter, List<BranchingSplinePath> possiblePaths);

public class BranchingSpline : MonoBehaviour
{
	public Spline[] splines;

	// Moves the parameter distance world units along (back, when negative).
	public void Advance(BranchingSplineParameter bParam, float distance, BranchingController controller)
	{
		Spline spline = Current(bParam);
		bParam.parameter += distance / spline.Length;
		while (bParam.parameter > 1 || bParam.parameter < 0)
		{
			bool forward = bParam.parameter > 1;
			Vector3 junction = spline.GetPositionOnSpline(forward ? 1 : 0);
			List<BranchingSplinePath> paths = new List<BranchingSplinePath>();
			foreach (Spline s in splines)
			{
				if (s != spline && s.GetPositionOnSpline(forward ? 0 : 1) == junction)
				{
					paths.Add(new BranchingSplinePath(s));
				}
			}
			if (paths.Count == 0)
			{
				bParam.parameter = Mathf.Clamp01(bParam.parameter);
				return;
			}
			float rest = (bParam.parameter - (forward ? 1 : 0)) * spline.Length;
			spline = controller(bParam, paths).spline;
			bParam.spline = spline;
			bParam.parameter = (forward ? 0 : 1) + rest / spline.Length;
		}
	}

	public Vector3 GetPosition(BranchingSplineParameter bParam)
	{
		return Current(bParam).GetPositionOnSpline(bParam.parameter);
	}

	Spline Current(BranchingSplineParameter bParam)
	{
		if (bParam.spline == null)
		{
			bParam.spline = splines[0];
		}
		return bParam.spline;
	}
}
