/// <summary>
/// A board cell. A mutable struct: passed by value, compared and hashed by its two coordinates (it
/// is a dictionary key).
/// </summary>
public struct PointInt
{
	#region Variables

	public int x;
	public int y;

	#endregion

	#region Properties

	public static PointInt Zero
	{
		get
		{
			return new PointInt(0, 0);
		}
	}

	#endregion

	#region Methods

	public PointInt(int x, int y)
	{
		this.x = x;
		this.y = y;
	}

	public static bool operator ==(PointInt a, PointInt b)
	{
		return a.x == b.x && a.y == b.y;
	}

	public static bool operator !=(PointInt a, PointInt b)
	{
		return !(a == b);
	}

	public override bool Equals(object obj)
	{
		return obj is PointInt && this == (PointInt)obj;
	}

	public override int GetHashCode()
	{
		return x * 31 + y;
	}

	#endregion
}
