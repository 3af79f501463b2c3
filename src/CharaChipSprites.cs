/*
 * Fills the scene's character sprites from CharaChipLoader. The hero and wiseman get front-facing
 * frames, and each unit slot shows the entry at the same index in the country's HaveUnitInfos.
 * LoadImage assumes HaveUnitInfos has at least as many entries as there are unit slots. GameOver
 * hides the hero.
 */
using UnityEngine;
using UnityEngine.UI;

public class CharaChipSprites : MonoBehaviour {

    [SerializeField]
    private SpriteRenderer hiro = null;

    [SerializeField]
    private SpriteRenderer wiseman = null;

    [SerializeField]
    private SpriteRenderer[] units = null;

    public void LoadImage()
    {
        hiro.sprite = SingletonMonoBehaviour<CharaChipLoader>.Instance.GetCharaSprite(CharaChipLoader.HeroChipIndex, CharaChipLoader.CharaDirect.Front, 0);
        wiseman.sprite = SingletonMonoBehaviour<CharaChipLoader>.Instance.GetCharaSprite(0, CharaChipLoader.CharaDirect.Front, 0);

        for (int i = 0; i < units.Length; i++)
        {
            int charaId = SingletonMonoBehaviour<DataManager>.Instance.Country.HaveUnitInfos[i].Id;

            // An Id of -1 marks an empty slot, so its renderer is hidden.
            if(charaId == -1)
            {
                units[i].enabled = false;
            }
            else
            {
                // Alternates facing by slot: even slots Front, odd slots Left.
                CharaChipLoader.CharaDirect dir = i % 2 == 0 ? CharaChipLoader.CharaDirect.Front : CharaChipLoader.CharaDirect.Left;
                units[i].sprite = SingletonMonoBehaviour<CharaChipLoader>.Instance.GetCharaSprite(charaId, dir, 0);
                // Re-enabling is needed because an earlier call may have hidden this slot.
                units[i].enabled = true;
            }
        }
    }

    public void GameOver()
    {
        hiro.enabled = false;
    }
}
