/*
 * A flock member that, each step, adds the three forces its controller reports, destroys itself if
 * a point reports a kill, and otherwise moves by damped velocity.
 */
using UnityEngine;

namespace Boids
{
	public class Boid : MonoBehaviour, IFlockCreature
	{
		private Vector3 velocity;

		public FlockController Controller { get; set; }

		public Vector3 Position => transform.position;

		public Vector3 LocalPosition => transform.localPosition;

		public void UpdateFlockState()
		{
			// Controller must be assigned before the first update, or this line throws.
			var force = Controller.CenterOfMassAttractionForBoid(this)
				+ Controller.GetBoidNeighbourRepulsionForce(this)
				+ Controller.GetPointsAttractionForce(this, out bool killed, out _);
			if (killed)
			{
				Controller.CreatureDestroyed(this);
				Destroy(gameObject);
				return;
			}
			// Velocity is updated first and the position then uses the new velocity.
			velocity += (force - velocity * Controller.SpeedDamping) * Time.deltaTime;
			transform.position += velocity * Time.deltaTime;
		}
	}
}
