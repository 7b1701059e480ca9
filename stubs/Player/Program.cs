/*
 * Stand-in for the Unity player (shared/DESIGN.md, "The host"): it loads the main scene, runs the
 * player loop (the engine stand-in prints the game's log), and reads one command a line on stdin,
 * standing in for the touch screen and the physics engine:
 *   frames N                     run N frames, 60 a second
 *   show                         print the active objects with their texts
 *   tap Type.Method [arg]        call the method on the active component of that type, as a button does
 *                                (through its button where one calls it: a button not interactable refuses)
 *   touch Type                   OnMouseDown on it
 *   trigger Type OtherType       OnTriggerEnter2D between two active objects, to each of them
 *   leave Type OtherType         OnTriggerExit2D between them, as a body leaves a trigger
 *   collide Type OtherType       OnCollisionEnter2D between them
 *   move Type X Y                put it at that local position, where the physics would carry it
 *   key escape                   the back button
 *   gui N                        click the immediate-mode control numbered N (show lists them)
 *   pause | resume | quit
 * A Type names the first active one of that type, or Type#N the N-th in show's order (LevelTile#3).
 * Start it with --debug for the development build's debug objects. Settings: see README.md.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;

public static class Program
{
    public static void Main(string[] args)
    {
        MainScene.Load(args.Contains("--debug"));
        Engine.Frame();
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0)
                continue;
            try
            {
                if (!Run(words))
                    return;
            }
            catch (Exception e)
            {
                Console.WriteLine("? " + (e.InnerException ?? e).Message);
            }
        }
        Engine.Quit();
    }

    /// <summary>One command, as typed on stdin; false once the game has quit.</summary>
    public static bool Run(params string[] words)
    {
        switch (words[0])
        {
            case "frames":
                // At the player's frame rate, so the network has its time as on a device.
                for (int i = int.Parse(words[1]); i > 0; i--)
                {
                    Engine.Frame();
                    System.Threading.Thread.Sleep(1000 / 60);
                }
                break;
            case "show":
                Show();
                break;
            case "tap":
                Tap(words[1], words.Length > 2 ? words[2] : null);
                Engine.Frame();
                break;
            case "touch":
                Find(words[1]).gameObject.SendMessage("OnMouseDown");
                Engine.Frame();
                break;
            case "trigger":
            case "leave":
                string message = words[0] == "trigger" ? "OnTriggerEnter2D" : "OnTriggerExit2D";
                Find(words[1]).gameObject.SendMessage(message, Collider(words[2]), SendMessageOptions.DontRequireReceiver);
                Find(words[2]).gameObject.SendMessage(message, Collider(words[1]), SendMessageOptions.DontRequireReceiver);
                Engine.Frame();
                break;
            case "collide":
                Find(words[1]).gameObject.SendMessage("OnCollisionEnter2D", new Collision2D(Collider(words[2]), Vector2.zero), SendMessageOptions.DontRequireReceiver);
                Find(words[2]).gameObject.SendMessage("OnCollisionEnter2D", new Collision2D(Collider(words[1]), Vector2.zero), SendMessageOptions.DontRequireReceiver);
                Engine.Frame();
                break;
            case "move":
                Find(words[1]).transform.localPosition = new Vector3(float.Parse(words[2], CultureInfo.InvariantCulture), float.Parse(words[3], CultureInfo.InvariantCulture), 0);
                Engine.Frame();
                break;
            case "gui":
                GUI.Click(int.Parse(words[1]));
                Engine.Frame();
                break;
            case "key":
                Input.PressKey(KeyCode.Escape);
                Engine.Frame();
                break;
            case "pause":
            case "resume":
                Engine.Pause(words[0] == "pause");
                break;
            case "quit":
                Engine.Quit();
                return false;
            default:
                Console.WriteLine("? unknown command " + words[0]);
                break;
        }
        return true;
    }

    private static Component Find(string typeName)
    {
        string[] parts = typeName.Split('#');
        Type type = Placeholder.ComponentType(parts[0]) ?? throw new ArgumentException("no component type " + parts[0]);
        int index = parts.Length > 1 ? int.Parse(parts[1]) - 1 : 0;
        return Engine.AllGameObjects().Where(go => go.activeInHierarchy).Select(go => go.GetComponent(type)).Where(c => c != null).ElementAtOrDefault(index)
            ?? throw new ArgumentException("no active " + typeName);
    }

    private static Collider2D Collider(string typeName)
    {
        Component other = Find(typeName);
        return other.GetComponent<Collider2D>() ?? other.gameObject.AddComponent<Collider2D>();
    }

    private static void Tap(string target, string arg)
    {
        string[] parts = target.Split('.');
        Component component = Find(parts[0]);
        // A method that a button's click calls is reached through that button, which a locked one refuses.
        UnityEngine.UI.Button button = component.GetComponentsInChildren<UnityEngine.UI.Button>(true).FirstOrDefault(b => b.onClick.Calls(component, parts[1]));
        if (button != null && arg == null)
        {
            if (!button.interactable)
                Console.WriteLine("? " + parts[0] + " is not interactable");
            button.Press();
            return;
        }
        MethodInfo method = component.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
            .First(m => m.Name == parts[1] && m.GetParameters().Length == (arg == null ? 0 : 1));
        object[] values = arg == null ? new object[0] : new[] { Convert(arg, method.GetParameters()[0].ParameterType) };
        method.Invoke(component, values);
    }

    private static object Convert(string arg, Type type)
    {
        return type.IsEnum ? Enum.Parse(type, arg, true) : System.Convert.ChangeType(arg, type);
    }

    private static void Show()
    {
        foreach (string drawn in GUI.Drawn)
            Console.WriteLine("GUI " + (drawn.Length > 200 ? drawn.Substring(0, 200) + "..." : drawn));
        foreach (GameObject go in Engine.AllGameObjects().Where(go => go.activeInHierarchy))
        {
            string texts = string.Join(" | ", go.GetComponents<UnityEngine.UI.Text>().Select(t => t.text).Concat(go.GetComponents<TMPro.TMP_Text>().Select(t => t.text)).Where(t => !string.IsNullOrEmpty(t)));
            string components = string.Join(", ", go.GetComponents<MonoBehaviour>().Select(c => c.GetType().Name));
            if (components.Length > 0 || texts.Length > 0)
                Console.WriteLine(go.name + " [" + components + "]" + (texts.Length > 0 ? " \"" + texts + "\"" : ""));
        }
    }
}
