/*
 * Plays the end-of-turn report scenario. PlayUtage first builds the injury message, which also
 * sets ProficiencyOfChange. The coroutine then computes revenue, soldier cost and monthly cost
 * with GameParameters and stores revenue minus cost in CapitalOfChange. It waits until the engine
 * exposes every report key, writes the values, jumps to Report and calls back when the scenario
 * ends. Neither change field is applied to countryData here; callers read them.
 */
using System;
using System.Linq;
using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using Utage;

/// <summary>
/// ターン終了時に、結果報告のイベントを発生させる
/// </summary>
public class UtageReportEvent : MonoBehaviour
{
    public int CapitalOfChange;
    public int ProficiencyOfChange;
    
    /// <summary>
    /// イベント実施メソッド
    /// </summary>
    /// <param name="engine">シナリオエンジン</param>
    /// <param name="countryData">国のデータ</param>
    public void PlayUtage(AdvEngine engine, CountryData countryData, UnityEngine.Events.UnityAction callback)
    {
        StartCoroutine(PlaySinario(engine, countryData, CreateReportMessage(countryData), callback));
    }

    /// <summary>
    /// シナリオ再生
    /// </summary>
    /// <param name="engine">シナリオエンジン</param>
    /// <param name="countryData">国のデータ</param>
    /// <param name="msg">武将が負傷中の時の文言</param>
    private IEnumerator PlaySinario(AdvEngine engine, CountryData countryData, string msg, UnityAction callback)
    {
        int revenue = GameParameters.CalcRevenue(countryData);
        int soldierCost = GameParameters.CalcSoldierCost(countryData);
        int cost = GameParameters.CalcMonthlyCost(countryData);

        // E.g. revenue 1200 and cost 900 give 300; a negative value means the month ran at a loss.
        CapitalOfChange = revenue - cost;
        var keys = new[] {"reportCapital", "reportRevenue", "reportCost", "reportUnitCost", "reportSoldierCost", "reportMsg", "reportMsgSkipFlg"};
        // Keys are polled in order every 0.1 s, so no value is written until all seven exist.
        foreach (var key in keys)
        {
            // シナリオエンジンのパラメータ変更
            while (!engine.Param.TryGetParameter(key, out var dummy))
            {
                yield return new WaitForSeconds(0.1f);
            }
        }
        
        engine.Param.SetParameterInt(keys[0], CapitalOfChange);
        engine.Param.SetParameterInt(keys[1], revenue);
        engine.Param.SetParameterInt(keys[2], cost);
        engine.Param.SetParameterInt(keys[4], soldierCost);
        engine.Param.SetParameterString(keys[5], msg);
        // True when msg is empty, which happens when ComebackMilitaryInfos has no entries.
        engine.Param.SetParameterBoolean(keys[6], msg.Equals(string.Empty));

        // ジャンプ
        engine.JumpScenario("Report");
            
        // シナリオが終了するまで待機
        while (!engine.IsEndScenario)
        {
            yield return 0;
        }

        callback();
    }

    /// <summary>
    /// 負傷中の武将に関する報告メッセージ作成
    /// </summary>
    /// <returns>報告メッセージ</returns>
    private string CreateReportMessage(CountryData countryData)
    {
        string ret = string.Empty;

        // Positive proficiency is marked to drop by 3 this turn; zero or below is marked
        // unchanged.
        if (0 < countryData.Proficiency)
        {
            ProficiencyOfChange = -3;
        }
        else
        {
            ProficiencyOfChange = 0;   
        }
        
        // 負傷している武将がいないのであれば返却
        if (countryData.ComebackMilitaryInfos.Count <= 0) return ret;

        string unitName = string.Empty;
        foreach (var unitInfo in countryData.HaveUnitInfos)
        {
            // 負傷中以外の武将だったら、報告メッセージに入れない
            if (unitInfo.State != CountryData.UnitInfo.WorkState.Injured) continue;
            
            // Injured unit names are joined with "と", e.g. units A and B give "AとB".
            if (unitName.Equals(string.Empty))
            {
                unitName += UnitTable.Instance.Datas[unitInfo.Id].Name;
            }
            else
            {
                unitName += "と" + UnitTable.Instance.Datas[unitInfo.Id].Name;
            }
        }

        int wounded_military = 0;
        // Sums the soldiers across every returning entry for the message.
        foreach (var comebackMilitaryInfo in countryData.ComebackMilitaryInfos)
        {
            wounded_military += comebackMilitaryInfo.Militarys;
        }

        if (!ret.Equals(string.Empty)) ret += "\n";
        ret += $"{unitName}、そして兵士{wounded_military}人が負傷中のため任務につけません。";

        return ret;
    }
}
