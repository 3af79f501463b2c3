/*
 * Lets the player pick one idle unit and reports the choice through a callback. If no unit is in
 * the Stay state, Show returns 0 at once. Otherwise it fills the unit buttons, hides the detail
 * panel and the decide button, and waits. A unit press records its id and reveals its portrait and
 * texts. Decide or cancel then closes the canvas and passes the recorded id or -1. The callback is
 * cleared after one use, so a later click does not call it again.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// 武将選択Canvas
/// </summary>
public class SelectUnitCanvas : MonoBehaviour
{
    [SerializeField] private Text guideText;
    [SerializeField] private UnitButton[] unitButtons;
    [SerializeField] private Image selectedCharaImage;
    [SerializeField] private Text selectedCharaNameText;
    [SerializeField] private Text selectedCharaDescriptionText;
    [SerializeField] private Button decideButton;
    [SerializeField] private Button cancelButton;

    /// <summary>
    /// 選択した武将のid
    /// </summary>
    private int selectedUnitId;

    /// <summary>
    /// 決定ボタン押下時に呼ばれるコールバック
    /// </summary>
    private UnityAction<int> selectedCallback;

    /// <summary>
    /// 武将を選択し表示する
    /// </summary>
    /// <param name="guideMessage">このUIでプレイヤーにさせたい行動のテキスト</param>
    /// <param name="callback">決定ボタン押下時に呼ばれるコールバック</param>
    public void Show(string guideMessage, UnityAction<int> callback)
    {
        // 待機武将が0人だったら、何もさせずに終了する
        if (!SingletonMonoBehaviour<DataManager>.Instance.Country.HaveUnitInfos.Any(unitInfo => unitInfo.Id > 0 && unitInfo.State == CountryData.UnitInfo.WorkState.Stay))
        {
            // Only ids above 0 in the Stay state count; with none, the canvas stays hidden and the
            // caller gets 0 at once.
            gameObject.SetActive(false);
            callback(0);
            return;
        }

        // 武将のガイドを表示
        guideText.text = guideMessage;

        // 武将数に合わせて武将ボタンの設定
        for (int i = 0; i < unitButtons.Length; i++)
        {
            // Buttons are paired with HaveUnitInfos by position, so that list needs at least as
            // many entries as there are buttons; an entry with Id -1 hides its button.
            unitButtons[i].Init(SingletonMonoBehaviour<DataManager>.Instance.Country.HaveUnitInfos[i], PressedUnitButton);
        }

        selectedCharaImage.gameObject.SetActive(false);
        selectedCharaNameText.gameObject.SetActive(false);
        selectedCharaDescriptionText.gameObject.SetActive(false);
        decideButton.gameObject.SetActive(false);

        // Removing before adding keeps a single listener per button when Show runs again on the
        // same canvas.
        decideButton.onClick.RemoveListener(HideByDecide);
        cancelButton.onClick.RemoveListener(HideByCancel);
        decideButton.onClick.AddListener(HideByDecide);
        cancelButton.onClick.AddListener(HideByCancel);

        gameObject.SetActive(true);

        selectedCallback = callback;
    }

    /// <summary>
    /// 決定ボタン押下時
    /// </summary>
    private void HideByDecide()
    {
        gameObject.SetActive(false);

        if (selectedCallback != null) selectedCallback(selectedUnitId);

        selectedCallback = null;
    }

    /// <summary>
    /// キャンセルボタン押下時
    /// </summary>
    private void HideByCancel()
    {
        gameObject.SetActive(false);

        if (selectedCallback != null) selectedCallback(-1);

        selectedCallback = null;
    }

    /// <summary>
    /// 武将選択したときの動き
    /// </summary>
    private void PressedUnitButton(int unitId)
    {
        // The decide button is revealed only after this sets an id, so a decide in this showing
        // passes a unit the player pressed.
        selectedUnitId = unitId;

        // 武将データを元に、画像、説明文章を設定
        var texture = Resources.Load<Texture2D>(
            $"LastSagaUtageProj/Texture/Character/Unit{unitId:D2}/Unit{unitId:D2}_normal");
        // The path uses the id padded to two digits, e.g. id 7 loads Unit07/Unit07_normal; the
        // sprite spans the whole texture with its pivot at the bottom-left.
        selectedCharaImage.sprite = Sprite.Create(texture,
            new Rect(0f, 0f, texture.width, texture.height), Vector2.zero);
        selectedCharaNameText.text = UnitTable.Instance.Datas[unitId].Name;
        selectedCharaDescriptionText.text = UnitTable.Instance.Datas[unitId].Introduction;

        selectedCharaImage.gameObject.SetActive(true);
        selectedCharaNameText.gameObject.SetActive(true);
        selectedCharaDescriptionText.gameObject.SetActive(true);
        decideButton.gameObject.SetActive(true);
    }
}
