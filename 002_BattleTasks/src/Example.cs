/*
 * Starts Umeng analytics with logging on, then shows two buttons that report the start and finish
 * of one level.
 */
using UnityEngine;

public class Example : MonoBehaviour
{
	private void Start()
	{
		Umeng.Analytics.StartWithAppKeyAndChannelId("YOUR_UMENG_APP_KEY", "");
		Umeng.Analytics.SetLogEnabled(true);
	}

	private void OnGUI()
	{
		if (GUI.Button(new Rect(150f, 100f, 500f, 100f), "设置关卡"))
		{
			Umeng.GA.StartLevel("关卡1");
		}
		if (GUI.Button(new Rect(150f, 300f, 500f, 100f), "通过关卡"))
		{
			Umeng.GA.FinishLevel("关卡1");
		}
	}
}
