using System;

/// <summary>
/// A float kept masked in memory (its bits, through a SecuredInt). A struct: default reads 0f.
/// Saved as {"Value": n}.
/// </summary>
public struct SecuredFloat
{
	#region Variables

	private SecuredInt _bits;

	#endregion

	#region Properties

	public float Value
	{
		get
		{
			return BitConverter.Int32BitsToSingle(_bits.Value);
		}
		set
		{
			_bits.Value = BitConverter.SingleToInt32Bits(value);
		}
	}

	#endregion

	#region Methods

	public static implicit operator SecuredFloat(float value)
	{
		SecuredFloat secured = new SecuredFloat();
		secured.Value = value;
		return secured;
	}

	public static implicit operator float(SecuredFloat secured)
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
