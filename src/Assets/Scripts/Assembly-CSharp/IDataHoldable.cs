/*
 * Exposes a read-only Data value of the type argument.
 */
using UnityEngine;

public interface IDataHoldable<T>
{
	T Data { get; }
}
