/*
 * Shows a map panel that marks captured castles from DataManager's country data, can animate the
 * newest mark, and labels the next castle with a soldier count; when Show enables touch, holding
 * the primary mouse button hides it in Update.
 */
using UnityEngine;
using UnityEngine.UI;

public class MapCanvas : MonoBehaviour
{
    [SerializeField]
    Text[] militaryTexts;

    [SerializeField]
    Image[] capturedImages;

    bool isReceiveTouchInput = false;
    
    private void Update()
    {
        if (isReceiveTouchInput == false)
        {
            return;
        }
        
        if (Input.GetMouseButton(0))
        {
            Hide();
        }
    }

    public void Show(bool isHaveTouchControl, bool isAnimationMark)
    {
        gameObject.SetActive(true);
        isReceiveTouchInput = isHaveTouchControl;
        int capturedCastleCount = DataManager.Instance.Country.CapturedCastleNum;
        int showCount;
        if (isAnimationMark)
        {
            // With animation, the newest mark is left out here and revealed below; for example, 3
            // captured castles give showCount 1, so images 0 and 1 show.
            showCount = capturedCastleCount - 2;
        }
        else
        {
            showCount = capturedCastleCount - 1;
        }
        
        for (int i = 0; i < capturedImages.Length; i++)
        {
            capturedImages[i].gameObject.SetActive(i <= showCount);
        }
        
        if (isAnimationMark)
        {
            capturedImages[capturedCastleCount - 1].gameObject.SetActive(true);
            capturedImages[capturedCastleCount - 1].GetComponent<Animation>().Play();
        }

        // Once every enemy castle is captured, no label is shown.
        if (capturedCastleCount > CountryData.EnemyCastleNum)
        {
            return;
        }
        
        // The soldier value at index capturedCastleCount - 1 goes on the text at index
        // capturedCastleCount.
        int soldierNum = DataManager.Instance.Country.NowSoldierEnemyCastles[capturedCastleCount - 1];
        militaryTexts[capturedCastleCount].gameObject.SetActive(true);
        militaryTexts[capturedCastleCount].text = "兵" + soldierNum.ToString();
    }

    void Hide()
    {
        gameObject.SetActive(false);
    }
}
