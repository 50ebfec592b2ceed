// The engine's part: the scenes that Unity's editor would hold, built in code, and the assets from
// src/Data. Each builder makes a screen's component, a CanvasGroup, the objects that its public
// fields name, its buttons wired to its handlers and its UIElements.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Scenes
{
    /// <summary>
    /// Made by Register outside any scene load, so they are assets that are never found nor run;
    /// builders hand them to the screens' prefab fields.
    /// </summary>
    static GameObject deckTilePrefab;
    static GameObject symbolTilePrefab;
    static GameObject heartParticlesPrefab;

    /// <summary>
    /// Makes the prefabs, outside any scene, and registers a builder for each scene.
    /// </summary>
    public static void Register()
    {
        // Every clone of this tile shares the id "symbol deck tile", so a click by that id reaches
        // the first one found.
        deckTilePrefab = new GameObject("deck tile");
        deckTilePrefab.AddComponent<Button>();
        deckTilePrefab.AddComponent<UIElement>().UIElementID = "symbol deck tile";
        // Both texts are children, so Host.Show folds them into the tile's line.
        Child<TMP_Text>(deckTilePrefab.transform, "symbol");
        Child<TMP_Text>(deckTilePrefab.transform, "count");

        symbolTilePrefab = new GameObject("symbol tile");
        symbolTilePrefab.AddComponent<UIElement>();
        Child<TMP_Text>(symbolTilePrefab.transform, "symbol");
        Child<TMP_Text>(symbolTilePrefab.transform, "translation");

        heartParticlesPrefab = new GameObject("heart particles");
        // ParticleSystem is neither a Graphic nor a Button, so each particle gets a UIElement to
        // be listed by show.
        for (int i = 0; i < 2; i++)
            Child<ParticleSystem>(heartParticlesPrefab.transform, "particle").gameObject.AddComponent<UIElement>();

        // Each builder is keyed by a scene name, which must match the name given to LoadScene, as
        // MainScene is by Host.Start.
        SceneManager.Register("MainScene", BuildMainScene);
        SceneManager.Register("Main Menu", BuildMainMenu);
        // Crédit and Mode Libre share BuildPlain: a back button and one text element, given French
        // and English text with $ placeholders.
        SceneManager.Register("Crédit", () => BuildPlain("Crédit", "Un jeu pour apprendre les kanjis, les hiragana et les katakana.", "A game to learn kanji, hiragana and katakana."));
        SceneManager.Register("Mode Libre", () => BuildPlain("Mode Libre", "Mode libre : $tableId", "Free mode: $tableId"));
        SceneManager.Register("Options", BuildOptions);
        SceneManager.Register("Progression", BuildStorySelect);
        SceneManager.Register("GameStart", BuildStoryDeck);
        SceneManager.Register("GameMatch", BuildGameMatch);
        SceneManager.Register("GameInput", BuildGameInput);
    }

    /// <summary>
    /// Reads Data/&lt;asset&gt;.json beside the running program, so "kanji" loads Data/kanji.json;
    /// a missing file throws.
    /// </summary>
    static T Load<T>(string asset) =>
        JsonUtility.FromJson<T>(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Data", asset + ".json")));

    static void BuildMainScene()
    {
        // Named GameManager so that Host.Gm, which finds it by name, reaches it.
        GameManager gm = new GameObject("GameManager").AddComponent<GameManager>();
        gm.tables = new List<TableSO> { Load<TableSO>("kanji"), Load<TableSO>("kanjiEN"), Load<TableSO>("hiragana"), Load<TableSO>("katakana") };
        gm.easyRules = Load<DifficultySO>("easy");
        gm.normalRules = Load<DifficultySO>("normal");
        gm.hardRules = Load<DifficultySO>("hard");
        gm.colorSets = new List<ColorSetSO> { Load<ColorSetSO>("dark"), Load<ColorSetSO>("light") };
        gm.UIMaterial = new Material { name = "UI" };
        gm.UIStencilMaterial = new Material { name = "UI stencil" };
        // GRAY and DARK_GRAY are also the colours Host.Look reports as disabled.
        gm.GRAY = new Color(0.5f, 0.5f, 0.5f);
        gm.DARK_GRAY = new Color(0.3f, 0.3f, 0.3f);
        gm._camera = new GameObject("Main Camera").AddComponent<Camera>();
        gm._image = new GameObject("Background").AddComponent<Image>();
    }

    static void BuildMainMenu()
    {
        MainMenu menu = Screen<MainMenu>("Main Menu");
        Button(menu, "story kanji button", () => menu.OpenStory("kanji"), "Kanjis", "Kanji");
        Button(menu, "story hiragana button", () => menu.OpenStory("hiragana"), "Hiragana", "Hiragana");
        Button(menu, "story katakana button", () => menu.OpenStory("katakana"), "Katakana", "Katakana");
        Button(menu, "free button", menu.OpenFree, "Mode libre", "Free mode");
        Button(menu, "credits button", menu.OpenCredits, "Crédits", "Credits");
        Button(menu, "options button", menu.OpenOptions, "Options", "Options");
        // Language and colour buttons, shared with Options.
        Settings(menu);
        // Quit and fullscreen get no handler here, only a field of the menu, so no listener is
        // added.
        menu.quitButton = Button(menu, "quit button", null, "Quitter", "Quit");
        menu.fullscreenButton = Button(menu, "fullscreen button", null, "Plein écran", "Fullscreen");
        // Fill runs last, so it only makes objects for the fields the lines above left null.
        Fill(menu);
    }

    static void BuildPlain(string scene, string french, string english)
    {
        ScreenBehavior screen = Screen<ScreenBehavior>(scene);
        Button(screen, "back button", screen.BackToMenu, "Retour", "Back");
        Element(screen, "text", french, english);
        Fill(screen);
    }

    static void BuildOptions()
    {
        ScreenBehavior options = Screen<ScreenBehavior>("Options");
        Button(options, "back button", options.BackToMenu, "Retour", "Back");
        Settings(options);
        Element(options, "totals text", "Temps de jeu : $totalPlayTime, erreurs : $totalErrorCount", "Play time: $totalPlayTime, errors: $totalErrorCount");
        Fill(options);
    }

    static void BuildStorySelect()
    {
        StorySelect select = Screen<StorySelect>("Progression");
        select.deckTilePrefab = deckTilePrefab;
        Button(select, "back button", select.BackToMenu, "Retour", "Back");
        Element(select, "progress text",
            "$tableId : $KanjisStudy / $TotalKanjis symboles appris, $finishedDeckCount / $totalDeckCount decks finis, $tablePlayTime, $tableErrorCount erreurs",
            "$tableId: $KanjisStudy / $TotalKanjis symbols learned, $finishedDeckCount / $totalDeckCount decks done, $tablePlayTime, $tableErrorCount errors");
        Fill(select);
    }

    static void BuildStoryDeck()
    {
        StoryDeck deck = Screen<StoryDeck>("GameStart");
        deck.symbolTilePrefab = symbolTilePrefab;
        Button(deck, "back button", deck.BackToMenu, "Retour", "Back");
        // Six slots: learn easy, normal and hard at 0 to 2, memorize in the same order at 3 to 5,
        // so i = 1 fills slot 1 with learn normal and slot 4 with memorize normal.
        deck.errorModesUIElements = new GameObject[6];
        string[][] difficulties = { new[] { "easy", "Facile", "Easy" }, new[] { "normal", "Normal", "Normal" }, new[] { "hard", "Difficile", "Hard" } };
        for (int i = 0; i < 3; i++)
        {
            // Copied into a local inside the loop, so each lambda keeps its own row; reading
            // difficulties[i] in the lambda would see the final i of 3 and fail when clicked.
            string[] difficulty = difficulties[i];
            deck.errorModesUIElements[i] = Button(deck, $"learn {difficulty[0]} button", () => deck.StartMatchGame(difficulty[0]), "Apprendre - " + difficulty[1], "Learn - " + difficulty[2]).gameObject;
            deck.errorModesUIElements[i + 3] = Button(deck, $"memorize {difficulty[0]} button", () => deck.StartInputGame(difficulty[0]), "Mémoriser - " + difficulty[1], "Memorize - " + difficulty[2]).gameObject;
        }
        deck.chillModeUIElements = new[]
        {
            Button(deck, "learn chill button", () => deck.StartMatchGame("chill"), "Apprendre - Détente", "Learn - Chill").gameObject,
            Button(deck, "memorize chill button", () => deck.StartInputGame("chill"), "Mémoriser - Détente", "Memorize - Chill").gameObject,
        };
        // The arrows have no text, so Button gives them an Image.
        Button(deck, "previous deck arrow", deck.GoToPreviousDeck);
        Button(deck, "next deck arrow", deck.GoToNextDeck);
        // The toggle has no text, so Button gave it an Image, which the field takes; the error
        // mode toggle keeps the TMP_Text that Element made.
        deck.autoSkipToggle = Button(deck, "auto skip toggle", deck.ToggleAutoSkip).GetComponent<Image>();
        deck.errorModeToggleText = Button(deck, "error mode toggle", deck.ToggleErrorMode).GetComponent<TMP_Text>();
        deck.autoProgressText = Element(deck, "auto progress text", "Progression automatique", "Automatic progress").gameObject;
        deck.manualProgressText = Element(deck, "manual progress text", "Progression manuelle", "Manual progress").gameObject;
        Element(deck, "memorize label", "Mémoriser", "Memorize");
        Element(deck, "best time button", "Meilleurs temps", "Best times");
        // Lines and icons are plain elements, an empty text and a UIElement, so show still lists
        // them.
        foreach (string id in new[] { "learn icon", "learn line", "learn easy line", "learn normal line", "learn hard line", "memorize link line", "memorize icon",
            "memorize line", "memorize easy line", "memorize normal line", "memorize hard line", "next deck link line", "previous deck link line" })
            Element(deck, id);
        Element(deck, "rules text",
            "Cœurs : $easyErrorLimit, $normalErrorLimit, $hardErrorLimit ; pénalités : $easyTimePenalty s, $normalTimePenalty s, $hardTimePenalty s",
            "Hearts: $easyErrorLimit, $normalErrorLimit, $hardErrorLimit; penalties: $easyTimePenalty s, $normalTimePenalty s, $hardTimePenalty s");
        Fill(deck);
    }

    static void BuildGameMatch()
    {
        GameMatch match = Screen<GameMatch>("GameMatch");
        // Every GameObject gets a RectTransform when it is made, so this cast holds.
        match.canvas = (RectTransform)match.transform;
        match.bestTimeDisplay = Element(match, "best time").GetComponent<TMP_Text>();
        match.grabTiles = new GrabTile[10];
        match.landSpots = new RectTransform[10];
        match.linkCircles = new Image[5];
        // Even i makes symbol tiles on the left, odd i translation tiles on the right, one pair
        // per row i / 2: i = 5 gives "translation grab tile 2" at (400, -200) and land spot 5 at
        // (100, -200).
        for (int i = 0; i < 10; i++)
        {
            bool symbol = i % 2 == 0;
            // AddComponent runs Awake at once, before script, image, text and symbol are assigned
            // below.
            GrabTile tile = Element(match, (symbol ? "symbol" : "translation") + " grab tile " + i / 2).gameObject.AddComponent<GrabTile>();
            tile.script = match;
            tile.rectTransform = (RectTransform)tile.transform;
            tile.rectTransform.anchoredPosition = new Vector2(symbol ? -400 : 400, -100 * (i / 2));
            tile.image = tile.gameObject.AddComponent<Image>();
            // The TMP_Text comes from Element, so the tile's text and its label are one component.
            tile.text = tile.GetComponent<TMP_Text>();
            tile.symbol = symbol;
            // The Button lets click reach a tile by its id; tap instead sends pointer-down to the
            // tile's handlers.
            tile.gameObject.AddComponent<Button>();
            match.grabTiles[i] = tile;
            // Land spots are bare children with no UIElement, so show does not list them;
            // Child<Transform> returns their RectTransform.
            match.landSpots[i] = (RectTransform)Child<Transform>(match.transform, "land spot " + i);
            match.landSpots[i].anchoredPosition = new Vector2(symbol ? -100 : 100, -100 * (i / 2));
        }
        for (int i = 0; i < 5; i++)
            match.linkCircles[i] = Element(match, "link circle " + i).gameObject.AddComponent<Image>();
        // Fill makes no arrays, so hearts, empty hearts and stars must be set here.
        Hearts(match, out match.hearts, out match.emptyHearts, out match.difficultyStars);
        match.heartParticlesPrefab = heartParticlesPrefab;
        Fill(match);
        // postGameButton and postGameButtonText exist only after Fill; moving the text under the
        // button makes show print it on the button's line.
        match.postGameButtonText.transform.SetParent(match.postGameButton.transform, false);
        Button(match, "back button", match.BackToMenu, "Retour", "Back");
        // startButton and its siblings are Buttons that Fill made with no listeners, so they are
        // wired here, after Fill.
        match.startButton.onClick.AddListener(match.StartGame);
        match.pauseButton.onClick.AddListener(match.PauseGame);
        match.resumeButton.onClick.AddListener(match.ResumeGame);
        // Restart calls InitGame with true; the other handlers take no argument.
        match.restartButton.onClick.AddListener(() => match.InitGame(true));
        match.postGameButton.onClick.AddListener(match.PostGame);
    }

    static void BuildGameInput()
    {
        GameInput input = Screen<GameInput>("GameInput");
        input.bestTimeDisplay = Element(input, "best time").GetComponent<TMP_Text>();
        input.clueText = Element(input, "clue text", "Indice : $clue", "Clue: $clue").gameObject;
        Hearts(input, out input.hearts, out input.emptyHearts, out input.difficultyStars);
        input.heartParticlesPrefab = heartParticlesPrefab;
        Fill(input);
        // The symbol text goes under symbolDisplay, so show prints it on that line.
        input.symbolText.transform.SetParent(input.symbolDisplay.transform, false);
        input.postGameButtonText.transform.SetParent(input.postGameButton.transform, false);
        Button(input, "back button", input.BackToMenu, "Retour", "Back");
        input.startButton.onClick.AddListener(input.StartGame);
        input.pauseButton.onClick.AddListener(input.PauseGame);
        input.resumeButton.onClick.AddListener(input.ResumeGame);
        input.restartButton.onClick.AddListener(() => input.InitGame(true));
        input.postGameButton.onClick.AddListener(input.PostGame);
    }

    static T Screen<T>(string name) where T : ScreenBehavior
    {
        GameObject root = new(name);
        // CanvasGroup comes before T, because AddComponent runs T's Awake at once, and the group
        // is then already there.
        root.AddComponent<CanvasGroup>();
        return root.AddComponent<T>();
    }

    static T Child<T>(Transform parent, string name) where T : Component
    {
        GameObject child = new(name);
        child.transform.SetParent(parent, false);
        // A Transform request returns the RectTransform the GameObject constructor already added,
        // since adding another Transform would give the object two.
        return typeof(T) == typeof(Transform) ? (T)(Component)child.transform : child.AddComponent<T>();
    }

    static UIElement Element(ScreenBehavior screen, string id, string french = null, string english = null)
    {
        // Each element is a TMP_Text child of the screen root; script, id and texts are set after
        // AddComponent has already run the UIElement's Awake.
        UIElement element = Child<TMP_Text>(screen.transform, id).gameObject.AddComponent<UIElement>();
        element.script = screen;
        element.UIElementID = id;
        element.frenchText = french;
        element.englishText = english;
        return element;
    }

    static Button Button(ScreenBehavior screen, string id, UnityAction handler, string french = null, string english = null)
    {
        UIElement element = Element(screen, id, french, english);
        // Elements with no French text are icons: they get an Image, which BuildStoryDeck takes
        // for the auto skip toggle.
        if (french == null)
            element.gameObject.AddComponent<Image>();
        Button button = element.gameObject.AddComponent<Button>();
        // A null handler adds no listener.
        if (handler != null)
            button.onClick.AddListener(handler);
        return button;
    }

    static void Settings(ScreenBehavior screen)
    {
        // The French button reads Français in both languages; SetLang(true) picks French and
        // SetColorMode(true) the light set.
        Button(screen, "french button", () => screen.SetLang(true), "Français", "Français");
        Button(screen, "english button", () => screen.SetLang(false), "English", "English");
        Button(screen, "light color set button", () => screen.SetColorMode(true), "Clair", "Light");
        Button(screen, "dark color set button", () => screen.SetColorMode(false), "Sombre", "Dark");
    }

    static void Hearts(ScreenBehavior screen, out GameObject[] hearts, out GameObject[] emptyHearts, out GameObject[] difficultyStars)
    {
        hearts = new GameObject[5];
        emptyHearts = new GameObject[5];
        for (int i = 0; i < 5; i++)
        {
            // Each index makes an empty heart, then a full heart, both bare Images under the root
            // with no UIElement.
            emptyHearts[i] = Child<Image>(screen.transform, "empty heart " + i).gameObject;
            hearts[i] = Child<Image>(screen.transform, "heart " + i).gameObject;
        }
        // A single star object fills the difficulty star array.
        difficultyStars = new[] { Child<Transform>(screen.transform, "difficulty star").gameObject };
    }

    /// <summary>
    /// Makes an object named after each public field that is still empty: a GameObject, a component
    /// or a sprite.
    /// </summary>
    static void Fill(ScreenBehavior screen)
    {
        // Only public instance fields are visited.
        foreach (FieldInfo field in screen.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
        {
            // Value-type fields box to a non-null value, so they are always skipped.
            if (field.GetValue(screen) != null) continue;
            // Sprite is tested first, since it is an Object but not a Component; arrays and other
            // types fall through and stay null.
            if (field.FieldType == typeof(Sprite))
                field.SetValue(screen, new Sprite { name = field.Name });
            else if (field.FieldType == typeof(GameObject))
                field.SetValue(screen, Child<Transform>(screen.transform, field.Name).gameObject);
            else if (field.FieldType == typeof(Transform) || field.FieldType == typeof(RectTransform))
                field.SetValue(screen, Child<Transform>(screen.transform, field.Name));
            else if (typeof(Component).IsAssignableFrom(field.FieldType))
                field.SetValue(screen, Child<Transform>(screen.transform, field.Name).gameObject.AddComponent(field.FieldType));
        }
    }
}
