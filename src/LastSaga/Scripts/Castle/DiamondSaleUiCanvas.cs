/*
 * Runs the diamond shop panel: three purchase buttons forward to ipaManager, a rewarded-video
 * button grants diamonds, and cancel closes the panel. Ad and purchase callbacks only raise bool
 * flags, and Update consumes those flags each frame, so saving and showing canvases happen from
 * Update. CheckTime polls once a second to label the video button with the time left in a
 * ten-minute cooldown measured from Profile.DiamondAcquiredTicks, and it stops once a video is
 * ready. Show and Hide also switch the speech text of the ChoiceUiCanvas found by object name.
 */
using System;
using System.Collections;
using Com.AdsCommon;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace LastSaga.Scripts.Castle
{
    public class DiamondSaleUiCanvas : MonoBehaviour
    {
        [SerializeField] private Button[] buyButtons;
        [SerializeField] private Button playAdMovieButton;
        [SerializeField] private Button cancelButton;
        [SerializeField] private AdmobRewardedVideo admobRewardedVideo;
        [SerializeField] private IPAManager ipaManager;
        [SerializeField] private StatusHeader statusHeader;
        [SerializeField] private ErrorShowCanvas errorShowCanvas;
        [SerializeField] private ThankYouCanvas thankYouCanvas;

        /// <summary>
        /// Label inside the video button, found by the child name "PriceText". CheckTime writes the
        /// cooldown or status to it, and PlayAdMovie reads it back.
        /// </summary>
        private Text textAboutAdMovie;
        private bool canPlayAdMovie;

        private bool isGiveReward;
        private bool isCloseMovie;

        private bool isPurchaseSuccess;
        private bool isPurchaseFailed;

        /// <summary>
        /// Set when a purchase starts and cleared only by Show, so after one request every button
        /// on the panel ignores clicks until the panel is shown again.
        /// </summary>
        private bool isPurchaseProcessing;

        void Awake()
        {
            textAboutAdMovie = playAdMovieButton.transform.Find("PriceText").GetComponent<Text>();

            buyButtons[0].onClick.AddListener(() => 
            { if (isPurchaseProcessing) return; 
                RequestDiamond(0); 
            });
            buyButtons[1].onClick.AddListener(() => 
            { if (isPurchaseProcessing) return;
                RequestDiamond(1);
            });
            buyButtons[2].onClick.AddListener(() => 
            { if (isPurchaseProcessing) return;
                RequestDiamond(2);
            });
            playAdMovieButton.onClick.AddListener(() => 
            { if (isPurchaseProcessing) return;
                PlayAdMovie();
            });
            cancelButton.onClick.AddListener(() => 
            { if (isPurchaseProcessing) return;
                Hide();
                });

            // Closing either message canvas closes this whole panel as well.
            errorShowCanvas.CloseAction = Hide;
            thankYouCanvas.CloseAction = Hide;
            
            admobRewardedVideo.ClosedAction = ()=>
            {
                isCloseMovie = true;
            };

            admobRewardedVideo.RewardedAction = ()=>
            {
                    isGiveReward = true;
            };
			
            //別スレッドから通知がConnectingUiCanvas閉じるまで遅延されるので、フラグで対処する
            ipaManager.SuccessAction = () => { isPurchaseSuccess = true; };
            ipaManager.FailedAction = () => { isPurchaseFailed = true; };
        }

        // Update is called once per frame
        void Update()
        {
            if (isGiveReward)
            {
                isGiveReward = false;
                
                // The count before adding is kept so the message reports the number actually
                // gained, here 3.
                var heldDiamond = DataManager.Instance.Profile.DiamondNum;
                DataManager.Instance.Profile.DiamondNum += 3;
                // Resetting the acquisition time starts a new ten-minute cooldown for the video
                // button, and Save persists both changes.
                DataManager.Instance.Profile.DiamondAcquiredTicks = DateTime.Now.Ticks;
                DataManager.Instance.Save();
                if (statusHeader != null) statusHeader.UpdateShow();
                errorShowCanvas.Show($"ダイヤを{DataManager.Instance.Profile.DiamondNum - heldDiamond}個獲得しました");
            }

            if (isCloseMovie)
            {
                isCloseMovie = false;
                // Any running CheckTime is stopped first, so only one polling loop runs after the
                // restart.
                StopAllCoroutines();
                canPlayAdMovie = false;
                StartCoroutine(CheckTime());
            }
            
            //別スレッドから通知がConnectingUiCanvas閉じるまで遅延されるので、フラグで対処する
            if (isPurchaseSuccess)
            {
                isPurchaseSuccess = false;
                if (statusHeader != null) statusHeader.UpdateShow();
                thankYouCanvas.Show();
            }
            if (isPurchaseFailed)
            {
                isPurchaseFailed = false;
                errorShowCanvas.Show(ipaManager.ErrorMessageToDisplay);
            }
        }

        public void Show()
        {
            var choiceUi = GameObject.Find("ChoiceUiCanvas").GetComponent<ChoiceUiCanvas>();
            choiceUi.SetHukidashiMessage("ダイヤをいくら買おうか");

            // These messages are shown without returning, so the panel below is still set up and
            // opened.
            if (Application.internetReachability == NetworkReachability.NotReachable)
            {
                errorShowCanvas.Show("ネットワークにつながっていません");
            }

            if (99 <= DataManager.Instance.Profile.DiamondNum)
            {
                errorShowCanvas.Show("ダイヤを99個お持ちです、これ以上増やせません。");
            }

            var heldDiamond = DataManager.Instance.Profile.DiamondNum;
            // Each button stays enabled only up to a held count. For example, holding 80 leaves
            // only the first button enabled, and holding 90 or more leaves none.
            buyButtons[0].enabled = heldDiamond <= 89;
            buyButtons[1].enabled = heldDiamond <= 74;
            buyButtons[2].enabled = heldDiamond <= 49;

            // Greys out the buttons disabled above.
            buyButtons[0].GetComponent<Image>().color = buyButtons[0].enabled ? Color.white : Color.gray;
            buyButtons[1].GetComponent<Image>().color = buyButtons[1].enabled ? Color.white : Color.gray;
            buyButtons[2].GetComponent<Image>().color = buyButtons[2].enabled ? Color.white : Color.gray;

            gameObject.SetActive(true);
            // Cleared here so a new opening accepts clicks again. CheckTime restarts with the
            // video button locked until it finds a ready video.
            isPurchaseProcessing = false;
            canPlayAdMovie = false;
            StartCoroutine(CheckTime());
        }

        void Hide()
        {
            var choiceUi = GameObject.Find("ChoiceUiCanvas").GetComponent<ChoiceUiCanvas>();
            choiceUi.PhaseHukidashiMessage();
            
            StopAllCoroutines();
            gameObject.SetActive(false);
        }

        /// <summary>
        /// Locks the panel before the purchase request; the outcome arrives later through
        /// SuccessAction or FailedAction.
        /// </summary>
        void RequestDiamond(int index)
        {
            isPurchaseProcessing = true;
            ipaManager.TryingToBuyDiamond(index);
        }

        void PlayAdMovie()
        {
            // This label means CheckTime found the cooldown over but no video loaded. In that case
            // canPlayAdMovie is false, so only the error shows.
            if (textAboutAdMovie.text.Equals("動画準備中"))
            {
                errorShowCanvas.Show(admobRewardedVideo.ErrorMessageToDisplay);
            }

            if (canPlayAdMovie)
            {
                if (admobRewardedVideo.IsLoaded())
                {
                    admobRewardedVideo.ShowAdVideo();
                }
                else
                {
                    errorShowCanvas.Show(admobRewardedVideo.ErrorMessageToDisplay);
                }
            }
        }
        
        /// <summary>
        /// Loops once a second until a video can play, then ends. Show and the close-movie branch
        /// in Update start it.
        /// </summary>
        IEnumerator CheckTime()
        {
            while (true)
            {
                 float reRunTime = 1.0f;
                 var elapsedTicks = DateTime.Now.Ticks - DataManager.Instance.Profile.DiamondAcquiredTicks;
                 long intervalTicks = TimeSpan.TicksPerMinute * 10;

                 if (intervalTicks <= elapsedTicks)
                 {
                     // Cooldown is over but no video is loaded, so the loop keeps polling and the
                     // label switches once loading finishes.
                     if (admobRewardedVideo.IsLoaded())
                     {
                         textAboutAdMovie.text = "動画を見る";
                         canPlayAdMovie = true;
                     }
                     else
                     {
                         textAboutAdMovie.text = "動画準備中";
                         canPlayAdMovie = false;
                     }
                 }
                 else
                 {
                     // The remaining ticks become a DateTime shown as minutes:seconds after a
                     // prefix; for example, 7 minutes elapsed leaves 3 minutes, shown as 03:00.
                     textAboutAdMovie.text = new DateTime(intervalTicks - elapsedTicks).ToString("あと mm:ss");
                     canPlayAdMovie = false;
                 }
                 Debug.Log("経過時間 : " + new DateTime(elapsedTicks));

                 if (canPlayAdMovie)
                 {
                     yield break;
                 }
                 else
                 {
                     yield return new WaitForSeconds(reRunTime);
                 }
             }
        } 
    }
}
