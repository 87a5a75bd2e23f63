// The start's scene: the objects, components and wiring that the engine would load from the game's scene.
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Zensator;
using Zensator.DinoCoding;

public sealed class GameScene
{
    // Layer index of "Actor" in the engine's layer table.
    private const int ActorLayer = 8;

    /// <summary>
    /// Parent of everything Build creates. GameHost's Show searches under it and writes paths
    /// relative to it.
    /// </summary>
    public GameObject RootObject;
    public DcRoot Root;
    public DcWindow_Lobby Lobby;
    public DcWindow_MainGame MainGame;
    public DcMainAvatar Avatar;
    public DcCameraController CameraController;
    public BE2_ProgrammingEnv ProgrammingEnv;
    public Transform CodeBlockRoot;
    public JSoundManager Sound;

    /// <summary>
    /// Builds the scene under an inactive root, wires it, then activates it, as a loaded scene is
    /// awakened only after its fields are set. The first frame starts DcRoot.
    /// </summary>
    public static GameScene Build()
    {
        GameScene scene = new GameScene();
        GameObject root = scene.RootObject = new GameObject("Scene");
        // While the root is inactive, objects that Add marks active are not yet active in the
        // hierarchy, so no added component awakens during the wiring below.
        root.SetActive(false);
        Transform r = root.transform;
        scene.Root = root.AddComponent<DcRoot>();

        Add<JInputSystem>("InputSystem", r);
        Add<EventSystem>("EventSystem", r);
        scene.Sound = Add<JSoundManager>("SoundManager", r);
        // Two sources sit on one object, so music and effects play independently. Show reads
        // BGMSource for its Music line.
        scene.Sound.BGMSource = scene.Sound.gameObject.AddComponent<AudioSource>();
        scene.Sound.EffectSource = scene.Sound.gameObject.AddComponent<AudioSource>();
        // The Fade cover starts inactive. JWindowManager switches it on only for the length of a
        // fade.
        Add<JWindowManager>("WindowManager", r).FadeCanvas = Add<CanvasGroup>("Fade", r, false);
        Add<NetworkManager>("NetworkManager", r);
        Add<StarDataManager>("StarDataManager", r);

        // The camera orbits the centre of the 9x9 map.
        Transform cameraTarget = Add<Transform>("CameraTarget", r);
        // With DcBase's one world unit per tile, (4, 0, 4) is tile 4,4, the middle of tiles 0 to
        // 8.
        cameraTarget.position = new Vector3(4, 0, 4);
        Camera camera = Add<Camera>("Main Camera", r);
        camera.transform.rotation = Quaternion.Euler(45, 0, 0);
        camera.gameObject.AddComponent<Skybox>();
        scene.CameraController = camera.gameObject.AddComponent<DcCameraController>();
        scene.CameraController.SmoothTarget = cameraTarget;
        scene.CameraController.Setting = new DcCameraController.NSetting
        {
            MinXRotate = 10, MaxXRotate = 80, Distance = 12, MinZoomLimit = 6, MaxZoomLimit = 16
        };

        Transform canvas = Add<Transform>("Canvas", r);
        // Both windows are created inactive under Canvas, so nothing in them is active until they
        // are switched on.
        scene.Lobby = buildLobby(canvas);
        scene.MainGame = buildMainGame(canvas);

        // Block engine: the program area acts on the avatar; the palette goes under CodeBlocks.
        Transform blockEngine = Add<Transform>("BlockEngine", r, false);
        Add<BE2_ExecutionManager>("ExecutionManager", blockEngine);
        CanvasGroup envCanvas = Add<CanvasGroup>("CanvasProgrammingEnvs", blockEngine);
        scene.ProgrammingEnv = Add<BE2_ProgrammingEnv>("ProgrammingEnv", envCanvas.transform);
        CanvasGroup paletteCanvas = Add<CanvasGroup>("CanvasUserEditBlocks", blockEngine);
        scene.CodeBlockRoot = Add<Transform>("CodeBlocks", paletteCanvas.transform);
        // The default block sits beside the two canvases, not inside ProgrammingEnv. AddBlock's
        // search for a program start therefore never finds it. It reaches the block engine only as
        // DefaultBlock.
        BE2_Block defaultBlock = Add<BE2_Block>("WhenPlayClicked", blockEngine);

        JSceneManager sceneManager = Add<JSceneManager>("SceneManager", r);
        // Both scene objects start inactive. The lobby one is given the lobby window's object.
        DcScene_Lobby lobbyScene = Add<DcScene_Lobby>("DcScene_Lobby", sceneManager.transform, false);
        lobbyScene.Window_Lobby = scene.Lobby.gameObject;
        DcScene_MainGame mainScene = Add<DcScene_MainGame>("DcScene_MainGame", sceneManager.transform, false);

        // Created inactive under the inactive main-game scene object, so Show's Avatar line
        // appears only once both are switched on.
        scene.Avatar = Add<DcMainAvatar>("Faki", mainScene.transform, false);
        scene.Avatar.gameObject.layer = ActorLayer;
        CapsuleCollider capsule = scene.Avatar.gameObject.AddComponent<CapsuleCollider>();
        capsule.radius = 0.3f;
        // The animator sits on a child named Model. Resources.Load gives null if the controller
        // asset is absent.
        Add<Animator>("Model", scene.Avatar.transform).runtimeAnimatorController = Resources.Load<RuntimeAnimatorController>("Animators/Faki");
        scene.ProgrammingEnv.TargetObjectRoot = scene.Avatar.gameObject;

        mainScene.Setting.Window_MainGame = scene.MainGame;
        mainScene.Setting.MainAvatar = scene.Avatar;
        DcScene_MainGame.NBlockEngine engine = mainScene.BlockEngine;
        engine.BlockEngineRoot = blockEngine.gameObject;
        engine.ProgrammingEnv = scene.ProgrammingEnv;
        engine.CanvasProgrammingEnvs = envCanvas.gameObject;
        engine.CanvasUserEditBlocks = paletteCanvas.gameObject;
        engine.CodeBlockRoot = scene.CodeBlockRoot;
        // The user's block root is ProgrammingEnv's own transform, the same parent under which
        // AddBlock looks for the program start.
        engine.UserEditBlockRoot = scene.ProgrammingEnv.transform;
        engine.DefaultBlock = defaultBlock.gameObject;

        // DcRoot receives its managers last, once every object they refer to exists.
        scene.Root.Manager.SceneManager = sceneManager;
        scene.Root.Manager.SoundManager = scene.Sound;
        scene.Root.Manager.Scene_Lobby = lobbyScene;
        scene.Root.Manager.Scene_MainGame = mainScene;

        // Activating the root awakens every object that is active in its own right. The objects
        // created inactive stay asleep until something turns them on.
        root.SetActive(true);
        return scene;
    }

    private static DcWindow_Lobby buildLobby(Transform canvas)
    {
        DcWindow_Lobby window = Add<DcWindow_Lobby>("Window_Lobby", canvas, false);
        Transform w = window.transform;
        window.BaseSetting.StartButton = Add<Button>("StartButton", w).gameObject;

        window.LoginPopup.Root = Add<Transform>("LoginPopup", w).gameObject;
        // Each popup's input fields sit in a panel one level below the popup root.
        Transform loginPanel = Add<Transform>("LoginPanel", window.LoginPopup.Root.transform);
        window.LoginPopup.LoginPanel = loginPanel.gameObject;
        window.LoginPopup.UserID = Add<InputField>("UserID", loginPanel);
        window.LoginPopup.UserPassword = Add<InputField>("UserPassword", loginPanel);

        window.SignUpPopup.Root = Add<Transform>("SignUpPopup", w).gameObject;
        Transform signUpPanel = Add<Transform>("SignUpPanel", window.SignUpPopup.Root.transform);
        window.SignUpPopup.SingupPanel = signUpPanel.gameObject;
        window.SignUpPopup.UserID = Add<InputField>("UserID", signUpPanel);
        window.SignUpPopup.NickName = Add<InputField>("NickName", signUpPanel);
        window.SignUpPopup.Password = Add<InputField>("Password", signUpPanel);
        window.SignUpPopup.CheckPassword = Add<InputField>("CheckPassword", signUpPanel);
        window.SignUpPopup.EMail = Add<InputField>("EMail", signUpPanel);

        window.StagePopup.Root = Add<Transform>("StagePopup", w).gameObject;
        window.LevelPopup.Root = Add<Transform>("LevelPopup", w).gameObject;
        StarActiveManager stars = window.LevelPopup.Root.AddComponent<StarActiveManager>();
        // Fifteen images, three per level for five levels, named by level then star: i = 7 gives
        // Star3_2.
        stars.LevelStars = new Image[15];
        for (int i = 0; i < stars.LevelStars.Length; i++)
            stars.LevelStars[i] = Add<Image>($"Star{i / 3 + 1}_{i % 3 + 1}", window.LevelPopup.Root.transform);
        // Index 0 is the off sprite and index 1 the on sprite. Show counts a star as lit when its
        // sprite is the one at index 1.
        stars.starSprite = new[] { Resources.Load<Sprite>("Sprites/Star_Off"), Resources.Load<Sprite>("Sprites/Star_On") };

        window.UserInfoPopup.Root = Add<Transform>("UserInfoPopup", w).gameObject;
        window.RankPopup.Root = Add<Transform>("RankPopup", w).gameObject;
        window.RankPopup.ListViewRoot = Add<Transform>("ListView", window.RankPopup.Root.transform);
        // GuidePopup is created inactive, unlike the other lobby popups.
        window.GuidePopup.Root = Add<Transform>("GuidePopup", w, false).gameObject;
        return window;
    }

    private static DcWindow_MainGame buildMainGame(Transform canvas)
    {
        DcWindow_MainGame window = Add<DcWindow_MainGame>("Window_MainGame", canvas, false);
        Transform w = window.transform;
        // One Text for each slot of the array that DcWindow_MainGame already holds, named
        // ItemCount0, ItemCount1 and so on.
        for (int i = 0; i < window.ItemWindow.ItemCounts.Length; i++)
            window.ItemWindow.ItemCounts[i] = Add<Text>("ItemCount" + i, w);

        Transform hud = Add<Transform>("Information", w);
        window.Information.Level = Add<Text>("Level", hud);
        window.Information.Timer = Add<Text>("Timer", hud);
        window.Information.Score = Add<Text>("Score", hud);
        window.Information.CodingBlockCount = Add<Text>("CodingBlockCount", hud);

        // Active inside the inactive window. Because their names contain "Popup", Show lists them
        // once the window is on.
        Transform retry = Add<Transform>("Popup_Retry", w);
        window.Popup_Retry.Root = retry.gameObject;
        window.Popup_Retry.RemainTime = Add<Text>("RemainTime", retry);
        window.Popup_Retry.Score = Add<Text>("Score", retry);
        window.Popup_Retry.RemainItemCount = Add<Text>("RemainItemCount", retry);

        Transform result = Add<Transform>("Popup_Result", w);
        window.Popup_Result.Root = result.gameObject;
        window.Popup_Result.RemainTime = Add<Text>("RemainTime", result);
        window.Popup_Result.Score = Add<Text>("Score", result);
        window.Popup_Result.GetItemCount = Add<Text>("GetItemCount", result);
        // Three on and three off images, all created inactive and named Star_on1 to Star_on3 and
        // Star_off1 to Star_off3. Show lists them only while they are active.
        window.Popup_Result.Star_on = new Image[3];
        window.Popup_Result.Star_off = new Image[3];
        for (int i = 0; i < 3; i++)
        {
            window.Popup_Result.Star_on[i] = Add<Image>("Star_on" + (i + 1), result, false);
            window.Popup_Result.Star_off[i] = Add<Image>("Star_off" + (i + 1), result, false);
        }

        window.Popup_Pause.Root = Add<Transform>("Popup_Pause", w).gameObject;

        Transform tutorial = Add<Transform>("Popup_Tutorial", w);
        // The tutorial steps and Next button start inactive, while the popup itself and its
        // Button_Tutorial text are active.
        window.Popup_Tutorial.Tutorial_Step1 = Add<Transform>("Tutorial_Step1", tutorial, false).gameObject;
        window.Popup_Tutorial.Tutorial_Step2 = Add<Transform>("Tutorial_Step2", tutorial, false).gameObject;
        window.Popup_Tutorial.Button_Next = Add<Button>("Button_Next", tutorial, false).gameObject;
        window.Popup_Tutorial.Button_Text = Add<Text>("Button_Tutorial", tutorial);

        // The story popup starts inactive, though the buttons and texts inside it are active.
        Transform story = Add<Transform>("Popup_Story", w, false);
        window.Popup_Story.Story = story.gameObject;
        window.Popup_Story.Button_Skip = Add<Button>("Button_Skip", story).gameObject;
        window.Popup_Story.Button_Prev = Add<Button>("Button_Prev", story).gameObject;
        window.Popup_Story.Button_Next = Add<Button>("Button_Next", story).gameObject;
        window.Popup_Story.InGame_Text = Add<Text>("InGame_Text", story);
        window.Popup_Story.InGame_Skip = Add<Text>("InGame_Skip", story);
        return window;
    }

    /// <summary>
    /// A new object under parent with one component T (Transform: the object's own).
    /// </summary>
    private static T Add<T>(string name, Transform parent, bool active = true) where T : Component
    {
        GameObject go = new GameObject(name);
        go.SetActive(active);
        // Passing false keeps the object's local position, rotation and scale at their defaults
        // instead of offsetting them against the parent.
        go.transform.SetParent(parent, false);
        // Every GameObject already has a Transform and Unity won't add a second one, so for
        // Transform the existing one is returned.
        return typeof(T) == typeof(Transform) ? go.transform as T : go.AddComponent<T>();
    }
}
