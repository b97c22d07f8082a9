/*
 * Init hands the ExcelReader a relative path to a stage spreadsheet.
 */
using UnityEngine;

public class FactoryCtrl : MonoBehaviour
{
	private ExcelReader reader = new ExcelReader();

	public void Init()
	{
		reader.Load("../Datas/Stage.xlsx");
	}
}
