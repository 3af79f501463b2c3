/*
 * A debug panel that lets the user step through a fixed list of scenario names with previous and
 * next buttons and shows the current name in a label. The play button reserves that name and
 * reloads the Castle scene, and the title button returns to the Title scene. Start wires every
 * button and shows the first name, while ChangeSinarioIndex moves and clamps the index.
 */
using UnityEngine;
using UnityEngine.UI;

public class CastleSceneDebugUi : MonoBehaviour
{
    //Title
    [SerializeField]
    private Button titleButton = null;

    //シナリオ変更
    [SerializeField]
    private Button prevButton = null;
    [SerializeField]
    private Button nextButton = null;
    [SerializeField]
    private Button playButton = null;
    [SerializeField]
    private Text playSinarioText = null;

    //シナリオ変更
    int nowIndex;
    readonly string[] SinarioNames = { "01", "02", "03", "04", "05A", "06A", "07A", "08A", "09A", "05B", "06B", "07B", "08B", "09B", "05C", "06C", "07C", "08C", "09C", "10" };
    void Start()
    {
        titleButton.onClick.AddListener(() =>
        {
            SingletonMonoBehaviour<FadeManager>.Instance.LoadScene("Title", 0.5f);

        });

        //シナリオ変更
        nowIndex = 0;
        playSinarioText.text = SinarioNames[nowIndex];

        prevButton.onClick.AddListener(() =>
        {
            ChangeSinarioIndex(-1);
        });

        nextButton.onClick.AddListener(() =>
        {
            ChangeSinarioIndex(+1);
        });

        playButton.onClick.AddListener(() =>
        {
            SingletonMonoBehaviour<DataManager>.Instance.Country.ReservedPlaySinarioMonths.Add(1);
            // The name is read back from the label, which ChangeSinarioIndex keeps in step with
            // nowIndex.
            SingletonMonoBehaviour<DataManager>.Instance.Country.ReservedSinarioName = playSinarioText.text;
            SingletonMonoBehaviour<FadeManager>.Instance.LoadScene("Castle", 0.5f);
        });
    }

    private void ChangeSinarioIndex(int addValue)
    {
        nowIndex += addValue;

        // Clamps instead of wrapping: pressing next on "10" at index 19 keeps index 19.
        if (nowIndex < 0)
        {
            nowIndex = 0;
        }

        if (SinarioNames.Length <= nowIndex)
        {
            nowIndex = SinarioNames.Length - 1;
        }

        playSinarioText.text = SinarioNames[nowIndex];
    }
}
