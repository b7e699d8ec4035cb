/*
 * Shows a flat row of artifact icons from artifacts grouped by rarity, turning on one slot per
 * artifact and hiding every slot left over.
 */
using System.Collections.Generic;
using UnityEngine;

public class ArtifactsVisualizer : MonoBehaviour
{
	public GameObject[] artifacts;

	private void Start()
	{
	}

	private void Update()
	{
	}

	public void Init(ObmelorDictionary<ArtifactRarity, List<Artifact>> dic)
	{
		// Artifacts fill the slots in the order the dictionary and its lists enumerate them, and
		// there must be no more artifacts than slots.
		int num = 0;
		List<Artifact> list = new List<Artifact>();
		foreach (KeyValuePair<ArtifactRarity, List<Artifact>> item in dic)
		{
			foreach (Artifact item2 in item.Value)
			{
				list.Add(item2);
			}
		}
		foreach (Artifact item3 in list)
		{
			artifacts[num].SetActive(true);
			artifacts[num].GetComponent<ArtifactIcon>().Init(item3);
			num++;
		}
		for (; num < artifacts.Length; num++)
		{
			artifacts[num].SetActive(false);
		}
	}
}
