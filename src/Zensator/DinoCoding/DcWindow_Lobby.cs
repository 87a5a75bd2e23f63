/*
 * Lobby window that walks the player from login to the main game. OnClick_Login signs in, the
 * Stage and Level popups store the choices in DcNetDataCenter, and choosing a level switches to
 * the scene named DcScene_MainGame and closes the window. The popups listed in ePopupType are held
 * in an array built in Awake: OpenPopup shows at most one of them, and ClosePopup steps back to
 * the previous entry. The guide popup lies outside that array and is toggled by its own handlers.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Zensator.DinoCoding
{
    public class DcWindow_Lobby : JWindow_base
    {
        [Serializable]
        public class NBaseSetting
        {
            public GameObject StartButton;
        }

        [Serializable]
        public class NPopupBase         // 클래스 이름에 N을 붙이는 이유는 인스펙터에서 타입별 Root뒤에 Popup을 붙여서 보기 위함
        {
            public GameObject Root;
        }

        [Serializable]
        public class NLoginPopup : NPopupBase
        {
            public GameObject LoginPanel;
            public InputField UserID;
            public InputField UserPassword;
        }

        [Serializable]
        public class NSignUpPopup : NPopupBase
        {
            public GameObject SingupPanel;
            public InputField UserID;
            public InputField NickName;
            public InputField Password;
            public InputField CheckPassword;
            public InputField EMail;
        }

        [Serializable]
        public class NStagePopup : NPopupBase
        {

        }

        [Serializable]
        public class NLevelPopup : NPopupBase
        {

        }

        [Serializable]
        public class NUserInfoPopup : NPopupBase
        {

        }

        [Serializable]
        public class NRankPopup : NPopupBase
        {
            public Transform ListViewRoot;
            public GameObject ListViewPrefab;
        }

        [Serializable]
        public class NGuidePopup : NPopupBase
        {

        }

        public NBaseSetting BaseSetting = new NBaseSetting();
        public NLoginPopup LoginPopup = new NLoginPopup();
        public NSignUpPopup SignUpPopup = new NSignUpPopup();
        public NStagePopup StagePopup = new NStagePopup();
        public NLevelPopup LevelPopup = new NLevelPopup();
        public NUserInfoPopup UserInfoPopup = new NUserInfoPopup();
        public NRankPopup RankPopup = new NRankPopup();
        public NGuidePopup GuidePopup = new NGuidePopup();


        /// <summary>
        /// Indexed by ePopupType. GuidePopup has no enum entry, so OpenPopup and CloseAllPopup
        /// never touch it.
        /// </summary>
        protected NPopupBase[] _popups;

        public static DcWindow_Lobby Instance;

        protected int _selectedStage;

        /// <summary>
        /// The order matters: ClosePopup reopens index - 1, and Max sizes the _popups array.
        /// </summary>
        public enum ePopupType
        {
            Login = 0,
            SignUp,
            Stage,
            Level,
            UserInfo,
            Rank,

            Max
        }

        /// <summary>
        /// Set by the first OnClick_Login after sign-in. That first call can jump straight to the
        /// Level popup, and later calls always open Stage.
        /// </summary>
        public bool StartOnce = false;

        /// <summary>
        /// The array has to exist before OnEnable calls CloseAllPopup. Unity calls Awake before
        /// OnEnable, so the order holds on first activation.
        /// </summary>
        public override void Awake()
        {
            base.Awake();
            Instance = this;

            _popups = new NPopupBase[(int)ePopupType.Max];
            _popups[(int)ePopupType.Login] = LoginPopup;
            _popups[(int)ePopupType.SignUp] = SignUpPopup;
            _popups[(int)ePopupType.Stage] = StagePopup;
            _popups[(int)ePopupType.Level] = LevelPopup;
            _popups[(int)ePopupType.UserInfo] = UserInfoPopup;
            _popups[(int)ePopupType.Rank] = RankPopup;
        }

        public void Start()
        {

        }

        public override void OnEnable()
        {
            // Runs on every activation and resets the lobby to the start button with all array
            // popups hidden.
            BaseSetting.StartButton.SetActive(true);
            CloseAllPopup();
        }


        public void OnClick_Login()
        {
            // The first click while signed out only starts the login. Another click after sign-in
            // continues into stage selection.
            if (!NetworkManager.isLogin)
            {
                NetworkManager.Login();
            }
            else
            {
                if (!StartOnce)
                {
                    StartOnce = true;
                    // The game state starts at stage 1, so the first click after login normally
                    // goes to the Level popup for that stage.
                    if (DcNetDataCenter.Stage > 0)
                    {
                        OnClickStage_Select(DcNetDataCenter.Stage);
                    }
                    else
                    {
                        OpenPopup(DcWindow_Lobby.ePopupType.Stage);
                    }
                }
                else
                {
                    OpenPopup(DcWindow_Lobby.ePopupType.Stage);
                }
            }
        }


        public void OpenPopup(ePopupType popupType)
        {
            // Plays a click sound, then shows the chosen root and hides the rest. Passing Max
            // hides every popup.
            JSoundManager.Instance.PlayEffectSync(DcRoot.Instance.GameSetting.ButtonClickSoundName);

            for (int i = 0; i < _popups.Length; i++)
            {
                _popups[i].Root.SetActive(i == (int)popupType);
            }
        }

        /// <summary>
        /// Unlike OpenPopup, this plays no sound.
        /// </summary>
        public void CloseAllPopup()
        {
            foreach (var popup in _popups)
            {
                popup.Root.SetActive(false);
            }
        }

        /// <summary>
        /// Reopens the popup one lower in ePopupType. For example, Level (3) reopens Stage (2).
        /// Login has no predecessor, and Stage returns to the title.
        /// </summary>
        public void ClosePopup(ePopupType popupType)                //closeSequense Level<Stage<Title
        {
            // Only the popup matching popupType is hidden, and the back sound plays even when
            // nothing changes.
            JSoundManager.Instance.PlayEffectSync(DcRoot.Instance.GameSetting.ButtonClickBackSoundName);
            for (int i = 0; i < _popups.Length; i++)
            {
                if (i == (int)popupType)
                {
                    _popups[i].Root.SetActive(false);
                    // Every other type reopens the popup one index lower. For example, SignUp (1)
                    // restores Login (0), UserInfo (4) restores Level (3), and Rank (5) restores
                    // UserInfo (4).
                    if (i != (int)ePopupType.Login && i != (int)ePopupType.Stage)
                    {
                        _popups[i - 1].Root.SetActive(true);
                    }
                }
            }

        }

        public void OnClickMain_StageSelection()
        {
            OpenPopup(DcWindow_Lobby.ePopupType.Stage);
        }
        public void OnClickMain_Rank()
        {
            OpenPopup(DcWindow_Lobby.ePopupType.Rank);
        }
        public void OnClickMain_UserInfo()
        {
            OpenPopup(DcWindow_Lobby.ePopupType.UserInfo);
        }

        public void OnClick_ClosePopup()
        {
            CloseAllPopup();
        }

        public void OnClickLevel_Close()
        {
            ClosePopup(ePopupType.Level);
        }

        public void OnClickStage_Close()
        {
            ClosePopup(ePopupType.Stage);
        }


        public void OnClickUserInfo_Close()
        {
            CloseAllPopup();
        }
        public void OnClickRank_Close()
        {
            CloseAllPopup();
        }

        public void OnClickStage_Select(int stage)
        {
            // The stage is stored before the Level popup opens, so a level choice pairs with this
            // stage.
            DcNetDataCenter.Stage = stage;
            OpenPopup(DcWindow_Lobby.ePopupType.Level);
        }
        public void OnClickLevel_Select(int level)
        {
            JSoundManager.Instance.PlayEffectSync(DcRoot.Instance.GameSetting.ButtonClickSoundName);
            DcNetDataCenter.GameLevel = level;
            // The scene change is started without waiting for its task. The fade and Close then
            // run in the same call.
            JSceneManager.Instance.ChangeScene("DcScene_MainGame", null, null, false).WrapErrors();
            JSingleton<JWindowManager>.Instance.coroutine_fadeOutIn(2.0f);
            Close();
        }
        public void OnClick_CloseGuide()
        {
            GuidePopup.Root.SetActive(false);
        }
        /// <summary>
        /// This handler and OnClick_UserInfomation both show GuidePopup directly, not the Rank or
        /// UserInfo popups.
        /// </summary>
        public void OnClick_Ranking()
        {
            GuidePopup.Root.SetActive(true);
        }
        public void OnClick_UserInfomation()
        {
            GuidePopup.Root.SetActive(true);
        }
        public void OnClick_Exit()
        {
            // Application.Quit has no effect inside the Unity editor.
            Application.Quit();
        }

    }
}
