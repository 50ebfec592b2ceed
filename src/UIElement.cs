using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Element of a screen whose look follows the graph state that its screen gives for its ID. Refresh
/// works before Init.
/// </summary>
public class UIElement : MonoBehaviour
{
    public ScreenBehavior script;
    public string UIElementID = "";

    // Set in the scene; placeholders such as $clue are resolved by the GameManager. Left empty, the
    // screen writes the text itself.
    public string frenchText;
    public string englishText;

    private GraphState graphState;
    private float flickerTimer;

    public void Init()
    {
        Refresh();
    }

    public void Refresh()
    {
        GameManager gm = script.gm;
        graphState = script.GetGraphState(UIElementID);

        TMP_Text text = GetComponent<TMP_Text>();
        if (text && !string.IsNullOrEmpty(frenchText))
        {
            text.text = gm.ResolveStringVarDisplay(gm.lang == Language.EN ? englishText : frenchText);
        }

        foreach (Graphic graphic in GetComponentsInChildren<Graphic>(true))
        {
            graphic.enabled = graphState != GraphState.INVISIBLE;
            graphic.color = graphState switch
            {
                GraphState.DISABLED => graphic is TMP_Text ? gm.GRAY : gm.DARK_GRAY,
                GraphState.COMPLETE => gm.colorSet.signature,
                GraphState.SELECTED => gm.colorSet.secondary,
                _ => gm.colorSet.primary,
            };
        }

        Button button = GetComponent<Button>();
        if (button)
        {
            button.interactable = graphState != GraphState.DISABLED && graphState != GraphState.INVISIBLE;
            button.colors = graphState == GraphState.COMPLETE ? gm.completeColorBlock : gm.colorBlock;
        }
    }

    private void Update()
    {
        // Blinks until a Refresh gives another state; PAUSED holds still.
        if (graphState != GraphState.FLICKERING) return;

        flickerTimer += Time.deltaTime;
        foreach (Graphic graphic in GetComponentsInChildren<Graphic>(true))
        {
            graphic.color = new Color(graphic.color.r, graphic.color.g, graphic.color.b, 0.25f + Mathf.PingPong(flickerTimer, 0.5f));
        }
    }
}
