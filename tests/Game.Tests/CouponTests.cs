using Xunit;

public class CouponTests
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
}
