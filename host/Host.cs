// The engine's part: runs frames of 1/60 s and carries out the commands that stand for a player.
using System;
using System.Globalization;
using System.Linq;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public class Host
{
    /// <summary>
    /// Set only by Close; once true, Frame does nothing and Settle returns after its first pass.
    /// </summary>
    public bool Closed { get; private set; }

    /// <summary>
    /// Finds the GameManager by name on every access, among active objects of loaded scenes; if
    /// none is found, GetComponent is called on null and throws.
    /// </summary>
    public GameManager Gm => GameObject.Find("GameManager").GetComponent<GameManager>();

    /// <summary>
    /// Loads MainScene with its save folder, and runs frames until the main menu is shown.
    /// </summary>
    public static Host Start(string saveFolder)
    {
        Engine.Reset();
        // Set before any scene is loaded, so code run by the load already sees the given folder.
        Application.persistentDataPath = saveFolder;
        // Builders must be registered before LoadScene asks for MainScene by name.
        Scenes.Register();
        SceneManager.LoadScene("MainScene", LoadSceneMode.Additive);
        Host host = new();
        host.Settle();
        return host;
    }

    /// <summary>
    /// Carries out one command, then runs frames until no scene load or fade is under way.
    /// </summary>
    public string Run(string line)
    {
        // Splits at the first space only: "click back button" gives the command "click" and the
        // argument "back button"; a bare command gets an empty argument.
        string[] parts = line.Trim().Split(' ', 2);
        string argument = parts.Length > 1 ? parts[1] : "";
        string output = "";
        switch (parts[0])
        {
            case "click":
                // Looks up by UIElementID first, then by the name of a Button's GameObject, among
                // active objects only; FirstOrDefault(b => b) skips elements that have no Button,
                // so an id or name that matches nothing gives null.
                Button button = Object.FindObjectsOfType<UIElement>(false).Where(e => e.UIElementID == argument).Select(e => e.GetComponent<Button>())
                    .Concat(Object.FindObjectsOfType<Button>(false).Where(b => b.gameObject.name == argument)).FirstOrDefault(b => b);
                // A non-interactable button is reported as unclickable instead of being invoked.
                if (button && button.interactable)
                    button.onClick.Invoke();
                else
                    output = $"can't click {argument}\n";
                break;
            case "key":
                // Enum.Parse is case-sensitive and throws on a name that is no KeyCode: "key
                // Escape" works, "key escape" throws.
                Engine.Press(Enum.Parse<KeyCode>(argument));
                break;
            case "type":
                // Types only into the object the EventSystem holds as selected; the whole text is
                // replaced, not appended to.
                TMP_InputField field = Object.FindObjectOfType<EventSystem>()?.currentSelectedGameObject?.GetComponent<TMP_InputField>();
                if (field)
                    field.text = argument;
                else
                    output = "nothing to type in\n";
                break;
            case "tap":
                // The argument indexes grabTiles; with no GameMatch the chain gives null and is
                // reported, while a non-number or an index outside the array throws.
                GrabTile tile = Object.FindObjectOfType<GameMatch>()?.grabTiles[int.Parse(argument)];
                if (tile && tile.gameObject.activeInHierarchy)
                    foreach (IPointerDownHandler handler in tile.GetComponentsInChildren<IPointerDownHandler>())
                        handler.OnPointerDown(new PointerEventData(null));
                else
                    output = $"can't tap {argument}\n";
                break;
            case "wait":
                // Runs seconds times 60 frames, rounding up: "wait 0.5" gives 30 frames, "wait
                // 0.01" gives 1; the invariant culture makes the dot the decimal mark on any
                // system.
                for (int i = 0; i < double.Parse(argument, CultureInfo.InvariantCulture) * 60; i++)
                    Frame();
                break;
            case "focus":
                // "focus back" sends true; any other argument, such as "focus away", sends false.
                Engine.SendToAll("OnApplicationFocus", argument == "back");
                break;
            case "show":
                // Returns before Settle, so show runs no frames and leaves the game as it is.
                return Show();
            case "quit":
                // Returns at once: no frames follow a quit.
                Close();
                return "";
            case "":
                return "";
            default:
                // Unknown commands also skip Settle.
                return $"unknown command {parts[0]}\n";
        }
        // Every other handled command, even a failed click or tap, runs frames until the screen is
        // still.
        Settle();
        return output;
    }

    public void Close()
    {
        // Keeps OnApplicationQuit from being sent twice, for example by a quit command after the
        // engine already asked to quit.
        if (Closed) return;
        Engine.SendToAll("OnApplicationQuit");
        Closed = true;
    }

    void Frame()
    {
        if (Closed) return;
        Engine.Frame();
        // An engine quit request ends the session the same way as the quit command.
        if (Engine.QuitRequested) Close();
    }

    void Settle()
    {
        // 600 frames are 10 seconds of game time; if the screen is still moving then, Settle
        // returns without any error.
        for (int i = 0; i < 600; i++)
        {
            Frame();
            // Looked up again on each frame, since Gm keeps no cache.
            GameManager gm = Gm;
            // A screen faded out stays at alpha 0 until the next scene has loaded and faded in.
            bool shown = !gm.canvasGroup || gm.canvasGroup.alpha == 1;
            // Stops after the first frame once closed; otherwise only when the canvas is fully
            // shown and every fade timer and flag on the GameManager is clear.
            if (Closed || shown && !Engine.StartPending && gm.sceneFadeTimer == 0 && gm.colorFadeTimer == 0 && !gm.colorFadeOut && !gm.colorFadeIn && !gm.sceneFadeDelay)
                return;
        }
    }

    /// <summary>
    /// The open screen: its scene, then each active object that shows something.
    /// </summary>
    string Show()
    {
        StringBuilder output = new();
        // MainScene holds only the GameManager, camera and background, so it is left out; each
        // other loaded scene prints its name, then its objects.
        for (int i = 0; i < SceneManager.sceneCount; i++)
        {
            Scene scene = SceneManager.GetSceneAt(i);
            if (scene.name == "MainScene") continue;
            output.Append(scene.name).Append('\n');
            foreach (GameObject root in scene.GetRootGameObjects())
                Show(root.transform, output);
        }
        return output.ToString();
    }

    void Show(Transform transform, StringBuilder output)
    {
        GameObject gameObject = transform.gameObject;
        // An inactive object hides its whole subtree; its parents were already checked on the way
        // down.
        if (!gameObject.activeSelf) return;
        UIElement element = gameObject.GetComponent<UIElement>();
        // Objects that are neither UIElement, Graphic, Button nor input field are not printed; the
        // walk goes on into their children.
        if (!element && !gameObject.GetComponent<Graphic>() && !gameObject.GetComponent<Button>() && !gameObject.GetComponent<TMP_InputField>())
        {
            foreach (Transform child in transform)
                Show(child, output);
            return;
        }
        // A printed object's children are not walked again; their texts are folded into its line,
        // text components first, then input fields, with empty ones dropped, so a deck tile with
        // texts "X" and "3" prints as "symbol deck tile: X | 3".
        string text = string.Join(" | ", gameObject.GetComponentsInChildren<TMP_Text>().Select(t => t.text)
            .Concat(gameObject.GetComponentsInChildren<TMP_InputField>().Select(f => f.text)).Where(t => t != ""));
        // An element's id wins over the GameObject name unless it is empty.
        output.Append("  ").Append(element && element.UIElementID != "" ? element.UIElementID : gameObject.name);
        if (text != "") output.Append(": ").Append(text);
        // Up to three notes, nulls dropped: the graph state for UIElements, the sprite name, and a
        // grab tile's place, for example "[selected, row 2]".
        string look = string.Join(", ", new[] { element ? Look(gameObject) : null, gameObject.GetComponent<Image>()?.sprite?.name, Row(gameObject.GetComponent<GrabTile>()) }.Where(l => l != null));
        if (look != "") output.Append(" [").Append(look).Append(']');
        output.Append('\n');
    }

    /// <summary>
    /// What the element's graphics show of its graph state.
    /// </summary>
    string Look(GameObject gameObject)
    {
        // Only the first Graphic, on the object itself or an active child, is read; on a grab tile
        // that is the TMP_Text added before its Image.
        Graphic graphic = gameObject.GetComponentsInChildren<Graphic>().FirstOrDefault();
        if (!graphic) return null;
        Color color = graphic.color;
        GameManager gm = Gm;
        // The checks run in order: a disabled graphic is hidden whatever its colour, and alpha
        // below 1 wins over any colour match.
        if (!graphic.enabled) return "hidden";
        if (color.a < 1) return "flickering";
        // Color is a struct, so Equals compares all four channels exactly; a colour part way
        // through a fade matches none of them.
        if (color.Equals(gm.colorSet.signature)) return "complete";
        if (color.Equals(gm.colorSet.secondary)) return "selected";
        if (color.Equals(gm.GRAY) || color.Equals(gm.DARK_GRAY)) return "disabled";
        // No known state: nothing is added to the line.
        return null;
    }

    static string Row(GrabTile tile)
    {
        if (!tile) return null;
        // Land spots come two per row, so the index is halved: a tile on spot 4 or 5 is on row 2;
        // a tile with no land spot is at home.
        return tile.landSpot == null ? "home" : "row " + Array.IndexOf(tile.script._landSpots, tile.landSpot) / 2;
    }
}
