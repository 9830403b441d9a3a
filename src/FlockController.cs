/*
 * Spawns a flock of creatures around this object and supplies the steering forces each creature
 * requests. Start precomputes the per-axis habitat scale and then calls Initialize, which
 * instantiates the creatures, gives each a reference back to this controller, and fills the
 * attraction points from the scene if none were assigned. Each frame, Update asks every registered
 * creature to update itself. The force methods all read the shared creatures list, and
 * CreatureAdded and CreatureDestroyed keep that list current.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Random = UnityEngine.Random;

namespace Boids
{
	public class FlockController : MonoBehaviour
	{
		public float SpeedDamping => speedDamping;

		[SerializeField] protected int boidsCount;
		[SerializeField] private int boidsCountVariation;
		[SerializeField] protected Vector3 spawnArea;
		[SerializeField] protected List<AttractionPoint> attractionPoints = new List<AttractionPoint>();
		[SerializeField] protected float boidSize;
		[SerializeField] protected float boidsNeighbourRepulsionCoef;
		[SerializeField] protected float boidsAttractionToCenterCoef;
		[SerializeField] protected float speedDamping;
		[SerializeField] protected Vector3 habitatArea;
		[SerializeField] protected float habitatAttractionPower;
		private Transform cachedTransform;

		
		[SerializeField] protected List<GameObject> boidPrefabs;
		protected List<IFlockCreature> creatures = new List<IFlockCreature>();
		
		private Vector3 reverseHabitatArea;
		
		private void Awake()
		{
			cachedTransform = transform;
		}

		private void Start()
		{
			// The y factor is 1, so vertical offset from the habitat centre is not divided by any
			// extent, while x and z offsets are divided by the habitat's half-size on that axis.
			reverseHabitatArea = new Vector3(1.0f / habitatArea.x, 1.0f, 1.0f / habitatArea.z);
			Initialize();
		}

		protected virtual void Initialize()
		{
			// The integer Random.Range excludes its maximum. For example, a count of 20 with
			// variation 3 becomes 17 to 22. The adjusted value is written back into boidsCount.
			boidsCount += Random.Range(-boidsCountVariation, boidsCountVariation);
			for (int i = 0; i < boidsCount; i++)
			{
				Vector3 position = new Vector3(
					Random.Range(-spawnArea.x, spawnArea.x),
					Random.Range(-spawnArea.y, spawnArea.y),
					Random.Range(-spawnArea.z, spawnArea.z)
					);
				position = cachedTransform.TransformPoint(position);
				// Each instance is parented to this transform and is activated only after its
				// Controller is set and it has been added to creatures.
				var go = Instantiate(boidPrefabs.RandomObject(), position, Quaternion.identity, transform);
				var boid = go.GetComponent<IFlockCreature>();
				boid.Controller = this;
				creatures.Add(boid);
				go.SetActive(true);
			}

			if (attractionPoints.Count == 0)
			{
				attractionPoints.AddRange(FindObjectsOfType<AttractionPoint>());
			}
		}
		
		protected virtual void Update()
		{
			for (int i = 0; i < creatures.Count; i++)
				creatures[i].UpdateFlockState();
		}

		/// <summary>
		/// Cohesion pull. It averages the positions of all other creatures, moves that average to
		/// b's height so the pull stays horizontal, and returns zero when b is within
		/// sqrt(2)·boidSize of it. If b is the only creature, the average stays at the world origin
		/// in x and z.
		/// </summary>
		public Vector3 CenterOfMassAttractionForBoid(IFlockCreature b)
		{
			Vector3 center = Vector3.zero;
			int n = 0;
			for (int i = 0; i < creatures.Count; i++)
			{
				if (creatures[i] != b)
				{
					center += creatures[i].Position;
					n++;
				}
			}
			if (n > 0)
				center /= n;
			center.y = b.Position.y;
			center -= b.Position;
			if (center.sqrMagnitude < boidSize * boidSize * 2)
				center = Vector3.zero;
			return center * boidsAttractionToCenterCoef;
		}
		
		public Vector3 GetBoidNeighbourRepulsionForce(IFlockCreature b)
		{
			Vector3 repulsion = Vector3.zero;
			for (int i = 0; i < creatures.Count; i++)
			{
				var c = creatures[i];
				if (c != b)
				{
					var offset = b.Position - c.Position;
					float sqrD = offset.sqrMagnitude;
					// A coincident pair gets a tiny distance, so the division below never divides
					// by zero.
					if (sqrD < float.Epsilon)
						sqrD = 0.001f;
					if (sqrD < boidSize * boidSize)
					{
						// The weight is boidSize divided by the squared distance. With boidSize 2,
						// a neighbour at distance 1 weighs 2, and one at 1.9 weighs about 0.55.
						repulsion += offset.normalized / (sqrD / boidSize);
					}
				}
			}
			repulsion.y = 0;
			return repulsion * boidsNeighbourRepulsionCoef;
		}

		public Vector3 GetPointsAttractionForce(IFlockCreature b, out bool killed, out AttractionPoint killer)
		{
			Vector3 attractionForce = Vector3.zero;
			
			var p = b.Position;

			killed = false;
			killer = null;
			
			for (int i = 0; i < attractionPoints.Count; i++)
			{
				var point = attractionPoints[i].CachedTransform.position;
				float affectArea = attractionPoints[i].AffectArea;
				var offset = point - p;
				float sqrD = offset.sqrMagnitude;
				// The kill test uses the full 3D distance. If several points are in range, the
				// last one in the list becomes the killer.
				if (attractionPoints[i].KillDistance > 0 && sqrD < attractionPoints[i].KillDistance * attractionPoints[i].KillDistance)
				{
					killed = true;
					killer = attractionPoints[i];
				}
				offset.y = 0;
				if (sqrD < affectArea * affectArea)
				{
					// The distance d includes height, but offset has already lost its y, so this
					// direction is horizontal and at most unit length.
					float d = (float) Math.Sqrt(sqrD);
					attractionForce += (offset /d) * attractionPoints[i].GetEffectForceForOffset(d);
				}
			}

			// The pull toward the controller's position grows linearly with distance, scaled per
			// axis by reverseHabitatArea.
			var offsetFromCenter = cachedTransform.position - p;
			attractionForce += Vector3.Scale(offsetFromCenter * habitatAttractionPower, reverseHabitatArea);
			
			return attractionForce;
		}

		public void CreatureDestroyed(IFlockCreature c)
		{
			// List.Remove drops only the first matching entry.
			creatures.Remove(c);
		}
		
		public void CreatureAdded(IFlockCreature c)
		{
			creatures.Add(c);
		}

		private void OnDrawGizmosSelected()
		{
			Gizmos.color = Color.yellow;
			Gizmos.DrawWireCube(transform.position, habitatArea * 2);
		}
	}
}
