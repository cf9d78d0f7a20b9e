// Stand-in for the PlayFab client SDK: an in-process title, written from the game's calls.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using PlayFab.ClientModels;
using UnityEngine;

namespace PlayFab
{
    public static class PlayFabSettings { public static string TitleId; }

    public class PlayFabError
    {
        public string ApiEndpoint, ErrorMessage;
        public string GenerateErrorReport() => ApiEndpoint + ": " + ErrorMessage;
    }

    public static class PlayFabTitle
    {
        internal class Account
        {
            public string Id, CustomId, Name;
            public Dictionary<string, int> Stats = new Dictionary<string, int>();
            public Dictionary<string, int> VirtualCurrency = new Dictionary<string, int>(Max);
            public float Created = Time.time;
            public int Ticks;
        }
        /// <summary>
        /// This table holds each currency's recharge maximum, and also its opening balance, because
        /// every new Account copies it. PlayFab sets initial deposits separately from recharge
        /// maxima.
        /// </summary>
        internal static readonly Dictionary<string, int> Max = new Dictionary<string, int> { ["NE"] = 15, ["SW"] = 5, ["SL"] = 5 };
        internal static readonly List<Account> Accounts = new List<Account>();
        internal static Account Session;
        public static readonly Dictionary<string, string> Data = new Dictionary<string, string>();
        public static int RechargeSeconds = 60;

        public static void Reset() { Accounts.Clear(); Session = null; Data.Clear(); RechargeSeconds = 60; }

        public static void AddPlayer(string displayName, string statisticName, int value)
        {
            var a = New("device-" + (Accounts.Count + 1));
            a.Name = displayName;
            a.Stats[statisticName] = value;
        }

        internal static Account New(string customId)
        {
            var a = new Account { CustomId = customId, Id = (Accounts.Count + 1).ToString("X16") };
            Accounts.Add(a);
            return a;
        }

        /// <summary>
        /// One clock per account, started at its creation, adds a unit to every currency still
        /// under its maximum for each full RechargeSeconds of game time. It then returns the
        /// seconds to the next tick; PlayFab instead recharges each currency at its own rate.
        /// Example: created at 0, RechargeSeconds 60 and now 150 give t = 2, Ticks catches up to 2,
        /// and the result is ceil(180 - 150) = 30.
        /// </summary>
        internal static int Recharge(Account a)
        {
            int t = (int)((Time.time - a.Created) / RechargeSeconds);
            for (; a.Ticks < t; a.Ticks++)
                foreach (var k in Max.Keys) if (a.VirtualCurrency[k] < Max[k]) a.VirtualCurrency[k]++;
            return (int)Math.Ceiling(a.Created + (t + 1) * RechargeSeconds - Time.time);
        }
    }

    public static class PlayFabClientAPI
    {
        class Fail : Exception { public Fail(string m) : base(m) { } }
        static PlayFabTitle.Account Session => PlayFabTitle.Session;

        static void Run<T>(Func<T> work, Action<T> ok, Action<PlayFabError> err, bool login = true, [CallerMemberName] string api = null) => Engine.Later(() =>
        {
            string why = string.IsNullOrEmpty(PlayFabSettings.TitleId) ? "TitleId is not set" : login && Session == null ? "not logged in" : null;
            T r = default;
            if (why == null) try { r = work(); } catch (Fail e) { why = e.Message; }
            if (why == null) ok?.Invoke(r); else err?.Invoke(new PlayFabError { ApiEndpoint = api, ErrorMessage = why });
        });

        public static void LoginWithCustomID(LoginWithCustomIDRequest request, Action<LoginResult> resultCallback, Action<PlayFabError> errorCallback) =>
            Run(() =>
            {
                var a = PlayFabTitle.Accounts.Find(x => x.CustomId == request.CustomId);
                bool made = a == null;
                if (made && request.CreateAccount != true) throw new Fail("account not found for custom id " + request.CustomId);
                PlayFabTitle.Session = a ??= PlayFabTitle.New(request.CustomId);
                return new LoginResult { PlayFabId = a.Id, NewlyCreated = made };
            }, resultCallback, errorCallback, false);

        public static void UpdateUserTitleDisplayName(UpdateUserTitleDisplayNameRequest request, Action<UpdateUserTitleDisplayNameResult> resultCallback, Action<PlayFabError> errorCallback) =>
            Run(() =>
            {
                string n = request.DisplayName;
                if (n == null || n.Length < 3 || n.Length > 25) throw new Fail("display name must be 3 to 25 characters");
                if (PlayFabTitle.Accounts.Any(x => x != Session && x.Name == n)) throw new Fail("display name " + n + " is not available");
                Session.Name = n;
                return new UpdateUserTitleDisplayNameResult { DisplayName = n };
            }, resultCallback, errorCallback);

        public static void GetPlayerProfile(GetPlayerProfileRequest request, Action<GetPlayerProfileResult> resultCallback, Action<PlayFabError> errorCallback) =>
            Run(() => new GetPlayerProfileResult { PlayerProfile = new PlayerProfileModel { DisplayName = Session.Name } }, resultCallback, errorCallback);

        public static void GetTitleData(GetTitleDataRequest request, Action<GetTitleDataResult> resultCallback, Action<PlayFabError> errorCallback) =>
            Run(() => new GetTitleDataResult { Data = new Dictionary<string, string>(PlayFabTitle.Data) }, resultCallback, errorCallback);

        public static void UpdatePlayerStatistics(UpdatePlayerStatisticsRequest request, Action<UpdatePlayerStatisticsResult> resultCallback, Action<PlayFabError> errorCallback) =>
            Run(() =>
            {
                foreach (var u in request.Statistics) Session.Stats[u.StatisticName] = u.Value;
                return new UpdatePlayerStatisticsResult();
            }, resultCallback, errorCallback);

        public static void GetLeaderboard(GetLeaderboardRequest request, Action<GetLeaderboardResult> resultCallback, Action<PlayFabError> errorCallback) =>
            Run(() =>
            {
                string st = request.StatisticName;
                int p = request.StartPosition;
                return new GetLeaderboardResult
                {
                    Leaderboard = PlayFabTitle.Accounts.Where(a => a.Stats.ContainsKey(st)).OrderByDescending(a => a.Stats[st])
                        .Skip(p).Take(request.MaxResultsCount ?? 10)
                        .Select(a => new PlayerLeaderboardEntry { DisplayName = a.Name, PlayFabId = a.Id, StatValue = a.Stats[st], Position = p++ }).ToList()
                };
            }, resultCallback, errorCallback);

        public static void GetUserInventory(GetUserInventoryRequest request, Action<GetUserInventoryResult> resultCallback, Action<PlayFabError> errorCallback) =>
            Run(() =>
            {
                // Every currency reports the same SecondsToRecharge from the shared clock. The
                // result also has no item list, which PlayFab's inventory call returns as well.
                int s = PlayFabTitle.Recharge(Session);
                return new GetUserInventoryResult
                {
                    VirtualCurrency = new Dictionary<string, int>(Session.VirtualCurrency),
                    VirtualCurrencyRechargeTimes = PlayFabTitle.Max.ToDictionary(k => k.Key, k => new VirtualCurrencyRechargeTime { SecondsToRecharge = s, RechargeMax = k.Value })
                };
            }, resultCallback, errorCallback);

        public static void SubtractUserVirtualCurrency(SubtractUserVirtualCurrencyRequest request, Action<ModifyUserVirtualCurrencyResult> resultCallback, Action<PlayFabError> errorCallback) =>
            Run(() => Change(request.VirtualCurrency, -request.Amount), resultCallback, errorCallback);

        public static void AddUserVirtualCurrency(AddUserVirtualCurrencyRequest request, Action<ModifyUserVirtualCurrencyResult> resultCallback, Action<PlayFabError> errorCallback) =>
            Run(() => Change(request.VirtualCurrency, request.Amount), resultCallback, errorCallback);

        static ModifyUserVirtualCurrencyResult Change(string vc, int d)
        {
            if (!Session.VirtualCurrency.ContainsKey(vc ?? "")) throw new Fail("unknown virtual currency " + vc);
            PlayFabTitle.Recharge(Session);
            if (Session.VirtualCurrency[vc] + d < 0) throw new Fail("insufficient funds: " + vc + " balance " + Session.VirtualCurrency[vc]);
            return new ModifyUserVirtualCurrencyResult { VirtualCurrency = vc, Balance = Session.VirtualCurrency[vc] += d, BalanceChange = d };
        }
    }
}
