/*
 * Exercises the window and scene framework the game is built on, inside a started game or a bare
 * reset engine. It covers button locks with time-outs, group button enabling, list items under a
 * parent, opening and focus, the loading bar, scene changes, scene groups, the two-key dictionary
 * and input field naming. Add creates a named child object with one component, so small window
 * trees can be built by hand.
 */
using System.Linq;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using Zensator;
using Zensator.DinoCoding;

public class WindowAndSceneTests
{
    static T Add<T>(string name, Transform parent) where T : Component
    {
        GameObject go = new GameObject(name);
        go.transform.SetParent(parent);
        return go.AddComponent<T>();
    }

    [Fact]
    public void ButtonLockHoldsUntilUnlockOrTimeOut()
    {
        GameHost host = TestGame.Start();
        DcWindow_Lobby lobby = host.Scene.Lobby;
        Button start = lobby.BaseSetting.StartButton.GetComponent<Button>();
        int errors = 0;

        long id = lobby.ButtonLock();
        Assert.False(start.interactable);
        // The first unlock of a held id answers false and re-enables the buttons. A repeat answers
        // true, since the id is no longer known.
        Assert.False(lobby.ButtonUnlock(id));
        Assert.True(start.interactable);
        Assert.True(lobby.ButtonUnlock(id));

        // The time-out enables the buttons and runs the error action; its id is then unknown.
        id = lobby.ButtonLock(1f, () => errors++);
        // The lock times out at 1 s: it still holds at 0.9 s, and by 1.1 s it has released and run
        // the error action once.
        host.Wait(0.9f);
        Assert.False(start.interactable);
        host.Wait(0.2f);
        Assert.Equal((true, 1), (start.interactable, errors));
        Assert.True(lobby.ButtonUnlock(id));

        // Unlocked without enabling: the buttons stay off, and the stopped lock never times out.
        Assert.False(lobby.ButtonUnlock(lobby.ButtonLock(() => errors++), false));
        host.Wait(10.5f);
        Assert.Equal((false, 1), (start.interactable, errors));
    }

    [Fact]
    public void GroupButtonsFollowTheSelectedButton()
    {
        TestGame.Start();
        JWindow_base window = new GameObject("Window").AddComponent<JWindow_base>();
        Transform stages = new GameObject("Stages").transform;
        stages.SetParent(window.transform);
        Button stage1 = Add<Button>("1", stages), stage2 = Add<Button>("2", stages), level = Add<Button>("Level", window.transform);

        // With nothing selected, the call leaves every button enabled.
        window.DisableGroupButton();
        Assert.True(stage1.interactable && level.interactable);

        EventSystem.current.SetSelectedGameObject(stage1.gameObject);
        // Only the selected button and its siblings under the same parent are disabled, while the
        // Level button on another parent stays on.
        window.DisableGroupButton();
        Assert.Equal((false, false, true), (stage1.interactable, stage2.interactable, level.interactable));
        window.EnableGroupButton();
        Assert.True(stage1.interactable && stage2.interactable);

        // A button selected in another window leaves this one's buttons as they are.
        EventSystem.current.SetSelectedGameObject(Add<Button>("Other", new GameObject("OtherWindow").transform).gameObject);
        window.DisableGroupButton();
        Assert.True(stage1.interactable && level.interactable);
    }

    [Fact]
    public void ListItemsAreAddedFoundRemovedAndCleared()
    {
        GameHost host = TestGame.Start();
        Transform list = host.Scene.Lobby.RankPopup.ListViewRoot;
        JListItem_base row = new GameObject("Row").AddComponent<JListItem_base>();
        // The row template is given position and scale 5, so the reset of its copies is visible.
        row.transform.localScale = row.transform.position = new Vector3(5, 5, 5);

        JListItem_base first = JWindow_base.AddListItem<JListItem_base>(row.gameObject, list);
        JListItem_base second = JWindow_base.AddListItem<JListItem_base>(row.gameObject, list);
        // An object without a JListItem_base answers null instead of a copy.
        Assert.Null(JWindow_base.AddListItem<JListItem_base>(new GameObject("Plain"), list));
        Assert.Equal((Vector3.zero, Vector3.one), (first.transform.localPosition, first.transform.localScale));
        Assert.Equal(new[] { first, second }, JWindow_base.GetListItems<JListItem_base>(list));

        JWindow_base.RemoveListItem<JListItem_base>(list, item => item == first);
        Assert.Equal(new[] { second }, JWindow_base.GetListItems<JListItem_base>(list));
        JWindow_base.ClearListItem(list);
        Assert.Equal(0, list.childCount);
    }

    [Fact]
    public void WindowsOpenCloseToggleAndRaiseOnFocusWindow()
    {
        GameHost host = TestGame.Start();
        DcWindow_Lobby lobby = host.Scene.Lobby;
        lobby.Close();
        Assert.False(lobby.gameObject.activeSelf);
        lobby.Open();
        // Without an argument, ToggleOpenClose answers the window's new state: open becomes closed
        // (false), then open again (true).
        Assert.False(lobby.ToggleOpenClose());
        Assert.True(lobby.ToggleOpenClose());
        // The object overload answers the state before the toggle: the popup was closed.
        Assert.False(lobby.ToggleOpenClose(lobby.StagePopup.Root));
        Assert.True(lobby.StagePopup.Root.activeSelf);

        JWindow_base focused = null;
        JWindow_base.OnFocusWindow = w => focused = w;
        host.Scene.MainGame.UsingFocusWindow = false;
        // With UsingFocusWindow off, a pointer press on the main game window raises no focus
        // callback.
        host.Scene.MainGame.OnPointerDown(null);
        Assert.Null(focused);
        lobby.OnPointerDown(null);
        // OnFocusWindow is static, so it is cleared before the assert, which could otherwise fail
        // and leave it set for later tests.
        JWindow_base.OnFocusWindow = null;
        Assert.Same(lobby, focused);
    }

    [Fact]
    public void LoadingWindowShowsWholePercent()
    {
        Engine.Reset();
        GameObject go = new GameObject("Loading");
        go.SetActive(false);
        JWindow_Loading loading = go.AddComponent<JWindow_Loading>();
        (loading.LoadingSlider, loading.LoadingPercent) = (go.AddComponent<Slider>(), go.AddComponent<Text>());
        go.SetActive(true);
        // Enabling the object shows 0 % before any progress is set.
        Assert.Equal("0 %", loading.LoadingPercent.text);

        loading.SetProgress(0.456f);
        // 0.456 is shown as 45.6 rounded to the whole percent, 46, while the slider keeps the raw
        // fraction.
        Assert.Equal(("46 %", 0.456f), (loading.LoadingPercent.text, loading.LoadingSlider.value));
    }

    [Fact]
    public async Task SceneManagerChangesToAnotherSceneOnly()
    {
        GameHost host = TestGame.OpenLevel(1, 2);
        JSceneManager manager = JSceneManager.Instance;
        JScene lobby = host.Scene.Root.Scene_Lobby, main = host.Scene.Root.Scene_MainGame;
        // Both scenes of the built root are registered by name.
        Assert.Equal(new[] { "DcScene_Lobby", "DcScene_MainGame" }, manager.Scenes.Keys.OrderBy(k => k));

        Assert.True(await manager.ChangeScene("DcScene_Lobby"));
        Assert.Equal((lobby, false), (JScene.Current, main.gameObject.activeSelf));
        // Changing to the scene that is already current answers false, as does a name with no
        // scene.
        Assert.False(await manager.ChangeScene<DcScene_Lobby>());
        Assert.False(await manager.ChangeScene("Nowhere"));

        Assert.True(await manager.ChangeScene(main));
        Assert.Equal((main, false), (JScene.Current, lobby.gameObject.activeSelf));
    }

    [Fact]
    public void SceneGroupsAttachAndClear()
    {
        GameHost host = TestGame.Start();
        JScene scene = host.Scene.Root.Scene_Lobby;
        GameObject effect = new GameObject("Effect");

        scene.AddGroupGameObject("Effects");
        GameObject group = scene.GetGroupGameObject("Effects");
        scene.AttachToGroup("Effects", effect);
        Assert.Same(scene.transform, group.transform.parent);
        Assert.Same(group.transform, effect.transform.parent);

        scene.ClearGroups();
        // ClearGroups destroys the groups and what they hold, so Unity's == reports both as null.
        Assert.True(group == null && effect == null);
        Assert.Null(scene.GetGroupGameObject("Effects"));
    }

    [Fact]
    public void MultiKeyDictionaryReadAddsTwoKeyCheckDoesNot()
    {
        var stars = new MultiKeyDictionary<string, string, int>();
        Assert.False(stars.ContainsKey("grade1", "stage1"));
        Assert.Empty(stars);

        stars["grade1"]["stage1"] = 3;
        Assert.True(stars.ContainsKey("grade1", "stage1"));
        Assert.False(stars.ContainsKey("grade1", "stage2"));
        // Reading an absent first key through the indexer adds an empty inner dictionary, which
        // raises Count to 2. ContainsKey adds nothing.
        Assert.Empty(stars["grade2"]);
        Assert.Equal(2, stars.Count);
    }

    [Fact]
    public void EachInputFieldGetsAUniqueName()
    {
        Engine.Reset();
        int id = DcBase.UniqueID;
        DcIpName[] fields = { Add<DcIpName>("UserID", null), Add<DcIpName>("UserPassword", null) };
        Engine.Frame(0.1f);
        // After one frame, each field is named from the shared counter, taking the next two
        // numbers past the value read before.
        Assert.Equal(new[] { $"InputField{id + 1}", $"InputField{id + 2}" }, fields.Select(f => f.name));
    }
}
