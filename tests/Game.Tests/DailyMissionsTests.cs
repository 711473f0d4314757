using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The menu's daily missions panel: the handler with its texts, overlays and reroll buttons as children.
internal sealed class DailyHost
{
    public DailyMissionsHandler handler;
    public Text[] timers, counters;
    public GameObject[] rerollObj;
    public GameObject refreshText, completedText, deactive1, deactive2;
    public DailyMissionsHandler.Descriptions panel1, panel2;

    internal static MissionDataObject Mission(string name, int easyCash, int easyGold, int normalCash, int normalGold, int hardCash, int hardGold)
    {
        var m = ScriptableObject.CreateInstance<MissionDataObject>();
        m.name = name;
        m.SubTitle = name + " title";
        m.Description = name + " text";
        m.EasyMoneyReward = easyCash; m.EasyGoldReward = easyGold;
        m.MediumMoneyReward = normalCash; m.MediumGoldReward = normalGold;
        m.HardMoneyReward = hardCash; m.HardGoldReward = hardGold;
        return m;
    }

    internal static DailyHost Build(params MissionDataObject[] missions)
    {
        var host = new DailyHost();
        var go = new GameObject("DailyMissions");
        go.SetActive(false);
        var t = go.transform;
        GameObject Overlay(string name)
        {
            var o = new GameObject(name);
            o.transform.SetParent(t);
            o.SetActive(false);
            return o;
        }
        DailyMissionsHandler.Descriptions Panel(string name) => new DailyMissionsHandler.Descriptions
        {
            missionName = FlowHost.Text(name + "Name", t), missionDescription = FlowHost.Text(name + "Description", t),
            missionOverview = FlowHost.Text(name + "Overview", t), gold = FlowHost.Text(name + "Gold", t), Money = FlowHost.Text(name + "Money", t),
        };
        host.timers = new[] { FlowHost.Text("Timer1", t), FlowHost.Text("Timer2", t) };
        host.counters = new[] { FlowHost.Text("Rerolls1", t), FlowHost.Text("Rerolls2", t) };
        host.rerollObj = new[] { new GameObject("Reroll1"), new GameObject("Reroll2") };
        foreach (var r in host.rerollObj) r.transform.SetParent(t);
        host.refreshText = Overlay("RefreshText");
        host.completedText = Overlay("CompletedText");
        host.deactive1 = Overlay("Mission1Deactive");
        host.deactive2 = Overlay("Mission2Deactive");
        host.panel1 = Panel("Mission1");
        host.panel2 = Panel("Mission2");

        var h = host.handler = go.AddComponent<DailyMissionsHandler>();
        h.missions = missions;
        h.timers = host.timers;
        h.rerollCounters = host.counters;
        h.rerollObj = host.rerollObj;
        h.refreshText = host.refreshText;
        h.missionsCompletedText = host.completedText;
        h.mission1Deactive = host.deactive1;
        h.mission2Deactive = host.deactive2;
        h.DescriptionComponentsMission1 = host.panel1;
        h.DescriptionComponentsMission2 = host.panel2;
        go.SetActive(true);
        return host;
    }
}

public class DailyMissionsTests : TestHost
{
}
