/// <summary>
/// A bool kept masked in memory (through a SecuredInt). A struct: default reads false. Saved as
/// {"Value": b}.
/// </summary>
public struct SecuredBool
{
	#region Variables

	private SecuredInt _bits;

	#endregion

	#region Properties

	public bool Value
	{
		get
		{
			return _bits.Value != 0;
		}
		set
		{
			_bits.Value = value ? 1 : 0;
		}
	}

	#endregion

	#region Methods

	public static implicit operator SecuredBool(bool value)
	{
		SecuredBool secured = new SecuredBool();
		secured.Value = value;
		return secured;
	}

	public static implicit operator bool(SecuredBool secured)
	{
		return secured.Value;
	}

	public override string ToString()
	{
		return Value.ToString();
	}

	#endregion
}
