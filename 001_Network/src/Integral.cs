using System.Collections.Generic;

/// <summary>
/// The running average of the last few values added, e.g. ping times.
/// </summary>
public class Integral
{
	private readonly int m_Size;
	private readonly Queue<float> m_Values = new Queue<float>();
	private float m_Sum;

	public Integral(int _Size)
	{
		m_Size = _Size;
	}

	/// <summary>
	/// 0 while nothing has been added.
	/// </summary>
	public float Average {
		get { return m_Values.Count == 0 ? 0f : m_Sum / m_Values.Count; }
	}

	public void Add(float _Value)
	{
		m_Values.Enqueue(_Value);
		m_Sum += _Value;
		if (m_Values.Count > m_Size)
			m_Sum -= m_Values.Dequeue();
	}

	public void Clear()
	{
		m_Values.Clear();
		m_Sum = 0f;
	}
}
