/*
 * Plays the country's reserved scenario and then reads back what it left in the engine: up to two
 * unit ids to add, and the next scenario name to reserve. playerName is written before the jump.
 * Each parameter is polled every 0.1 s until the engine has it. The callback runs only after
 * ReservedSinarioName has been replaced.
 */
using System.Collections;
using UnityEngine;
using Utage;
using UnityEngine.Events;

/// <summary>
/// 特殊シナリオを再生する
/// </summary>
public class UtageSpecificEvent : MonoBehaviour
{
    public void PlayUtage(AdvEngine engine, CountryData countryData, UnityAction callback)
    {
        StartCoroutine(PlaySinario(engine, countryData, callback));
    }

    private IEnumerator PlaySinario(AdvEngine engine, CountryData countryData, UnityAction callback)
    {
        // シナリオエンジンのパラメータ変更
        while (!engine.Param.TryGetParameter("playerName", out var dummy))
        {
            yield return new WaitForSeconds(0.1f);
        }
        engine.Param.SetParameterString("playerName", SingletonMonoBehaviour<DataManager>.Instance.Profile.PlayerName);

        // ジャンプ
        engine.JumpScenario(countryData.ReservedSinarioName);
            
        // シナリオが終了するまで待機
        while (!engine.IsEndScenario)
        {
            yield return 0;
        }

        // 武将データを仲間に加える
        var keys = new[] {"addUnit1", "addUnit2"};
        foreach (var key in keys)
        {
            // シナリオエンジンからパラメータを取得
            object unitId;
            while (!engine.Param.TryGetParameter(key, out unitId))
            {
                yield return new WaitForSeconds(0.1f);
            }

            // -1 marks an empty slot. The cast needs the stored value to be a boxed int. After a
            // unit is added, the slot is reset to -1 so the next scenario does not add that unit
            // again.
            if ((int)unitId != -1)
            {
                SingletonMonoBehaviour<DataManager>.Instance.Country.AddUnit((int)unitId);
                engine.Param.SetParameterInt(key, -1);
            }
        }

        // 次のシナリオに進めるためのフラグをリセット
        object nextSinario;
        while (!engine.Param.TryGetParameter("nextSinarioName", out nextSinario))
        {
            yield return new WaitForSeconds(0.1f);
        }

        // Replaces the reservation with the nextSinarioName value, converted with ToString.
        SingletonMonoBehaviour<DataManager>.Instance.Country.ReservedSinarioName = nextSinario.ToString();
        Debug.Log($"次のシナリオは{SingletonMonoBehaviour<DataManager>.Instance.Country.ReservedSinarioName}です。");
        
        callback();
    }
}
