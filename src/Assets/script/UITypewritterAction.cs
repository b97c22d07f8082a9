/*
 * Types End into the sibling Text over time. The tween's progress sets how many steps to show, and
 * Apply rebuilds the string from the start. The duration is fLetterTime per step. In Korean mode,
 * a Hangul syllable takes 2 steps without a final consonant and 3 with one.
 */
using System.Text;
using UnityEngine;
using UnityEngine.UI;

// End 의 글자를 하나씩 찍는다. Code_Kor 는 한글을 자모 순서(초성 -> 초성+중성 -> 완성)로 찍는다
public class UITypewritterAction : UIActionBase
{
	public enum CodeType
	{
		Code_NoneKor,
		Code_Kor,
	}

	public string End = string.Empty;
	public CodeType eCodeType = CodeType.Code_NoneKor;
	public float fLetterTime = 0.05f;

	const string strChoseong = "ㄱㄲㄴㄷㄸㄹㅁㅂㅃㅅㅆㅇㅈㅉㅊㅋㅌㅍㅎ";

	protected override float GetDuring()
	{
		return fLetterTime * GetSteps();
	}

	protected override void Apply(float _t)
	{
		// The +0.001 keeps float error from losing the last step when _t is 1.
		int nShow = Mathf.FloorToInt(GetSteps() * _t + 0.001f);
		StringBuilder sb = new StringBuilder();
		for (int i = 0; i < End.Length && nShow > 0; i++)
		{
			char c = End[i];
			int n = GetSteps(c);
			if (nShow >= n)
			{
				sb.Append(c);
			}
			else if (nShow == 1)
			{
				sb.Append(strChoseong[(c - 0xAC00) / 588]);
			}
			else
			{
				// Drops the final consonant, so 각 (U+AC01) floors to 가 (U+AC00).
				sb.Append((char)(0xAC00 + ((c - 0xAC00) / 28) * 28));
			}
			nShow -= n;
		}
		GetComponent<Text>().text = sb.ToString();
	}

	int GetSteps()
	{
		int nSteps = 0;
		for (int i = 0; i < End.Length; i++)
		{
			nSteps += GetSteps(End[i]);
		}
		return nSteps;
	}

	int GetSteps(char _c)
	{
		if (eCodeType == CodeType.Code_Kor && _c >= 0xAC00 && _c <= 0xD7A3)
		{
			return ((_c - 0xAC00) % 28 == 0) ? 2 : 3;
		}
		return 1;
	}
}
