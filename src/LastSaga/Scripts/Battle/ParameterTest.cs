using UnityEngine;

namespace LastSaga.Scripts.Battle
{
    public class ParameterTest : MonoBehaviour
    {
        [SerializeField] private bool useTestData;
        [SerializeField] private ProfileData testProfileData;
        [SerializeField] private BattleData testBattleData;

        private void Awake()
        {
#if UNITY_EDITOR
            if (useTestData)
            {
                DataManager.Instance.Profile = testProfileData;
                DataManager.Instance.Battle = testBattleData;
            }
#endif
        }
    }
}
