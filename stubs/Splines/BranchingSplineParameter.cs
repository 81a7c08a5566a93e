// Stand-in for the spline library's BranchingSplineParameter (the library is not on these machines): a
// place on a BranchingSpline, the spline ridden (its first spline until set) and the parameter on it.
public class BranchingSplineParameter
{
	public Spline spline;
	public float parameter;
}
