// Stand-in for the TalkingData analytics SDK: it keeps each event it is given (readable by a test)
// and logs it to the console; it sends nothing anywhere.
using System;
using System.Collections.Generic;

public enum AccountType { ANONYMOUS, REGISTERED }

public static class TalkingDataGA
{
    /// <summary>Every event given to the SDK, in order: its name and its values.</summary>
    public static readonly List<KeyValuePair<string, object[]>> Events = new List<KeyValuePair<string, object[]>>();

    internal static void Keep(string name, params object[] values)
    {
        Events.Add(new KeyValuePair<string, object[]>(name, values));
        Console.WriteLine("[analytics] " + name + " " + string.Join(", ", values));
    }

    public static void OnStart(string appId, string channelId) => Keep("OnStart", appId, channelId);

    public static void OnEvent(string actionId, Dictionary<string, object> parameters)
    {
        var values = new List<object> { actionId };
        foreach (var item in parameters) values.Add(item.Key + "=" + item.Value);
        Keep("OnEvent", values.ToArray());
    }
}

public static class TDGAMission
{
    public static void OnBegin(string missionId) => TalkingDataGA.Keep("Mission.OnBegin", missionId);
    public static void OnCompleted(string missionId) => TalkingDataGA.Keep("Mission.OnCompleted", missionId);
}

public static class TDGAItem
{
    public static void OnUse(string item, int itemNumber) => TalkingDataGA.Keep("Item.OnUse", item, itemNumber);
}

public class TDGAAccount
{
    readonly string accountId;
    TDGAAccount(string accountId) { this.accountId = accountId; }

    public static TDGAAccount SetAccount(string accountId)
    {
        TalkingDataGA.Keep("Account.SetAccount", accountId);
        return new TDGAAccount(accountId);
    }

    public void SetAccountName(string accountName) => TalkingDataGA.Keep("Account.SetAccountName", accountId, accountName);
    public void SetAccountType(AccountType type) => TalkingDataGA.Keep("Account.SetAccountType", accountId, type);
}

public static class TDGAVirtualCurrency
{
    public static void OnChargeRequest(string orderId, string iapId, double currencyAmount, string currencyType,
        double virtualCurrencyAmount, string paymentType) =>
        TalkingDataGA.Keep("VirtualCurrency.OnChargeRequest", orderId, iapId, currencyAmount, currencyType, virtualCurrencyAmount, paymentType);
}
