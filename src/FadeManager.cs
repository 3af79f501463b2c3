/*
 * Draws a full-screen texture over the game in every OnGUI call, using fadeAlpha as its opacity.
 * LoadScene starts a coroutine that raises the alpha from 0 to 1 over the given duration, loads
 * the scene while the screen is covered, and then lowers the alpha back to 0. The object persists
 * across the load, so one overlay spans both scenes.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// フェードイン・アウトを行うクラス
/// </summary>
public class FadeManager : SingletonMonoBehaviour<FadeManager> {
	private const float DefaultDuration = 0.5f;
	private float fadeAlpha;
	private Color fadeColor = Color.black;

	protected override void Awake () {
		base.Awake();
		DontDestroyOnLoad(this);
	}

	private void OnGUI () {
		fadeColor.a = fadeAlpha;
		GUI.color = fadeColor;
		GUI.DrawTexture(new Rect(0f, 0f, Screen.width, Screen.height), Texture2D.whiteTexture);
	}

	/// <summary>
	/// フェード処理を挟んでのシーン遷移
	/// </summary>
	/// <param name="scene">遷移したいシーン名</param>
	/// <param name="duration">遅延の時間</param>
	public void LoadScene (string scene, float duration = DefaultDuration) {
		StartCoroutine(TransitionScene(scene, duration));
	}

	/// <summary>
	/// シーン遷移をコルーチンで実行
	/// </summary>
	/// <param name="scene">遷移したいシーン名</param>
	/// <param name="duration">遅延の時間</param>
	private IEnumerator TransitionScene (string scene, float duration) {
		float time = 0f;
		// At about 60 frames per second, a duration of 0.5 takes about 30 frames. Lerp clamps t
		// above 1 on the last step.
		while (time <= duration) {
			fadeAlpha = Mathf.Lerp(0f, 1f, time / duration);
			time += Time.deltaTime;
			yield return 0;
		}

		SceneManager.LoadScene(scene);

		time = 0f;
		while (time <= duration) {
			fadeAlpha = Mathf.Lerp(1f, 0f, time / duration);
			time += Time.deltaTime;
			yield return 0;
		}
		// The last loop step can leave a small alpha above 0, so it is zeroed here.
		fadeAlpha = 0f;
	}
}
