/*
 * Filters titan collection entries through IsValid, with a Tag string attached to the filter.
 */
using UnityEngine;

public interface IHangarTitansFilter
{
	string Tag { get; }

	bool IsValid(TitanCollectionData collectionData);
}
