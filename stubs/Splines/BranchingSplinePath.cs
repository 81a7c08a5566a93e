// Stand-in for the spline library's BranchingSplinePath (the library is not on these machines): a way
// on from a junction of a BranchingSpline, the spline to ride next.
public class BranchingSplinePath
{
	public Spline spline;

	public BranchingSplinePath(Spline spline)
	{
		this.spline = spline;
	}
}
