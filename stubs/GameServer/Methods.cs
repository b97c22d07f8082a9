// Stand-in for the game's server (the serverless backend ServerlessManager talks to): plain, in memory; what each "method" of the game's requests does to the rows of its URL.
using System.Collections.Generic;

// Read: the rows named by the key fields that the request carries (every row when it carries none). ReadOne: one of them, as an
// object. Upsert: each row sent (the request, or each of its "Items") changes the row with the same key values, or is added.
// Update: changes the rows named, adds none. Add: appends. Replace: removes the rows named, then adds the Items. Delete: removes
// the rows named. Set: writes fixed values into the rows named. Others: every row but the requester's. Rank: every row, highest
// value of a column first, with its "real_rank". Count: the number of rows. Time: the server's clock.
enum Verb { Read, ReadOne, Upsert, Update, Add, Replace, Delete, Set, Others, Rank, Count, Time }

sealed class Method
{
	public Verb eVerb;
	public string strTable = "";				// "" = the URL's own table
	public string[] arrKeys = new string[0];	// the fields that name a row; "Reciver=UserID": the row's Reciver, which the
												// request gives as Reciver, or else as UserID
	public string strColumn;					// Rank: the column ranked
	public Dictionary<string, int> dicSet;		// Set: the values written
	public Dictionary<string, string> dicRename;	// a field stored under the column name that the game's reader reads
}

static class Methods
{
	static readonly string[] User = { "UserID" };
	static readonly string[] Pet = { "UserID", "PetName" };
	static readonly string[] Item = { "UserID", "ItemIdx" };
	static readonly string[] Receiver = { "Reciver=UserID" };
	static readonly string[] MyPost = { "Reciver=UserID", "PostID" };
	static readonly Dictionary<string, string> ArchiveParams = new Dictionary<string, string> { { "ArchiveParams", "Params" } };

	static Method M(Verb _verb, string _table, params string[] _keys)
	{
		return new Method { eVerb = _verb, strTable = _table, arrKeys = _keys };
	}

	// Date columns that the game's parsers shift by 9 hours when they read them (undoing the real server's KST/UTC shift):
	// answered shifted the other way, so that what the game saved comes back as it was sent.
	public static readonly Dictionary<string, int> dicAnswerHours = new Dictionary<string, int>
	{
		{ "LobbyDoubleGoldDate", 9 }, { "DailyPackPrevGetDate", 9 }, { "CreateDate", 9 }, { "PrevDate", 9 }, { "ItemGetDate", -9 },
	};

	public static readonly Dictionary<string, Method> dicMethods = new Dictionary<string, Method>
	{
		// every URL that has them: its own table, one row per user (the present-in-game "Load" sends no UserID: every row)
		{ "Save", M(Verb.Upsert, "", User) },
		{ "Update", M(Verb.Update, "", User) },
		{ "Load", M(Verb.Read, "", User) },

		// userinfomation: the profile
		{ "View", M(Verb.Read, "", User) },
		{ "UpdateBooleans", M(Verb.Update, "", User) },
		{ "UpdateItemSlot", M(Verb.Update, "", User) },
		{ "UpdateSkillSlot", M(Verb.Update, "", User) },
		{ "UpdateCurrency", M(Verb.Update, "", User) },
		{ "UpdatePoint", M(Verb.Update, "", User) },
		{ "UpdatePackage", M(Verb.Update, "", User) },
		{ "UpdateString", M(Verb.Update, "", User) },
		{ "UpdateDamage", M(Verb.Update, "", User) },
		{ "UpdateRecovUserState", M(Verb.Update, "", User) },
		{ "GetRecovUserState", M(Verb.Read, "", User) },
		{ "DeleteUser", M(Verb.Delete, "", User) },
		{ "FromSocial", M(Verb.Read, "", "SocialID") },
		{ "FindSocialID", M(Verb.Read, "", "SocialID") },
		{ "IsDuplicateNickname", M(Verb.Read, "", "Nickname") },
		{ "GetPVPEnemyInfo", M(Verb.Others, "", User) },
		{ "GetRank_PVP", new Method { eVerb = Verb.Rank, strColumn = "RankPoint" } },
		{ "GetRank_WorldBoss", new Method { eVerb = Verb.Rank, strColumn = "DamageToWorldBoss" } },
		{ "GetUserCount", M(Verb.Count, "") },
		// userinfomation: the other tables
		{ "InsertPetInfo", M(Verb.Upsert, "petinfo", Pet) },
		{ "InsertPetInfos", M(Verb.Upsert, "petinfo", Pet) },
		{ "UpdatePetInfo", M(Verb.Upsert, "petinfo", Pet) },
		{ "OnlyUpdatePetInfo", M(Verb.Update, "petinfo", Pet) },
		{ "GetPetInfos", M(Verb.Read, "petinfo", Pet) },
		{ "InsertADDate", M(Verb.Upsert, "addate", User) },
		{ "UpdateADDate", M(Verb.Update, "addate", User) },
		{ "ViewADDate", M(Verb.Read, "addate", User) },
		{ "SaveHiddenStatusState", M(Verb.Upsert, "hiddenstatus", User) },
		{ "LoadHiddenStatusState", M(Verb.Read, "hiddenstatus", User) },
		{ "AddIAPReceipts", M(Verb.Add, "iapreceipts") },
		{ "LogCoupon", M(Verb.Add, "couponlog") },
		{ "LogDeletedUser", M(Verb.Add, "deleteduserlog") },

		// useriteminventory
		{ "InsertItemInInventory", M(Verb.Upsert, "", Item) },
		{ "UpdateInventory", M(Verb.Update, "", Item) },
		{ "RefleshInventory", M(Verb.Replace, "", User) },
		{ "DeleteInventory", M(Verb.Delete, "", User) },
		{ "DeleteItemInInventory", M(Verb.Delete, "", "UserID", "ItemIdx", "ItemID") },
		{ "ViewInventory", M(Verb.Read, "", User) },

		// randomshopcontent and itemtable: tables that only an operator fills
		{ "GetWeapon", M(Verb.ReadOne, "weapon", "Type") },
		{ "GetManyWeapon", M(Verb.Read, "weapon", "Type") },
		{ "GetCloth", M(Verb.ReadOne, "cloth", "Type") },
		{ "GetManyCloth", M(Verb.Read, "cloth", "Type") },
		{ "GetPet", M(Verb.Read, "pet", "ProductID=Pet_ProductID") },
		{ "GetAllData", M(Verb.Read, "") },
		{ "GetData", M(Verb.Read, "", "ProductID") },

		// postoffice: the user's own box (kept by the game), the posts sent to a user and the game's posts (put by an operator)
		{ "InsertUserPostBox", M(Verb.Upsert, "userpostbox", "Reciver=UserID", "RecvDate") },
		{ "RefleshUserPostBox", M(Verb.Replace, "userpostbox", Receiver) },
		{ "DelUserPostBox", M(Verb.Delete, "userpostbox", Receiver) },
		{ "GetUserPostBox", M(Verb.Read, "userpostbox", Receiver) },
		{ "GetMyPostList", M(Verb.Read, "mypost", MyPost) },
		{ "SetMyPost", new Method { eVerb = Verb.Set, strTable = "mypost", arrKeys = MyPost, dicSet = new Dictionary<string, int> { { "IsRecv", 1 } } } },
		{ "SetPost", new Method { eVerb = Verb.Set, strTable = "mypost", arrKeys = MyPost, dicSet = new Dictionary<string, int> { { "IsRecv", 1 } } } },
		{ "DelMyPost", M(Verb.Delete, "mypost", Receiver) },
		{ "GetGamePost", M(Verb.Read, "gamepost") },
		{ "UpdateUserPostCheck", M(Verb.Upsert, "postcheck", User) },

		// archive
		{ "InsertUserArchiveStates", M(Verb.Upsert, "archivestates", User) },
		{ "UpdateUserArchiveStates", M(Verb.Update, "archivestates", User) },
		{ "GetUserArchiveStates", M(Verb.Read, "archivestates", User) },
		{ "InsertUserArchiveParams", new Method { eVerb = Verb.Upsert, strTable = "archiveparams", arrKeys = User, dicRename = ArchiveParams } },
		{ "UpdateUserArchiveParams", new Method { eVerb = Verb.Update, strTable = "archiveparams", arrKeys = User, dicRename = ArchiveParams } },
		{ "GetUserArchiveParams", M(Verb.Read, "archiveparams", User) },
		{ "GetAllArchives", M(Verb.Read, "archives") },

		// common
		{ "GetTime", M(Verb.Time, "") },

		// daily
		{ "SetDailyState", M(Verb.Upsert, "dailystate", User) },
		{ "UpdateDailyState", M(Verb.Update, "dailystate", User) },
		{ "GetDailyState", M(Verb.Read, "dailystate", User) },
		{ "SetSpecialDailyState", M(Verb.Upsert, "specialdailystate", User) },
		{ "UpdateSpecialDailyState", M(Verb.Update, "specialdailystate", User) },
		{ "GetSpecialDailyState", M(Verb.Read, "specialdailystate", User) },
		{ "GetFirstDailyPresent", M(Verb.Read, "firstdailypresent", "Day") },
		{ "GetAllFirstDailyPresent", M(Verb.Read, "firstdailypresent") },
		{ "GetDailyPresent", M(Verb.Read, "dailypresent", "Day") },
		{ "GetAllDailyPresent", M(Verb.Read, "dailypresent") },
		{ "IsReLocalDailyState", M(Verb.Read, "relocaldailystate", User) },
		{ "DelReLocalDailyState", M(Verb.Delete, "relocaldailystate", User) },

		// presentingame: the hidden items in play, one row per item name
		{ "ItsMine", M(Verb.Upsert, "", "Name") },
	};
}
