// Replacement for Anti-Cheat Toolkit's ObscuredFloat (CodeStage.AntiCheat.ObscuredTypes): working; the float's bits stay XOR-ed with a random per-instance key.
using System;

namespace CodeStage.AntiCheat.ObscuredTypes
{
	[Serializable]
	public struct ObscuredFloat : IEquatable<ObscuredFloat>, IComparable<ObscuredFloat>, IComparable, IFormattable
	{
		private int nKey;
		private int nHidden;

		public ObscuredFloat(float _value)
		{
			nKey = ObscuredKeys.NewKey();
			nHidden = BitConverter.SingleToInt32Bits(_value) ^ nKey;
		}

		public float GetDecrypted() { return BitConverter.Int32BitsToSingle(nHidden ^ nKey); }

		public static implicit operator ObscuredFloat(float _value) { return new ObscuredFloat(_value); }
		public static implicit operator float(ObscuredFloat _value) { return _value.GetDecrypted(); }

		public bool Equals(ObscuredFloat _other) { return GetDecrypted().Equals(_other.GetDecrypted()); }
		public override bool Equals(object _obj) { return _obj is ObscuredFloat && Equals((ObscuredFloat)_obj); }
		public override int GetHashCode() { return GetDecrypted().GetHashCode(); }
		public int CompareTo(ObscuredFloat _other) { return GetDecrypted().CompareTo(_other.GetDecrypted()); }
		int IComparable.CompareTo(object _obj) { return _obj is ObscuredFloat ? CompareTo((ObscuredFloat)_obj) : GetDecrypted().CompareTo(_obj); }
		public override string ToString() { return GetDecrypted().ToString(); }
		public string ToString(string _format, IFormatProvider _provider) { return GetDecrypted().ToString(_format, _provider); }
	}
}
