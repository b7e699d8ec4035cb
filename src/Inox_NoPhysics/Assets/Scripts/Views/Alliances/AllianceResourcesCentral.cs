/*
 * Backs the pick area of the resources module. It sets limits for titan pieces, artifacts and two
 * resource amounts, shows that many empty slots and tracks what the player picks. AddPiece and
 * AddArtifact accept a pick only while the count is below both the limit and the slot count, and
 * place it in the first free slot. The Remove methods only drop it from the selected list. Callers
 * read the result through the three Get methods.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class AllianceResourcesCentral : MonoBehaviour {

	public AllianceCentralPiecesSlot[] pieces;
	public AllianceCentralArtifactSlot[] artifacts;
	public Slider sliderT;
	public Slider sliderU;
	public Text lblT;
	public Text lblU;

	private List<KeyValuePair<string, PlayerTitanPart>> piecesSelected;
	private List<Artifact> artifactsSelected;

	private int maxPieces;
	private int maxArtifacts;
	private int maxT;
	private int maxU;

	/// <summary>
	/// maxT and maxU are capped at the player's GetTitanium() and GetUranium() amounts; a limit of
	/// 5000 with 3000 held gives a slider maximum of 3000. Calling Init again clears any previous
	/// selection.
	/// </summary>
	public void Init(int aMaxPieces, int aMaxArtifacts, int aMaxT, int aMaxU) {
		maxPieces = aMaxPieces;
		maxArtifacts = aMaxArtifacts;
		maxT = aMaxT;
		maxU = aMaxU;
		if (maxT > PlayerManager.Instance.player.GetTitanium()) {
			maxT = PlayerManager.Instance.player.GetTitanium();
		}
		if (maxU > PlayerManager.Instance.player.GetUranium()) {
			maxU = PlayerManager.Instance.player.GetUranium();
		}

		piecesSelected = new List<KeyValuePair<string, PlayerTitanPart>>();
		artifactsSelected = new List<Artifact>();

		int counter = 0;

		counter = 0;

		// The first loop activates min(maxPieces, pieces.Length) slots with an empty placeholder,
		// and the second continues from the same counter to hide the rest. With maxPieces 2 and
		// five slots, slots 0 and 1 show and slots 2 to 4 hide; with maxPieces 0 every slot is
		// hidden.
		for(; counter < maxPieces; counter++)
		{
			if(counter >= pieces.Length)
				break;

			pieces[counter].gameObject.SetActive(true);
			pieces[counter].Init(new KeyValuePair<string, PlayerTitanPart>("0", null), null, null);
		}

		for(; counter < pieces.Length; counter++)
		{
			pieces[counter].gameObject.SetActive(false);
		}

		// Artifact slots use the same two-pass pattern.
		counter = 0;
		for(; counter < maxArtifacts; counter++)
		{
			if(counter >= artifacts.Length)
				break;

			artifacts[counter].gameObject.SetActive(true);
			artifacts[counter].Init(null, null, null);
		}

		for(; counter < artifacts.Length; counter++)
		{
			artifacts[counter].gameObject.SetActive(false);
		}

		UpdateSliders();
	}

	/// <summary>
	/// Sets each slider's range to 0 up to its cap and resets both to 0, so any earlier amount is
	/// discarded.
	/// </summary>
	private void UpdateSliders() {
		sliderT.minValue = 0;
		sliderT.maxValue = maxT;

		sliderU.minValue = 0;
		sliderU.maxValue = maxU;

		sliderT.value = 0;
		sliderU.value = 0;

		lblT.text = lblU.text = "0";
	}

	public void OnValueSliderT() {
		lblT.text = ((int)sliderT.value).ToString("n0");
	}

	public void OnValueSliderU() {
		lblU.text = ((int)sliderU.value).ToString("n0");
	}

	/// <summary>
	/// Slider values are truncated to int; index 0 is the T amount and index 1 the U amount.
	/// </summary>
	public int[] GetResourcesSelected() {
		return new int[]{(int)sliderT.value, (int)sliderU.value};
	}

	public List<KeyValuePair<string, PlayerTitanPart>> GetPiecesSelected() {
		return piecesSelected;
	}

	public List<Artifact> GetArtifactsSelected() {
		return artifactsSelected;
	}

	public void RemoveArtifact(Artifact a) {
		SoundManager.instance.PlayClick(ButtonClicks.BACK);
		artifactsSelected.Remove(a);
	}

	/// <summary>
	/// Rejects the pick with an error click once the count reaches maxArtifacts or the number of
	/// slots. A slot counts as free when its content object is inactive; if no slot is free, the
	/// artifact is still recorded and true is returned.
	/// </summary>
	public bool AddArtifact(Artifact a, AllianceArtifactSlot linkedSlot) {

		if (artifactsSelected.Count >= maxArtifacts || artifactsSelected.Count >= artifacts.Length) {
			SoundManager.instance.PlayClick(ButtonClicks.ERROR);
			return false;
		}

		SoundManager.instance.PlayClick(ButtonClicks.NORMAL);
		artifactsSelected.Add(a);

		foreach(AllianceCentralArtifactSlot cs in artifacts)
		{
			if(!cs.content.activeSelf)
			{
				cs.Init(a, this, linkedSlot);
				break;
			}
		}

	    return true;
	}

	/// <summary>
	/// Drops only the first matching pair from the selection; the central slot is not cleared here.
	/// </summary>
	public void RemovePiece(KeyValuePair<string, PlayerTitanPart> piece) {
		SoundManager.instance.PlayClick(ButtonClicks.BACK);
		piecesSelected.Remove(piece);
	}

	/// <summary>
	/// Same rule as AddArtifact, except that a slot is free when its card object is inactive.
	/// </summary>
	public bool AddPiece(KeyValuePair<string, PlayerTitanPart> piece, AlliancePiecesSlot linkedSlot) {

		if (piecesSelected.Count >= maxPieces || piecesSelected.Count >= pieces.Length) {
			SoundManager.instance.PlayClick(ButtonClicks.ERROR);
			return false;
		}

		SoundManager.instance.PlayClick(ButtonClicks.NORMAL);
		piecesSelected.Add(piece);

		foreach(AllianceCentralPiecesSlot cs in pieces)
		{
			if(!cs.card.gameObject.activeSelf)
			{
				cs.Init(piece, this, linkedSlot);
				break;
			}
		}

	    return true;
	}
}
