/*
 * Base class for each screen. Awake looks up the GameManager by name, or loads the main scene
 * additively if it is absent, and Update keeps polling until it is found. On the first frame with
 * a GameManager, Update hides the canvas for a fade-in unless it sits on the GameManager's own
 * object, then calls the subclass Init and wires up the scene's UIElements. After that it calls
 * Tick every frame. Subclasses extend GetGraphState to map element IDs to visual states, falling
 * back to this base mapping.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class ScreenBehavior : SealedUnityMessages
{
    public GameManager gm; // in mainScene this is set in Awake.
    public ParticleSystem lightButtonParticles;
    public ParticleSystem darkButtonParticles;

    protected bool init;

    // Contains the references to all of the UIElement component attached to objects in this scene. Used to refresh the UI of each.
    protected List<UIElement> uIElements;


    public void SetLang(bool french)
    {
        gm.lang = french ? Language.FR : Language.EN;

        foreach (UIElement element in uIElements)
            element.Refresh();
    }
    
    public void SetColorMode(bool light)
    {
        // Clicks are ignored while a scene or colour fade timer is still running, so a fade that
        // is in progress is not restarted.
        if (gm.sceneFadeTimer > 0) return;

        gm.colorFadeOut = true;
        gm.sceneFadeTimer = 0.1f;
        gm.colorFadeToLight = light;

        if (light && lightButtonParticles) lightButtonParticles.Play();
        else if(darkButtonParticles) darkButtonParticles.Play();
    }

    public virtual void BackToMenu()
    {
        gm.LoadScene(SceneState.MAIN_MENU);
    }
    
    // Return how the UIElement is graphically represented.
    public virtual GraphState GetGraphState(string UIElementID)
    {
        return
            UIElementID switch
            {
                "light color set button" => gm.colorSetID == "light" ? GraphState.SELECTED : GraphState.ENABLED,
                "dark color set button" => gm.colorSetID == "dark" ? GraphState.SELECTED : GraphState.ENABLED,
                _ => GraphState.ENABLED,
            };
    }


    //! Private Messages

    private void Awake()
    {
        // Set to false here so that the one-time setup in Update runs on the first frame that has
        // a GameManager.
        init = false;
        uIElements = new List<UIElement>();

        GameObject gmObject = GameObject.Find("GameManager");
        // When the main scene has to be loaded, gm stays null here and Update picks it up on a
        // later frame.
        if (!gmObject)
            SceneManager.LoadScene("MainScene", LoadSceneMode.Additive);
        else
            gm = gmObject.GetComponent<GameManager>();
    }

    private void InitUI()
    {
        // Passing true also collects inactive objects, so elements that start hidden still get
        // refreshed by SetLang.
        uIElements.AddRange(FindObjectsOfType<UIElement>(true));

        // Only elements that point back at this screen are initialised, so elements owned by
        // another screen in the same scene are left alone.
        foreach (UIElement element in uIElements)
            if (element.script == this) element.Init();
    }

    protected virtual void Init() { }
    protected virtual void Tick() { }

    //! Sealed Private Messages

    protected sealed override void Start() { }

    protected sealed override void Update()
    {
        if (gm)
        {
            if (!init)
            {
                // The screen on the GameManager's own object skips the fade-in; every other screen
                // starts fully transparent with a short fade timer.
                if (gm.gameObject != gameObject)
                {
                    gm.canvasGroup = FindObjectOfType<CanvasGroup>();
                    gm.canvasGroup.alpha = 0;
                    gm.sceneFadeTimer = 0.1f;
                }

                // Init runs before InitUI so that tiles created in a subclass's Init, which set
                // their script to this, are found and initialised.
                Init();
                init = true;
                InitUI();
            }

            Tick();
        }
        else
        {
            GameObject gmObject = GameObject.Find("GameManager");
            if (gmObject) gm = gmObject.GetComponent<GameManager>();
        }
    }
}
