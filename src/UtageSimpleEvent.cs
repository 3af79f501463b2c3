/*
 * Jumps the Utage engine to the named scenario and, in a coroutine, waits for IsEndScenario before
 * invoking the callback.
 */
using System.Collections;
using UnityEngine;
using Utage;
using UnityEngine.Events;

/// <summary>
/// 固定のシナリオを再生するシンプルイベント
/// </summary>
public class UtageSimpleEvent : MonoBehaviour
{
    /// <summary>
    /// イベント実施メソッド
    /// </summary>
    /// <param name="engine">シナリオエンジン</param>
    /// <param name="sinarioName">シナリオの名前</param>
    /// <param name="callback">シナリオ後に実行するコールバック</param>
    public void PlayUtage(AdvEngine engine, string sinarioName, UnityAction callback)
    {
        StartCoroutine(PlaySinario(engine, sinarioName, callback));
    }

    private IEnumerator PlaySinario(AdvEngine engine, string sinarioName, UnityAction callback)
    {
        // ジャンプ
        engine.JumpScenario(sinarioName);
            
        // シナリオが終了するまで待機
        while (!engine.IsEndScenario)
        {
            // Yielding 0 resumes on the next frame, so the check runs once per frame.
            yield return 0;
        }
        
        callback();
    }
}
