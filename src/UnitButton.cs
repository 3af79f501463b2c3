/*
 * Sets up one unit button from a UnitInfo. An Id of -1 hides the button. A staying unit becomes
 * clickable and shows its chara chip; an injured unit is disabled and shows the injured marker.
 * Afterwards the name is filled in, and military, political and loyalty are shown by indexing
 * fixed labels with CountryData's band indexes.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// 武将選択ボタンを表すクラス
/// </summary>
public class UnitButton : MonoBehaviour
{
    [SerializeField] private Image charaChipImage;
    [SerializeField] private Image injuredImage; //負傷中のときに表示するボタン
    [SerializeField] private Text nameText; //武将の名前

    //武将情報
    [SerializeField] private Text militaryText;
    [SerializeField] private Text politicsText;
    [SerializeField] private Text loyaltyText;

    /// <summary>
    /// Indexes 0 to 5 run from grade E up to S; IndexByMilitary and IndexByPolitical must return
    /// values in that range.
    /// </summary>
    private readonly string[] expressionsOfSpec = {"Ｅ", "Ｄ", "Ｃ", "Ｂ", "Ａ", "Ｓ"};
    /// <summary>
    /// Three loyalty bands from bad to good, each wrapped in a Unity rich-text colour tag;
    /// IndexByLoyalty must return 0 to 2.
    /// </summary>
    private readonly string[] expressionsOfLoyalty = {"<color='#FF0000'>険悪</color>", "<color='#FF8000'>普通</color>", "<color='#228B22'>良好</color>"};

    /// <summary>
    /// 初期化
    /// </summary>
    public void Init(CountryData.UnitInfo unitInfo, UnityAction<int> callback)
    {
        // 指定した番号が+1にするための-1だったら、ボタンを非表示にして終了する
        if (unitInfo.Id == -1)
        {
            gameObject.SetActive(false);
            return;
        }

        // 初期状態は不活性状態にしておく
        charaChipImage.gameObject.SetActive(false);
        injuredImage.gameObject.SetActive(false);

        switch (unitInfo.State)
        {
            case CountryData.UnitInfo.WorkState.Stay:
                GetComponent<Button>().enabled = true;
                // The lambda captures unitInfo, so a click hands this unit's id to the callback.
                GetComponent<Button>().onClick.AddListener(() => callback(unitInfo.Id));
                charaChipImage.sprite = SingletonMonoBehaviour<CharaChipLoader>.Instance.GetCharaSprite(unitInfo.Id, CharaChipLoader.CharaDirect.Front, (int)CharaChipLoader.CharaAction.Stop);
                charaChipImage.gameObject.SetActive(true);
                break;
            case CountryData.UnitInfo.WorkState.Injured:
                GetComponent<Button>().enabled = false;
                injuredImage.gameObject.SetActive(true);
                break;
            default:
                // Any state other than Stay or Injured throws, so the name and stats below are
                // left unset for it.
                throw new ArgumentOutOfRangeException();
        }

        nameText.text = UnitTable.Instance.Datas[unitInfo.Id].ShortName;

        // 武将情報
        var country = SingletonMonoBehaviour<DataManager>.Instance.Country;
        militaryText.text = "軍事　" + expressionsOfSpec[country.IndexByMilitary(unitInfo.Id)];
        politicsText.text = "政治　" + expressionsOfSpec[country.IndexByPolitical(unitInfo.Id)];
        loyaltyText.text = expressionsOfLoyalty[country.IndexByLoyalty(unitInfo.Id)];

        gameObject.SetActive(true);
    }

}
