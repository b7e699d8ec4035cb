/*
 * Offer UI contract: set the price text, give the products and read the offer's JSON data.
 */
using UnityEngine;
using SimpleJSON;

public interface IOfferUI
{
	void SetPrice(string s);
	void GiveProducts();
	JSONClass GetData();
}
