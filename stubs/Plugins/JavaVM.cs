// The test hook for the Java billing activity: MobileBridge.INAppBuy sends "CheckOutGo"/"BuyItem"
// to a Java activity (recorded in Engine.JavaCalls, no answer: unpaid). The real activity answers
// through PlayerPrefs "sango_InAppReturnResult" (1 bought, 2 or 3 failed, 4 and up canceled); a
// test's own JavaVM.ReportBillingResult(code) writes that answer.
using UnityEngine;

public static class JavaVM
{
	public static void ReportBillingResult(int code) { PlayerPrefs.SetInt("sango_InAppReturnResult", code); }
}
