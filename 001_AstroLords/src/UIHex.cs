using UnityEngine;

/// <summary>
/// Ячейка радара.
/// </summary>
public class UIHex : MonoBehaviour {

	/// <summary>
	/// Тип ячейки.
	/// </summary>
	HexType _hexType;
	/// <summary>
	/// X coordinate.
	/// </summary>
	public int xCoord;
	/// <summary>
	/// Y coordinate.
	/// </summary>
	public int yCoord;
	/// <summary>
	/// Label.
	/// </summary>
	public UILabel label;
	/// <summary>
	/// Маркер выделения ячейки как союзника.
	/// </summary>
	[SerializeField]
	private GameObject allyMarker;
	/// <summary>
	/// Маркер выделения ячейки как врага.
	/// </summary>
	[SerializeField]
	private GameObject enemyMarker;
	/// <summary>
	/// Маркер выделения ячейки как чека.
	/// </summary>
	[SerializeField]
	private GameObject checkedMarker;
	/// <summary>
	/// Маркер выделения ячейки как малого кластера.
	/// </summary>
	[SerializeField]
	private GameObject smallClusterMarker;
	/// <summary>
	/// Маркер выделения ячейки как большого кластера.
	/// </summary>
	[SerializeField]
	private GameObject largeClusterMarker;
	/// <summary>
	/// Маркер выделения ячейки как своей.
	/// </summary>
	[SerializeField]
	private GameObject ownMarker;

	/// <summary>
	/// Тип ячейки.
	/// </summary>
	public HexType hexType {
		get {
			
			return _hexType;
		}
		set {
			// All six markers are switched off first, so at most one shows; Unknown leaves none
			// visible.
			_hexType = value;
			allyMarker.SetActive(false);
			enemyMarker.SetActive(false);
			smallClusterMarker.SetActive(false);
			ownMarker.SetActive(false);
			largeClusterMarker.SetActive(false);
			checkedMarker.SetActive(false);

			// Own comes only from an explicit assignment, as the radar builder does for the centre
			// cell.
			switch (_hexType) {
			
				case HexType.Unknown:
					break;
				case HexType.Checked:
					checkedMarker.SetActive(true);
					break;
				case HexType.Ally:
					allyMarker.SetActive(true);
					break;
				case HexType.Enemy:
					enemyMarker.SetActive(true);
					break;
				
				case HexType.SmallCluster:
					smallClusterMarker.SetActive(true);
					break;
				case HexType.LargeCluster:
					largeClusterMarker.SetActive(true);
					break;
				case HexType.Own:
					ownMarker.SetActive(true);
					break;
			
			}
		}
	}

	/// <summary>
	/// Задает случайный тип ячейки. Для теста.
	/// </summary>
	public void SetRandomType() {

		// Integer Range excludes the upper bound: r is 1..10, so Unknown gets 50% and the other
		// five types 10% each; Own is never drawn.
		int r = Random.Range(1, 11);
		
		switch (r) {

			case 1:
			case 2:
			case 3:
			case 4: 
			case 5:
				hexType = HexType.Unknown;
				break;
			case 6:
				hexType = HexType.SmallCluster;
				break;
			case 7:
				hexType = HexType.LargeCluster;
				break;
			case 8:
				hexType = HexType.Ally;
				label.gameObject.SetActive(true);
				// Gives 1 to 9, since the upper bound is excluded.
				label.text = Random.Range(1,10).ToString();
				break;
			case 9:
				hexType = HexType.Checked;
				label.gameObject.SetActive(true);
				label.text = Random.Range(1,10).ToString();
				break;
			case 10:
				hexType = HexType.Enemy;
				label.gameObject.SetActive(true);
				label.text = Random.Range(1,10).ToString();
				break;
				
		}

	}

	/// <summary>
	/// Метод заполнение ячейки.
	/// </summary>
	/// <param name="x">X.</param>
	/// <param name="y">Y.</param>
	/// <param name="ht">Ht.</param>
	public void SetHex(int x, int y, HexType ht = HexType.Unknown) {
		
		xCoord = x;
		yCoord = y;
		// Writes the field, not the property, so markers are not updated; assigning hexType
		// afterwards refreshes them.
		_hexType = ht;
	}
	
}
