/*
 * Shows one reward entry of a time box as a card with an amount/total label and a slider. The
 * element picks the card: a pilot when its pilot string is set, else an artifact when its artifact
 * string is set, else a titan part built from its piece JSON. Only the chosen card stays active.
 * Reset repeats the same choice, so it needs a prior Init to set element.
 */
using SimpleJSON;
using UnityEngine;
using UnityEngine.UI;

public class UITimeBoxElement : MonoBehaviour {

    public Text lblAmount;
    public CardPiece cardPiece;
    public PilotCardUI pilot;
    public ArtifactCard artifact;

    public Slider slider;
    public CanvasGroupFader border;
    
    public TimeBoxElement element;

    int amount;
    int totalAmount;

    public void Init(TimeBoxElement aElement, int aAmount, int aTotalAmount, bool onlyData) {
        this.amount = aAmount;
        this.totalAmount = aTotalAmount;
        this.element = aElement;
        if (!string.IsNullOrEmpty(element.pilot)) {
            pilot.Init(element.pilot, onlyData, 0.3f, 1.0f);
            pilot.Pressed();
            pilot.gameObject.SetActive(true);
            artifact.gameObject.SetActive(false);
            cardPiece.gameObject.SetActive(false);
        } else if (!string.IsNullOrEmpty(element.artifact)) {
            artifact.Init(Artifact.GetArtifactBasedOnString(element.artifact), onlyData, 0.3f, 1.0f);
            artifact.Pressed();
            pilot.gameObject.SetActive(false);
            artifact.gameObject.SetActive(true);
            cardPiece.gameObject.SetActive(false);
        } else {
            var part = PlayerTitanPart.CreateFromTitanJSON(element.piece);
            cardPiece.Init(part, null, onlyData, 0.3f, 1.0f);
            cardPiece.Pressed();
            pilot.gameObject.SetActive(false);
            artifact.gameObject.SetActive(false);
            cardPiece.gameObject.SetActive(true);
        }
        lblAmount.text = string.Format("{0}/{1}", amount, totalAmount);
        slider.minValue = 0.0f;
        slider.maxValue = totalAmount;
        slider.value = amount;
        // With onlyData the border starts transparent.
        if (onlyData)
            border.canvasGroup.alpha = 0.0f;
    }

    public void ShowData(float t1) {
        StartCoroutine(border.StartFade(1.0f, 0.0f, 1.0f/t1, 0.0f));
    }

    public void Reset() {
        if (!string.IsNullOrEmpty(element.pilot)) {
            pilot.Reset();
            pilot.Pressed();
        } else if (!string.IsNullOrEmpty(element.artifact)) {
            artifact.Reset();
            artifact.Pressed();
        } else {
            cardPiece.Reset();
            cardPiece.Pressed();
        }
        border.canvasGroup.alpha = 0.0f;
    }

    /// <summary>
    /// Adds one with no upper check: 3/5 becomes 4/5, and past totalAmount the label exceeds the
    /// total while the slider stays at its maximum.
    /// </summary>
    public void UpdateAmount() {
        amount++;
        lblAmount.text = string.Format("{0}/{1}", amount, totalAmount);
        slider.minValue = 0.0f;
        slider.maxValue = totalAmount;
        slider.value = amount;
    }
}
