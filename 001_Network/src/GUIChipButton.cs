/*
 * Deactivates itself outside HD. In HD, it enlarges the button to 1.25 while its chip type is the
 * control bar's selection, and on press selects that chip and asks the local manual player to
 * start dragging it.
 */
using UnityEngine;

[AddComponentMenu("GUI/Scripts/ChipButton")]
public class GUIChipButton : MonoBehaviour
{
	[SerializeField]
	ChipType m_ChipType;

	Roulette m_Roulette;
	ChipType m_PrevActive;

	void Awake()
	{
		m_Roulette = FindObjectOfType<Roulette>();
		if (!AppConfig.IS_HD)
		{
			gameObject.SetActive(false);
		}
	}
	void Update()
	{
		// Scale is rewritten only when the selection changes.
		if (m_PrevActive != m_Roulette.GUIControlBar.SelectedChipType)
		{
			m_PrevActive = m_Roulette.GUIControlBar.SelectedChipType;
			if (m_ChipType == m_PrevActive)
			{
				transform.localScale = 1.25f * Vector3.one;
			}
			else
			{
				transform.localScale = Vector3.one;
			}
		}
	}
	/// <summary>
	/// Presses are ignored in tutorial mode.
	/// </summary>
	public void ProcessButton(UIEvent _Event)
	{
		if (m_Roulette.TutorialMode)
		{
			return;
		}
		m_Roulette.GUIControlBar.SwitchChip(m_ChipType);

		if (ExtensionUINode.IsNotNULL(m_Roulette))
		{
			PlayerManual player = m_Roulette.GetPlayerByID(Account.instance.ID) as PlayerManual;
			if (player != null)
			{
				player.RequestDragChip(_Event, null, true);
			}
		}
	}
}
