/*
 * Plays one story text as an upward-scrolling crawl. Another scene calls the static SetParameter
 * before loading this one to choose the story number and the scene that follows. Start loads
 * "StoryText/storyNN" from Resources, substitutes the player name, picks Ending or Castle BGM and
 * begins scrolling. Update raises the text each frame, faster while the mouse button is held. Once
 * the text passes y 0, it is pinned there, and the next button appears and fades to nextSceneName.
 * The static fields outlive scene loads, so the latest SetParameter call decides what plays.
 */
using System;

using UnityEngine;
using UnityEngine.UI;

namespace LastSaga.Scripts.Story
{
    public class SceneController : MonoBehaviour
    {
        //エンディング用ストーリーを指定することがある為、ストーリーファイル名の番号の初期位置をここで定義する
        public static readonly int HeadStoryIndexOfEnding = 10;
        public static readonly int TailStoryIndexOfEnding = 19;

        private static int loadStoryIndex;
        /// <summary>
        /// Used only if no SetParameter call has been made.
        /// </summary>
        private static string nextSceneName = "History";

        //表示するストーリーのテキストUI
        [SerializeField] private Text storyText;

        //次へボタン
        [SerializeField] private Button nextButton;

        //テキストをスクロールする速さ
        [SerializeField] private float textMoveNormalSpeed;
        [SerializeField] private float textMoveHighSpeed;

        //テスト用
        //trueだとこのシーンを最初に開いた時に以下の番号のストーリーを自動で開いてくれます
        [SerializeField] private bool isSceneTest;

        //上をtrueにした際に渡されるストーリーファイル名の番号
        [SerializeField] private int testLoadStoryIndex;

        //テスト用ここまで

        //スクロール中か
        private bool isScrolling;

        //連打防止
        private bool isPressed = false;

        //ストーリーファイルの番号の最大値
        private readonly int StoryIndexMax = 20;

        public static void SetParameter(int storyIndex, string sceneName)
        {
            loadStoryIndex = storyIndex;
            nextSceneName = sceneName;
        }

        private void Start()
        {
            // The text starts 1333 units below its resting place; at a normal speed of 200 units
            // per second it takes about 6.7 seconds to reach y 0.
            storyText.rectTransform.localPosition = new Vector2(0f, -1333f);

            // An out-of-range number is only logged; loading still runs with that number in the
            // file name, e.g. 25 gives "story25".
            if (loadStoryIndex < 0 || StoryIndexMax < loadStoryIndex)
            {
                Debug.LogError(string.Format("ストーリーファイルの指定が範囲外です 範囲:0～{0} 指定:{1}", StoryIndexMax, loadStoryIndex));
            }

            //エンディングストーリーならEnding、それ以外ならCastleのBGM再生
            var isEndingStory = HeadStoryIndexOfEnding <= loadStoryIndex && loadStoryIndex <= TailStoryIndexOfEnding;
            SingletonMonoBehaviour<AudioManager>.Instance.PlayBgm(isEndingStory ? "Ending" : "Castle");

            //ストーリーのテキストファイル取得
            var file = (TextAsset)Resources.Load(string.Format("StoryText/story{0:D2}", loadStoryIndex));

            //テキスト読み込み、置き換えた後表示
            storyText.text = ReplaseStoryText(file.text);

            //次へボタン プレイヤーが画面を見れる状態になるまでは非アクティヴ
            nextButton.gameObject.SetActive(false);

            //表示スタート
            isScrolling = true;
        }

        /// <summary>
        /// Speed times Time.deltaTime keeps the scroll rate the same at any frame rate.
        /// </summary>
        private void Update()
        {
            //スクロールの開始、終了
            if (!isScrolling) return;

            //クリックでスピードアップ
            var moveSpeed = Input.GetMouseButton(0) ? textMoveHighSpeed : textMoveNormalSpeed;

            //テキストをスクロールさせる
            storyText.rectTransform.localPosition += new Vector3(0f, moveSpeed * Time.deltaTime, 0f);

            //表示終了
            if (0f < storyText.rectTransform.localPosition.y)
            {
                // Stopping the scroll makes this block, and so the AddListener call, run only
                // once.
                isScrolling = false;

                //位置を調整
                storyText.rectTransform.localPosition = new Vector2(0.0f, 0.0f);

                //次へボタンを表示する
                nextButton.gameObject.SetActive(true);

                //次へボタンを押したら反応する
                nextButton.onClick.AddListener(() =>
                {
                    if (isPressed) return;
                    SingletonMonoBehaviour<FadeManager>.Instance.LoadScene(nextSceneName, 0.5f);
                    isPressed = true;
                });
            }
        }

        private string ReplaseStoryText(string text)
        {
            // Replaces every occurrence of the placeholder with the saved player name.
            return text.Replace("[[プレイヤー名]]", SingletonMonoBehaviour<DataManager>.Instance.Profile.PlayerName);
        }
    }
}
