using System;
using System.Threading;

/// <summary>
/// An int kept masked in memory, so a memory scanner cannot find the plain value. A struct: copies
/// are independent and default reads 0. Saved as {"Value": n}.
/// </summary>
public struct SecuredInt
{
	#region Variables

	private static int _nextKey = Environment.TickCount;

	// Both are 0 in a default value, which unmasks to 0.
	private int _key;
	private int _masked;

	#endregion

	#region Properties

	public int Value
	{
		get
		{
			return _masked ^ _key;
		}
		set
		{
			// A fresh key on every write, so the same value never looks the same twice.
			_key = Interlocked.Add(ref _nextKey, 0x3C6EF35F) ^ 0x5BD1E995;
			_masked = value ^ _key;
		}
	}

	#endregion

	#region Methods

	public static implicit operator SecuredInt(int value)
	{
		SecuredInt secured = new SecuredInt();
		secured.Value = value;
		return secured;
	}

	public static implicit operator int(SecuredInt secured)
	{
		return secured.Value;
	}

	public override string ToString()
	{
		return Value.ToString();
	}

	public string ToString(string format)
	{
		return Value.ToString(format);
	}

	#endregion
}
