/*
 * Settings of one video-ad request: whether it is optional, its type, offer context and reward,
 * plus callbacks for finishing and for errors.
 */
using System;

public class SSonicEventData
{
	public bool isOptional;
	public string adType;
	public string contextOffer;
	public string reward;
	public Action onFinished;
	public Action onError;

	public SSonicEventData(bool isOptional, string adType, string contextOffer, string reward, Action onFinished, Action onError)
	{
		this.isOptional = isOptional;
		this.adType = adType;
		this.contextOffer = contextOffer;
		this.reward = reward;
		this.onFinished = onFinished;
		this.onError = onError;
	}
}
