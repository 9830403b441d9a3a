/*
 * What the flock controller reads from and calls on each member.
 */
using UnityEngine;

namespace Boids
{
	public interface IFlockCreature
	{
		FlockController Controller { get; set; }
		Vector3 Position { get; }
		Vector3 LocalPosition { get; }
		void UpdateFlockState();
	}
}
