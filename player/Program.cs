/*
 * Runs the game from the console: it registers the scene builders, loads the "Loading" scene and
 * steps the engine about 30 times a second using the real elapsed time. A background thread queues
 * the lines read from stdin. Between frames the main loop handles them one at a time, and only
 * while TouchPad reports no gesture in progress; each becomes a tap, a drag, typing, a Back key
 * press, a screen dump or a quit. After each frame Watch compares the current section,
 * sub-section, top popup and toast with the last ones seen and prints what changed. The loop ends
 * once the quit flag is set, whether by the quit command, by end of input or by
 * Application.quitting.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;

// The Unity player's part: loads the first scene, runs frames in real time, shows what the screen shows and takes the taps.
public static class Program
{
    /// <summary>
    /// Target frame length of one thirtieth of a second; the loop sleeps whatever part of it a
    /// frame's work left over.
    /// </summary>
    const float FrameTime = 1f / 30;

    /// <summary>
    /// Lines from stdin, filled by the reader thread and drained by the main loop; every access
    /// locks on the queue itself, and a null entry marks the end of input.
    /// </summary>
    static readonly Queue<string> input = new Queue<string>();
    static bool quit;

    /// <summary>
    /// The values Watch saw last; a change against them is what gets printed.
    /// </summary>
    static SectionStruct lastSection;
    static SubSectionStruct lastSubSection;
    static PopupStruct lastPopup;
    /// <summary>
    /// A popup waiting to be printed, and the number of Watch calls left before it is.
    /// </summary>
    static PopupStruct pendingPopup;
    static int pendingFrames;
    static string lastToast;
    /// <summary>
    /// Looked up once, whether the field is public or not; if GUIControl has no such field this is
    /// null and Watch skips popups.
    /// </summary>
    static FieldInfo popupStack = typeof(GUIControl).GetField("PopupStack", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);

    public static int Main()
    {
        Console.OutputEncoding = Encoding.UTF8;
        Application.quitting += () => quit = true;
        Scenes.RegisterAll();
        SceneManager.LoadScene("Loading");

        // The reader is a background thread, so its blocking ReadLine does not keep the process
        // alive once Main returns.
        Thread reader = new Thread(ReadInput);
        reader.IsBackground = true;
        reader.Start();

        Stopwatch clock = Stopwatch.StartNew();
        double last = 0;
        while (!quit)
        {
            double now = clock.Elapsed.TotalSeconds;
            TouchPad.NextFrame();
            // The step is the real time since the last frame, capped at a third of a second: after
            // a 2 s stall the engine gets 0.333 s, not 2.
            EngineLoop.Frame((float)Math.Min(now - last, 1.0 / 3));
            last = now;
            Watch();

            // a finger's gesture plays out before the next command
            while (!quit && !TouchPad.Busy)
            {
                string line;
                lock (input)
                {
                    // An empty queue ends this batch of commands; later lines wait for a later
                    // frame.
                    if (input.Count == 0)
                        break;
                    line = input.Dequeue();
                }
                // null is the reader's end-of-input mark.
                if (line == null)
                    quit = true;
                else
                    Handle(line.Trim());
            }

            // The wait counts from the frame's start, so the frame, Watch and the commands all use
            // up the 1/30 s: 10 ms of work leaves about 23 ms of sleep, and a slow frame gets
            // none.
            double wait = last + FrameTime - clock.Elapsed.TotalSeconds;
            if (wait > 0)
                Thread.Sleep(TimeSpan.FromSeconds(wait));
        }
        return 0;
    }

    // stdin is read on its own thread; the lines are handled between frames (null: end of input)
    static void ReadInput()
    {
        while (true)
        {
            string line = Console.ReadLine();
            lock (input)
                input.Enqueue(line);
            if (line == null)
                return;
        }
    }

    static void Handle(string line)
    {
        // At most two parts: the command word and the rest of the line as it stands.
        string[] words = line.Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0)
            return;
        string rest = words.Length > 1 ? words[1].Trim() : string.Empty;
        switch (words[0])
        {
            case "tap":
                // tap NAME [#N] [left|right]
                List<string> name = new List<string>(rest.Split(' '));
                // Trailing words are peeled off from the end: "tap Buy #2 right" gives side 1,
                // then index 2, leaving the name "Buy".
                int side = name[name.Count - 1] == "left" ? -1 : name[name.Count - 1] == "right" ? 1 : 0, n = 1;
                if (side != 0)
                    name.RemoveAt(name.Count - 1);
                // The index is taken only when a name word stays before it, so "tap #3" taps an
                // object named "#3"; TryParse leaves 0 on failure, hence the reset to 1.
                if (name.Count > 1 && name[name.Count - 1].StartsWith("#") && int.TryParse(name[name.Count - 1].Substring(1), out n))
                    name.RemoveAt(name.Count - 1);
                else
                    n = 1;
                if (!TouchPad.Tap(string.Join(" ", name), n, side))
                    Console.WriteLine("[tap] no active object named '" + rest + "'");
                return;
            case "touch":
            case "drag":
                // touch X Y | drag X1 Y1 X2 Y2 [SECONDS]: fractions of the screen from the bottom left
                float[] f = Array.ConvertAll(rest.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries), v => float.TryParse(v, NumberStyles.Float, CultureInfo.InvariantCulture, out float x) ? x : float.NaN);
                // Unparsable numbers became NaN and a sum with NaN is NaN, so one bad value
                // rejects the command; a touch is a drag that starts and ends in place over no
                // time, and a wrong count of values breaks out to the usage line.
                if (words[0] == "touch" && f.Length == 2 && !float.IsNaN(f[0] + f[1]))
                    TouchPad.Drag(new Vector2(f[0], f[1]), new Vector2(f[0], f[1]), 0);
                else if (words[0] == "drag" && (f.Length == 4 || f.Length == 5) && !float.IsNaN(f.Sum()))
                    TouchPad.Drag(new Vector2(f[0], f[1]), new Vector2(f[2], f[3]), f.Length == 5 ? f[4] : 0);
                else
                    break;
                return;
            case "back":
                Input.PressKey(KeyCode.Escape);
                return;
            case "type":
                string[] args = rest.Split(new[] { ' ' }, 2);
                // The text is everything after the name, spaces included.
                if (!TouchPad.Type(args[0], args.Length > 1 ? args[1] : string.Empty))
                    Console.WriteLine("[type] no active input named '" + args[0] + "'");
                return;
            case "screen":
                Console.WriteLine("[screen]");
                foreach (string text in TouchPad.Screen())
                    Console.WriteLine("  " + text);
                return;
            case "quit":
                quit = true;
                return;
        }
        // Unknown commands and malformed touch or drag commands reach here.
        Console.WriteLine("commands: tap NAME [#N] [left|right] | type NAME TEXT | touch X Y | drag X1 Y1 X2 Y2 [SECONDS] | back | screen | quit");
    }

    // Prints each section, sub-section, popup and toast as it appears.
    static void Watch()
    {
        if (GUIControl.CurrentSection != lastSection)
        {
            lastSection = GUIControl.CurrentSection;
            // A null section is remembered but not printed.
            if (lastSection != null)
                Console.WriteLine("[section] " + lastSection.Section);
        }
        if (GUIControl.CurrentSubSection != lastSubSection)
        {
            lastSubSection = GUIControl.CurrentSubSection;
            Console.WriteLine("[subsection] " + (lastSubSection != null ? lastSubSection.SubSection.ToString() : "None"));
        }
        GUIControl gui = GUIControl.Me;
        // Popups and toasts need the GUI's instance; until it exists only sections are watched.
        if (gui == null)
            return;

        // a popup is printed once its widget took its data (the frame after it opened)
        List<PopupStruct> stack = popupStack != null ? popupStack.GetValue(gui) as List<PopupStruct> : null;
        // The top popup is the stack's last item.
        PopupStruct top = stack != null && stack.Count > 0 ? stack[stack.Count - 1] : null;
        if (top != lastPopup)
        {
            if (top == null)
                Console.WriteLine("[popup] closed");
            lastPopup = top;
            pendingPopup = top;
            // Set and decremented in the same call, 2 makes the print land on the next frame's
            // Watch; a popup that changes again before then replaces the pending one, and a close
            // leaves nothing pending.
            pendingFrames = 2;
        }
        if (pendingPopup != null && --pendingFrames <= 0)
        {
            Console.WriteLine("[popup] " + pendingPopup.Popup + ": " + Labels(pendingPopup.PopupWidget));
            pendingPopup = null;
        }

        UILabel toast = gui.lblToast;
        // A toast counts only while its object is active, so hiding it resets lastToast and the
        // same text prints again when it reappears.
        string shown = toast != null && toast.gameObject.activeInHierarchy ? toast.text : null;
        if (shown != lastToast)
        {
            lastToast = shown;
            if (!string.IsNullOrEmpty(shown))
                Console.WriteLine("[toast] " + shown);
        }
    }

    /// <summary>
    /// Joins the enabled, non-empty labels on the widget's active objects with " | "; a null widget
    /// gives an empty string.
    /// </summary>
    static string Labels(MenuWidget widget)
    {
        List<string> texts = new List<string>();
        if (widget != null)
        {
            foreach (UILabel label in widget.GetComponentsInChildren<UILabel>())
            {
                if (label.enabled && !string.IsNullOrEmpty(label.text))
                    texts.Add(label.text);
            }
        }
        return string.Join(" | ", texts);
    }
}
