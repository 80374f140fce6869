using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// UI-нода для анимации выигрыша в лотерее.
/// </summary>
public class UILotteryWinLights : UINode {
	/// <summary>
	/// A new lamp lights every 0.05 s, so with N lamps the light takes N times 0.05 s to travel
	/// once around the frame, e.g. 40 lamps give 2 s.
	/// </summary>
	private const float FLASH_INTERVAL = 0.05f;
	private const float LIGHT_DOWN_TIME = 0.5f;

	private float m_PrevFlashTime;
	private int m_FlashIndex;

	private UILottery.UISettings m_Settings; // свойства для создания гирлянды
	private List<UINode> m_Lamps = new List<UINode>(); // лампочки для мигания
	private List<UINode> m_FlashingLamps = new List<UINode>(); // запущенная анимация мигания

	//------------------------------------------------------------------
	public static UILotteryWinLights Create(UINode _Group, string _ID, Rect _Rect, UILottery.UISettings _Settings){
		UILotteryWinLights node = UITools.CreateObject<UILotteryWinLights>(_Group, _ID);
		node.Create(_Rect, _Settings);
		return node;
	}

	//------------------------------------------------------------------
	private void Create(Rect _Rect, UILottery.UISettings _Settings) {
		// The lamp grid is computed from Rect, which base.Create sets, so this call must run
		// before the layout below.
		base.Create(_Rect);

		m_Settings = _Settings;

		//Стиль для создания гирлянд
		UIStyle lampOffStyle = m_Settings.Skin.GetStyle("lottery_ticket_win_border_lamp_off");
		UIStyle lampOnStyle = m_Settings.Skin.GetStyle("lottery_ticket_win_border_lamp_on");

		//Невидимая рамка, по которой размещается самая лампочка
		int offset = Mathf.RoundToInt(0.5f * lampOffStyle.SpriteSize.width);
		RectOffset color = new RectOffset(offset, offset, offset, offset);
		// The lamps sit on this frame, which is inset by half a lamp width on each side, so the
		// lamps stay inside the node.
		Rect innerRect = color.Add(new Rect(0, 0, Rect.width, Rect.height));

		//количество столбцов для гирлянды:
		float maxCubWidth = 16f;
		int colNum = Mathf.FloorToInt(Rect.width/maxCubWidth);
		// If the rect is narrower than 16, colNum is 0 and this division yields infinity, so the
		// frame must be at least 16 units on each side.
		float colDistance = Rect.width / colNum;
		//количество строк для гирлянды:
		int rowNum = Mathf.FloorToInt(Rect.height/maxCubWidth);
		float rowDistance = Rect.height / rowNum;

		//Высчитываем новое количство строк и столбцов, чтобы лампочки были статичными(не было снапов, подвижности лампочек).
		float offsetValue = Mathf.Max(colDistance, rowDistance);
		colNum = Mathf.FloorToInt(Rect.width/offsetValue);
		rowNum = Mathf.FloorToInt(Rect.height/offsetValue) + 1;//+1: лампочка уходит за пределы, компенсируем лишней ячейкой.

		colDistance = Rect.width / colNum;
		rowDistance = Rect.height / rowNum;

		//Ряд сверху
		int row = 0;
		int col;
		// The loops walk the border clockwise from the top-left corner, and m_Lamps keeps that
		// order, so the flash runs around the frame; each corner is added only once.
		for (col = 0; col <= colNum - 1; col ++) {
			CrtLamp(row, col, rowNum, colNum, rowDistance, colDistance, lampOffStyle, lampOnStyle, innerRect);
		}
		//Столбец справа
		col = colNum;
		for (row = 1; row <= rowNum- 1; row ++){
			CrtLamp(row, col, rowNum, colNum, rowDistance, colDistance, lampOffStyle, lampOnStyle, innerRect);
		}
		//Ряд снизу
		row = rowNum;
		for(col = colNum-1; col >= 0; col --) {
			CrtLamp(row, col, rowNum, colNum, rowDistance, colDistance, lampOffStyle, lampOnStyle, innerRect);
		}
		
		//Столбец слева
		col = 0;
		for(row = rowNum-1; row > 0; row --) {
			CrtLamp(row, col, rowNum, colNum, rowDistance, colDistance, lampOffStyle, lampOnStyle, innerRect);
		}
	}

	//------------------------------------------------------------------
	private void Update(){
		//Создание нового потока для мигания
		float lifeTime = Time.time - m_PrevFlashTime;
		if(lifeTime > FLASH_INTERVAL){
			// An empty frame leaves m_Lamps.Count at 0, so this modulo would throw.
			m_FlashIndex = (m_FlashIndex+1) % m_Lamps.Count;

			UINode lamp = m_Lamps[m_FlashIndex];
			m_FlashingLamps.Add(lamp);

			m_PrevFlashTime = Time.time;
			lamp.SetAlpha(1);//"Зажигаем" лампочку
		}

		//Угасаем зажатые(нужно создавать новый список, т.к переключаем цвета и чтобы корректно убирать лампочки из списка анимированных)
		List<UINode> flashingLamps = new List<UINode>(m_FlashingLamps);
		foreach(UINode lamp in flashingLamps) {
			// A lamp fades from alpha 1 to 0 in LIGHT_DOWN_TIME (0.5 s) at a rate of 2 per second,
			// so at any moment about 10 lamps form the tail.
			lamp.SetAlpha(Mathf.Clamp01(lamp.Color.a-Time.deltaTime*2f));
			// Clamp01 sets the value to exactly 0, so this test ends the fade and keeps the list
			// from growing.
			if(Mathf.Approximately(lamp.Color.a, 0)){
				m_FlashingLamps.Remove(lamp);
			}
		}
	}

	//------------------------------------------------------------------
	private void CrtLamp(int _Row, int _Col, int _RowNum, int _ColNum, float _RowDistance, float _ColDistance,  UIStyle _LampStyleOff, UIStyle _LampStyleOn, Rect _LampRect){
		//Проверяем находится ли лампочка на одной из сторон внутренней рамки
		bool isLampPosition = (_Row == 0 || _Row == _RowNum) || (_Col == 0 || _Col == _ColNum);
		if(!isLampPosition)
			return;

		Vector2 posOffset = Vector2.zero;

		//Если лампочка в ряду (верх/низ) - сдвигаем на половину расстояния между столбцами
		if(_Row == 0 || _Row == _RowNum) {
			posOffset.x += 0.5f*_ColDistance;
		} else {//в столбце:
			//сдвигаем всю гирлянду вверх(нужно для того, чтобы визуально была высота такая, какой мы и задали)
			posOffset.y -= 0.5f*_RowDistance;
			// The vertical spacing of the side columns is stretched by 1.2 only for side lamps, so
			// the side columns stretch past the top and bottom rows.
			_RowDistance *= 1.2f;
		}

		//Формируем параметры лампочек:
		Rect newLampRect = new Rect(_LampRect.x+_Col*_ColDistance+posOffset.x, _LampRect.y+_Row*_RowDistance+posOffset.y, _LampStyleOff.SpriteSize.width, _LampStyleOff.SpriteSize.height);
		UIImage lampOff = UIImage.Create(this, "lamp", newLampRect, _LampStyleOff, false);

		//Включенная лампа
		UIImage lampOn = UIImage.Create(this, "lamp", newLampRect, _LampStyleOn, false);
		// Only the lit copy is animated; it starts hidden over the unlit lamp, and raising its
		// alpha makes the lamp glow.
		lampOn.SetAlpha(0);

		//Добавляем в список лампочек, которые будем мигать
		m_Lamps.Add(lampOn);
	}

	//------------------------------------------------------------------
	private void SetLampAlpha(int _Index, float _Value){
	}
}
