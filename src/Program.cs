// The start: it plays the host's part that the Unity engine plays for the game, and no more. It builds the scene
// that GameManager and Ball expect, runs the stand-in's frame loop, and turns typed commands into the key presses,
// clicks, pointer moves and collisions of a player. Physics is not simulated: the ball rolls at a steady speed.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class Program
{
    /// <summary>
    /// One fixed step, so a frame at time scale 1 runs exactly one FixedUpdate.
    /// </summary>
    private const float frame = Engine.fixedDeltaTime;

    // what the scene has hidden until the game shows it
    private static readonly string[] hidden = ("treasure bomb quitButton restartButton exitButton continueButton boardNotificationText " +
        "leftNotificationText damageTakenText damageDeltText shopItemImage1 shopItemImage2 shopItemImage3 shopItemNameText " +
        "shopItemEffectText shopItemDescriptionText boardEnemyImage1 boardEnemyImage2 boardEnemyImage3 battleEnemyImage battleEnemyHealthBar").Split(' ');

    /// <summary>
    /// Key names that commands accept; "1" to "3" are the number-row keys.
    /// </summary>
    private static readonly Dictionary<string, KeyCode> keys = new Dictionary<string, KeyCode>
    {
        { "A", KeyCode.A }, { "D", KeyCode.D }, { "Escape", KeyCode.Escape }, { "1", KeyCode.Alpha1 }, { "2", KeyCode.Alpha2 }, { "3", KeyCode.Alpha3 }
    };

    /// <summary>
    /// Set by the Application.quitting handler; Main then stops reading and Run skips its frame.
    /// </summary>
    public bool quit;

    public static void Main()
    {
        Program game = new Program();
        Console.WriteLine(game.Screen());
        string line;
        while (!game.quit && (line = Console.ReadLine()) != null)
        {
            Console.WriteLine(game.Run(line));
        }
    }

    public Program()
    {
        // Both are set before LoadScene, which calls the builder at once; the first Frame then
        // sends Awake to the behaviours built into the scene and runs the first updates.
        Application.quitting += () => quit = true;
        Engine.sceneBuilder = BuildScene;
        SceneManager.LoadScene(0);
        Engine.Frame(frame);
    }

    // Runs one command, then one frame, and gives what the screen shows.
    public string Run(string command)
    {
        // At most two parts, so "hit Point 2" gives verb "hit" and target "Point 2".
        string[] words = command.Trim().Split(' ', 2);
        string said = Do(words[0], words.Length > 1 ? words[1] : "");
        if (quit)
        {
            return "";
        }
        // One frame per command: Update sees the keys in Input.down, and Frame clears them at its
        // end.
        Engine.Frame(frame);
        return (said == null ? "" : said + "\n") + Screen();
    }

    private string Do(string verb, string target)
    {
        GameManager manager = GameManager.instance;
        switch (verb)
        {
            case "start":
                return Click("startButton", manager.GameStart);
            case "press":
            case "hold":
            case "release":
                if (!keys.TryGetValue(target, out KeyCode key))
                {
                    return "no key " + target;
                }
                // Release only leaves held; a pressed key already lasts just one frame.
                if (verb == "release")
                {
                    Input.held.Remove(key);
                }
                else
                {
                    Input.down.Add(key);
                    // Held keys sit in both sets: GetKeyDown is true for one frame, GetKey until
                    // release.
                    if (verb == "hold")
                    {
                        Input.held.Add(key);
                    }
                }
                return null;
            case "hit":
                return Hit(target);
            case "wait":
                if (!float.TryParse(target, out float seconds))
                {
                    return "wait how many seconds?";
                }
                // Counting from 1 leaves the last frame to Run: "wait 1" runs 49 frames here and
                // one there, 50 steps of 0.02 s.
                for (int i = 1; i < Math.Round(seconds / frame); i++)
                {
                    Engine.Frame(frame);
                }
                return null;
            case "look":
                // The lambda runs only once Click has found an active part of that name, so
                // int.Parse sees only targets that name one.
                return Click("shopItemImage" + target, () => manager.ShowItemShopStats(int.Parse(target)));
            case "buy":
                return Click("shopItemImage" + target, () => manager.BuyItem(int.Parse(target)));
            case "exit":
                return Click("exitButton", () => manager.BuyItem(0));
            case "continue":
                return Click("continueButton", manager.ContinueAfterBattle);
            case "restart":
                return Click("restartButton", manager.GameRestart);
            case "quit":
                return Click("quitButton", manager.GameQuit);
            case "hover" when target == "health":
                return Click("healthChangeText", manager.ShowHealingTooltip);
            case "unhover":
                manager.HideTooltip();
                return null;
            default:
                return "unknown command: " + verb + " " + target;
        }
    }

    /// <summary>
    /// Works as a button press: the action runs only if an active scene object has that name, and
    /// null means nothing to report.
    /// </summary>
    private static string Click(string name, Action action)
    {
        if (!Engine.scene.Any(part => part.name == name && part.activeSelf))
        {
            return "no " + name + " on screen";
        }
        action();
        return null;
    }

    // The ball touches the active object of that tag; "Point N" is board enemy N.
    private static string Hit(string target)
    {
        // The ball prefab is out of the scene, so this finds the first Ball on a scene object.
        GameObject ball = Engine.scene.FirstOrDefault(part => part.GetComponent<Ball>() != null);
        // Objects without a CircleCollider2D count, others only while it is enabled; "Point 2"
        // matches tag Point on a name ending in 2, such as boardEnemyImage2.
        GameObject other = Engine.scene.FirstOrDefault(part => part.activeSelf && part.GetComponent<CircleCollider2D>()?.enabled != false &&
            (part.tag == target || part.tag + " " + part.name[^1] == target));
        if (ball == null || other == null)
        {
            return "no " + (ball == null ? "ball" : target) + " to hit";
        }
        // No physics: the collision message is called directly, and an exception in it is logged,
        // not thrown.
        Engine.Send(ball.GetComponent<Ball>(), "OnCollisionEnter2D", new Collision2D { gameObject = other });
        return null;
    }

    // Lays out scene 0 as Unity's scene file would: the GameManager's fields, the ball prefab, the board and the tooltip.
    private static void BuildScene(int sceneBuildIndex)
    {
        GameManager manager = new GameObject("GameManager").AddComponent<GameManager>();
        // Fills the private SerializeField fields as a scene file would, each with an object named
        // after the field, so Click and Screen find it by name.
        foreach (FieldInfo field in typeof(GameManager).GetFields(BindingFlags.Instance | BindingFlags.NonPublic).Where(field => field.IsDefined(typeof(SerializeField))))
        {
            if (field.FieldType == typeof(Vector3))
            {
                field.SetValue(manager, new Vector3(2.5f, -3f, 0f));
                continue;
            }
            GameObject part = new GameObject(field.Name);
            part.SetActive(!hidden.Contains(field.Name));
            part.tag = field.Name switch
            {
                "treasure" => "Treasure",
                "bomb" => "Bomb",
                "equipmentShop" => "Equipment Shop",
                "consumableShop" => "Item Shop",
                "left" or "right" => "Flipper",
                _ => field.Name.StartsWith("boardEnemyImage") ? "Point" : part.tag
            };
            // The field gets the component; its object stays in the scene and Screen shows its
            // spin.
            if (field.FieldType == typeof(Rigidbody2D))
            {
                field.SetValue(manager, part.AddComponent<Rigidbody2D>());
                continue;
            }
            // Out of the scene, the prefab gets no Update or Awake and Hit misses it; Instantiate
            // copies its components, so clones start with velocity (0, -4) and a collider.
            if (field.Name == "ball")
            {
                part.AddComponent<Ball>();
                part.AddComponent<Rigidbody2D>().velocity = new Vector2(0f, -4f);
                part.AddComponent<CircleCollider2D>();
                Engine.scene.Remove(part);
            }
            else if (field.Name.Contains("Text"))
            {
                // For example, consumableText2 starts as "Item 2"; other texts start empty, which
                // Screen leaves out.
                part.AddComponent<TMP_Text>().text = field.Name == "levelText" ? "1" : field.Name.StartsWith("consumableText") ? "Item " + field.Name[^1] : "";
            }
            else if (field.Name.EndsWith("HealthBar"))
            {
                // The slider is on the same object, so Screen prints the bar through it.
                part.AddComponent<HealthBar>().slider = part.AddComponent<Slider>();
            }
            else if (field.Name.StartsWith("shopItemImage"))
            {
                part.AddComponent<Image>();
            }
            else if (field.Name.Contains("Image") || part.tag != "Untagged")
            {
                part.AddComponent<SpriteRenderer>();
            }
            // The bomb is tagged, so it got a SpriteRenderer above; its sprite is null if
            // board/bomb.png is missing.
            if (field.Name == "bomb")
            {
                part.GetComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>("board/bomb");
                part.AddComponent<CircleCollider2D>();
            }
            field.SetValue(manager, part);
        }
        // Not a field: a bare object tagged Dead that Hit can reach.
        new GameObject("dead").tag = "Dead";
        // TMP_Text goes first so Tooltip's GetComponent finds it; Tooltip's Awake next frame
        // stores and hides it.
        GameObject tooltip = new GameObject("tooltip");
        tooltip.AddComponent<TMP_Text>();
        tooltip.AddComponent<Tooltip>();
    }

    // Each text on screen with its content, each button, the health bars, and the board with its sprites.
    public string Screen()
    {
        StringBuilder screen = new StringBuilder();
        // Active objects only, in the order they were made.
        foreach (GameObject part in Engine.scene.Where(part => part.activeSelf))
        {
            TMP_Text text = part.GetComponent<TMP_Text>();
            Slider slider = part.GetComponent<Slider>();
            Sprite sprite = part.GetComponent<SpriteRenderer>()?.sprite ?? part.GetComponent<Image>()?.sprite;
            Rigidbody2D body = part.GetComponent<Rigidbody2D>();
            Vector3 position = part.transform.position;
            // The first matching case wins; an empty text prints nothing.
            if (text != null)
            {
                screen.Append(text.text == "" ? "" : part.name + ": " + text.text + "\n");
            }
            else if (slider != null)
            {
                // The current value is rounded to a whole number and the maximum printed as it is,
                // for example "7/10".
                screen.Append(part.name + ": " + slider.value.ToString("0") + "/" + slider.maxValue + "\n");
            }
            else if (part.name.EndsWith("Button"))
            {
                screen.Append("[" + part.name + "]\n");
            }
            else if (part.tag != "Untagged" || sprite != null || body != null)
            {
                screen.Append(part.name + (part.tag == "Untagged" ? "" : " (" + part.tag + ")") + (sprite == null ? "" : " " + sprite.name) +
                    (body == null ? "" : " spin " + body.angularVelocity.ToString("0")) +
                    " at (" + position.x.ToString("0.00") + ", " + position.y.ToString("0.00") + ")\n");
            }
        }
        return screen.ToString();
    }
}
