/// <summary>
/// A string kept masked in memory: its characters are stored xor-ed with a key. A struct: default
/// reads null. Saved as {"Value": "text"}.
/// </summary>
public struct SecuredString
{
	#region Variables

	private SecuredInt _key;
	// Null for a null string. Each write makes a new array, so copies never share changes.
	private char[] _masked;

	#endregion

	#region Properties

	public string Value
	{
		get
		{
			if (_masked == null)
			{
				return null;
			}
			int key = _key.Value;
			char[] chars = new char[_masked.Length];
			for (int i = 0; i < chars.Length; i++)
			{
				chars[i] = (char)(_masked[i] ^ (char)(key + i));
			}
			return new string(chars);
		}
		set
		{
			if (value == null)
			{
				_masked = null;
				return;
			}
			_key = new System.Random().Next();
			int key = _key.Value;
			char[] chars = new char[value.Length];
			for (int i = 0; i < chars.Length; i++)
			{
				chars[i] = (char)(value[i] ^ (char)(key + i));
			}
			_masked = chars;
		}
	}

	#endregion

	#region Methods

	public static implicit operator SecuredString(string value)
	{
		SecuredString secured = new SecuredString();
		secured.Value = value;
		return secured;
	}

	public static implicit operator string(SecuredString secured)
	{
		return secured.Value;
	}

	public override string ToString()
	{
		return Value;
	}

	#endregion
}
