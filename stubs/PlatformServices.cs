// Stand-in for the phone's platform services behind the game's PlatformManager (the native plug-ins:
// store, ads, offer wall, leaderboard, posting, analytics, review prompt, vibration, native dialog and
// the remote sale setting), which are not in the repository. Each reports through Engine.Report that it
// was asked. The store answers every purchase unpaid; only a test's own call (Store.AnswerPaidForTest)
// makes the next answer paid. The offer wall gives no reward unless a test's own call (OfferWall.RewardForTest)
// reports one to the game. The native dialog stays open until the host presses one of its buttons
// (Dialog.Press). The remote sale setting is off unless the data folder's saved settings turn it on
// (PlayerPrefs key REMOTE_SALE = 1).
using System;
using UnityEngine;

public static class PlatformServices
{
	public static class Store
	{
		/// <summary>Set by a test only: the next purchase is answered paid.</summary>
		public static bool AnswerPaidForTest;

		public static void Purchase(string product, Action<string, bool> onAnswer)
		{
			bool paid = AnswerPaidForTest;
			AnswerPaidForTest = false;
			Engine.Report("store: " + product + (paid ? " paid" : " unpaid"));
			onAnswer(product, paid);
		}
	}

	public static class Ads
	{
		public static void ShowBanner() { Engine.Report("ads: banner"); }
	}

	public static class OfferWall
	{
		private static Action<int> s_onReward;

		public static void Show(Action<int> onReward)
		{
			s_onReward = onReward;
			Engine.Report("offer wall: shown");
		}

		/// <summary>Called by a test only: the offer wall shown last reports a reward of that much gold.</summary>
		public static void RewardForTest(int gold)
		{
			Engine.Report("offer wall: reward " + gold);
			if(s_onReward != null) s_onReward(gold);
		}
	}

	public static class Leaderboard
	{
		public static void Show() { Engine.Report("leaderboard: shown"); }
	}

	public static class Posting
	{
		public static void Post() { Engine.Report("posting: asked"); }
	}

	public static class Analytics
	{
		public static void Log(string text) { Engine.Report("analytics: " + text); }
	}

	public static class Review
	{
		public static void Ask() { Engine.Report("review: asked"); }
	}

	public static class Vibrator
	{
		public static void Vibrate() { Engine.Report("vibration"); }
	}

	public static class Remote
	{
		public static void Fetch() { Engine.Report("remote settings: asked"); }
		public static bool Sale { get { return 1 == PlayerPrefs.GetInt("REMOTE_SALE", 0); } }
	}

	/// <summary>The native alert: one at a time, answered by the host.</summary>
	public static class Dialog
	{
		private static string[] s_buttons;
		private static Action<string> s_onButton;

		public static void Show(string title, string message, string[] buttons, Action<string> onButton)
		{
			s_buttons = buttons;
			s_onButton = onButton;
			Engine.Report("dialog: " + title + " / " + message + " [" + string.Join("] [", buttons) + "]");
		}

		/// <summary>The host presses a button of the open dialog; false when there is no such button.</summary>
		public static bool Press(string button)
		{
			if(s_buttons == null || Array.IndexOf(s_buttons, button) < 0)
			{
				Engine.Report("dialog: no button " + button);
				return false;
			}
			Action<string> onButton = s_onButton;
			s_buttons = null;
			s_onButton = null;
			Engine.Report("dialog: pressed " + button);
			onButton(button);
			return true;
		}
	}
}
