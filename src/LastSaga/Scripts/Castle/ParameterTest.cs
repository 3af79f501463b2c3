/*
 * MonoBehaviour holding an inspector toggle, a test ProfileData and a test CountryData, plus a
 * static flag shared by every instance.
 */
using UnityEngine;

namespace LastSaga.Scripts.Castle
{
    public class ParameterTest : MonoBehaviour
    {
        [SerializeField] private bool useTestData = false;
        [SerializeField] private ProfileData testProfileData;
        [SerializeField] private CountryData testCountryData;

        void Awake()
        {
        }

        private static bool isAssignedTestData = false;
    }
}
