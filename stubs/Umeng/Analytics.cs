// Stand-in for the Umeng game analytics SDK for Unity (Umeng.Analytics, Umeng.GA): records each call and sends nothing.
using System.Collections.Generic;
using UnityEngine;

namespace Umeng
{
    public class Analytics
    {
        private static bool s_logEnabled;

        // Stand-in only: the calls made so far, one line each, e.g. "Buy(diamond_60, 1, 30)".
        public static readonly List<string> Recorded = new List<string>();

        protected static void Record(string call, params object[] args)
        {
            string line = call + "(" + string.Join(", ", args) + ")";
            Recorded.Add(line);
            if (s_logEnabled)
            {
                Debug.Log("Umeng: " + line);
            }
        }

        public static void StartWithAppKeyAndChannelId(string appKey, string channelId)
        {
            Record("StartWithAppKeyAndChannelId", appKey, channelId);
        }

        /// <summary>
        /// Unlike every other call here, this one is not added to Recorded; it only sets whether
        /// Record also echoes each later call to the Unity console.
        /// </summary>
        public static void SetLogEnabled(bool value)
        {
            s_logEnabled = value;
        }

        public static void SetLogEncryptEnabled(bool value)
        {
            Record("SetLogEncryptEnabled", value);
        }

        public static void Event(string eventId)
        {
            Record("Event", eventId);
        }
    }

    public class GA : Analytics
    {
        public enum PaySource
        {
            GooglePlay
        }

        public enum BonusSource
        {
            战利品,
            系统奖励,
            赛季奖励,
            每周奖励,
            通关奖励,
            每日任务
        }

        public static void SetUserLevel(int level)
        {
            Record("SetUserLevel", level);
        }

        public static void StartLevel(string level)
        {
            Record("StartLevel", level);
        }

        public static void FinishLevel(string level)
        {
            Record("FinishLevel", level);
        }

        public static void FailLevel(string level)
        {
            Record("FailLevel", level);
        }

        public static void Pay(double cash, PaySource source, double coin)
        {
            Record("Pay", cash, source, coin);
        }

        public static void Buy(string item, int amount, double price)
        {
            Record("Buy", item, amount, price);
        }

        public static void Bonus(double coin, BonusSource source)
        {
            Record("Bonus", coin, source);
        }

        public static void Bonus(string item, int amount, double price, BonusSource source)
        {
            Record("Bonus", item, amount, price, source);
        }

        public static void ProfileSignIn(string userId)
        {
            Record("ProfileSignIn", userId);
        }

        public static void ProfileSignOff()
        {
            Record("ProfileSignOff");
        }
    }
}
