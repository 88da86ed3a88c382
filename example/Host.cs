// The host's loop and input: runs frames and turns typed commands into the user's clicks, drags and taps.
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Zensator;
using Zensator.DinoBlock;

public static class Host
{
    /// <summary>
    /// Holds the scene last printed, so each change is reported once, on the first frame after
    /// JScene.Current switches. A null current scene never replaces it.
    /// </summary>
    static JScene _shownScene;
    /// <summary>
    /// Started once and never reset. Frames reads only the difference from a deadline, so its
    /// absolute value doesn't matter.
    /// </summary>
    static readonly System.Diagnostics.Stopwatch _clock = System.Diagnostics.Stopwatch.StartNew();

    /// <summary>Frames keep to the wall clock, 60 a second, as on a device; off, they run as fast as they can.</summary>
    public static bool RealTime;

    /// <summary>Runs frames, printing each scene change.</summary>
    public static void Frames(int count)
    {
        // The loop stops early once the engine asks to quit, so a quit during a wait or a drag
        // skips the remaining frames.
        for (int i = 0; i < count && !Engine.QuitRequested; i++)
        {
            // The deadline is taken before the step, so the step's own work counts toward the
            // frame. If a step takes 5 ms at 60 frames a second, about 11.7 ms of sleep follows.
            var due = _clock.Elapsed.TotalSeconds + Engine.FrameTime;
            Engine.Step();
            while (RealTime && _clock.Elapsed.TotalSeconds < due) System.Threading.Thread.Sleep(1);
            if (JScene.Current != null && JScene.Current != _shownScene)
            {
                _shownScene = JScene.Current;
                Console.WriteLine($"[Scene] {_shownScene.Name}");
            }
        }
    }

    /// <summary>
    /// Rounds up to whole frames, and the 1e-3 slack keeps float error from adding a frame. At 60 a
    /// second, 0.5 s gives ceil(30 - 0.001) = 30 frames, not 31. Zero or negative seconds run none.
    /// </summary>
    public static void Wait(float seconds) => Frames((int)Math.Ceiling(seconds / Engine.FrameTime - 1e-3));

    /// <summary>Carries out one typed command; false once the user quits.</summary>
    public static bool Execute(string line)
    {
        // Repeated spaces are harmless, and a blank line runs nothing and keeps the session going.
        var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0) return true;
        try
        {
            switch (words[0])
            {
                case "click":
                    // A missing name makes words[1] throw IndexOutOfRangeException, which the
                    // first catch reports as a bad command.
                    var button = Find<Button>(words[1]);
                    if (button == null) break;
                    // The pointer is moved onto the button before the click, so code that reads
                    // Input.mousePosition during the click sees the button's spot. One frame then
                    // lets the click's effects run.
                    Input.mousePosition = button.transform.position;
                    button.OnPointerClick(new PointerEventData(EventSystem.current));
                    Frames(1);
                    break;
                case "drag":
                    var handler = Find<IBeginDragHandler>(words[1]);
                    if (handler == null) break;
                    var data = new PointerEventData(EventSystem.current);
                    // The drag starts at the handler's own position, moves to X Y, then ends. A
                    // frame runs after each phase, so per-frame code sees each state.
                    Input.mousePosition = ((Component)handler).transform.position;
                    handler.OnBeginDrag(data);
                    Frames(1);
                    Input.mousePosition = new Vector3(Number(words[2]), Number(words[3]), 0);
                    (handler as IDragHandler)?.OnDrag(data);
                    Frames(1);
                    (handler as IEndDragHandler)?.OnEndDrag(data);
                    Frames(1);
                    break;
                case "tap":
                    // A tap sets raw mouse state instead of calling a handler: the button is held
                    // for one frame and released for the next, so code polling the mouse sees a
                    // press and then a release.
                    Input.mousePosition = new Vector3(Number(words[1]), Number(words[2]), 0);
                    Input.SetMouseButton(0, true);
                    Frames(1);
                    Input.SetMouseButton(0, false);
                    Frames(1);
                    break;
                case "wait":
                    Wait(Number(words[1]));
                    break;
                case "show":
                    foreach (var text in GameObject.FindObjectsOfType<Text>())
                        Console.WriteLine($"  {Path(text.transform)}: {text.text}");
                    foreach (var image in GameObject.FindObjectsOfType<Image>().Where(i => i.sprite != null))
                        Console.WriteLine($"  {Path(image.transform)}: [{image.sprite.name}]");
                    // The yaw is rounded to whole degrees, and % 360 folds a rounded 359.6, which
                    // becomes 360, back to 0.
                    foreach (var t in GameObject.FindObjectsOfType<Transform>().Where(t => t.GetComponent<BathObject>() != null || t.GetComponent<Character>() != null))
                        Console.WriteLine($"  {Path(t)}: at {t.position} facing {(int)Math.Round(t.eulerAngles.y) % 360}");
                    break;
                case "quit":
                    return false;
                default:
                    Console.WriteLine($"Unknown command: {words[0]} (click NAME, drag NAME X Y, tap X Y, wait SECONDS, show, quit)");
                    break;
            }
        }
        catch (Exception e) when (e is IndexOutOfRangeException || e is FormatException)
        {
            // Only wrong word counts and unparsable numbers come here; anything else thrown by
            // game code falls through to the next catch.
            Console.WriteLine($"Bad command: {line}");
        }
        catch (Exception e)
        {
            // As the engine's event system does, an exception in a handler is logged and the game goes on.
            Debug.LogException(e);
        }
        // Returns false whenever game code requested a quit during the command, even when the
        // command was not quit.
        return !Engine.QuitRequested;
    }

    /// <summary>
    /// The invariant culture makes "0.5" parse the same under any locale; a bad word throws
    /// FormatException, which Execute handles.
    /// </summary>
    static float Number(string word) => float.Parse(word, CultureInfo.InvariantCulture);

    /// <summary>The first active object of that name with a T; reported when there is none.</summary>
    static T Find<T>(string name)
    {
        // Keeps the first match that has a T, so an object of that name without a T doesn't hide a
        // later one that has it.
        var found = GameObject.FindObjectsOfType<Transform>().Where(t => t.name == name).Select(t => t.GetComponent<T>()).FirstOrDefault(c => c != null);
        if (found == null) Console.WriteLine($"No active object named {name}");
        return found;
    }

    /// <summary>
    /// Builds the name chain recursively from the root down, for example
    /// Scene/Canvas/MessageBox/Btn_Yes.
    /// </summary>
    static string Path(Transform t) => t.parent == null ? t.name : Path(t.parent) + "/" + t.name;
}
