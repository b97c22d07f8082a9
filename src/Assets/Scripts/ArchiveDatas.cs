/*
 * Loads a fixed table of tiered achievement rows into a static dictionary keyed by 1-based ID, and
 * clears stored achievement progress. CreateLocalDB supplies the rows. LoadFromLocal parses each
 * row into an ArchiveData with its reward lists and a compiled threshold predicate, and fills
 * dicArchs once per process. Rows are linked into tiers by nPrevID. Clear resets two stored
 * strings and the parameter map, but leaves dicArchs in place.
 */
using System.Collections.Generic;
using UnityEngine;
using static AppData;
using System;

public class ArchiveDatas
{
	/// <summary>
	/// Predicate that tests an int progress value against a row's threshold; LoadFromLocal builds
	/// one per row from its condition column.
	/// </summary>
	public delegate bool Archive_Check_Prop(int _value);

	/// <summary>
	/// One parsed achievement row; each instance is built only by LoadFromLocal and stored in
	/// dicArchs under its nID.
	/// </summary>
	public class ArchiveData
	{
		/// <summary>
		/// nID is the row's 1-based position in CreateLocalDB's list; LoadFromLocal sets nState to
		/// 0 and does not set nCategori.
		/// </summary>
		public int nID, nCategori, nState;
		/// <summary>
		/// nID of the previous tier in the same chain, or -1 for the first tier; for example, row 2
		/// has nPrevID 1, which points at row 1.
		/// </summary>
		public int nPrevID = -1;
		/// <summary>
		/// Parallel to liProductCounts by index: "9001/9002" with "3000/1" gives IDs [9001, 9002]
		/// and counts [3000, 1].
		/// </summary>
		public List<int> liProductIDs = new List<int>();
		public List<int> liProductCounts = new List<int>();
		public string strArchiveLabel = string.Empty;
		/// <summary>
		/// Null when the condition's operator is none of =, &gt;, &lt;, &gt;= or &lt;=.
		/// </summary>
		public Archive_Check_Prop prop;
	};

	/// <summary>
	/// Each row has five columns: slash-separated product IDs, slash-separated counts (one per ID),
	/// label, condition "operator:threshold" and previous ID. A previous ID names the 1-based
	/// position of an earlier row, so inserting or reordering rows shifts every later nID and
	/// breaks the chains that point past the change.
	/// </summary>
	public static List<object[]> CreateLocalDB()
	{
		return new List<object[]>
		{
			//productID, productCount, archivelabel, welabel, previd
			new object[]{"9001", "500", "disc_stage_boss_kill_10", ">=:10", -1},
			new object[]{"9001", "1050", "disc_stage_boss_kill_20", ">=:20", 1},
			new object[]{"9001", "1600", "disc_stage_boss_kill_30", ">=:30", 2},
			new object[]{"9001", "2150", "disc_stage_boss_kill_40", ">=:40", 3},
			new object[]{"9001", "2700", "disc_stage_boss_kill_50", ">=:50", 4},
			new object[]{"9001", "3250", "disc_stage_boss_kill_60", ">=:60", 5},
			new object[]{"9001", "3800", "disc_stage_boss_kill_70", ">=:70", 6},
			new object[]{"9001", "4350", "disc_stage_boss_kill_80", ">=:80", 7},
			new object[]{"9001", "4900", "disc_stage_boss_kill_90", ">=:90", 8},
			new object[]{"9001", "5450", "disc_stage_boss_kill_100", ">=:100", 9},

			//productID, productCount, archivelabel, welabel, previd
			new object[]{"9001", "700", "disc_stage_failed_10", ">=:10", -1},
			new object[]{"9001", "1470", "disc_stage_failed_20", ">=:20", 11},
			new object[]{"9001", "2240", "disc_stage_failed_30", ">=:30", 12},
			new object[]{"9001", "3010", "disc_stage_failed_40", ">=:40", 13},
			new object[]{"9001", "3780", "disc_stage_failed_50", ">=:50", 14},
			new object[]{"9001", "4550", "disc_stage_failed_60", ">=:60", 15},
			new object[]{"9001", "5320", "disc_stage_failed_70", ">=:70", 16},
			new object[]{"9001", "6090", "disc_stage_failed_80", ">=:80", 17},
			new object[]{"9001", "6860", "disc_stage_failed_90", ">=:90", 18},
			new object[]{"9001", "7630", "disc_stage_failed_100", ">=:100", 19},

			//productID, productCount, archivelabel, welabel, previd
			new object[]{"9001", "500", "disc_stage_clear_1", ">=:1", -1},
			new object[]{"9001", "1667", "disc_stage_clear_10", ">=:10", 21},
			new object[]{"9001", "5000", "disc_stage_clear_30", ">=:30", 22},
			new object[]{"9001", "8333", "disc_stage_clear_50", ">=:50", 23},
			new object[]{"9001", "11290", "disc_stage_clear_70", ">=:70", 24},
			new object[]{"9001", "15625", "disc_stage_clear_100", ">=:100", 25},
			new object[]{"9001", "22727", "disc_stage_clear_150", ">=:150", 26},
			new object[]{"9001", "29412", "disc_stage_clear_200", ">=:200", 27},
			new object[]{"9001", "42857", "disc_stage_clear_300", ">=:300", 28},
			new object[]{"9001", "69444", "disc_stage_clear_500", ">=:500", 29},

			//productID, productCount, archivelabel, welabel, previd
			new object[]{"9002", "10", "disc_stage10-10_clear", "=:1", -1},

			//productID, productCount, archivelabel, welabel, previd
			new object[]{"9001", "700", "disc_goldgbl_death_5", ">=:5", -1},
			new object[]{"9001", "1470", "disc_goldgbl_death_10", ">=:10", 32},
			new object[]{"9001", "2240", "disc_goldgbl_death_20", ">=:20", 33},
			new object[]{"9001", "3010", "disc_goldgbl_death_30", ">=:30", 34},
			new object[]{"9001", "3780", "disc_goldgbl_death_40", ">=:40", 35},
			new object[]{"9001", "4550", "disc_goldgbl_death_50", ">=:50", 36},
			new object[]{"9001", "5320", "disc_goldgbl_death_60", ">=:60", 37},
			new object[]{"9001", "6090", "disc_goldgbl_death_70", ">=:70", 38},
			new object[]{"9001", "6860", "disc_goldgbl_death_80", ">=:80", 39},
			new object[]{"9001", "7630", "disc_goldgbl_death_100", ">=:100", 40},

			//productID, productCount, archivelabel, welabel, previd
			new object[]{"9001", "500", "disc_goldgbl_kill_10", ">=:10", -1},
			new object[]{"9001", "1500", "disc_goldgbl_kill_30", ">=:30", 42},
			new object[]{"9001/9002", "3000/1", "disc_goldgbl_kill_60", ">=:60", 43},
			new object[]{"9001/9002", "5000/1", "disc_goldgbl_kill_100", ">=:100", 44},
			new object[]{"9001/9002", "7500/2", "disc_goldgbl_kill_150", ">=:150", 45},
			new object[]{"9001/9002", "10000/2", "disc_goldgbl_kill_200", ">=:200", 46},
			new object[]{"9001/9002", "15000/2", "disc_goldgbl_kill_300", ">=:300", 47},
			new object[]{"9001/9002", "25000/3", "disc_goldgbl_kill_500", ">=:500", 48},
			new object[]{"9001/9002", "35000/3", "disc_goldgbl_kill_700", ">=:700", 49},
			new object[]{"9001/9002", "50000/3", "disc_goldgbl_kill_1000", ">=:1000", 50},

			//productID, productCount, archivelabel, welabel, previd
			new object[]{"9001", "100", "disc_loongolem_enter_1", ">=:1", -1},
			new object[]{"9001", "500", "disc_loongolem_enter_5", ">=:5", 52},
			new object[]{"9001", "1000", "disc_loongolem_enter_10", ">=:10", 53},
			new object[]{"9001", "1500", "disc_loongolem_enter_20", ">=:20", 54},
			new object[]{"9001", "2000", "disc_loongolem_enter_40", ">=:40", 55},
			new object[]{"9001", "3000", "disc_loongolem_enter_70", ">=:70", 56},
			new object[]{"9001", "4000", "disc_loongolem_enter_100", ">=:100", 57},
			new object[]{"9001", "5000", "disc_loongolem_enter_150", ">=:150", 58},
			new object[]{"9001", "6000", "disc_loongolem_enter_200", ">=:200", 59},

			//productID, productCount, archivelabel, welabel, previd
			new object[]{"9001", "300", "disc_loongolem_damage_200", ">:200", -1},
			new object[]{"9001/9002", "1000/1", "disc_loongolem_damage_400", ">:400", 61},
			new object[]{"9001/9002", "2000/2", "disc_loongolem_damage_600", ">:600", 62},
			new object[]{"9001/9002", "3500/2", "disc_loongolem_damage_800", ">:800", 63},
			new object[]{"9001/9002", "5000/3", "disc_loongolem_damage_1000", ">:1000", 64},
			new object[]{"9001/9002", "8000/3", "disc_loongolem_damage_1200", ">:1200", 65},
			new object[]{"9001/9002", "11000/3", "disc_loongolem_damage_1400", ">:1400", 66},
			new object[]{"9001/9002", "14000/4", "disc_loongolem_damage_1600", ">:1600", 67},
			new object[]{"9001/9002", "17000/4", "disc_loongolem_damage_1800", ">:1800", 68},
			new object[]{"9001/9002", "20000/5", "disc_loongolem_damage_2000", ">:2000", 69},

			//productID, productCount, archivelabel, welabel, previd
			new object[]{"9002", "2", "disc_loongolem_collectloon_10", ">=:10", -1},
			new object[]{"9002", "2", "disc_loongolem_collectloon_30", ">=:30", 71},
			new object[]{"9002", "3", "disc_loongolem_collectloon_50", ">=:50", 72},
			new object[]{"9002", "3", "disc_loongolem_collectloon_100", ">=:100", 73},
			new object[]{"9002", "4", "disc_loongolem_collectloon_150", ">=:150", 74},
			new object[]{"9002", "4", "disc_loongolem_collectloon_200", ">=:200", 75},
			new object[]{"9002", "4", "disc_loongolem_collectloon_300", ">=:300", 76},
			new object[]{"9002", "5", "disc_loongolem_collectloon_400", ">=:400", 77},
			new object[]{"9002", "5", "disc_loongolem_collectloon_500", ">=:500", 78},
			new object[]{"9002", "5", "disc_loongolem_collectloon_600", ">=:600", 79},

			//productID, productCount, archivelabel, welabel, previd
			new object[]{"9004", "1", "disc_coin_collect_5000", ">=:5000", -1},
			new object[]{"9004", "1", "disc_coin_collect_10000", ">=:10000", 81},
			new object[]{"9004", "1", "disc_coin_collect_30000", ">=:30000", 82},
			new object[]{"9005", "1", "disc_coin_collect_50000", ">=:50000", 83},
			new object[]{"9005", "1", "disc_coin_collect_100000", ">=:100000", 84},
			new object[]{"9005", "1", "disc_coin_collect_300000", ">=:300000", 85},

			//productID, productCount, archivelabel, welabel, previd
			new object[]{"9003", "5", "disc_petstone_using_100", ">=:100", -1},
			new object[]{"9003", "10", "disc_petstone_using_200", ">=:200", 87},
			new object[]{"9003", "15", "disc_petstone_using_300", ">=:300", 88},
			new object[]{"9003", "20", "disc_petstone_using_500", ">=:500", 89},
			new object[]{"9003", "25", "disc_petstone_using_700", ">=:700", 90},
			new object[]{"9003", "30", "disc_petstone_using_1000", ">=:1000", 91},

			//productID, productCount, archivelabel, welabel, previd
			new object[]{"9001", "300", "disc_ad_views_5", ">=:5", -1},
			new object[]{"9001", "600", "disc_ad_views_10", ">=:10", 93},
			new object[]{"9001", "1000", "disc_ad_views_30", ">=:30", 94},
			new object[]{"9001", "1500", "disc_ad_views_50", ">=:50", 95},
			new object[]{"9001", "2000", "disc_ad_views_75", ">=:75", 96},
			new object[]{"9001", "3000", "disc_ad_views_100", ">=:100", 97},
			new object[]{"9001", "5000", "disc_ad_views_200", ">=:200", 98},

			//productID, productCount, archivelabel, welabel, previd
			new object[]{"9003", "5", "disc_coin_lucky_77", "=:77", -1},
			new object[]{"9002", "3", "disc_coin_lucky_7777", "=:7777", 100},
			new object[]{"9001", "77777", "disc_coin_lucky_77777", "=:77777", 101},

			//productID, productCount, archivelabel, welabel, previd
			new object[]{"9004", "1", "disc_costume_collect_5", ">=:5", -1},
			new object[]{"9005", "1", "disc_costume_collect_10", ">=:10", 103},
			new object[]{"9006", "1", "disc_costume_collect_20", ">=:20", 104},

			//productID, productCount, archivelabel, welabel, previd
			new object[]{"9003", "10", "disc_pet_collect_1", ">=:1", -1},
			new object[]{"9003", "20", "disc_pet_collect_2", ">=:2", 106},
			new object[]{"9003", "30", "disc_pet_collect_3", ">=:3", 107},
		};
	}

	/// <summary>
	/// Holds 17 parameter names; nothing in this class reads the array.
	/// </summary>
	public static string[] strArchiveParams = new string[]
	{
		"bosskill", "stagefailed", "stageclear", "stage100clear", "deathfromgoldgoblin", "goldgoblinkill", "enterloon", "daydamage", "looncount", "coinfromlobby",
		"usingpetrstone", "viewadcount", "goldcheck", "costumecount", "petcount", "pvpwincount", "pvpdefeatcount"
	};

	/// <summary>
	/// Filled only by LoadFromLocal, keyed by nID (1 to the row count); Clear does not empty it.
	/// </summary>
	public static Dictionary<int, ArchiveData> dicArchs = new Dictionary<int, ArchiveData>();
	/// <summary>
	/// Emptied by Clear; nothing in this class adds entries to it.
	/// </summary>
	public static Dictionary<string, int> dicArchiveParams = new Dictionary<string, int>();

	/// <summary>
	/// Parses every row into dicArchs the first time it is called; later calls keep the existing
	/// entries.
	/// </summary>
	public static void LoadFromLocal()
	{
		List<object[]> liLocalDB = CreateLocalDB();

		// The table is built before this check, but once dicArchs holds any entry the call returns
		// without reparsing, so edits to the table take effect only in a fresh process.
		if(dicArchs.Count>0)
		{
			return;
		}

		for (int i = 0; i < liLocalDB.Count; i++)
		{
			ArchiveData a = new ArchiveData();

			object[] o = liLocalDB[i];

			string strProducts = Convert.ToString(o[0]);
			string strCounts = Convert.ToString(o[1]);
			string strWelabel = Convert.ToString(o[3]);

			// IDs and counts are split separately and then read by the same index j, so a row with
			// fewer count segments than IDs throws ArgumentOutOfRangeException in the loop below.
			List<string> liProductID = new List<string>(strProducts.Split('/'));
			List<string> liCounts = new List<string>(strCounts.Split('/'));
			List<string> liWelabel = new List<string>(strWelabel.Split(':'));

			// The condition ">=:10" splits into [">=", "10"], which gives a threshold of 10. A
			// condition without ':' throws here, and a non-numeric threshold throws
			// FormatException.
			int nCheck_value = int.Parse(liWelabel[1]);
			int nPrevID = Convert.ToInt32(o[4]);
			// The ID comes from the position, not from a column, which is why previd values in the
			// table equal row numbers counted from 1.
			a.nID = i + 1;
			a.nPrevID = nPrevID;
			a.nState = 0;

			for (int j = 0; j < liProductID.Count; j++)
			{
				a.liProductIDs.Add(int.Parse(liProductID[j]));
				a.liProductCounts.Add(int.Parse(liCounts[j]));
			}

			a.strArchiveLabel = Convert.ToString(o[2]);

			// nCheck_value is declared inside the loop body, so each delegate captures its own
			// threshold. With ">:200", prop(200) is false and prop(201) is true.
			if (liWelabel[0].Equals("=")) a.prop = delegate (int value) { return value == nCheck_value; };
			else if (liWelabel[0].Equals(">")) a.prop = delegate (int value) { return value > nCheck_value; };
			else if (liWelabel[0].Equals("<")) a.prop = delegate (int value) { return value < nCheck_value; };
			else if (liWelabel[0].Equals(">=")) a.prop = delegate (int value) { return value >= nCheck_value; };
			else if (liWelabel[0].Equals("<=")) a.prop = delegate (int value) { return value <= nCheck_value; };

			// Rows are only parsed while dicArchs starts empty, and each row gets a distinct i +
			// 1, so every row is added.
			if(dicArchs.ContainsKey(a.nID)==false)
			{
				dicArchs.Add(a.nID, a);
			}
		}
	}

	/// <summary>
	/// Passes the two keys to AppData.ReSetString and empties dicArchiveParams. Because dicArchs is
	/// kept, a later LoadFromLocal still returns early.
	/// </summary>
	public static void Clear()
	{
		AppData.ReSetString("ArchiveState_Local");
		AppData.ReSetString("ArchiveParams_Local");
		dicArchiveParams.Clear();
	}
}
