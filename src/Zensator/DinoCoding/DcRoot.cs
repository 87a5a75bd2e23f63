/*
 * Boots the game as a singleton: Awake publishes the instance, sets asset loading to Unity
 * resources with the GUI path, and seeds virtual network data; Start then opens the configured
 * start scene and begins background music. The scene and sound managers and the current scene
 * objects come from the serializable NManager, while the scene and sound names come from
 * NGameSetting.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using Newtonsoft.Json;
using UnityEngine.SceneManagement;


namespace Zensator.DinoCoding
{
    public class DcRoot : MonoBehaviour
    {
        public NManager Manager = new NManager();
        public NGameSetting GameSetting = new NGameSetting();
        public NResourceSetting ResourceSetting = new NResourceSetting();
        /// <summary>
        /// Assigned in Awake, so it stays null for any caller that reads it before this component
        /// has awoken.
        /// </summary>
        public static DcRoot Instance = null;

        public InputField test;

        /// <summary>
        /// Shortcuts to the scene objects held in Manager; they return whatever the serialized
        /// fields hold, which may be unassigned.
        /// </summary>
        public DcScene_Lobby Scene_Lobby { get { return Manager.Scene_Lobby; } }
        public DcScene_MainGame Scene_MainGame { get { return Manager.Scene_MainGame; } }

        /// <summary>
        /// Unity runs Awake before any Start, so the asset mode, GUI path and virtual data are in
        /// place before the start scene is requested.
        /// </summary>
        public void Awake()
        {
            Instance = this;
            JAssetManager.DefaultAssetType = eAssetType.UnityResources;
            JWindow_base.GuiPath = "05. Gui/";

            DcNetDataCenter.InitVirtualDatas();
        }


        public void Start()
        {
            changeStartScene();
            JSoundManager.Instance.PlayBGM(GameSetting.BGMSoundName, true);
        }

        void changeStartScene()
        {
            Manager.SceneManager.ChangeScene(GameSetting.StartScene).WrapErrors();
        }

        /// <summary>
        /// Requests the lobby scene, restarts the background music, then plays the button click
        /// effect as feedback.
        /// </summary>
        public void ChangeToLobby()
        {
            Manager.SceneManager.ChangeScene("DcScene_Lobby").WrapErrors();
            JSoundManager.Instance.PlayBGM(GameSetting.BGMSoundName, true);
            JSoundManager.Instance.PlayEffectSync(Instance.GameSetting.ButtonClickSoundName);
        }

        #region Manager
        [System.Serializable]
        public class NManager
        {
            public JSceneManager SceneManager;
            public JSoundManager SoundManager;
            public DcScene_Lobby Scene_Lobby;
            public DcScene_MainGame Scene_MainGame;
        }

        [System.Serializable]
        public class NGameSetting
        {
            public bool Sound = true;
            public int StartStage = 1;
            public float GameSpeed = 1;
            public int MaxLevelPerStage = 5;

            public string StartScene = "DcScene_Lobby";
            public string BGMSoundName = "TestBGM";
            public string StageDesertSoundName = "Stage_Desert_BGM";
            public string StageSnowSoundName = "Stage_Snow_BGM";
            public string StageForestSoundName = "Stage_Forest_BGM";
            public string ButtonClickSoundName = "Click_4";
            public string ButtonClickBackSoundName = "Click_Back";

            public string GameClearSoundName = "Game_Clear";
            public string GameFailSoundName = "Game_Fail";
            public string GamePlayingSoundName = "Game_Playing";

            public string CodingBlock = "CodingBlockDown";
        }

        [System.Serializable]
        public class NResourceSetting
        {

        }
        #endregion

    }
}
