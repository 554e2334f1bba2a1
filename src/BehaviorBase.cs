/*
 * Abstract base for behaviours that act on a given Movable through updateBehavior.
 */
using UnityEngine;

public abstract class BehaviorBase : MonoBehaviour
{
	public abstract void updateBehavior( Movable _Target );

}
