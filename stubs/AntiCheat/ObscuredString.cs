// Replacement for Anti-Cheat Toolkit's ObscuredString (CodeStage.AntiCheat.ObscuredTypes): working; the characters stay XOR-ed with a random per-instance key.
using System;

namespace CodeStage.AntiCheat.ObscuredTypes
{
	// Immutable, so copies made by Instantiate or by assignment may share one instance.
	[Serializable]
	public sealed class ObscuredString : IEquatable<ObscuredString>, IComparable<ObscuredString>, IComparable
	{
		private readonly int nKey;
		private readonly char[] arrHidden;

		public ObscuredString(string _value)
		{
			nKey = ObscuredKeys.NewKey();
			arrHidden = Crypt(_value == null ? new char[0] : _value.ToCharArray(), nKey);
		}

		private static char[] Crypt(char[] _chars, int _key)
		{
			char[] arrOut = new char[_chars.Length];
			for (int i = 0; i < _chars.Length; i++)
			{
				int nMask = (_key >> ((i % 2) * 16)) ^ (i * 7919);
				arrOut[i] = (char)(_chars[i] ^ (char)nMask);
			}
			return arrOut;
		}

		public string GetDecrypted() { return new string(Crypt(arrHidden, nKey)); }

		public static implicit operator ObscuredString(string _value) { return _value == null ? null : new ObscuredString(_value); }
		public static implicit operator string(ObscuredString _value) { return _value == null ? null : _value.GetDecrypted(); }

		public bool Equals(ObscuredString _other) { return !ReferenceEquals(_other, null) && GetDecrypted() == _other.GetDecrypted(); }
		public override bool Equals(object _obj) { return Equals(_obj as ObscuredString); }
		public override int GetHashCode() { return GetDecrypted().GetHashCode(); }
		public int CompareTo(ObscuredString _other) { return ReferenceEquals(_other, null) ? 1 : string.CompareOrdinal(GetDecrypted(), _other.GetDecrypted()); }
		int IComparable.CompareTo(object _obj) { return CompareTo(_obj as ObscuredString); }
		public override string ToString() { return GetDecrypted(); }
	}
}
