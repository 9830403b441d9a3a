// Plays the engine's part: a scene, its serialized fields, then Start, Update and the gizmos.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Boids;
using UnityEngine;

// Sets private instance fields by name, standing in for values set in the inspector. A misspelt
// name makes GetField return null, so SetValue throws.
static void Fill(Component c, params (string name, object value)[] fields)
{
	foreach (var f in fields) c.GetType().GetField(f.name, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(c, f.value);
}

var prefab = new GameObject();
// The template is made inactive before the Boid is added, so the Boid on the template is never
// awoken.
prefab.SetActive(false);
prefab.AddComponent<Boid>();

var point = new GameObject().AddComponent<AttractionPoint>();
point.transform.position = new Vector3(6, 0, 0);
Fill(point, ("affectArea", 12f), ("attractionForce", 1.5f), ("killDistance", 1.5f));

var flock = new GameObject().AddComponent<FlockController>();
Fill(flock, ("boidsCount", 20), ("boidsCountVariation", 5), ("spawnArea", new Vector3(3, 1, 3)),
	("boidPrefabs", new List<GameObject> { prefab }), ("boidSize", 1f), ("boidsNeighbourRepulsionCoef", 0.5f),
	("boidsAttractionToCenterCoef", 0.2f), ("speedDamping", 0.5f), ("habitatArea", new Vector3(20, 5, 20)),
	("habitatAttractionPower", 0.1f));

// Start is sent once by hand. SendMessage reaches every component on the object.
flock.gameObject.SendMessage("Start");
for (int frame = 1; frame <= 400; frame++)
{
	flock.gameObject.SendMessage("Update");
	if (frame % 100 != 0) continue;
	// Inactive objects are skipped, so the template's Boid is never counted here.
	var boids = UnityEngine.Object.FindObjectsOfType<Boid>();
	// Math.Max keeps the divisor at 1 once every boid has been killed.
	var centre = boids.Aggregate(Vector3.zero, (sum, b) => sum + b.Position) / Math.Max(boids.Length, 1);
	Console.WriteLine($"frame {frame}: {boids.Length} boids, centre {centre}");
}
flock.gameObject.SendMessage("OnDrawGizmosSelected");
point.gameObject.SendMessage("OnDrawGizmosSelected");
