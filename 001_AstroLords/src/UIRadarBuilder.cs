using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Построитель радара.
/// </summary>
public class UIRadarBuilder : MonoBehaviour {

	/// <summary>
	/// Значение ширины для ячейки.
	/// </summary>
	[Header("Hex params")]
	public float hexWidth;
	/// <summary>
	/// Значение высоты для ячейки.
	/// </summary>
	public float hexHeight;
	/// <summary>
	/// Радиус обзора радара.
	/// </summary>
	public int radius;
	/// <summary>
	/// Сохраненный радиус,для сравнения.
	/// </summary>
	int _radius;
	/// <summary>
	/// Префаб ячейки.
	/// </summary>
	public Transform hexPref; 
	/// <summary>
	/// Префаб заднего фона.
	/// </summary>
	public Transform radarBack;
	/// <summary>
	/// Ячейки радара.
	/// </summary>
	List<UIHex> radar = new List<UIHex>();
	/// <summary>
	/// Ключ для построения радара.
	/// </summary>
	public bool SetRadar;
	/// <summary>
	/// Ключ для удаления радара.
	/// </summary>
	public bool ClearRadar;
	/// <summary>
	/// Масштаб заднего фона.
	/// </summary>
	Vector3 _localScaleRadarBack;

	void Start (){
	
		_localScaleRadarBack = radarBack.localScale;
		BuildRadar(radius);

	}

	/// <summary>
	/// Метод построения радара.
	/// </summary>
	/// <param name="radarRadius">Радиус обзора радара.</param>
	void BuildRadar(int radarRadius) {

		float hex_half_width = hexWidth / 2; //половина ширины ячейки
		// Decremented before each row, so row 0 holds 2r+1 cells and each further row one fewer;
		// r=2 gives 5, 4, 3.
		int _hexNmbr = radarRadius * 2 + 2; // количество ячеек по горизонтали логическое
		
		for (int i = 0; i < radarRadius + 1; i++) {
			_hexNmbr--;  // вычитаем по одной ячейке в следующем ряду
			int row_Start = (i == 0) ? 0 : -1; //если первый ряд, то в центре, иначе с отрицательного значения - вниз
			int row_End = (i == 0) ? 0 : 1; // если первый ряд, то в центре, иначе с положительного значения - вверх
			

			for (int j = 0; j < _hexNmbr; j++) {
				// Row 0 runs once with o=0; other rows run o=-1 and o=1, mirrored below and above.
				// r=2 makes 19 cells.
				for (int o = row_Start; o <= row_End; o+=2) {
					var hex = ClassUtils.Instantiate(hexPref, false) as Transform; //создаем ячейку на сцене
					
					
					hex.parent = this.transform;
					hex.localScale = Vector3.one;
					
					//устанавливаем ее позицию в зависимости от ряда и порядкового номера
					hex.localPosition = new Vector3(hex_half_width * i + (j + 1)* hexWidth, o * i * hexHeight, transform.position.z);
					radar.Add(hex.GetComponent<UIHex>());
					// Centres x on zero: 5 cells give -2..2, 4 cells give -2..1.
					int _xCoord = Mathf.CeilToInt(-(_hexNmbr * 0.5f)) + j;
					int _yCoord = i * o;
					hex.GetComponent<UIHex>().SetHex(_xCoord, _yCoord, HexType.Unknown);
					hex.GetComponent<UIHex>().SetRandomType();				
					hex.name = string.Format("{0}_{1}", _yCoord,_xCoord);
				}
			}
		}
		
		// Row 0 spans x from -r to r, so (0,0) exists whenever radarRadius is not negative.
		radar.Find(h => h.xCoord == 0 && h.yCoord == 0).hexType = HexType.Own;
		
		transform.localPosition = new Vector3(-1 * (hexWidth * (radarRadius + 1)), transform.position.y, transform.localPosition.z);
		
		radarBack.localPosition = new Vector3(hexWidth * (radarRadius + 1), transform.position.y, transform.localPosition.z);
		radarBack.localScale = _localScaleRadarBack * 2 * radarRadius;   // масштабируем задний фон

	}
	
	void LateUpdate() {

		// если обзор не изменился, то нам не надо нечего строить
		if(_radius == radius) return;
	
		// _radius starts at 0, so a non-zero radius makes the first LateUpdate rebuild the grid
		// made in Start.
		_radius = radius;
		// проходим по всем текущим ячейкам и удаляем их
		foreach (var h in radar) Destroy(h.gameObject);
		// Destroy waits for frame end; clearing first keeps the old centre cell out of the Find in
		// BuildRadar.
		radar.Clear();
		// строим по новой
		BuildRadar(_radius);

	} 
}
