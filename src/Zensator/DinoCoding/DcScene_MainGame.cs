#if ENABLE_PLAYFABADMIN_API || ENABLE_PLAYFABSERVER_API || ENABLE_PLAYFABCLIENT_API
#define ENABLE_PLAYFAB
#endif

using System;
using System.Threading.Tasks;
using UnityEngine;
using Random = UnityEngine.Random;
using BlockEngine;
#if ENABLE_PLAYFAB
using System.Diagnostics;
using PlayFab;
using PlayFab.ClientModels;
using PlayFab.AdminModels;
#endif
using Debug = UnityEngine.Debug;

namespace Zensator.DinoCoding
{
    public class DcScene_MainGame : JScene
    {
        #region Fields

        [System.Serializable]
        public class NSetting
        {
            public DcWindow_MainGame Window_MainGame;
            public DcMainAvatar MainAvatar;
        }

        [System.Serializable]
        public class NBlockEngine
        {
            public GameObject BlockEngineRoot;
            public BE2_ProgrammingEnv ProgrammingEnv;
            public GameObject CanvasProgrammingEnvs;
            public GameObject CanvasUserEditBlocks;
            public Transform CodeBlockRoot;
            public Transform UserEditBlockRoot;
            public GameObject DefaultBlock;
        }

        public NSetting Setting = new NSetting();
        public NBlockEngine BlockEngine = new NBlockEngine();
        #endregion

        #region Properties
        public static DcScene_MainGame Instance;
        public string NowPlaySound;

        public DcRoot Root => DcRoot.Instance;

        DcStageGameMap _gameLevelRoot;
        public DcStageGameMap StageGameMap => _gameLevelRoot;

        public DcMainAvatar MainAvatar => Setting.MainAvatar;
        #endregion


        #region Methods

        public void Awake()
        {
            Instance = this;
            DcMainAvatar.Instance = MainAvatar;
        }

        public override void OnEnable()
        {
            base.OnEnable();
            Setting.Window_MainGame.gameObject.SetActive(true);
            BlockEngine.BlockEngineRoot.gameObject.SetActive(true);
            OpenLevel(DcNetDataCenter.Stage, DcNetDataCenter.GameLevel, true).WrapErrors();
            if (DcNetDataCenter.Stage == 1 || DcNetDataCenter.Stage == 2)
            {
                JSoundManager.Instance.PlayBGM(DcRoot.Instance.GameSetting.StageDesertSoundName, true);
                NowPlaySound = DcRoot.Instance.GameSetting.StageDesertSoundName;
            }
            else if (DcNetDataCenter.Stage == 3 || DcNetDataCenter.Stage == 4)
            {
                JSoundManager.Instance.PlayBGM(DcRoot.Instance.GameSetting.StageSnowSoundName, true);
                NowPlaySound = DcRoot.Instance.GameSetting.StageSnowSoundName;
            }
            else if (DcNetDataCenter.Stage == 5 || DcNetDataCenter.Stage == 6)
            {
                JSoundManager.Instance.PlayBGM(DcRoot.Instance.GameSetting.StageForestSoundName, true);
                NowPlaySound = DcRoot.Instance.GameSetting.StageForestSoundName;
            }

            if (DcNetDataCenter.GameLevel == 1)
            {
                DcWindow_MainGame.Instance.Popup_Story.Story.SetActive(true);
                DcWindow_MainGame.Instance.SetStoryInfo();
                DcWindow_MainGame.Instance.SetStoryText(DcNetDataCenter.Stage, 0);
            }

        }

        public override void OnDisable()
        {
            DcWindow_MainGame.Instance.Popup_Story.Story.SetActive(false);
            MainAvatar.gameObject.SetActive(false);
            BlockEngine.BlockEngineRoot?.gameObject.SetActive(false);

            if (_gameLevelRoot != null)
                Destroy(_gameLevelRoot.gameObject);

            if (Setting.Window_MainGame != null)
                Setting.Window_MainGame.gameObject.SetActive(false);
            base.OnDisable();
        }

        public void Update()
        {
            if (DcNetDataCenter.GameState == eGameState.Playing || DcNetDataCenter.GameState == eGameState.Prepare)
                DcNetDataCenter.GameTimer += Time.deltaTime;
        }

        public async Task OpenLevel(int stage, int level, bool clearCodeBlocks)
        {
            DcNetDataCenter.Stage = stage;
            DcNetDataCenter.GameLevel = level;

            if (_gameLevelRoot != null)
                Destroy(_gameLevelRoot.gameObject);

            JUtil.DestroyAllChildren(BlockEngine.CodeBlockRoot, false);
            if (clearCodeBlocks)
                ClearCodeCanvas();

            _ = await JAssetManager.InstantiateAsync($"01. Levels/StageCodeBlocks{stage:00}-{level:00}", Vector3.zero, Quaternion.identity, BlockEngine.CodeBlockRoot);
            GameObject levelRoot = await JAssetManager.InstantiateAsync($"01. Levels/Level{stage:00}-{level:00}", Vector3.zero, Quaternion.identity, transform);
            levelRoot.SetActive(true);
            _gameLevelRoot = levelRoot.GetComponent<DcStageGameMap>();

            _gameLevelRoot.OnStartGameLevel();


            MainAvatar.gameObject.SetActive(true);
            MainAvatar.OnEnable();
            if (MainAvatar.Animator != null)
            {
                MainAvatar.Animator.ResetTrigger("Move");
                MainAvatar.Animator.Play("Faki_A_Growl1");
            }
            SetBlockCanvasVisible(true);

            Setting.Window_MainGame.RefreshWindow();
        }

        public void RestartLevel()
        {
            OpenLevel(DcNetDataCenter.Stage, DcNetDataCenter.GameLevel, true).WrapErrors();

        }

        public bool OpenNextLevel()
        {

            DcNetDataCenter.GameLevel++;
            if (DcNetDataCenter.GameLevel > Root.GameSetting.MaxLevelPerStage)
            {
                if (DcNetDataCenter.Stage >= StarDataManager.MAX_STAGE)
                {
                    DcNetDataCenter.GameLevel--;
                    return false;
                }

                DcNetDataCenter.Stage++;
                DcNetDataCenter.GameLevel = 1;
            }
            OpenLevel(DcNetDataCenter.Stage, DcNetDataCenter.GameLevel, true).WrapErrors();
            return true;
        }
        #endregion

        public void ClearCodeCanvas()
        {
            // 코드블럭 초기화
            BlockEngine.ProgrammingEnv.ClearBlocks();
            GameObject obj = Instantiate(BlockEngine.DefaultBlock, BlockEngine.UserEditBlockRoot);
            obj.name = BlockEngine.DefaultBlock.name;
            // 리스트 초기화
            BlockEngine.ProgrammingEnv.UpdateBlocksList();
            BE2_ExecutionManager.instance.UpdateBlocksStackList();
        }

        public void SetBlockCanvasVisible(bool visible)
        {
            BlockEngine.CanvasProgrammingEnvs.GetComponent<CanvasGroup>().alpha = visible ? 1f : 0f;
            BlockEngine.CanvasUserEditBlocks.GetComponent<CanvasGroup>().alpha = visible ? 1f : 0f;
        }
    }
}
