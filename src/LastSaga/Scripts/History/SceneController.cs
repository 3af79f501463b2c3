/*
 * Builds the ending gallery. Each ending button shows its achievement bonus name. If the profile
 * records that ending as achieved, the button also shows its king name and gets a click handler
 * that opens the Story scene on the matching ending story, returning here to "History". The back
 * button fades to Title, and one isPressed flag shared by all the buttons lets only the first
 * accepted click start a scene load.
 */
using UnityEngine;
using UnityEngine.UI;

namespace LastSaga.Scripts.History
{
    public class SceneController : MonoBehaviour
    {
        //ボタン
        [SerializeField] private Button[] endingButtons;
        [SerializeField] private Button backButton;

        //連打防止
        private bool isPressed = false;

        private void Start()
        {
            //BGM再生
            SingletonMonoBehaviour<AudioManager>.Instance.PlayBgm("Opening");

            //実績ボタン初期化
            for (int i = 0; i < endingButtons.Length; i++)
            {
                //実績達成していればエンディングの呼び名を表示、未達成なら「???」のままにする
                if (SingletonMonoBehaviour<DataManager>.Instance.Profile.AchievedEndings[i])
                {
                    // Buttons line up index by index with AchievedEndings and AchievementTable
                    // rows, and each needs child objects named EndingNameText and BounsText.
                    var endingNameText = endingButtons[i].transform.Find("EndingNameText").GetComponent<Text>();
                    endingNameText.text = AchievementTable.Instance.Datas[i].KingName;

                    //呼び名ボタン用ストーリー再生イベント
                    var endingStoryIndex = i + Story.SceneController.HeadStoryIndexOfEnding;
                    // endingStoryIndex is a fresh local in each iteration, so each lambda keeps
                    // its own value instead of the shared loop variable; button 2 opens story 12
                    // when HeadStoryIndexOfEnding is 10.
                    endingButtons[i].onClick.AddListener(() =>
                    {
                        if (isPressed) return;
                        //ストーリーへ遷移
                        Story.SceneController.SetParameter(endingStoryIndex, "History");
                        SingletonMonoBehaviour<FadeManager>.Instance.LoadScene("Story", 0.5f);
                        isPressed = true;
                    });
                }

                //ボーナス表示
                var bounsText = endingButtons[i].transform.Find("BounsText").GetComponent<Text>();
                bounsText.text = AchievementTable.Instance.Datas[i].BounsName;
            }

            //戻るボタン
            backButton.onClick.AddListener(() =>
            {
                if (isPressed) return;
                //タイトルへ戻る
                SingletonMonoBehaviour<FadeManager>.Instance.LoadScene("Title", 0.5f);
                isPressed = true;
            });
        }
    }
}
