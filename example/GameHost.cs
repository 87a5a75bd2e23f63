// The start's engine part: runs frames at 30 a second of game time and turns typed commands into clicks, drags and key presses.
using System;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using Zensator;
using Zensator.DinoCoding;

public sealed class GameHost
{
    public const float FrameTime = 1f / 30f;

    private readonly GameScene _scene;

    public GameHost(GameScene scene)
    {
        _scene = scene;
    }

    public GameScene Scene => _scene;

    /// <summary>
    /// One frame. Frames run faster than real time, so replies from the server are let in first.
    /// </summary>
    public void Frame()
    {
        // Sleeps 1 ms at a time while requests are in flight, for at most 5000 tries (about five
        // seconds of real time); after that the frame runs even with requests still open.
        for (int waited = 0; UnityWebRequest.InFlight > 0 && waited < 5000; waited++)
            Thread.Sleep(1);
        Engine.Frame(FrameTime);
    }

    public void Wait(float seconds)
    {
        // The 0.0001 margin absorbs float drift: Wait(1) adds 1/30 thirty times, and a sum just
        // under 1 would otherwise run a 31st frame. A quit request stops the loop early.
        for (float t = 0; t < seconds - 0.0001f && !Engine.QuitRequested; t += FrameTime)
            Frame();
    }

    /// <summary>
    /// Runs one command and the frame after it; false when the run should end.
    /// </summary>
    public bool Run(string line)
    {
        // A blank or all-space line gives no words and returns true without running a frame.
        // Repeated spaces between words are dropped.
        string[] words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0)
            return true;

        // Null when only the command word is given. The commands that parse it then throw
        // ArgumentNullException, which Program catches and reports before reading the next line.
        string arg = words.Length > 1 ? words[1] : null;
        switch (words[0])
        {
            case "quit":
                return false;
            case "click":
                Click(arg, words.Length > 2 ? words[2] : null);
                break;
            case "add":
                AddBlock(arg);
                break;
            case "play":
                BE2_ExecutionManager.instance.Play();
                break;
            case "wait":
                // Wait runs its own frames and the shared frame after the switch adds one, so
                // "wait 1" advances 31 frames.
                Wait(float.Parse(arg));
                break;
            case "key":
                Input.PressKey(Enum.Parse<KeyCode>(arg, true));
                break;
            case "drag":
                Drag(float.Parse(arg), float.Parse(words[2]));
                break;
            case "scroll":
                // The delta lasts exactly one frame. The frame after the switch sees zero, so one
                // scroll command is seen once.
                Input.mouseScrollDelta = new Vector2(0, float.Parse(arg));
                Frame();
                Input.mouseScrollDelta = new Vector2(0, 0);
                break;
            case "show":
                Console.Write(Show());
                break;
            default:
                // Returns before the shared frame, so an unknown command spends no game time.
                Console.WriteLine($"Unknown command: {words[0]}");
                return true;
        }
        // Every known command except quit is followed by one frame, so even "show" advances the
        // game by 1/30 s.
        Frame();
        return !Engine.QuitRequested;
    }

    /// <summary>
    /// A button press: calls the public method on the first active component that has it, as
    /// the button's handler would.
    /// </summary>
    public void Click(string target, string arg)
    {
        // A null target counts as empty. With dots, the first part names the component's class
        // (without namespace) and the last part names the method, so "A.B.C" looks for method C on
        // class A.
        string[] parts = (target ?? "").Split('.');
        string typeName = parts.Length > 1 ? parts[0] : null;
        string methodName = parts[parts.Length - 1];
        foreach (MonoBehaviour component in UnityEngine.Object.FindObjectsOfType<MonoBehaviour>())
        {
            MethodInfo method = component.GetType().GetMethod(methodName, BindingFlags.Public | BindingFlags.Instance);
            // The method is looked up before the class is checked, so a component without the
            // method is skipped whatever its class.
            if (method == null || (typeName != null && component.GetType().Name != typeName))
                continue;

            ParameterInfo[] parameters = method.GetParameters();
            // Only the first parameter takes arg: by member name when its type is an enum,
            // otherwise through Convert.ChangeType, so "3" becomes int 3. Every other parameter,
            // and the first one when arg is null, gets its declared default.
            object[] values = parameters.Select((p, i) => i == 0 && arg != null
                ? (p.ParameterType.IsEnum ? Enum.Parse(p.ParameterType, arg) : Convert.ChangeType(arg, p.ParameterType))
                : p.DefaultValue).ToArray();
            method.Invoke(component, values);
            return;
        }
        Console.WriteLine($"Nothing to click: {target}");
    }

    /// <summary>
    /// Drags a copy of the palette block of that name to the end of the program.
    /// </summary>
    public void AddBlock(string name)
    {
        BE2_InstructionBase paletteBlock = _scene.CodeBlockRoot.GetComponentsInChildren<BE2_InstructionBase>()
            .FirstOrDefault(b => b.name == name);
        BE2_Block start = _scene.ProgrammingEnv.GetComponentsInChildren<BE2_Block>()
            .FirstOrDefault(b => b.GetComponent<BE2_InstructionBase>() == null);
        if (paletteBlock == null || start == null)
        {
            Console.WriteLine($"No block to add: {name}");
            return;
        }
        // The clone goes under the start block and is renamed, which drops the "(Clone)" suffix
        // Unity adds. Show's Program line therefore lists it by its palette name.
        GameObject.Instantiate(paletteBlock.gameObject, start.transform).name = name;
    }

    /// <summary>
    /// Holds the left button and moves the mouse by (dx, dy) over a few frames.
    /// </summary>
    public void Drag(float dx, float dy)
    {
        // "drag 10 -5" moves the mouse (2, -1) on each of five frames with the left button held.
        // The button is released after the last step, so the frame that Run adds sees it up.
        const int steps = 5;
        Input.SetMouseButton(0, true);
        for (int i = 0; i < steps; i++)
        {
            Input.mousePosition += new Vector3(dx / steps, dy / steps, 0);
            Frame();
        }
        Input.SetMouseButton(0, false);
    }

    /// <summary>
    /// What the screen shows: scene, popups, texts, music, avatar, palette, program, camera.
    /// </summary>
    public string Show()
    {
        StringBuilder text = new StringBuilder();
        text.AppendLine($"Scene: {JScene.Current?.name}");
        // Only active objects are listed, because GetComponentsInChildren skips inactive ones.
        // Popup_Result's Star_on and Star_off images therefore appear only after they are
        // activated.
        foreach (GameObject go in _scene.RootObject.GetComponentsInChildren<Transform>()
            .Select(t => t.gameObject).Where(o => o.name.Contains("Popup") || o.name.StartsWith("Star_")))
            text.AppendLine($"  [{path(go.transform)}]");
        string buttons = string.Join(" ", _scene.RootObject.GetComponentsInChildren<Button>().Select(b => b.name));
        if (buttons != "")
            text.AppendLine($"  Buttons: {buttons}");
        foreach (Text label in _scene.RootObject.GetComponentsInChildren<Text>().Where(l => l.text != ""))
            text.AppendLine($"  {path(label.transform)}: {label.text}");
        // LevelStars holds three images per level for five levels: level 2 is indices 3 to 5. Each
        // count is how many of those use starSprite[1], giving output like "3 1 0 0 0".
        foreach (StarActiveManager stars in _scene.RootObject.GetComponentsInChildren<StarActiveManager>())
            text.AppendLine("  Level stars: " + string.Join(" ", Enumerable.Range(0, 5)
                .Select(level => stars.LevelStars.Skip(level * 3).Take(3).Count(s => s.sprite == stars.starSprite[1]))));

        AudioSource music = _scene.Sound.BGMSource;
        text.AppendLine($"Music: {(music.isPlaying ? music.clip.name : "(none)")}");
        if (_scene.Avatar.gameObject.activeInHierarchy)
            text.AppendLine($"Avatar: tile {_scene.Avatar.TileX},{_scene.Avatar.TileZ} {_scene.Avatar.ActionState}");
        foreach (BE2_InstructionBase block in _scene.CodeBlockRoot.GetComponentsInChildren<BE2_InstructionBase>())
        {
            // Each palette instruction is cast to I_BE2_Instruction. Its value is printed in
            // quotes when non-empty, and always for BE2_Var_Number, so an empty number prints =
            // "".
            string value = ((I_BE2_Instruction)block).Operation();
            text.AppendLine($"Palette: {block.name}{(value != "" || block is BE2_Var_Number ? $" = \"{value}\"" : "")}");
        }
        // Instruction names under ProgrammingEnv in hierarchy order, with parents before their
        // children.
        string program = string.Join(" ", _scene.ProgrammingEnv.GetComponentsInChildren<BE2_InstructionBase>().Select(b => b.name));
        text.AppendLine($"Program: {(program == "" ? "(empty)" : program)}");
        text.AppendLine($"Camera: {_scene.CameraController.transform.position}");
        return text.ToString();
    }

    private string path(Transform t)
    {
        // Recursion stops at a direct child of RootObject or at a top-level object, so paths are
        // relative to the scene root, such as Canvas/Window_MainGame/Information/Level.
        return t.parent == null || t.parent == _scene.RootObject.transform ? t.name : path(t.parent) + "/" + t.name;
    }
}
