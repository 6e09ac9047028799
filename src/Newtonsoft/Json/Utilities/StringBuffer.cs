/*
 * A growable char buffer: Append writes at Position and grows when full, ToString copies out the
 * written prefix, and Clear drops back to the shared empty array.
 */
namespace Newtonsoft.Json.Utilities
{
	using System;

	internal class StringBuffer
	{
		private static readonly char[] EmptyBuffer = new char[0];
		private char[] _buffer;
		private int _position;
		public StringBuffer()
		{
			this._buffer = StringBuffer.EmptyBuffer;
		}

		public StringBuffer(int initalSize)
		{
			this._buffer = new char[initalSize];
		}

		public int Position
		{
			get
			{
				return this._position;
			}
			set
			{
				this._position = value;
			}
		}

		public void Append(char value)
		{
			if (this._position == this._buffer.Length)
			{
				this.EnsureSize(1);
			}
			this._buffer[this._position++] = value;
		}

		public void Clear()
		{
			this._buffer = StringBuffer.EmptyBuffer;
			this._position = 0;
		}

		private void EnsureSize(int appendLength)
		{
			// Capacity becomes twice the needed length: from empty, position 0 gives 2 slots; a
			// full buffer of 2 grows to 6.
			char[] newBuffer = new char[(this._position + appendLength) * 2];
			Array.Copy(this._buffer, newBuffer, this._position);
			this._buffer = newBuffer;
		}

		public override string ToString()
		{
			return this.ToString(0, this._position);
		}

		public string ToString(int start, int length)
		{
			return new string(this._buffer, start, length);
		}

		/// <summary>
		/// Returns the live array itself, so callers see later writes until the next growth or
		/// Clear.
		/// </summary>
		public char[] GetInternalBuffer()
		{
			return this._buffer;
		}
	}
}
