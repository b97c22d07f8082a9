using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class CouponTests : GameTest
{
	[Fact]
	public void CouponCodeIsCheckedByFormatAndSignAndUsedOncePerSign()
	{
		CouponDB.Init();
		CouponDB.ReSet();

		Assert.True(CouponDB.Compare("1234-2844-ABCD-EFGH"));
		Assert.False(CouponDB.Compare("0234-2844-ABCD-EFGH"));
		Assert.False(CouponDB.Compare("1234-5555-ABCD-EFGH"));
		Assert.False(CouponDB.Compare("1234-2844-ABCDE-FGH"));
		Assert.False(CouponDB.Compare("1234-2844-ABCD-EFGHI"));

		Assert.Equal(0, CouponDB.GetState("1234-2844-ABCD-EFGH"));
		CouponDB.SetState("1234-2844-ABCD-EFGH", 1);
		Assert.Equal(1, CouponDB.GetState("9876-2844-WXYZ-QRST"));
		Assert.Equal(0, CouponDB.GetState("9876-4318-WXYZ-QRST"));
	}

	[Fact]
	public void CouponPopupRefusesAMalformedCodeAndAnAcceptedCodeGivesNothingAfterTheExpiry()
	{
		LocalBoot.Logo();
		CouponDB.ReSet();
		CouponPopup popup = null;
		Engine.Build(() =>
		{
			popup = new GameObject("CouponPopup").AddComponent<CouponPopup>();
			popup.txtAsk = new GameObject("txtAsk").AddComponent<Text>();
			popup.iptCoupon = new GameObject("iptCoupon").AddComponent<InputField>();
			popup.present = new GameObject("CouponPresentPopup").AddComponent<CouponPresentPopup>();
			popup.present.Frames = new GameObject[4];
			for (int i = 0; i < 4; i++)
			{
				popup.present.Frames[i] = new GameObject("Frame" + i);
				new GameObject("Image").AddComponent<Image>().transform.SetParent(popup.present.Frames[i].transform);
				new GameObject("Text").AddComponent<Text>().transform.SetParent(popup.present.Frames[i].transform);
			}
		});
		popup.Init();
		popup.Show();

		popup.iptCoupon.text = "1234-2844-ABCDE-FGH";
		popup.OnBtnOk();
		Assert.Equal("잘못된 쿠폰번호입니다.", popup.txtAsk.text);
		Assert.False(popup.present.gameObject.activeSelf);

		// the code's sign is valid, but the coupons ended on 2019-06-30: the present popup opens empty
		popup.iptCoupon.text = "1234-2844-ABCD-EFGH\r\n";
		popup.OnBtnOk();
		Assert.Equal("쿠폰번호 입력 성공!", popup.txtAsk.text);
		Assert.True(popup.present.gameObject.activeSelf);
		Assert.All(popup.present.nCodes, c => Assert.Equal(-1, (int)c));
		Assert.All(popup.present.Frames, f => Assert.False(f.activeSelf));
	}
}
