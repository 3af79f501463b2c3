/*
 * Copies the current country and profile figures from DataManager into the header's text fields
 * whenever UpdateShow is called; nothing in this class refreshes them otherwise.
 */
using UnityEngine;
using UnityEngine.UI;

namespace LastSaga.Scripts.Castle
{
    /// <summary>
    /// 現時点の国の状況を表すヘッダー
    /// </summary>
    public class StatusHeader : MonoBehaviour
    {
        [SerializeField] private Text monthText;
        [SerializeField] private Text dominatedCastleNumText;
        [SerializeField] private Text capitalText;
        [SerializeField] private Text militaryForcesText;
        [SerializeField] private Text nationalPowerText;
        [SerializeField] private Text popularityText;
        [SerializeField] private Text proficiencyText;
        [SerializeField] private Text diamondNumText;

        /// <summary>
        /// ステータスヘッダーを更新し表示する
        /// </summary>
        public void UpdateShow()
        {
            var country = SingletonMonoBehaviour<DataManager>.Instance.Country;

            monthText.text = country.StringReignMonth;
            capitalText.text = country.Capital + " G";
            militaryForcesText.text = country.MilitaryForces + " 人";
            proficiencyText.text = country.Proficiency.ToString();
            popularityText.text = country.Popularity.ToString();
            // National power is shown against 100 per captured castle, e.g. "250／300" with 3
            // castles, and castles are shown out of a fixed 10.
            nationalPowerText.text = $"{country.NationalPower}／{country.CapturedCastleNum * 100}";
            dominatedCastleNumText.text = $"{country.CapturedCastleNum}／10";
            diamondNumText.text = SingletonMonoBehaviour<DataManager>.Instance.Profile.DiamondNum.ToString();
        }
    }
}
