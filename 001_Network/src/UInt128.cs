using System;

/// <summary>
/// A 128-bit unsigned key (the MD5 hash of a cached resource), kept as two 64-bit halves.
/// ResourceManager builds it from the 16 hash bytes, stores the halves in its index file and
/// names persistent cache files by its decimal form. Declared in the global namespace, so it is
/// the UInt128 the game's files bind to (System.UInt128 has no byte[] constructor and no
/// Low/High halves).
/// </summary>
[Serializable]
public struct UInt128 : IEquatable<UInt128>, IComparable<UInt128>
{
	#region Fields

	private ulong m_Low;
	private ulong m_High;

	#endregion

	#region Construction

	/// <summary>Makes the value from its low and high 64-bit halves.</summary>
	public UInt128(ulong _Low, ulong _High)
	{
		m_Low = _Low;
		m_High = _High;
	}

	/// <summary>
	/// Makes the value from up to 16 bytes, little-endian: bytes 0-7 are the low half, 8-15 the
	/// high half. Missing bytes count as zero; a null array gives zero.
	/// </summary>
	public UInt128(byte[] _Bytes)
	{
		m_Low = 0;
		m_High = 0;
		if (_Bytes == null)
			return;
		int count = Math.Min(_Bytes.Length, 16);
		for (int i = 0; i < count; i++)
		{
			if (i < 8)
				m_Low |= (ulong)_Bytes[i] << (8 * i);
			else
				m_High |= (ulong)_Bytes[i] << (8 * (i - 8));
		}
	}

	#endregion

	#region Properties

	/// <summary>The low 64 bits.</summary>
	public ulong Low { get { return m_Low; } }

	/// <summary>The high 64 bits.</summary>
	public ulong High { get { return m_High; } }

	/// <summary>The 16 bytes, little-endian (the inverse of the byte[] constructor).</summary>
	public byte[] GetBytes()
	{
		byte[] result = new byte[16];
		for (int i = 0; i < 8; i++)
		{
			result[i] = (byte)(m_Low >> (8 * i));
			result[i + 8] = (byte)(m_High >> (8 * i));
		}
		return result;
	}

	#endregion

	#region Text

	/// <summary>The decimal form (the name of a persistent cache file).</summary>
	public override string ToString()
	{
		return new System.UInt128(m_High, m_Low).ToString();
	}

	/// <summary>Reads the decimal form; throws FormatException/OverflowException on bad text.</summary>
	public static UInt128 Parse(string _Text)
	{
		if (_Text == null)
			throw new ArgumentNullException("_Text");
		System.UInt128 value = System.UInt128.Parse(_Text.Trim(), System.Globalization.NumberStyles.None, System.Globalization.CultureInfo.InvariantCulture);
		return new UInt128((ulong)(value & ulong.MaxValue), (ulong)(value >> 64));
	}

	/// <summary>Reads the decimal form; false on bad text.</summary>
	public static bool TryParse(string _Text, out UInt128 _Value)
	{
		try
		{
			_Value = Parse(_Text);
			return true;
		}
		catch (Exception)
		{
			_Value = new UInt128();
			return false;
		}
	}

	#endregion

	#region Comparison

	public bool Equals(UInt128 _Other)
	{
		return m_Low == _Other.m_Low && m_High == _Other.m_High;
	}

	public override bool Equals(object _Other)
	{
		return _Other is UInt128 && Equals((UInt128)_Other);
	}

	public override int GetHashCode()
	{
		return (m_Low ^ (m_High * 397)).GetHashCode();
	}

	public int CompareTo(UInt128 _Other)
	{
		if (m_High != _Other.m_High)
			return m_High < _Other.m_High ? -1 : 1;
		if (m_Low != _Other.m_Low)
			return m_Low < _Other.m_Low ? -1 : 1;
		return 0;
	}

	public static bool operator ==(UInt128 _A, UInt128 _B) { return _A.Equals(_B); }
	public static bool operator !=(UInt128 _A, UInt128 _B) { return !_A.Equals(_B); }

	#endregion
}
