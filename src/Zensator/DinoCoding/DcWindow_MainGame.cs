/*
 * In-game HUD and popup controller. Update refreshes the stage label, timer, score and block count
 * from DcNetDataCenter every frame. The retry, clear and pause popups open after a delay through
 * Invoke of a named private method, and retry and clear first set GameState to Result, so a second
 * request of either kind is ignored. The tutorial and story panels step through fixed text with
 * button clicks. The minute counter is shared with TimeChange, which also rewrites the shared game
 * timer, so showing the time can change that state.
 */
using UnityEngine;
using UI = UnityEngine.UI;


namespace Zensator.DinoCoding
{
    public class DcWindow_MainGame : JWindow_base
    {
        #region Fields 

        [System.Serializable]
        public class NItemWindow
        {
            public UI.Text[] ItemCounts = new UI.Text[5];
        };

        [System.Serializable]
        public class NInformation
        {
            public UI.Text Level;
            public UI.Text Timer;
            public UI.Text Score;
            public UI.Text CodingBlockCount;
        }

        [System.Serializable]
        public class NPopup_Retry
        {
            public GameObject Root;
            public UI.Text RemainTime;
            public UI.Text Score;
            public UI.Text RemainItemCount;
        }

        [System.Serializable]
        public class NPopup_Result
        {
            public GameObject Root;
            public UI.Text RemainTime;
            public UI.Text Score;
            public UI.Text GetItemCount;
            /// <summary>
            /// StageClearStar indexes both arrays from 0 to 2, so each needs at least three images.
            /// </summary>
            public UI.Image[] Star_on;
            public UI.Image[] Star_off;
        }

        [System.Serializable]
        public class NPopup_Pause
        {
            public GameObject Root;
        }

        [System.Serializable]
        public class NPopup_Tutorial
        {
            public GameObject Tutorial_Step1;
            public GameObject Tutorial_Step2;
            public GameObject Button_Next;
            public UI.Text Button_Text;
        }

        [System.Serializable]
        public class NPopup_Story
        {
            public GameObject Story;
            public GameObject Button_Skip;
            public GameObject Button_Prev;
            public GameObject Button_Next;
            public UI.Text InGame_Text;
            public UI.Text InGame_Skip;
        }

        public NItemWindow ItemWindow = new NItemWindow();
        public NInformation Information = new NInformation();
        public NPopup_Retry Popup_Retry = new NPopup_Retry();
        public NPopup_Result Popup_Result = new NPopup_Result();
        public NPopup_Pause Popup_Pause = new NPopup_Pause();
        public NPopup_Tutorial Popup_Tutorial = new NPopup_Tutorial();
        public NPopup_Story Popup_Story = new NPopup_Story();

        /// <summary>
        /// Story page bounds set by SetStoryInfo: pages run from 0 to MaxStoryCount inclusive, e.g.
        /// 0 to 3 for stage 1.
        /// </summary>
        int MaxStoryCount;
        int NowStoryCount;
        #endregion

        #region Properties

        public static DcWindow_MainGame Instance;

        public DcRoot Root => DcRoot.Instance;

        /// <summary>
        /// GameState as it was when the pause popup opened; Continue uses it to decide whether to
        /// resume the music and the block execution.
        /// </summary>
        eGameState prevstate;

        /// <summary>
        /// Whole minutes elapsed: TimeChange adds one each time it subtracts 60 from the game
        /// timer, and retry, next level and OnEnable reset it to 0.
        /// </summary>
        int minute = 0;
        /// <summary>
        /// Counts clicks through the two-page tutorial: 1 means page one is showing and 2 means
        /// page two, and the click after that hides both pages and resets the count to 0.
        /// </summary>
        int tutorialStep = 0;
        #endregion

        #region Methods

        public override void Awake()
        {
            base.Awake();

            // Publishes this window as the static Instance that the scene and the other handlers
            // reach it through.
            Instance = this;
        }

        public override void OnEnable()
        {
            // Clears the minute count each time the window is shown.
            minute = 0;
            base.OnEnable();

            RefreshWindow();
        }

        /// <summary>
        /// Hides the retry, result and pause popups; the scene calls this after loading each level,
        /// so none of them carries over.
        /// </summary>
        public void RefreshWindow()
        {
            Popup_Retry.Root.SetActive(false);
            Popup_Result.Root.SetActive(false);
            Popup_Pause.Root.SetActive(false);

            RefreshItemWindow();
        }

        public void Update()
        {
            UpdateInformation();
        }

        public void UpdateInformation()
        {
            // Shows stage and level as, e.g., 2-3.
            Information.Level.text = $"{DcNetDataCenter.Stage}-{DcNetDataCenter.GameLevel}";
            // TimeChange runs every frame here, and that is what rolls whole minutes out of the
            // game timer as it passes 60 seconds.
            Information.Timer.text = TimeChange();
            Information.Score.text = $"{DcNetDataCenter.Score}";
            Information.CodingBlockCount.text = $"{DcMainAvatar.Instance.CodingBlockCount}";
        }
        /// <summary>
        /// Rolls the minutes over, keeping the seconds past the minute, and formats mm : ss. Calling
        /// this also changes the timer state.
        /// </summary>
        public string TimeChange()
        {
            // With GameTimer at 60.4, the int cast gives 60, which is greater than 59, so the
            // timer becomes 0.4, minute goes up by one, and a first rollover reads 01 : 00.
            if ((int)DcNetDataCenter.GameTimer > 59)
            {
                DcNetDataCenter.GameTimer -= 60;
                minute++;
            }
            return $"{minute:D2} : {(int)DcNetDataCenter.GameTimer:D2}";
        }

        public void OnClick_ToLobby()
        {
            Root.ChangeToLobby();
        }

        // 다시 시작
        public void OnClick_Retry()
        {
            OnClickRetry_Retry();
        }

        public void RefreshItemWindow()
        {
        }

        #region Retry
        public void OpenRetryPopup(float delay = 1f)
        {
            // A state of Result means a clear or retry has already started, so a repeat call is
            // ignored.
            if (DcNetDataCenter.GameState == eGameState.Result)
                return;
            DcNetDataCenter.GameState = eGameState.Result;
            // Invoke calls the named method after delay seconds of scaled time, so the string must
            // match the private method below exactly.
            Invoke("openLevelRetryPopupImpl", delay);
        }
        void openLevelRetryPopupImpl()
        {
            JSoundManager.Instance.StopBGM();
            JSoundManager.Instance.PlayEffectSync(DcRoot.Instance.GameSetting.GameFailSoundName);
            Popup_Retry.Score.text = $"{DcNetDataCenter.Score}";
            // Remaining meat is the level's configured meat count minus what this run has picked
            // up.
            Popup_Retry.RemainItemCount.text =
                $"{DcStageGameMap.Instance.LevelSetting.Item_Meat_Count - DcNetDataCenter.GameItemCount_Meat}";
            // Shows the elapsed time at the moment the popup opens, formatted through TimeChange
            // as the HUD is.
            Popup_Retry.RemainTime.text = TimeChange();
            Popup_Retry.Root.SetActive(true);
        }

        public void OnClickRetry_Close()
        {
            Root.ChangeToLobby();
            Close();
            // Time scale is set back to 1 so the lobby does not keep a changed scale.
            Time.timeScale = 1f;
        }

        // 다시 시작
        public void OnClickRetry_Retry()
        {
            // Stops the running block program before the level is reloaded.
            BE2_ExecutionManager.instance.Stop();

            JSoundManager.Instance.PlayEffectSync(DcRoot.Instance.GameSetting.ButtonClickSoundName);

            // Restarts the stage music that the scene chose in its OnEnable, since the retry popup
            // stopped it.
            JSoundManager.Instance.PlayBGM(DcScene_MainGame.Instance.NowPlaySound, true);

            // RestartLevel starts the asynchronous reload and returns at once, so the popup is
            // hidden and the minute count reset without waiting for the load.
            DcScene_MainGame.Instance.RestartLevel();
            minute = 0;
            Time.timeScale = 1f;
            Popup_Retry.Root.SetActive(false);
        }
        #endregion
        #region Clear
        // 클리어 창
        public void OpenLevelClearPopup()
        {
            if (DcNetDataCenter.GameState == eGameState.Result)
                return;

            // Stars are shown before GameState becomes Result, using the current minute count.
            StageClearStar();

            DcNetDataCenter.GameState = eGameState.Result;
            // Guest logins skip both the server clear report and the local star record.
            if (!NetworkManager.isGuestLogin)
            {
                NetworkManager.StageClear(0, DcNetDataCenter.Stage, DcNetDataCenter.GameLevel);
                // Stage and level are passed zero-based here, e.g. stage 2 level 3 becomes 1 and
                // 2, while StageClear takes them as they are.
                StarDataManager.Instance.CheckNewRecord(0, DcNetDataCenter.Stage - 1, DcNetDataCenter.GameLevel - 1, DcNetDataCenter.StarCount(minute));
            }

            // The results appear two seconds later, through the named method below.
            Invoke("openLevelClearPopupImpl", 2);
        }

        public void StageClearStar()
        {
            // Exactly three star slots are assumed. Both images are hidden first, so a repeated
            // clear shows only its own stars.
            for (int i = 0; i < 3; i++)
            {
                Popup_Result.Star_on[i].gameObject.SetActive(false);
                Popup_Result.Star_off[i].gameObject.SetActive(false);
                // StarCount takes the elapsed minutes, and slot i is lit when the count exceeds i,
                // e.g. a count of 2 lights slots 0 and 1 and leaves slot 2 dark.
                if (DcNetDataCenter.StarCount(minute) > i)
                {
                    Popup_Result.Star_on[i].gameObject.SetActive(true);
                }
                else
                {
                    Popup_Result.Star_off[i].gameObject.SetActive(true);
                }
            }
        }
        void openLevelClearPopupImpl()
        {
            Popup_Result.Root.SetActive(true);
            JSoundManager.Instance.StopBGM();
            JSoundManager.Instance.PlayEffectSync(DcRoot.Instance.GameSetting.GameClearSoundName);

            Popup_Result.Score.text = $"{DcNetDataCenter.Score}";
            Popup_Result.GetItemCount.text = $"{DcNetDataCenter.GameItemCount_Meat}";
            // Shows the elapsed time as mm : ss through TimeChange, which may still roll over a
            // minute at this point.
            Popup_Result.RemainTime.text = TimeChange();
        }

        // 레벨맵으로 
        public void OnClickLevelClear_Close()
        {
            Root.ChangeToLobby();

            Close();
            Time.timeScale = 1f;

        }

        // 다음스테이지
        public void OnClickLevelClear_NextLevel()
        {
            // OpenNextLevel returns false after the last level of the last stage, and in that case
            // the result popup stays open.
            bool success = DcScene_MainGame.Instance.OpenNextLevel();
            // The music and click sound play and the minute count resets even when there is no
            // next level.
            JSoundManager.Instance.PlayBGM(DcScene_MainGame.Instance.NowPlaySound, true);
            JSoundManager.Instance.PlayEffectSync(DcRoot.Instance.GameSetting.ButtonClickSoundName);
            minute = 0;
            if (!success)
                return;

            Popup_Result.Root.SetActive(false);
        }
        #endregion

        #region Pause
        public void OpenPausePopup(float delay = 0f)
        {
            JSoundManager.Instance.StopBGM();
            // Saved before the state changes, so Continue knows whether play had been running.
            prevstate = DcNetDataCenter.GameState;
            // Only Playing becomes PopUp; other states, such as Result, are left as they were.
            if (DcNetDataCenter.GameState == eGameState.Playing)
                DcNetDataCenter.GameState = eGameState.PopUp;

            Invoke("openPausePopupImpl", delay);
        }

        void openPausePopupImpl()
        {
            JSoundManager.Instance.PlayEffectSync(DcRoot.Instance.GameSetting.ButtonClickSoundName);
            Popup_Pause.Root.SetActive(true);
        }

        public void OnClickPuase_Continue()
        {

            Time.timeScale = 1f;
            // The music that the pause stopped comes back, unless the level has already ended.
            if (prevstate != eGameState.Result)
                JSoundManager.Instance.PlayBGM(DcScene_MainGame.Instance.NowPlaySound, true);
            // Block execution is resumed only when the game was in Playing at the time of the
            // pause.
            if (prevstate == eGameState.Playing)
                BE2_ExecutionManager.instance.Play();

            Popup_Pause.Root.SetActive(false);
        }
        #endregion
        #region Tutorial

        public void OnClick_Tutorial()
        {
            if (tutorialStep == 0)
            {
                tutorialStep++;
                // The button label switches to "Next" while page one is shown.
                Popup_Tutorial.Button_Text.text = "다음";
                Popup_Tutorial.Tutorial_Step1.SetActive(true);
                Popup_Tutorial.Tutorial_Step2.SetActive(false);
                Popup_Tutorial.Button_Next.SetActive(true);
            }
            else if (tutorialStep == 1)
            {
                tutorialStep++;
                // On page two the label becomes "OK", and the next click closes the tutorial.
                Popup_Tutorial.Button_Text.text = "확인";
                Popup_Tutorial.Tutorial_Step1.SetActive(false);
                Popup_Tutorial.Tutorial_Step2.SetActive(true);
            }
            else if (tutorialStep == 2)
            {
                Popup_Tutorial.Tutorial_Step1.SetActive(false);
                Popup_Tutorial.Tutorial_Step2.SetActive(false);
                Popup_Tutorial.Button_Next.SetActive(false);
                // Back to 0, so the next click reopens page one.
                tutorialStep = 0;
            }
        }
        #endregion
        #region Map
        public void OnClick_SkipStory()
        {
            Popup_Story.Story.SetActive(false);
        }

        public void OnClick_Story_Next()
        {
            // Clamped at MaxStoryCount, so extra Next clicks keep showing the last page.
            if (NowStoryCount < MaxStoryCount)
            {
                NowStoryCount++;
            }

            // On the last page the skip button reads "OK", and on any other page it reads "Skip".
            if (NowStoryCount == MaxStoryCount)
            {
                Popup_Story.InGame_Skip.text = "확인";
            }

            if (NowStoryCount != MaxStoryCount)
            {
                Popup_Story.InGame_Skip.text = "건너뛰기";
            }


            SetStoryText(DcNetDataCenter.Stage, NowStoryCount);
        }
        public void OnClick_Story_Prev()
        {
            // Clamped at 0, so Prev on the first page stays there.
            if (NowStoryCount > 0)
            {
                NowStoryCount--;
            }

            if (NowStoryCount != MaxStoryCount)
            {
                Popup_Story.InGame_Skip.text = "건너뛰기";
            }
            SetStoryText(DcNetDataCenter.Stage, NowStoryCount);
        }

        /// <summary>
        /// Stage numbers 1 to 6 each get a page count, and any other stage leaves both counters
        /// unchanged. For level 1, the scene's OnEnable calls this and then shows page 0.
        /// </summary>
        public void SetStoryInfo()
        {
            if (DcNetDataCenter.Stage == 1)
            {
                NowStoryCount = 0;
                MaxStoryCount = 3;
            }
            if (DcNetDataCenter.Stage == 2)
            {
                NowStoryCount = 0;
                MaxStoryCount = 3; 
            }
            if (DcNetDataCenter.Stage == 3)
            {
                NowStoryCount = 0;
                MaxStoryCount = 4;
            }
            if (DcNetDataCenter.Stage == 4)
            {
                NowStoryCount = 0;
                MaxStoryCount = 2;
            }
            if (DcNetDataCenter.Stage == 5)
            {
                NowStoryCount = 0;
                MaxStoryCount = 4;
            }
            if (DcNetDataCenter.Stage == 6)
            {
                NowStoryCount = 0;
                MaxStoryCount = 3;
            }
        }

        /// <summary>
        /// The page index runs from 0 to MaxStoryCount, and each stage has a line for every page in
        /// that range, e.g. stage 4 has pages 0, 1 and 2; pairs that are not listed leave the text
        /// as it was.
        /// </summary>
        public void SetStoryText(int stage, int now)
        {
            if (stage == 1 && now == 0)
            {
                Popup_Story.InGame_Text.text = "안녕 내 이름은 티노야. 만나서 반가워!";
            }
            if (stage == 1 && now == 1)
            {
                Popup_Story.InGame_Text.text = "여행을 떠날려고 하는데 내 몸이 움직이지 않아";
            }
            if (stage == 1 && now == 2)
            {
                Popup_Story.InGame_Text.text = "왼쪽에 있는 블럭들을 사용해서 나를 목적지인 화살표 까지 움직여줘";
            }
            if (stage == 1 && now == 3)
            {
                Popup_Story.InGame_Text.text = "넌 할 수 있어! 화이팅!";
            }

            if (stage == 2 && now == 0)
            {
                Popup_Story.InGame_Text.text = "휴... 길이 점점더 복잡해지고 있어";
            }
            if (stage == 2 && now == 1)
            {
                Popup_Story.InGame_Text.text = "음? 저 공룡은 누구지? 앗! 저 공룡은 렉스야!";
            }
            if (stage == 2 && now == 2)
            {
                Popup_Story.InGame_Text.text = "공격하기 블럭을 사용해서 렉스를 물리치거나 피해서 지나가야 할 거 같아.";
            }
            if (stage == 2 && now == 3)
            {
                Popup_Story.InGame_Text.text = "한번 해보자!";
            }

            if (stage == 3 && now == 0)
            {
                Popup_Story.InGame_Text.text = "으... 여긴 정말 춥네 온통 눈밭이야";
            }
            if (stage == 3 && now == 1)
            {
                Popup_Story.InGame_Text.text = "춥다고 여행을 그만둘 수는 없지! 자 다시 가보자!";
            }
            if (stage == 3 && now == 2)
            {
                Popup_Story.InGame_Text.text = "어? 목적지까지 갈 수 있는 큰 숫자블럭이 없네... 어떻하지?";
            }
            if (stage == 3 && now == 3)
            {
                Popup_Story.InGame_Text.text = "저 반복블럭을 사용하면 해결할 수 있을거 같아";
            }
            if (stage == 3 && now == 4)
            {
                Popup_Story.InGame_Text.text = "한번 해보자!";
            }
            if (stage == 4 && now == 0)
            {
                Popup_Story.InGame_Text.text = "저기 불이 길을 가로막고 있어";
            }
            if (stage == 4 && now == 1)
            {
                Popup_Story.InGame_Text.text = "만약 블럭과 장애물 블럭을 조합하면 저정도 불은 넘어갈 수 있을거 같아.";
            }
            if (stage == 4 && now == 2)
            {
                Popup_Story.InGame_Text.text = "날 이동시켜줘! 부탁해!";
            }

            if (stage == 5 && now == 0)
            {
                Popup_Story.InGame_Text.text = "와 여긴 나무가 정말 많아! 숲인가봐!";
            }
            if (stage == 5 && now == 1)
            {
                Popup_Story.InGame_Text.text = "저기 캔트가 보여! 산책중인가봐";
            }
            if (stage == 5 && now == 2)
            {
                Popup_Story.InGame_Text.text = "캔트와 부딪히지 않게 피해가야겟는걸?";
            }
            if (stage == 5 && now == 3)
            {
                Popup_Story.InGame_Text.text = "무한반복 블럭을 사용해서 캔트가 지나갈때 까지 기다리면 되겟다!";
            }
            if (stage == 5 && now == 4)
            {
                Popup_Story.InGame_Text.text = "자! 어서 날 움직여줘!";
            }
            if (stage == 6 && now == 0)
            {
                Popup_Story.InGame_Text.text = "점점 여행이 끝이 보이는거 같아";
            }
            if (stage == 6 && now == 1)
            {
                Popup_Story.InGame_Text.text = "저 블럭은 안에 연산부호가 들어가 있네?";
            }
            if (stage == 6 && now == 2)
            {
                Popup_Story.InGame_Text.text = "숫자를 더해서 블록과 조합해야 지나갈 수 있는 길인가봐";
            }
            if (stage == 6 && now == 3)
            {
                Popup_Story.InGame_Text.text = "으... 머리가 아파온다";
            }
        }
        #endregion
        #endregion
    }
}
