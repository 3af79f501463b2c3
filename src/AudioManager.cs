/*
 * Loads every AudioClip in the BGM and SE resource folders into name-keyed dictionaries at Awake
 * and plays them through AudioSource components added to this GameObject, which is kept across
 * scene loads. One source loops background music, while sound effects draw from a pool that finds
 * an idle source first and grows on demand up to PlaySeMax. Ready must run before any play call,
 * because it creates the music source and fills both dictionaries. Names missing from a dictionary
 * throw ArgumentException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// BGMやSEを再生します
/// ResourcesフォルダにAudioを入れるようにしてください
/// </summary>
public class AudioManager : SingletonMonoBehaviour<AudioManager> {
	/// <summary> BGMのリソースパス </summary>
	private readonly string BgmResourcePath = "Audio/BGM";
	/// <summary> SEのリソースパス </summary>
	private readonly string SeResourcePath = "Audio/SE";
	/// <summary> SEの最大同時再生数 </summary>
	private readonly int PlaySeMax = 10;

	private List<AudioClip> bgmList;
	private List<AudioClip> seList;
	private AudioSource bgmSource;
	/// <summary>
	/// Pool of effect sources, filled lazily by PlaySe and never shrunk, so idle sources are
	/// reused.
	/// </summary>
	private List<AudioSource> seSources;

	private Dictionary<string, AudioClip> bgmDict = new Dictionary<string, AudioClip>();
	private Dictionary<string, AudioClip> seDict = new Dictionary<string, AudioClip>();

	protected override void Awake () {
		base.Awake();
		DontDestroyOnLoad(this);
		Ready();
	}

	/// <summary> 事前準備を行います </summary>
	private void Ready () {
		// 各シーンにAudioListenerが設置されているか確認
		if (FindObjectsOfType<AudioListener>().All(o => !o.enabled))
			gameObject.AddComponent<AudioListener>();

		// 各AudioSourceの作成
		bgmSource = gameObject.AddComponent<AudioSource>();
		seSources = new List<AudioSource>();

		// Audioの読み込み、格納
		AudioClip[] bgms = Resources.LoadAll<AudioClip>(BgmResourcePath);
		// Keys are asset names, and Dictionary.Add throws if two clips in one folder share a name.
		foreach (AudioClip au in bgms)
			bgmDict.Add(au.name, au);
		AudioClip[] ses = Resources.LoadAll<AudioClip>(SeResourcePath);
		foreach (AudioClip au in ses)
			seDict.Add(au.name, au);
	}

	/// <summary> BGMを再生します </summary>
	/// <param name="bgmName">再生するBGM</param>
	public void PlayBgm (string bgmName) {
		// The lookup runs first, so an unknown name leaves the current track untouched.
		if (!bgmDict.ContainsKey(bgmName))
			throw new ArgumentException(string.Format("{0}は存在しません、{1}を確認してください", bgmName, BgmResourcePath));

		// 同じBGMが再生中の場合は、スキップ
		if (bgmSource.clip == bgmDict[bgmName] && bgmSource.isPlaying)
			return;

		// BGMの設定
		bgmSource.Stop();
		bgmSource.clip = bgmDict[bgmName];
		bgmSource.loop = true;
		// Loop and volume are reapplied on every switch, so a volume changed elsewhere is reset
		// here.
		bgmSource.volume = 0.1f;
		bgmSource.Play();
	}

	/// <summary> BGMを停止します </summary>
	public void StopBgm () {
		bgmSource.Stop();
	}

	/// <summary> SEを再生します </summary>
	/// <param name="seName">再生するSE名</param>
	/// <param name="delay">効果音を再生するまでの時間</param>
	public void PlaySe (string seName, float delay = 0f) {
		if (!seDict.ContainsKey(seName))
			throw new ArgumentException(string.Format("{0}は存在しません、{1}を確認してください", seName, SeResourcePath));

		// 対応したAudioSourceが動いていなければ、再生
		AudioSource source = seSources.FirstOrDefault(s => !s.isPlaying);

		// すべて再生中なら、新しく作成
		if (source == null) {
			// With 10 sources all busy, an eleventh request returns without sound rather than
			// cutting one off.
			if (PlaySeMax <= seSources.Count)
				return;
			source = gameObject.AddComponent<AudioSource>();
			seSources.Add(source);
		}

		// SEの設定
		source.clip = seDict[seName];
		source.volume = 0.1f;
		// The sign is dropped, so a delay of -0.5 plays after 0.5 seconds.
		delay = Math.Abs(delay);
		if (delay <= 0f) {
			source.Play();
		} else {
			source.PlayDelayed(delay);
		}
	}

	/// <summary> SEを停止します </summary>
	public void StopSe () {
		seSources.ForEach(s => s.Stop());
	}
}
