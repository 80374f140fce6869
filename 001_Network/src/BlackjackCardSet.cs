using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Draws the cards lying still on the table as one set: each static card has a slot with its
/// position, rotation and face (atlas UV). Without art the slots are only kept.
/// </summary>
public class BlackjackCardSet
{
	#region Nested types

	/// <summary>What the set draws for one card.</summary>
	public struct CardAttribs
	{
		public Vector3 Position;
		public Quaternion Rotation;
		public Vector2 UV;
	}

	#endregion

	#region Fields

	private readonly Dictionary<int, CardAttribs> m_Attribs = new Dictionary<int, CardAttribs>();
	private BlackjackCardStore m_Store;

	#endregion

	#region Public

	public BlackjackCardSet(BlackjackCardStore _Store)
	{
		m_Store = _Store;
	}

	/// <summary>The cards the set draws.</summary>
	public int Count { get { return m_Attribs.Count; } }

	/// <summary>Sets what card _Id looks like and where it lies.</summary>
	public void SetAttribs(int _Id, Vector3 _Position, Quaternion _Rotation, Vector2 _UV)
	{
		CardAttribs attribs;
		attribs.Position = _Position;
		attribs.Rotation = _Rotation;
		attribs.UV = _UV;
		m_Attribs[_Id] = attribs;
	}

	/// <summary>What card _Id looks like; false when the set does not draw it.</summary>
	public bool TryGetAttribs(int _Id, out CardAttribs _Attribs)
	{
		return m_Attribs.TryGetValue(_Id, out _Attribs);
	}

	/// <summary>Stops drawing the card and gives it back to the store.</summary>
	public void UtilizeCard(Card _Card)
	{
		if (_Card == null)
			return;
		m_Attribs.Remove(_Card.Id);
		if (m_Store != null)
			m_Store.ReturnCard(_Card);
	}

	#endregion
}
