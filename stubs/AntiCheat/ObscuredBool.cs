// Replacement for Anti-Cheat Toolkit's ObscuredBool (CodeStage.AntiCheat.ObscuredTypes): working; the flag is kept as a keyed number, never as a plain bool.
using System;

namespace CodeStage.AntiCheat.ObscuredTypes
{
	[Serializable]
	public struct ObscuredBool : IEquatable<ObscuredBool>
	{
		private int nKey;
		private int nHidden;

		public ObscuredBool(bool _value)
		{
			nKey = ObscuredKeys.NewKey();
			nHidden = (_value ? 1 : 0) ^ nKey;
		}

		public bool GetDecrypted() { return (nHidden ^ nKey) != 0; }

		public static implicit operator ObscuredBool(bool _value) { return new ObscuredBool(_value); }
		public static implicit operator bool(ObscuredBool _value) { return _value.GetDecrypted(); }

		public bool Equals(ObscuredBool _other) { return GetDecrypted() == _other.GetDecrypted(); }
		public override bool Equals(object _obj) { return _obj is ObscuredBool && Equals((ObscuredBool)_obj); }
		public override int GetHashCode() { return GetDecrypted().GetHashCode(); }
		public override string ToString() { return GetDecrypted().ToString(); }
	}
}
