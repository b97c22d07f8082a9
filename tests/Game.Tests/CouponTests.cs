/*
 * Checks CouponDB's format and sign rules and its used state, then the coupon popup's answers to a
 * malformed code and to a valid one.
 */
using Xunit;

public class CouponTests : GameTest
{
	[Fact]
	public void CouponCodeIsCheckedByFormatAndSignAndUsedOncePerSign()
	{
		CouponDB.Init();
		CouponDB.ReSet();

		Assert.True(CouponDB.Compare("1234-2844-ABCD-EFGH"));
		// A code needs four groups of four. A first group starting with 0 fails, and so does a
		// wrong second group, a 5-and-3 split or a five-letter last group.
		Assert.False(CouponDB.Compare("0234-2844-ABCD-EFGH"));
		Assert.False(CouponDB.Compare("1234-5555-ABCD-EFGH"));
		Assert.False(CouponDB.Compare("1234-2844-ABCDE-FGH"));
		Assert.False(CouponDB.Compare("1234-2844-ABCD-EFGHI"));

		Assert.Equal(0, CouponDB.GetState("1234-2844-ABCD-EFGH"));
		// The used state follows the second group. Marking one code used marks another code with
		// "2844", but not one with "4318".
		CouponDB.SetState("1234-2844-ABCD-EFGH", 1);
		Assert.Equal(1, CouponDB.GetState("9876-2844-WXYZ-QRST"));
		Assert.Equal(0, CouponDB.GetState("9876-4318-WXYZ-QRST"));
	}

	[Fact]
	public void CouponPopupRefusesAMalformedCodeAndAnAcceptedCodeGivesNothingAfterTheExpiry()
	{
		SettingPoup setting = SettingTests.Open();
		CouponDB.ReSet();
		CouponPopup popup = setting.coupon;
		RobyBoot.Click(setting, "account/btnCoupon");

		popup.iptCoupon.text = "1234-2844-ABCDE-FGH";
		RobyBoot.Click(popup, "btnOk");
		Assert.Equal("잘못된 쿠폰번호입니다.", popup.txtAsk.text);
		Assert.False(popup.present.gameObject.activeSelf);

		// the code's sign is valid, but the coupons ended on 2019-06-30: the present popup opens empty
		popup.iptCoupon.text = "1234-2844-ABCD-EFGH\r\n";
		RobyBoot.Click(popup, "btnOk");
		Assert.Equal("쿠폰번호 입력 성공!", popup.txtAsk.text);
		Assert.True(popup.present.gameObject.activeSelf);
		Assert.All(popup.present.nCodes, c => Assert.Equal(-1, (int)c));
		Assert.All(popup.present.Frames, f => Assert.False(f.activeSelf));
	}
}
