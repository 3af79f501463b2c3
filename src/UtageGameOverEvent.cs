/*
 * Plays the game-over scenario in the Utage engine from a coroutine. It writes the player's name
 * first and invokes the callback once the scenario ends.
 */
using System.Collections;
using UnityEngine;
using Utage;
using UnityEngine.Events;

/// <summary>
/// 領土を奪われゲームオーバーになるイベントを発生させる
/// </summary>
public class UtageGameOverEvent : MonoBehaviour
{
    public void PlayUtage(AdvEngine engine, UnityEngine.Events.UnityAction callback)
    {
        StartCoroutine(PlaySinario(engine, callback));
    }

    private IEnumerator PlaySinario(AdvEngine engine, UnityAction callback)
    {
        // シナリオエンジンのパラメータ変更
        while (!engine.Param.TryGetParameter("playerName", out var dummy))
        {
            // Polls every 0.1 s until the engine reports a playerName parameter; only then is it
            // overwritten.
            yield return new WaitForSeconds(0.1f);
        }
        engine.Param.SetParameterString("playerName", SingletonMonoBehaviour<DataManager>.Instance.Profile.PlayerName);

        // ジャンプ
        engine.JumpScenario("GameOver");
        
        // シナリオが終了するまで待機
        while (!engine.IsEndScenario)
        {
            // Rechecks once per frame.
            yield return 0;
        }
        
        callback();
    }
}
