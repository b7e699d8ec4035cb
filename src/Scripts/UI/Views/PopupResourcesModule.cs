/*
 * Drives the alliance send-resources popup. It splits the player's artifacts and unassigned titan
 * parts into pages of four and lets the player move between pages with wrap-around. Chosen items
 * go to a central page, and its selections are handed to a hooked controller. Each list keeps its
 * serialized page as page 0 and clones it for each further group of four. Rebuilding destroys the
 * clones but keeps that template.
 */
using System.Collections.Generic;
using UnityEngine;

public class PopupResourcesModule : MonoBehaviour
{
	public AllianceArtifactsPage artifactsPage;
	public AlliancePiecesPage piecesPage;
	public AllianceResourcesCentral centralPage;
	/// <summary>
	/// These are indices into piecesPages and artifactsPages for the page currently shown.
	/// </summary>
	private int piecesPageIndex;
	private int artifactsPageIndex;
	
	private List<AlliancePiecesPage> piecesPages;
	private List<AllianceArtifactsPage> artifactsPages;
	private int allianceBuildingLevel = 0;
	private IResourcesModuleHooked hookedController;
	private System.Action _closeCallback;

	/// <summary>
	/// Clears the serialized references and the page lists through CleanUpUtils when the popup is
	/// destroyed.
	/// </summary>
	void OnDestroy()
	{
		artifactsPage = null;
		piecesPage = null;
		centralPage = null;
		
		CleanUpUtils.CleanUp(ref piecesPages);
		CleanUpUtils.CleanUp(ref artifactsPages);
	}
	
	public void Init(IResourcesModuleHooked hooked, System.Action closeCallback)
	{
		_closeCallback = closeCallback;
		hookedController = hooked;
		piecesPageIndex = 0;
		artifactsPageIndex = 0;
		
		allianceBuildingLevel = PlayerManager.Instance.player.GetBuildingLevelByBuildingType(BuildingType.ALLIANCE);
		
		// A level of 0 is treated as 1, so the pages always receive at least level 1.
		if(allianceBuildingLevel == 0)
			allianceBuildingLevel = 1;
		
		UpdateArtifactsPage();
		UpdatePiecesPage();
		UpdateCentralPage();
	}
	
	/// <summary>
	/// Passes the counts and titanium and uranium amounts from allianceData.sendResources to the
	/// central page.
	/// </summary>
	private void UpdateCentralPage()
	{
		int piecesCount = GameDataManager.Instance.allianceData.sendResources.pieces;
		int artifactsCount = GameDataManager.Instance.allianceData.sendResources.artifacts;
		int titanium = GameDataManager.Instance.allianceData.sendResources.t;
		int uranium = GameDataManager.Instance.allianceData.sendResources.u;
		centralPage.Init(piecesCount, artifactsCount, titanium, uranium);
	}
	
	/// <summary>
	/// Destroys the cloned pages from any earlier build, skipping the template and destroyed
	/// entries, then rebuilds the list starting with the template.
	/// </summary>
	private void UpdatePiecesPage()
	{
		if (piecesPages != null) {
			foreach (AlliancePiecesPage page in piecesPages) {
				if (page == piecesPage) {
					continue;
				}

				if (page == null) {
					continue;
				}

				Object.Destroy(page.gameObject);
			}
		}

		ObmelorDictionary<string, PlayerTitanPart> titanParts = PlayerManager.Instance.player.GetTitanParts();
		piecesPage.Init(titanParts, this, allianceBuildingLevel);
		piecesPage.gameObject.SetActive(true);
		piecesPages = new List<AlliancePiecesPage>();
		piecesPages.Add(piecesPage);
		
		// Only parts with no titan count toward the page total. The full dictionary is still
		// passed to every page.
		List<KeyValuePair<string, PlayerTitanPart>> filteredList = new List<KeyValuePair<string, PlayerTitanPart>>();
		foreach (KeyValuePair<string, PlayerTitanPart> part in titanParts)
		{
			if (part.Value.titan == null)
			{
				filteredList.Add(part);
			}
		}

		// One clone is made for every further four items, each with start offset i. For example,
		// 10 unassigned parts create clones at offsets 4 and 8, for three pages in total.
		for (int i = 4; filteredList.Count > i; i += 4)
		{
			GameObject tempGO = ObjectsInstantiator.LoadObject(piecesPage.gameObject);
			tempGO.transform.SetParent(piecesPage.transform.parent);
			tempGO.transform.position = piecesPage.transform.position;
			tempGO.transform.localScale = piecesPage.transform.localScale;
			tempGO.transform.localRotation = piecesPage.transform.localRotation;
			AlliancePiecesPage page = tempGO.GetComponent<AlliancePiecesPage>();
			piecesPages.Add(page);
			page.Init(titanParts, this, allianceBuildingLevel, i);
			tempGO.SetActive(false);
		}
	}
	
	private void UpdateArtifactsPage()
	{
		if (artifactsPages != null) {
			foreach (AllianceArtifactsPage page in artifactsPages) {
				if (page == artifactsPage) {
					continue;
				}

				if (page == null) {
					continue;
				}

				Object.Destroy(page.gameObject);
			}
		}
			
		// Expands the owned counts into a flat list, adding the artifact built from each key once
		// per count. For example, a count of 3 yields three entries.
		List<Artifact> artifacts = new List<Artifact>();
		foreach (KeyValuePair<string, int> pair in PlayerManager.Instance.player.artifacts)
		{
			Artifact artifact = Artifact.GetArtifactBasedOnString(pair.Key);
			for (int i = 0; i < pair.Value; i++)
			{
				artifacts.Add(artifact);
			}
		}
		
		artifactsPage.Init(artifacts, this, allianceBuildingLevel);
		artifactsPage.gameObject.SetActive(true);
		artifactsPages = new List<AllianceArtifactsPage>();
		artifactsPages.Add(artifactsPage);
		// Pages are split the same way as pieces: 9 artifacts give the template plus clones at
		// offsets 4 and 8.
		for (int i = 4; artifacts.Count > i; i += 4)
		{
			GameObject tempGO = ObjectsInstantiator.LoadObject(artifactsPage.gameObject);
			tempGO.transform.SetParent(artifactsPage.transform.parent);
			tempGO.transform.position = artifactsPage.transform.position;
			tempGO.transform.localScale = artifactsPage.transform.localScale;
			tempGO.transform.localRotation = artifactsPage.transform.localRotation;
			AllianceArtifactsPage page = tempGO.GetComponent<AllianceArtifactsPage>();
			artifactsPages.Add(page);
			page.Init(artifacts, this, allianceBuildingLevel, i);
			tempGO.SetActive(false);
		}
	}

	/// <summary>
	/// The hooked controller is told about the cancel before the close callback runs.
	/// </summary>
	public void CancelPressed()
	{
		hookedController.CancelResourcesPressed();
		Close();
	}

	public void SendPressed()
	{
		// Sends entries 0 and 1 of the selected resources along with the selected artifacts and
		// pieces.
		hookedController.SendSelectedResources(centralPage.GetResourcesSelected()[0], centralPage.GetResourcesSelected()[1], centralPage.GetArtifactsSelected(), centralPage.GetPiecesSelected());
		Close();
	}

	private void Close()
	{
		if (_closeCallback != null)
			_closeCallback();
	}

	/// <summary>
	/// Returns whatever the central page reports when it adds the piece.
	/// </summary>
	public bool RightPagePiecePressed(KeyValuePair<string, PlayerTitanPart> ptp, AlliancePiecesSlot slot)
	{
		return centralPage.AddPiece(ptp, slot);
	}

	public bool LeftPageArtifactPressed(Artifact a, AllianceArtifactSlot slot)
	{
		return centralPage.AddArtifact(a, slot);
	}
	
	/// <summary>
	/// With a single page this plays the error sound and does nothing. Otherwise it hides the
	/// current page and shows the next one, wrapping from the last page to page 0.
	/// </summary>
	public void NextArtifactsPressed()
	{
		if (artifactsPages.Count == 1)
		{
			SoundManager.instance.PlayClick(ButtonClicks.ERROR);
			return;
		}
		SoundManager.instance.PlayClick(ButtonClicks.NORMAL);
		if (artifactsPageIndex == artifactsPages.Count - 1)
		{
			artifactsPages[artifactsPageIndex].gameObject.SetActive(false);
			artifactsPages[0].gameObject.SetActive(true);
			artifactsPageIndex = 0;
		}
		else
		{
			artifactsPages[artifactsPageIndex].gameObject.SetActive(false);
			artifactsPages[artifactsPageIndex + 1].gameObject.SetActive(true);
			artifactsPageIndex++;
		}
	}

	/// <summary>
	/// Moves back one page, wrapping from page 0 to the last page. With a single page it only plays
	/// the error sound.
	/// </summary>
	public void PreviousArtifactsPressed()
	{
		if (artifactsPages.Count == 1)
		{
			SoundManager.instance.PlayClick(ButtonClicks.ERROR);
			return;
		}
		SoundManager.instance.PlayClick(ButtonClicks.NORMAL);
		if (artifactsPageIndex == 0)
		{
			artifactsPages[artifactsPageIndex].gameObject.SetActive(false);
			artifactsPages[artifactsPages.Count - 1].gameObject.SetActive(true);
			artifactsPageIndex = artifactsPages.Count - 1;
		}
		else
		{
			artifactsPages[artifactsPageIndex].gameObject.SetActive(false);
			artifactsPages[artifactsPageIndex - 1].gameObject.SetActive(true);
			artifactsPageIndex--;
		}
	}
	
	/// <summary>
	/// Works the same way as NextArtifactsPressed, applied to the pieces pages.
	/// </summary>
	public void NextPiecesPressed()
	{
		if (piecesPages.Count == 1)
		{
			SoundManager.instance.PlayClick(ButtonClicks.ERROR);
			return;
		}
		SoundManager.instance.PlayClick(ButtonClicks.NORMAL);
		if (piecesPageIndex == piecesPages.Count - 1)
		{
			piecesPages[piecesPageIndex].gameObject.SetActive(false);
			piecesPages[0].gameObject.SetActive(true);
			piecesPageIndex = 0;
		}
		else
		{
			piecesPages[piecesPageIndex].gameObject.SetActive(false);
			piecesPages[piecesPageIndex + 1].gameObject.SetActive(true);
			piecesPageIndex++;
		}
	}

	/// <summary>
	/// This works like PreviousArtifactsPressed, but it plays the BACK click sound instead of
	/// NORMAL.
	/// </summary>
	public void PreviousPiecesPressed()
	{
		if (piecesPages.Count == 1)
		{
			SoundManager.instance.PlayClick(ButtonClicks.ERROR);
			return;
		}
		SoundManager.instance.PlayClick(ButtonClicks.BACK);
		if (piecesPageIndex == 0)
		{
			piecesPages[piecesPageIndex].gameObject.SetActive(false);
			piecesPages[piecesPages.Count - 1].gameObject.SetActive(true);
			piecesPageIndex = piecesPages.Count - 1;
		}
		else
		{
			piecesPages[piecesPageIndex].gameObject.SetActive(false);
			piecesPages[piecesPageIndex - 1].gameObject.SetActive(true);
			piecesPageIndex--;
		}
	}
}
