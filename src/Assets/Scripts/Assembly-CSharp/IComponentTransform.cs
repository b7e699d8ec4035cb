/*
 * Applies a transformation to a component; T is restricted to MonoBehaviour types.
 */
using UnityEngine;

public interface IComponentTransform<T> where T : MonoBehaviour
{
	void Transform(T component);
}
