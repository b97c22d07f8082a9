// Replacement for Anti-Cheat Toolkit's ObscuredInt (CodeStage.AntiCheat.ObscuredTypes): working; the value stays XOR-ed with a random per-instance key.
using System;

namespace CodeStage.AntiCheat
{
	// Declared so that `using CodeStage.AntiCheat;` resolves; the types live in the ObscuredTypes namespace below.
	internal static class ObscuredKeys
	{
		[ThreadStatic] private static Random rnd;

		internal static int NewKey()
		{
			if (rnd == null) { rnd = new Random(Guid.NewGuid().GetHashCode()); }
			int nKey = 0;
			while (nKey == 0) { nKey = rnd.Next(int.MinValue, int.MaxValue); }
			return nKey;
		}
	}
}

namespace CodeStage.AntiCheat.ObscuredTypes
{
	[Serializable]
	public struct ObscuredInt : IEquatable<ObscuredInt>, IComparable<ObscuredInt>, IComparable, IFormattable
	{
		private int nKey;
		private int nHidden;

		public ObscuredInt(int _value)
		{
			nKey = ObscuredKeys.NewKey();
			nHidden = _value ^ nKey;
		}

		public int GetDecrypted() { return nHidden ^ nKey; }

		public static implicit operator ObscuredInt(int _value) { return new ObscuredInt(_value); }
		public static implicit operator int(ObscuredInt _value) { return _value.GetDecrypted(); }

		public static ObscuredInt operator ++(ObscuredInt _value) { return new ObscuredInt(_value.GetDecrypted() + 1); }
		public static ObscuredInt operator --(ObscuredInt _value) { return new ObscuredInt(_value.GetDecrypted() - 1); }

		public bool Equals(ObscuredInt _other) { return GetDecrypted() == _other.GetDecrypted(); }
		public override bool Equals(object _obj) { return _obj is ObscuredInt && Equals((ObscuredInt)_obj); }
		public override int GetHashCode() { return GetDecrypted().GetHashCode(); }
		public int CompareTo(ObscuredInt _other) { return GetDecrypted().CompareTo(_other.GetDecrypted()); }
		int IComparable.CompareTo(object _obj) { return _obj is ObscuredInt ? CompareTo((ObscuredInt)_obj) : GetDecrypted().CompareTo(_obj); }
		public override string ToString() { return GetDecrypted().ToString(); }
		public string ToString(string _format, IFormatProvider _provider) { return GetDecrypted().ToString(_format, _provider); }
	}
}
