using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/* GameManager.cs
 * Contient le comportement gérant l'apparence et l'audio, ainsi que la navigation entre les scènes.
 */
public class GameManager : MonoBehaviour
{
  // Palettes de couleurs et tables de caractères à utiliser dans le jeu.
  public List<TableSO> tables;
  private Dictionary<string, TableSO> _tables;
  public DifficultySO easyRules;
  public DifficultySO normalRules;
  public DifficultySO hardRules;
  public List<ColorSetSO> colorSets; 
  [HideInInspector]
  public Dictionary<string, ColorSetSO> _colorSets;
  public Material UIMaterial;
  public Material UIStencilMaterial;
  public Color DARK_GRAY;
  public Color GRAY;
  [Header("Color block")]
  public ColorBlock colorBlock; // Palette de couleurs à utiliser pour les adhived tools.
  [Header("Complete color block")]
  public ColorBlock completeColorBlock;

  // Table de caractères, progression par table, difficulté, langue et modes de jeu courants.
  [HideInInspector]
  public TableSO table; 
  [HideInInspector]
  public ColorSetSO colorSet;
  [HideInInspector]
  public ProgressV2 progressV2;
  [HideInInspector]
  public TableProgress tableProgress;
  [HideInInspector]
  public Language lang;
  [HideInInspector]
  public string tableID;
  [HideInInspector]
  public string colorSetID;
  [HideInInspector]
  public DeckMode deckMode;
  [HideInInspector]
  public ErrorMode errorMode;
  [HideInInspector]
  public ProgressMode progressMode;
  [HideInInspector]
  public Difficulty difficulty;
  [HideInInspector]
  public int learnDeckIndex; // Index du deck présentement appris si on est en mode libre d'étude.
  [HideInInspector]
  public string clue; // Texte de l'indice revenu lors du dernier set.

  // Référence à la camera et a l'image du fond pour les transitions au noir entre les scènes.
  public Camera _camera;
  public Image _image;
  [HideInInspector]
  public CanvasGroup canvasGroup; // CanvasGroup faisant la transition entre les scènes.
  [HideInInspector]
  public float sceneFadeTimer; // Timer gérant la durée de la transition au noir quand on charge une nouvelle scène.
  [HideInInspector]
  public float colorFadeTimer; // Timer gérant la durée de la transition de couleurs quand on passe de lightMode a darkMode et vice-versa. 
  [HideInInspector]
  public bool sceneFadeDelay;
  [HideInInspector]
  public bool colorFadeOut; // État de l'animation de fade out de la couleur d'arrière-plan.
  [HideInInspector]
  public bool colorFadeIn; // État de l'animation de fade in de la couleur d'arrière-plan.
  [HideInInspector]
  public bool colorFadeToLight; // Vrai si on est en train de changer pour la lightMode, faux si on est en train de changer pour la darkMode.

  // Fichier de sauvegarde stocké dans un objet static parce que jamais renommé lors du jeu.
  private static string savePath;

  // Nom de la scène présentement chargée par Unity ("" si on est en train de passer d'une scène à l'autre).
  private string loadedScene;
  // Nom de la scène que l'on désire charger lors de la prochaine frame.
  private string sceneToLoad = "";
  // Référence à l'opération en cours de déchargement de la scène précédente (ou null si aucune opération n'est en cours).
  private AsyncOperation unloadOp;

  // Position de la souris à la frame précédente (pour pouvoir connaître sa position relative).
  private Vector3 oldMousePos;
  [HideInInspector]
  public Vector3 mousePosDelta;
  /// <summary>
  /// Indexed by (int)SceneState, so the order must match the enum. Index 0 is the empty name, which
  /// loadedScene uses to mean "between scenes".
  /// </summary>
  private static readonly string[] sceneNames = new string[] {
    "",
    "Main Menu",
    "Crédit",
    "Options",
    "Progression",
    "GameStart",
    "GameInput",
    "GameMatch",
    "Mode Libre",
    "Set Libre"
  };
  // Méthode modifiant la difficulté courante selon une string lors du clic d'un bouton (car impossible de passer une enum à OnClick)
  // Paramètre:
  // - str (string): string de la nouvelle difficulté a appliquer.
  public void SetDifficulty(string str)
  {
    difficulty = str switch
    {
      "easy" => Difficulty.EASY,
      "normal" => Difficulty.NORMAL,
      "hard" => Difficulty.HARD,
      "chill" => Difficulty.CHILL,
      _ => throw new System.ArgumentOutOfRangeException($"{str} is not a valid difficulty."),
    };
  }

  // Méthode transformant un mode d'erreur, soit error limit, time penalty ou chill mode pour l'afficher dans les settings.
  // Paramètre:
  // - errorMode (ErrorMode): l'enum ErrorMode.
  // Retour:
  // - (string): le mode d'erreur formatté en string.
  public string ErrorModeToString(ErrorMode errorMode)
  {
    return errorMode switch
    {
      ErrorMode.ERROR_LIMIT => lang == Language.EN ? "Hearts" : "Cœurs",
      ErrorMode.TIME_PENALTY => lang == Language.EN ? "Time penalties" : "Pénalités de temps",
      ErrorMode.CHILL => lang == Language.EN ? "Safe mode" : "Sans échec",
      _ => throw new System.ArgumentOutOfRangeException($"{errorMode} is not a valid ErrorMode."),
    };
  }


  // Méthode trouvant le nom de la scène grâce au state passé en paramètre
  // Paramètre:
  // - state (SceneState): l'enum de la scène a charger.
  // Retour:
  // - (string): le nom de la scène.
  private string GetSceneName(SceneState state)
  {
    // A state outside the array's range throws IndexOutOfRangeException.
    return sceneNames[(int)state];
  }

  // Méthode permettant de changer la scène a charger via le state de la scène en paramètre
  // Paramètre:
  // - state (SceneState): l'enum de la scène a charger.
  public void LoadScene(SceneState state)
  {
    // An empty loadedScene means no scene is shown, as at startup, so no fade-out is started and
    // Update loads sceneToLoad directly.
    if (loadedScene.Length > 0)
    {
      canvasGroup = FindObjectOfType<CanvasGroup>();
      // The timer is only started if it is not already running, so a second call keeps the current
      // fade but still replaces sceneToLoad.
      if (sceneFadeTimer == 0.0f)
      {
        sceneFadeTimer = 0.1f;
      }
    }
    sceneToLoad = GetSceneName(state);
  }

  // Méthode retournant les rules selon la difficulté choisie par l'utilisateur présentement
  // Retour:
  // - (DifficultySO): les informations des règles de la gamemode sélectionnée (nombre d'erreurs autorisées, etc.).
  public DifficultySO GetRules()
  {
    // CHILL and any other value give null, so callers must handle a missing rule set.
    return difficulty switch
    {
      Difficulty.EASY => easyRules,
      Difficulty.NORMAL => normalRules,
      Difficulty.HARD => hardRules,
      _ => null,
    };
  }

  // Méthode en charge de retourner les details du deck choisi par l'utilisateur via un object tableProgress
  // Retour:
  // - (DeckProgress): le deck présentement sélectionné.
  public DeckProgress GetDeckProgress()
  {
    // Pads the list with empty DeckProgress entries until the index exists. For example, index 3
    // with 1 entry adds 3 entries. A negative index still throws.
    while (tableProgress.decksProgress.Count <= learnDeckIndex)
    {
      tableProgress.decksProgress.Add(new DeckProgress());
    }
    return tableProgress.decksProgress[learnDeckIndex];
  }

  // Méthode en charge de retourner les details de la progression présentement sélectionnée par l'utilisateur
  // Paramètre:
  // - tableProgressID (string): l'identifiant unique du fichier json a charger (en fonction de la sélectionné dans le canvas).
  // Retour:
  // - (TableProgress): la progression de la table choisie par l'utilisateur.
  private TableProgress GetTableProgress(string tableProgressID)
  {
    // tablesProgressIDs and tablesProgress are parallel lists: the ID at index i belongs to the
    // progress at index i. A new ID is added to both at once to keep them aligned.
    int tableProgressIndex = progressV2.tablesProgressIDs.IndexOf(tableProgressID);
    if (tableProgressIndex == -1)
    {
      progressV2.tablesProgressIDs.Add(tableProgressID);
      TableProgress newTableProgress = new()
      {
        ID = tableProgressID
      };
      progressV2.tablesProgress.Add(newTableProgress);
      return newTableProgress;
    }
    return progressV2.tablesProgress[tableProgressIndex];
  }


  // Méthode permetant de calculer la nouvelle progression relativement au precedent en calculant les caractères appris
  public void RefreshTableProgress()
  {
    // The counts are reset before recounting, so repeated calls do not add up.
    tableProgress.learnedSymbolsCount = 0;
    tableProgress.finishedDecksCount = 0;
    for (int i = 0; i < tableProgress.decksProgress.Count; i++)
    {
      DeckProgress deck = tableProgress.decksProgress[i];
      // Le symbole a été appris.
      if (deck.hardInputHighscore != -1 || deck.chillInputHighscore != -1)
      {
        // Uses the same index i in table.decks, so decksProgress must not hold more entries than
        // the table has decks.
        if (table.decks[i].count < 20) // Il s'agit d'un deck réel et pas "suprise" (limité à 20 caractères).
        {
          tableProgress.learnedSymbolsCount += table.decks[i].count;
        }
        tableProgress.finishedDecksCount++;
      }
    }
  }


  // Méthode changeant la table courante entre les kanas ou les kanjis.
  // Paramètre:
  // - _tableID (string): identifiant unique de la table a charger parmi ("kanji", "hiragana" et "katakana").
  public void SetTable(string _tableID)
  {
    // Non-kana tables have a separate English variant keyed with an "EN" suffix. For example,
    // "kanji" becomes "kanjiEN".
    if (_tableID != "katakana" && _tableID != "hiragana" && lang == Language.EN)
    {
      _tableID += "EN";
    }
    // Stockée en variable temporaire, parce que TryGetValue met null dans l'objet output.
    TableSO oldTable = table;
    if (_tables.TryGetValue(_tableID, out table))
    {
      if (_tableID != "katakana" && _tableID != "hiragana" && lang == Language.EN)
      {
        // Strips the two-character "EN" suffix so tableID and the progress key are the same in
        // both languages. Both languages therefore share one progress entry.
        _tableID = _tableID[..^2];
      }
      tableID = _tableID;
      tableProgress = GetTableProgress(tableID);
      RefreshTableProgress();
    }
    else
    {
      table = oldTable;
    }
  }


  // Méthode cahngeant le skin de couleurs entre le DarkMode et le LightMode.
  // Paramètre:
  // - _colorSetID (string): ID de la palette de couleurs a utiliser parmi les deux disponibles "dark" et "light" pour le moment.
  public void SetColorSet(string _colorSetID)
  {
    // Stocker en variable temporaire, parce que TryGetValue met null dans l'objet output.
    ColorSetSO oldColorSet = colorSet;
    if (_colorSets.TryGetValue(_colorSetID, out colorSet))
    {
      colorSetID = _colorSetID;
      // The colours are written into the two shared materials, so every UI element using them
      // changes at once.
      UIMaterial.SetColor("_Primary", colorSet.primary);
      UIMaterial.SetColor("_Secondary", colorSet.secondary);
      UIMaterial.SetColor("_Signature", colorSet.signature);
      UIMaterial.SetColor("_Background", colorSet.background);
      UIStencilMaterial.SetColor("_Primary", colorSet.primary);
      UIStencilMaterial.SetColor("_Secondary", colorSet.secondary);
      UIStencilMaterial.SetColor("_Signature", colorSet.signature);
      UIStencilMaterial.SetColor("_Background", colorSet.background);
    }
    else
    {
      colorSet = oldColorSet;
    }
  }

  // Méthode formattant le temps en secondes pour l'affichage dans une string.
  // Paramètre:
  // - time (double): temps en seconde a convertir dans le bon format.
  // Retour:
  // - (string): le temps formatté sous forme de texte.
  public string FormatPlayTime(double time)
  {
    // Seconds are dropped and minutes are not zero-padded. For example, 3725 s gives "1h2m".
    return System.Math.Truncate(time / 3600).ToString() + "h" + System.Math.Truncate((time % 3600) / 60).ToString() + "m";
  }

  // Méthode changeant les variables sous forme de string de la progression du joueur (ex: "$KanjisStudy")
  // Paramètre:
  // - str (string): string a transformer avec les "variables" dans la chaîne.
  // Retour:
  // - (string): string final avec les variables converties en string.
  public string ResolveStringVarDisplay(string str)
  {
    // Placeholders missing from str are left as they are.
    str = str.Replace("$KanjisStudy", tableProgress.learnedSymbolsCount.ToString());
    str = str.Replace("$TotalKanjis", table.symbols.Count.ToString());
    str = str.Replace("$finishedDeckCount", tableProgress.finishedDecksCount.ToString());
    str = str.Replace("$totalDeckCount", table.decks.Count.ToString());
    str = str.Replace("$totalErrorCount", progressV2.totalErrorCount.ToString());
    str = str.Replace("$totalPlayTime", FormatPlayTime(progressV2.totalPlayTime));
    str = str.Replace("$tableErrorCount", tableProgress.totalErrorCount.ToString());
    str = str.Replace("$tablePlayTime", FormatPlayTime(tableProgress.totalPlayTime));
    if (table.ID != "katakana" && table.ID != "hiragana" && lang == Language.EN)
    {
      // Drops the "EN" suffix and capitalises the first letter. For example, "kanjiEN" gives
      // "Kanji".
      str = str.Replace("$tableId", table.ID[0].ToString().ToUpper() + table.ID[1..^2]);
    }
    else
    {
      str = str.Replace("$tableId", table.ID[0].ToString().ToUpper() + table.ID[1..]);
    }

    // A null clue removes the placeholder, because string.Replace treats a null replacement as
    // empty.
    str = str.Replace("$clue", clue);
    str = str.Replace("$easyErrorLimit", easyRules.errorPerDeck.ToString());
    str = str.Replace("$normalErrorLimit", normalRules.errorPerDeck.ToString());
    str = str.Replace("$hardErrorLimit", hardRules.errorPerDeck.ToString());
    str = str.Replace("$easyTimePenalty", easyRules.timePenaltyPerError.ToString());
    str = str.Replace("$normalTimePenalty", normalRules.timePenaltyPerError.ToString());
    str = str.Replace("$hardTimePenalty", hardRules.timePenaltyPerError.ToString());
    return str;
  }


  // Méthode initialisant tous les variables, en fonction de si un deck a été joué dans le projet ou non
  // Paramètre:
  // - freeFlow (bool):  vrai si un deck a été joué (alors la scène de départ est GameMatch).
  private void Init(bool freeFlow)
  {
    // Initialisation de la sauvegarde.
    savePath = Application.persistentDataPath + "/Save.dat";
    if (System.IO.File.Exists(savePath))
    {
      progressV2 = JsonUtility.FromJson<ProgressV2>(System.IO.File.ReadAllText(savePath));
    }
    if (progressV2 != null)
    {
      bool noPlayTime = true;
      foreach (TableProgress tableProgress in progressV2.tablesProgress)
      {
        // Each loaded table's ID is added so GetTableProgress can find the loaded entries by
        // position.
        progressV2.tablesProgressIDs.Add(tableProgress.ID);
        // Stays true only if every table has zero play time. It also stays true when there are no
        // tables.
        noPlayTime &= tableProgress.totalPlayTime == 0; // True si la totale des temps de jeu est 0.
      }
      // Transfert de la progression v1 à la v2.
      if (noPlayTime)
      {
        // Moves the global play time into the "kanji" progress, and creates that entry if it does
        // not exist.
        GetTableProgress("kanji").totalPlayTime = progressV2.totalPlayTime;
      }
    }
    else
    {
      progressV2 = new ProgressV2();
    }

    _colorSets = new Dictionary<string, ColorSetSO>();
    foreach (ColorSetSO _colorSet in colorSets)
    {
      // Dictionary.Add throws on a duplicate ID, so every ColorSetSO must have a unique ID. The
      // same holds for TableSO below.
      _colorSets.Add(_colorSet.ID, _colorSet);
    }
    _tables = new Dictionary<string, TableSO>();
    foreach (TableSO _table in tables)
    {
      _tables.Add(_table.ID, _table);
    }
    // lang must be read before SetTable, because SetTable picks the English variant from it.
    lang = (Language)StorageManager.GetInt("lang", 1);
    colorSetID = StorageManager.GetString("colorSetID", "dark");
    errorMode = (ErrorMode)StorageManager.GetInt("errorMode", 0);
    progressMode = (ProgressMode)StorageManager.GetInt("progressMode", 0);

    SetColorSet(colorSetID);
    SetTable("kanji");

    // The difficulty is not saved. It is derived from the saved error mode at each launch.
    difficulty = errorMode == ErrorMode.CHILL ? Difficulty.CHILL : Difficulty.EASY;

    learnDeckIndex = 0;
    unloadOp = null;
    // If the game is opened on a deck, go there, else, go to menu
    if (freeFlow)
    {
      // When the game starts with more than one scene open, the scene that is not "MainScene" is
      // adopted as the loaded scene. If there are several, the last one wins.
      for (int i = 0; i < SceneManager.sceneCount; i++)
      {
        Scene scene = SceneManager.GetSceneAt(i);
        if (scene.name != "MainScene")
        {
          loadedScene = scene.name;
        }
      }
      _camera.gameObject.SetActive(false);
    }
    else
    {
      loadedScene = GetSceneName(SceneState.VOID);
      // loadedScene is empty here, so no fade runs and the main menu loads on the first Update.
      LoadScene(SceneState.MAIN_MENU);
    }
  }

  // Méthode Unity appelée lors du premier frame du jeu.
  void Start()
  {
    // More than one open scene means a scene was opened alongside MainScene.
    Init(SceneManager.sceneCount != 1);
  }

  // Méthode Unity appelée chaque frame du jeu et s'occupant des différents timers de transition de couleur et de scènes.
  void Update()
  {
    // The colour fade takes priority: no scene fade or transition step advances until it finishes.
    if (colorFadeTimer > 0)
    {
      // Each step is capped at 0.016 s so a long frame, such as a load hitch, cannot skip the
      // animation. The 0.4 s fade therefore takes at least 25 frames.
      colorFadeTimer = Mathf.Max(colorFadeTimer - Mathf.Min(Time.deltaTime, 0.016f), 0.0f);
      // t goes from 0 to 1 as the timer runs from 0.4 down to 0. The lerp goes from light to dark,
      // so fading to light uses 1 - t.
      float t = (0.4f - colorFadeTimer) / 0.4f;
      if (colorFadeToLight)
      {
        t = Mathf.LinearToGammaSpace(1 - t);
      }
      else
      {
        t = Mathf.LinearToGammaSpace(t);
      }
      Color lightModeBgColor = _colorSets["light"].background;
      Color darkModeBgColor = _colorSets["dark"].background;
      _image.color = Color.Lerp(lightModeBgColor, darkModeBgColor, t);
    }
    else if (sceneFadeTimer > 0)
    {
      sceneFadeTimer = Mathf.Max(sceneFadeTimer - Mathf.Min(Time.deltaTime, 0.016f), 0.0f);
      // fade out
      if ((loadedScene.Length > 0 && sceneToLoad.Length > 0) || colorFadeOut)
      {
        // The timer starts at 0.1, so multiplying by 10 maps it to an alpha from 1 to 0. For
        // example, 0.05 gives 0.5.
        canvasGroup.alpha = (sceneFadeTimer * 10);
      }
      else
      { // fade in
        canvasGroup.alpha = 1 - (sceneFadeTimer * 10);
      }
    }
    else if ((loadedScene.Length > 0 && sceneToLoad.Length > 0) || colorFadeOut || colorFadeIn || sceneFadeDelay)
    {
      // Transition de couleur
      if (colorFadeOut)
      {
        // Colour change order: fade the scene out, swap the palette and start the 0.4 s background
        // fade, then fade the scene back in, then clear colorFadeIn.
        colorFadeOut = false;
        sceneFadeDelay = true;
        colorFadeTimer = 0.4f;
        SetColorSet(colorFadeToLight ? "light" : "dark");
        foreach (UIElement element in FindObjectsByType<UIElement>(FindObjectsSortMode.None))
        {
          // The background image is skipped because Update animates its colour.
          if (element != _image.GetComponent<UIElement>())
          {
            element.Refresh();
          }
        }
      }
      // Transition de scène (delais de couper la visibilité de la scène à 0 et commencer à décharger)
      else if (sceneFadeDelay)
      {
        sceneFadeDelay = false;
        colorFadeIn = true;
        sceneFadeTimer = 0.1f; // plus court que la colorFade (0,4)
      }
      else if (colorFadeIn)
      {
        colorFadeIn = false;
      }
      // Transition de scène (commencer à décharger la scène présente)
      else
      {
        // Unloading only starts after the fade-out has reached alpha 0. The empty loadedScene
        // marks the transition.
        unloadOp = SceneManager.UnloadSceneAsync(loadedScene);
        loadedScene = GetSceneName(SceneState.VOID);
      }
    }

    // Transition de scène (charger la nouvelle scène présentement seulement finie de décharger l'ancienne)
    if (loadedScene.Length == 0 && (unloadOp == null || unloadOp.isDone))
    {
      unloadOp = null;
      // Additive mode keeps MainScene, which holds this manager, loaded. The new scene is loaded
      // only once the old one has finished unloading.
      SceneManager.LoadScene(sceneToLoad, LoadSceneMode.Additive);
      loadedScene = sceneToLoad;
      sceneToLoad = "";
    }

    // Calcul du delta de la position de la souris
    Vector3 mousePos = Input.mousePosition;
    // On the first frame the delta is measured from the zero vector.
    mousePosDelta = mousePos - oldMousePos;
    oldMousePos = mousePos;
  }

  // Méthode sauvegardant la progression et les paramètres du joueur.
  private void SaveData()
  {
    // sauvegarde de la progression du joueur (fichier "Save" dans les fichiers persistants d'Unity).
    System.IO.File.WriteAllText(savePath, JsonUtility.ToJson(progressV2));

    // setting de sauvegarde du joueur (fichier "Storage" dans les fichiers persistants d'Unity).
    StorageManager.SetInt("lang", (int)lang);
    StorageManager.SetString("colorSetID", colorSetID);
    StorageManager.SetInt("errorMode", (int)errorMode);
    StorageManager.SetInt("progressMode", (int)progressMode);
    StorageManager.Save();
  }

  // Méthode Unity appelée une fois le jeu fermé.
  void OnApplicationQuit()
  {
    SaveData();
  }
  // Méthode Unity appelée lors d'un changement de focus de la fenêtre programme (sauvegarde lors de la perte du focus).
  void OnApplicationFocus(bool hasFocus)
  {
    if (!hasFocus)
    {
      // Saving when focus is lost or the app is paused writes data even when the app only goes to
      // the background, not just on quit.
      SaveData();
    }
  }
  // Méthode Unity appelée lors de la mise en pause ou de la reprise du programme.
  void OnApplicationPause(bool pauseStatus)
  {
    if (pauseStatus)
    {
      SaveData();
    }
  }
}
