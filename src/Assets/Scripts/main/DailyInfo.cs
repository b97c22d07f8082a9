/*
 * Holds the active list of daily entries, each a string pair of an ID and a count. SetLocal points
 * the list at one of two built-in tables, chosen by AppData.nDailyLoopCount.
 */
using System.Collections.Generic;
using UnityEngine;

public class DailyInfo : MonoBehaviour
{
	/// <summary>
	/// Empty until SetLocal runs. After that it refers to the same list object as one of the
	/// tables, so a change to it also changes that table.
	/// </summary>
	public static List<string[]> liDailyIDCount = new List<string[]>();

	/// <summary>
	/// Used when nDailyLoopCount is exactly 1; it has 28 entries of the form {ID, count}, kept in
	/// list order.
	/// </summary>
	static List<string[]> First_Local = new List<string[]>() {
		new string[]{ "9001", "1000" },
		new string[]{ "9002", "3" },
		new string[]{ "9001", "1500" },
		new string[]{ "9003", "3" },
		new string[]{ "9001", "2000" },
		new string[]{ "9019", "3" },
		new string[]{ "9017", "1" },
		new string[]{ "9001", "2500" },
		new string[]{ "9002", "5" },
		new string[]{ "9001", "3000" },
		new string[]{ "9003", "6" },
		new string[]{ "9001", "3500" },
		new string[]{ "9019", "5" },
		new string[]{ "9018", "1" },
		new string[]{ "9001", "4000" },
		new string[]{ "9002", "7" },
		new string[]{ "9001", "4500" },
		new string[]{ "9003", "9" },
		new string[]{ "9001", "5000" },
		new string[]{ "9019", "7" },
		new string[]{ "1025", "1" },
		new string[]{ "9001", "5500" },
		new string[]{ "9002", "10" },
		new string[]{ "9001", "6000" },
		new string[]{ "9003", "12" },
		new string[]{ "9001", "6500" },
		new string[]{ "9019", "10" },
		new string[]{ "25", "1" }
	};

	/// <summary>
	/// Same 28 entries in the same order as First_Local, except that each 9001 count is 1000
	/// higher: 1000 becomes 2000, and 6500 becomes 7500.
	/// </summary>
	static List<string[]> After_Local = new List<string[]>() {
		new string[]{ "9001", "2000" },
		new string[]{ "9002", "3" },
		new string[]{ "9001", "2500" },
		new string[]{ "9003", "3" },
		new string[]{ "9001", "3000" },
		new string[]{ "9019", "3" },
		new string[]{ "9017", "1" },
		new string[]{ "9001", "3500" },
		new string[]{ "9002", "5" },
		new string[]{ "9001", "4000" },
		new string[]{ "9003", "6" },
		new string[]{ "9001", "4500" },
		new string[]{ "9019", "5" },
		new string[]{ "9018", "1" },
		new string[]{ "9001", "5000" },
		new string[]{ "9002", "7" },
		new string[]{ "9001", "5500" },
		new string[]{ "9003", "9" },
		new string[]{ "9001", "6000" },
		new string[]{ "9019", "7" },
		new string[]{ "1025", "1" },
		new string[]{ "9001", "6500" },
		new string[]{ "9002", "10" },
		new string[]{ "9001", "7000" },
		new string[]{ "9003", "12" },
		new string[]{ "9001", "7500" },
		new string[]{ "9019", "10" },
		new string[]{ "25", "1" }
	};

	/// <summary>
	/// Any other loop count, including 0 or a negative one, selects After_Local.
	/// </summary>
	public static void SetLocal()
	{
		if (AppData.nDailyLoopCount == 1) liDailyIDCount = First_Local;
		else liDailyIDCount = After_Local;
	}
}
